/*
 * Lets the player pick a block skin from a row of buttons, then applies and logs the choice. Start
 * gives every button a grey frame and a swatch coloured from shapeColors by the button's position.
 * It then highlights the current skin for either hex or square mode. ButtonSelect darkens the
 * chosen frame, switches the theme and sends an analytics event.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class CanvasSelectSkin : MonoBehaviour
{
    public Button[] buttons;
    public GameObject mainPanel;

    void Start()
    {
        mainPanel.GetComponent<Image>().color = Camera.main.backgroundColor;

        int j = 0;
        foreach(var btn in buttons)
        {
            // images[0] is the frame and images[1] is the colour swatch, so each button needs at
            // least two Image components.
            Image[] images = btn.GetComponentsInChildren<Image>();
            Image img = images[0];

            img.color = Utilities.getColorFromRGB(160, 160, 160);
            img = images[1];
            img.color = BlockRandomData.getSharedInstance().shapeColors[j];

            j++;
        }

        GameData gameData = GameData.GetSharedGamedata();
        // The current skin index is read separately for hex and square mode. Passing it through
        // ButtonSelect also reapplies the skin and logs the event.
        ButtonSelect(gameData.isHex ? ThemeModeController.CurrentSkinIndexHex() : ThemeModeController.CurrentSkinIndex());
    }

    public void ButtonSelect(int index)
    {

        int i = 0;
        foreach (var btn in buttons)
        {
            Image[] images = btn.GetComponentsInChildren<Image>();
            Image img = images[0];
            
            // The chosen button gets the darker grey (100, 100, 100), and all others go back to
            // the lighter grey (160, 160, 160).
            if(i != index)
            {
                img.color = Utilities.getColorFromRGB(160, 160, 160);
            }
            else
            {
                img.color = Utilities.getColorFromRGB(100, 100, 100);
            }

            i++;
        }

        ThemeModeController.UpdateToSkinIndex(index);

        // The index is appended to the event name, so choosing skin 2 logs a name ending in
        // change_skin_2.
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX + "settings_click_change_skin_" + index);
    }

    public void ButtonBack()
    {
        Destroy(gameObject);
    }
}
