using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void TheStartReachesTheMainMenuWithANewProfileSaved()
    {
        StartToMainMenu();

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("profile")));
    }
}
