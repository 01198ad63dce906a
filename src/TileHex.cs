/*
 * Holds the state of one placed tile: its shape colour index and, in Bomb mode, a countdown bomb
 * drawn by a child bomb object whose text shows the count. Once a bomb is set, the tile listens
 * for "DecreaseBombCount", ticks down on each notification and at 0 ends the game through the
 * board's Explode. SetRemoved is called when the tile is cleared so the countdown stops, and
 * OnDestroy unregisters the listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileHex : MonoBehaviour
{
    public int shapeIndex;

    public bool isSelected;

    public bool isHaveBomb;
    public int bombCount;
    /// <summary>
    /// Set by SetRemoved; once true, DecreaseBombCount does nothing.
    /// </summary>
    private bool isRemoved;
    private Text textBomb;
    private GameObject bombObject;
    private SpriteRenderer sp;

    void Awake()
    {
        sp = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetHaveBomb()
    {
        SetHaveBomb(9, true);
    }

    /// <summary>
    /// A count of 0 means no bomb and leaves the tile unchanged. Otherwise the tile's own sprite is
    /// hidden behind a new bomb object, the count is shown, and a count of 3 or less shows the
    /// warning at once.
    /// </summary>
    public void SetHaveBomb(int bombCountVal, bool effect)
    {
        if (bombCountVal == 0)
        {
            return;
        }

        isHaveBomb = true;
        bombCount = bombCountVal;
        GetComponent<SpriteRenderer>().enabled = false;

        //Init Bomb prefab
        bombObject = Instantiate(GameControllerHex.instance.bombPrefab);
        bombObject.transform.parent = this.transform;
        bombObject.transform.localScale = Vector3.one;
        bombObject.transform.localPosition = new Vector3(0, 0);
        textBomb = bombObject.GetComponent<Bomb>().textBombCount;

        textBomb.text = bombCount.ToString();

        if (effect)
        {
            AudioManager.PlaySound(AudioManager.Instance().bombOpen, 1.0f);
            //performing Effect
            iTween.RotateTo(bombObject, new Vector3(0, 0), 2f);
        }
        else
        {
            bombObject.transform.Rotate(new Vector3(0, -90, 0));
        }


        if (bombCount <= 3)
        {
            ShowWarning();
        }

        //add observer
        NotificationCenter.DefaultCenter.AddObserver(this, "DecreaseBombCount");
    }

    public void SetRemoved()
    {
        isRemoved = true;
    }

    public void DecreaseBombCount()
    {
        if (isRemoved)
        {
            return;
        }

        bombCount--;
        textBomb.text = bombCount.ToString();

        // A new bomb at 9 warns after six ticks, at 3, and explodes after nine.
        if (bombCount == 3)
        {
            ShowWarning();
        }
        else if (bombCount == 0)
        {
            // Sets the game-over state first, then starts the explosion animation and the board
            // shake.
            GameControllerHex.gameState = GameController.GameState.GameOver;
            GameObject explodeWarning = bombObject.transform.Find("BombWarning").gameObject;
            explodeWarning.GetComponent<Animator>().SetBool("isExploded", true);
            GameControllerHex.instance.board.GetComponent<BoardHex>().Explode();
        }
    }

    private void ShowWarning()
    {
        textBomb.color = Color.red;

        GameObject warning = bombObject.transform.Find("BombWarning").gameObject;
        warning.SetActive(true);
    }

    public void UpdateSortingOrder(int order)
    {
        sp.sortingOrder = order;
    }

    public void UpdateSortingLayerName(string layerName)
    {
        sp.sortingLayerName = layerName;
    }

    /// <summary>
    /// Only bomb tiles registered, so only they unregister; the check skips this when the
    /// notification center is already gone.
    /// </summary>
    void OnDestroy()
    {
        if (isHaveBomb)
        {
            if (NotificationCenter.DefaultCenter)
            {
                NotificationCenter.DefaultCenter.RemoveObserver(this, "DecreaseBombCount");
            }
            //Xóa textBomb để giải phóng textBomb đăng ki Notication
            if (textBomb)
            {
                Destroy(textBomb);
            }
        }
    }
}
