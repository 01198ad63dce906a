/*
 * Drives one cross-promotion button. LoadData takes an entry shaped like "iconUrl&appID" and
 * passes the icon URL and app ID to the WWWImage, which loads the icon. ShowGame logs the click
 * and opens the store page for the stored app ID.
 */
using UnityEngine;
using Firebase.Analytics;
using UnityEngine.UI;

public class ButtonMoreGames : MonoBehaviour {
    protected string appID;
    public WWWImage wwwImage;

    public Button button;

    /// <summary>
    /// Only the first two '&amp;'-separated parts are used. Null data, or data with no '&amp;',
    /// hides this button and returns false.
    /// </summary>
    public bool LoadData(string data)
    {
        
        if (data != null)
        {
            string[] splitData = data.Split('&');
            if (splitData.Length > 1)
            {
                appID = splitData[1];
                wwwImage.appID = appID;
                wwwImage.url = splitData[0];
                wwwImage.LoadUrl();
                return true;
            }
        }
        gameObject.SetActive(false);
        return false;
    }

    public virtual void ShowGame () {
        FirebaseAnalytics.LogEvent(VersionConfig.PREFIX+"button_more_game_click");
        Application.OpenURL(GetUrl(appID));
    }
    public string GetUrl(string _appID)
    {
        return "market://details?id=" + _appID;
    }
}
