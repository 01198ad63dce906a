using System.IO;
using Example;
using Xunit;

// The engine stand-in is static (one world at a time), so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class TestHost
    {
        /// <summary>A host on a fresh, empty data directory (a first launch), seed 1 unless given.</summary>
        public static Host New(int seed = 1)
        {
            return new Host(Directory.CreateTempSubdirectory("game-test-").FullName, seed);
        }

        /// <summary>
        /// A later launch, after the first tutorial has ended (it writes "ShowTutorial"), so the
        /// loader opens the main menu; <paramref name="prefs"/> may store more of what earlier
        /// runs left in PlayerPrefs. Runs until the menu has started.
        /// </summary>
        public static Host OnMenu(System.Action prefs = null)
        {
            string dir = Directory.CreateTempSubdirectory("game-test-").FullName;
            UnityEngine.StandIn.Reset(dir, 1);
            UnityEngine.PlayerPrefs.SetInt("ShowTutorial", 1);
            prefs?.Invoke();
            var host = new Host(dir, 1);
            host.Frames(10);
            return host;
        }
    }
}
