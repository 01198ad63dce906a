/*
 * Builds and shares a game-over screenshot. On start it shows loading, puts the score in the text,
 * moves the current blocks and the board onto preset layout markers, renders a dedicated camera
 * and saves a centred crop of its render texture as a PNG. The blocks and board are then put back
 * where they were, and the file goes to the native share sheet. The static instance holds the most
 * recently awakened component.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class GameOverShareSocial : MonoBehaviour 
{
	public static GameOverShareSocial instance;
    public Camera myCamera;
    public RawImage rawImage;

    public GameObject[] posBlocks;
    public GameObject posBoard;
    public Text textScore;
    public Text textHashtag;

    //Default values
    public int width = 1200;
    public int height = 628;    

    void Awake()
    {
		instance = this;
    }

    void Start()
    {
        GlobalServices.ShowLoading();
        LayoutAndCapture();
    }

    void LayoutAndCapture()
    {
        GameController mGame = GameController.instance;
        textScore.text = mGame.pointsScored.ToString();
        ArrayList listBlocks = mGame.blockListMono.listBlocks;
        for (int i = 0; i < listBlocks.Count; i++)
        {
            GameObject block = (GameObject)listBlocks[i];
            if (block)
            {
                Block blockMono = block.GetComponent<Block>();
                blockMono.UpdateCanFillStatus(true);
                // Block i goes to marker i, so posBlocks needs at least as many entries as
                // listBlocks; null slots are skipped.
                block.transform.position = posBlocks[i].transform.position;
            }

        }
        Vector3 posBoardInit = mGame.board.transform.position;
        Vector3 scaleBoardInit = mGame.board.transform.localScale;
        mGame.board.transform.localScale = Vector3.one * 1.05f;
        mGame.board.transform.position = posBoard.transform.position;
        
        // Capture must run while the layout is moved. Afterwards, the board's saved position and
        // scale and each block's posInBlockList restore the original layout.
        string path = Capture();
        for (int i = 0; i < listBlocks.Count; i++)
        {
            GameObject block = (GameObject)listBlocks[i];
            if (block)
            {
                Block blockMono = block.GetComponent<Block>();
                block.transform.position = blockMono.posInBlockList;
            }

        }
        mGame.board.transform.position = posBoardInit;
        mGame.board.transform.localScale = scaleBoardInit;
        new NativeShare().AddFile(path, null).Share();
        
    }

    public void SaveTextureAsPNG(Texture2D _texture, string _fullPath)
    {
        byte[] _bytes = _texture.EncodeToPNG();
        File.WriteAllBytes(_fullPath, _bytes);
        // Integer division rounds the size down; for example, 150000 bytes logs as 146 Kb.
        Utilities.Log(_bytes.Length / 1024 + "Kb was saved as: " + _fullPath);
    }
    
    public string Capture()
    {
        myCamera.Render();
        RenderTexture rt = rawImage.texture as RenderTexture;
        Texture2D image = Texture2DGetRenderTexture(rt);
        // The file name is fixed, so each capture replaces the previous one in persistentDataPath.
        string path = Path.Combine(Application.persistentDataPath, string.Format("{0}{1}", "screenshot", ".png"));
        SaveTextureAsPNG(image,path);
        Destroy(image);
        return path;
    }
    
    Texture2D Texture2DGetRenderTexture(RenderTexture rt)
    {
        RenderTexture.active = rt;
        Texture2D image = new Texture2D(width, height);
        // ReadPixels reads from RenderTexture.active, hence the assignment above. The rectangle is
        // centred: a 1920x1080 texture with a 1200x628 crop gives origin (360, 226).
        image.ReadPixels(new Rect((rt.width - width) * 1.0f / 2.0f, (rt.height - height) * 1.0f / 2.0f, width, height), 0,0);
        image.Apply();
        return image;
    }
}
