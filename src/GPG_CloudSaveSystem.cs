using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Keeps the player's GameData (GameData.ToBytes) in the cloud slot of Google Play Games. Nothing
/// happens unless the player is signed in.
/// </summary>
public class GPG_CloudSaveSystem
{
	private static GPG_CloudSaveSystem instance;

	public static GPG_CloudSaveSystem Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GPG_CloudSaveSystem();
			}
			return instance;
		}
	}

	public void SaveToCloud()
	{
		if (!Social.localUser.authenticated)
		{
			return;
		}
		PlayGamesPlatform.CloudSlot.Write(GameData.GetSharedGamedata().ToBytes());
	}

	/// <summary>
	/// Merges the cloud copy into the shared GameData (GameData.UpdateGameData) and then tells the
	/// listeners of GlobalServices.UpdateNotificationID, also when the slot is still empty.
	/// </summary>
	public void LoadFromCloud()
	{
		if (!Social.localUser.authenticated)
		{
			return;
		}

		byte[] bytes = PlayGamesPlatform.CloudSlot.Read();
		if (bytes != null && bytes.Length > 0)
		{
			GameData.UpdateGameData(new GameData(bytes));
		}
		NotificationCenter.DefaultCenter.PostNotification(GlobalServices.shareInstance, GlobalServices.UpdateNotificationID);
	}
}
