/*
 * Shows the platform leaderboard when the local user is signed in, then logs the click. Otherwise
 * it logs a not-signed-in event, starts a game-services login and records that the leaderboard
 * button was clicked.
 */
using UnityEngine;

public class ButtonLeaderboard : ButtonFunction {

    public override void OnClick()
    {
		if (UnityEngine.Social.localUser.authenticated) {
			GlobalServices.didShowLeaderboard = true;
			UnityEngine.Social.ShowLeaderboardUI();        
			base.OnClick();
		} else {
			Firebase.Analytics.FirebaseAnalytics.LogEvent(VersionConfig.PREFIX+"button_click_leader_not_login");
			GlobalServices.LoginGameServices();
            GlobalServices.didClickButtonLeaderboard = true;
		}
    }
}
