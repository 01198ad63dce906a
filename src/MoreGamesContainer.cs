/*
 * Fills the more-games buttons from remote config at Start. It hides the whole panel when offline
 * or when the data is null or empty, and each button hides itself if its own entry lacks an '&'.
 */
using easy;
using UnityEngine;

public class MoreGamesContainer : MonoBehaviour {
    public ButtonMoreGames[] buttons;

    // Use this for initialization
    void Start () {
        string[] moreGamesData = FirebaseRemoteConfig.moreGamesData;
        if (!Utilities.IsConnected()) {
            gameObject.SetActive(false);
            return;
        }
        if (moreGamesData != null && moreGamesData.Length > 0)
        {
            // The loop is bounded by the data, not the buttons, so buttons needs at least as many
            // elements as moreGamesData; extra buttons are left untouched.
            for (int i = 0; i < moreGamesData.Length; i++)
            {
                buttons[i].LoadData(moreGamesData[i]);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
