/*
 * Shows a reward message built from a static hat count, which must be set before Start runs, and
 * destroys itself on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasAddMagicHat : MonoBehaviour
{
    public static int numHatsRewarded;
    public Text textMessage;

    // Start is called before the first frame update
    void Start()
    {
        if (textMessage)
        {
            textMessage.text = "You received " + numHatsRewarded + " Magic Hats!";
        }
    }

    public void DestroyMe()
    {
        Destroy(this.gameObject);
    }
}
