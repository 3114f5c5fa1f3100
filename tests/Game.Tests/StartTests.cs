using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void TheStartLoadsTheSplashSceneAndRunsFrames()
    {
        EngineLoop.LoadFirstScene();
        EngineLoop.RunFrames(10);

        Assert.Equal(GameScenes.Splash, SceneManager.GetActiveScene().name);
        Assert.Equal(10, Time.frameCount);
    }
}
