/*
 * Saves and loads player progress as a BinaryFormatter stream in progress.gd under
 * Application.persistentDataPath. SaveGame writes the shared ProgressData object. LoadGame reads
 * the same file as ProgressDataOld, and LoadGame2 reads it as ProgressData. Both loaders return a
 * new default object when the file is absent or when deserializing or casting to their type fails.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

public static class SaveLoadProgress
{
    /// <summary>
    /// save data to file
    /// </summary>
	public static void SaveGame()
	{
        ProgressData data = ProgressData.GetSharedProgressData();

        BinaryFormatter bf = new BinaryFormatter();
        // File.Create truncates any existing file, so each save replaces the whole previous one.
        FileStream file = File.Create(Application.persistentDataPath +
                               "/" + "progress" + ".gd");
        bf.Serialize(file, data);
        file.Close();
	}
    public static ProgressDataOld LoadGame()
    {
        ProgressDataOld data;

        // Check if progress.gd file was saved
        if (File.Exists(Application.persistentDataPath + "/progress.gd"))
        {
            // read progress file
            FileStream file = File.Open(Application.persistentDataPath +
                               "/" + "progress" + ".gd", FileMode.Open);
            BinaryFormatter bf = new BinaryFormatter();

            try
            {
                // Corrupt data or a stream of another type throws here and falls to the catch. The
                // stream is closed in finally either way.
                data = (ProgressDataOld)bf.Deserialize(file);
            }
            catch (Exception)
            {
                data = new ProgressDataOld();
            }
            finally
            {
                file.Close();
            }
        }
        else
        {
            data = new ProgressDataOld();//game not saved
        }

        return data;
    }
    public static ProgressData LoadGame2()
    {
        ProgressData data = null;

        // Check if progress.gd file was saved
        if (File.Exists(Application.persistentDataPath + "/progress.gd"))
        {
            // read progress file
            FileStream file = File.Open(Application.persistentDataPath +
                               "/" + "progress" + ".gd", FileMode.Open);
            BinaryFormatter bf = new BinaryFormatter();

            try
            {
                // Any exception from deserializing or casting gives a fresh default ProgressData
                // instead of reaching the caller.
                data = (ProgressData)bf.Deserialize(file);
            }
            catch (Exception)
            {
                data = new ProgressData();
            }
            finally
            {
                file.Close();
            }
        }
        else
        {
            data = new ProgressData();//game not saved
        }

        return data;
    }
}
