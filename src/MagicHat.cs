using UnityEngine;
using UnityEngine.UI;

public class MagicHat : MonoBehaviour
{
    public Image magicHatImage;
    public SpriteRenderer magicWandSR;
    public SpriteRenderer numHatBoxSR;
    
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Disable()
    {
        // Half alpha on all three parts greys the hat out as one unit; nothing here restores full
        // alpha.
        magicHatImage.color = new Color(1f,1f,1f, 0.5f);
        numHatBoxSR.color = new Color(1f, 1f, 1f, 0.5f);
        magicWandSR.color = new Color(1f, 1f, 1f, 0.5f);
    }
}
