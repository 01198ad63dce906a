using UnityEngine;
using UnityEngine.UI;

public class CanvasAddMagicHat : MonoBehaviour
{
    public static int numHatsRewarded;
    public Text textMessage;

    // Start is called before the first frame update
    void Start()
    {
        // The static count must be set before this canvas is instantiated, since Start reads it
        // once.
        int numHatAdded = numHatsRewarded;
        if (textMessage)
        {
            textMessage.text = "You received " + numHatAdded + " Magic Hats!";
        }
    }

    public void DestroyMe()
    {
        Destroy(this.gameObject);
    }
}
