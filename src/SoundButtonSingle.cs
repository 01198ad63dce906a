using UnityEngine;
using UnityEngine.UI;

public class SoundButtonSingle : MonoBehaviour {

    // Use this for initialization
    void Start()
    {

        // add listener for sound when button clicked
        Button clickButton = GetComponent<Button>();
        // The sound setting is read on every click, so a change applies immediately.
        clickButton.onClick.AddListener(() =>
        {
            bool isSoundOff = GameData.GetSharedGamedata().isSoundOff;
            if (!isSoundOff)
            {
                AudioManager.PlaySound(AudioManager.Instance().buttonClicked);
            }
        });
    }
}
