using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTests
    {
        /// <summary>The README's example session, typed into the start's command loop.</summary>
        [Fact]
        public void TypedSessionOnAFirstLaunchPrintsTheSquareGameAndItsObjects()
        {
            var host = TestHost.New();
            var output = new StringWriter();
            host.Run(new StringReader("frames 10\nscene\ndump\nquit\n"), output);
            string[] lines = output.ToString().Split('\n');
            // MainCameraLoadScene chose the square game: "ShowTutorial" is not set yet.
            Assert.Contains(VersionConfig.SCENE_GAME_1010_NAME, lines);
            Assert.Contains(lines, l => l.StartsWith("Game1010 @540,960"));
            Assert.Contains(lines, l => l.StartsWith("  CanvasMainGame [Canvas, CanvasMainGame]"));
            Assert.DoesNotContain(lines, l => l.StartsWith("exception:") || l.StartsWith("error:"));
        }
    }
}
