// Stand-in for the Google Play Games plug-in (GooglePlayGames, PlayGamesPlatform): plain. Sign-in
// and leaderboards go through UnityEngine.Social. It also holds the player's cloud slot (the saved
// game on Google's servers), kept here in a file under Application.persistentDataPath so that it
// survives a restart; CloudSlot is the stand-in's own API for it.
using System.IO;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        PlayGamesPlatform() { }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Log("initialized"); }

        public static PlayGamesPlatform Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
            Log("activated");
            return instance;
        }

        static void Log(string message) { if (DebugLogEnabled) Debug.Log("[Play Games] " + message); }

        /// The player's one cloud save slot.
        public static class CloudSlot
        {
            const string FileName = "play_games_cloud_slot.bin";

            static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

            /// The saved bytes, or null if nothing has been saved.
            public static byte[] Read()
            {
                var path = FilePath;
                var data = File.Exists(path) ? File.ReadAllBytes(path) : null;
                Log("cloud slot read: " + (data == null ? "empty" : data.Length + " bytes"));
                return data;
            }

            public static void Write(byte[] data)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllBytes(FilePath, data ?? new byte[0]);
                Log("cloud slot written: " + (data == null ? 0 : data.Length) + " bytes");
            }
        }
    }
}
