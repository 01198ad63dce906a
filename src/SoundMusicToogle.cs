using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings' sound and music toggles, and the share to social networks that earns hats.
/// Wire buttonSound / buttonMusic to ToggleSound / ToggleMusic; their images show the on or off
/// sprite of the setting, which GameData keeps (saved with it when the app pauses or quits).
/// </summary>
public class SoundMusicToogle : MonoBehaviour
{
	public static SoundMusicToogle instance;

	/// <summary>
	/// Set while a share that earns the reward is under way; GlobalServices grants the reward when
	/// the app comes back and clears it.
	/// </summary>
	public static bool didShareSocial;
	/// <summary>
	/// The share button last tapped; the reward stars fly from it.
	/// </summary>
	public static Button currentSocialButton;

	public Button buttonSound;
	public Button buttonMusic;
	public Sprite spriteSoundOn;
	public Sprite spriteSoundOff;
	public Sprite spriteMusicOn;
	public Sprite spriteMusicOff;

	// DateTime.ToBinary text of the time from which a share earns the reward again.
	const string KEY_NEXT_SHARE_SOCIAL_REWARD_TIME = "KEY_NEXT_SHARE_SOCIAL_REWARD_TIME";
	// A share earns the reward once per this many hours.
	const int SHARE_SOCIAL_REWARD_HOURS = 24;
	const string FACEBOOK_SHARE_URL = "https://www.facebook.com/sharer/sharer.php?u=";

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		UpdateUI();
	}

	public void ToggleSound()
	{
		GameData gameData = GameData.GetSharedGamedata();
		gameData.isSoundOff = !gameData.isSoundOff;
		AudioManager.UpdateSound();
		UpdateUI();
	}

	public void ToggleMusic()
	{
		GameData gameData = GameData.GetSharedGamedata();
		gameData.isMusicOff = !gameData.isMusicOff;
		AudioManager.UpdateMusic();
		UpdateUI();
	}

	void UpdateUI()
	{
		GameData gameData = GameData.GetSharedGamedata();
		if (buttonSound)
		{
			buttonSound.image.sprite = gameData.isSoundOff ? spriteSoundOff : spriteSoundOn;
		}
		if (buttonMusic)
		{
			buttonMusic.image.sprite = gameData.isMusicOff ? spriteMusicOff : spriteMusicOn;
		}
	}

	/// <summary>
	/// Opens the Facebook share of the game's store page. With isRewarded the share earns the
	/// reward unless one was earned in the last SHARE_SOCIAL_REWARD_HOURS; then didShareSocial is
	/// cleared and the share goes without reward. iOS starts the wait when its share-done callback
	/// arrives (SetNextShareSocialRewardTimeIOS); other platforms report no result, so it starts
	/// now.
	/// </summary>
	public static void ShareSocial(bool isRewarded)
	{
		if (!isRewarded || DateTime.Now < GetNextShareSocialRewardTime())
		{
			didShareSocial = false;
		}

		Application.OpenURL(FACEBOOK_SHARE_URL + Uri.EscapeDataString(RateManager.GetCurrentPlatformStoreURL()));

		if (didShareSocial && Application.platform != RuntimePlatform.IPhonePlayer)
		{
			SetNextShareSocialRewardTime();
		}
	}

	public void SetNextShareSocialRewardTimeIOS()
	{
		SetNextShareSocialRewardTime();
	}

	static void SetNextShareSocialRewardTime()
	{
		DateTime next = DateTime.Now.AddHours(SHARE_SOCIAL_REWARD_HOURS);
		PlayerPrefs.SetString(KEY_NEXT_SHARE_SOCIAL_REWARD_TIME, next.ToBinary().ToString());
	}

	static DateTime GetNextShareSocialRewardTime()
	{
		if (!PlayerPrefs.HasKey(KEY_NEXT_SHARE_SOCIAL_REWARD_TIME))
		{
			return DateTime.MinValue;
		}
		return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(KEY_NEXT_SHARE_SOCIAL_REWARD_TIME)));
	}
}
