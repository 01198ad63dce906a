using System.IO;
using Example;
using Xunit;

// The engine stand-in is static (one world at a time), so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class TestHost
    {
        /// <summary>A host on a fresh, empty data directory (a first launch), seed 1.</summary>
        public static Host New()
        {
            return new Host(Directory.CreateTempSubdirectory("game-test-").FullName, 1);
        }
    }
}
