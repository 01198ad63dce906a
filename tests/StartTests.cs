using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchOpensTheSquareGame()
        {
            var host = TestHost.New();
            // MainCameraLoadScene.Start (first frame) loads the scene; it is built at the end of that frame.
            host.Frames(10);
            Assert.Equal(VersionConfig.SCENE_GAME_1010_NAME, host.SceneName);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
