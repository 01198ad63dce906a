/*
 * At Start, the label shows the social-share reward from remote config. A click logs the event,
 * marks a share as in progress, hands this button to the share code and starts the share.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonShareFacebook : ButtonFunction {
    public Text textNumHats;


    protected override void Start()
    {
		textNumHats.text = "+"+FirebaseRemoteConfig.shareSocialReward;
    }

    public override void OnClick()
    {
        base.OnClick();
        SoundMusicToogle.didShareSocial = true;
        SoundMusicToogle.currentSocialButton = gameObject.GetComponent<Button>();
        SoundMusicToogle.ShareSocial(true);
    }
}
