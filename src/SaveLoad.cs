/*
 * Saves through the shared GameData, and loads with GameData.Load, falling back to a
 * BinaryFormatter file under the persistent data path when that returns null.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


public static class SaveLoad
{
	public static void SaveGame ()
	{
		GameData gData = GameData.GetSharedGamedata ();
		gData.Save ();
	}

	public static GameData LoadGame(){
		GameData gData = GameData.Load();
		
		if (gData == null) {
			//load old data
			if (File.Exists (Application.persistentDataPath + "/savedGames.gd")) {
				// A file that fails to deserialize yields a new GameData, and the stream is closed
				// either way; when no file exists, null is returned.
				FileStream file = File.Open (Application.persistentDataPath + "/savedGames.gd", FileMode.Open);
				BinaryFormatter bf = new BinaryFormatter();
				try {
					gData = (GameData)bf.Deserialize(file); 
				} catch {
					
					gData = new GameData();
				} finally {
					file.Close ();
				}
			}
		}
		
		return gData;
	}
}
