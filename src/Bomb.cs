using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the countdown label of the bomb prefab, which TileHex reads and updates.
/// </summary>
public class Bomb : MonoBehaviour
{
    //Textbomb để giải phóng listener khì Tile bị xóa
    public Text textBombCount;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
}
