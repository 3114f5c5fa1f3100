/*
 * Boots the game to the main menu and checks the saved profile: that a new one is created, and
 * that progress and settings return after a simulated restart. It also checks that saves which
 * cannot be read lead to a fresh profile or leave the current one in place. Restart is shared with
 * the settings tests. PackedProfile builds a save string by LZPacker encoding followed by Base64.
 * The last two tests check LZPacker directly, both its round trips and its rejection of malformed
 * input.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Xunit;

// The start (splash, loading, main menu) and the saved progress.
public class StartTests : GameTest
{
    // The player closes the game and starts it again on the same device: a fresh engine, the saved prefs read from disk.
    internal static void Restart()
    {
        EngineLoop.Reset();
        // Reload reads the prefs back from disk, so only what was saved reaches the new boot.
        PlayerPrefs.Reload();
        GameScenes.Install();
        StartToMainMenu();
        GameScenes.Frame();
    }

    // A stored profile as a save without the cipher: LZ-packed bytes, Base64.
    static string PackedProfile(byte[] bytes)
    {
        // Encode returns the used length and its buffer may be longer, so only the first size
        // bytes are turned into Base64.
        int size = LZPacker.Encode(bytes, bytes.Length, out byte[] packed);
        return Convert.ToBase64String(packed.Take(size).ToArray());
    }

    [Fact]
    public void TheStartReachesTheMainMenuWithANewProfileSaved()
    {
        StartToMainMenu();
        // The condition never holds, so this simply runs 60 frames of start-up work before the
        // checks.
        GameScenes.RunUntil(() => false, 60);

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
        Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("profile")));
        Assert.Equal(GameData.Instance.getCoins().ToString(), TopNaviBar.inst.coin.text);
    }

    [Fact]
    public void TheBottomTabsShowOnePanelAtATime()
    {
        StartToMainMenu();
        var tabs = Object.FindObjectOfType<BottomNaviBar>();
        GameScenes.Frame();

        GameScenes.Tap(tabs.btns[1]);
        // A second tap on the selected tab must leave it selected rather than switch it off.
        GameScenes.Tap(tabs.btns[1]);

        Assert.Equal(new[] { false, true, false, false }, tabs.panels.Select(p => p.activeSelf));
        Assert.Same(tabs.activeBtn, tabs.btns[1].image.sprite);
        Assert.Same(tabs.activeIcons[1], tabs.icons[1].sprite);
        Assert.Same(tabs.disableBtn, tabs.btns[0].image.sprite);
        Assert.Same(tabs.disableIcons[0], tabs.icons[0].sprite);

        GameScenes.Tap(tabs.btns[0]);

        Assert.Equal(new[] { true, false, false, false }, tabs.panels.Select(p => p.activeSelf));
        Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
    }

    [Fact]
    public void ProgressSurvivesARestart()
    {
        StartToMainMenu();
        GameData.Instance.addCoins(5000, "test");
        GameData.Instance.addXp(1000);
        GameData.Instance.setPlayerName("Hunter");
        SaveManager.FrameRate = 120;
        // The expected total is read here rather than assumed, since it also includes whatever the
        // new profile started with.
        int coins = GameData.Instance.getCoins();
        GameScenes.Frame();

        Restart();

        Assert.Equal(coins, GameData.Instance.getCoins());
        Assert.Equal(1000, GameData.Instance.getPlayerXp());
        Assert.Equal("Hunter", GameData.Instance.getPlayerName());
        Assert.Equal(120, Application.targetFrameRate);
        Assert.Equal(coins.ToString(), TopNaviBar.inst.coin.text);
    }

    [Theory]
    [InlineData("not a profile", "loadFailed True")]
    [InlineData("", "loadPlayerData True saveSize 0")]
    public void AnUnreadableSaveStartsANewProfile(string json, string logged)
    {
        // A non-empty case is packed as a proper save whose content is not a profile, while the
        // empty case stores six raw bytes that Encode did not produce. Each case must boot to a
        // level 1 profile with no sessions, log the given line and throw nothing.
        PlayerPrefs.SetString("profile", json.Length > 0 ? PackedProfile(Encoding.UTF8.GetBytes(json)) : Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6 }));

        StartToMainMenu();

        Assert.Equal(1, GameData.Instance.getPlayerLevel());
        Assert.Equal(0, GameData.Instance.Player.sessionCount);
        Assert.Contains(Debug.Messages, m => m.message == logged);
        Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
    }

    [Fact]
    public void ASaveWithoutTheCipherStillLoads()
    {
        StartToMainMenu();
        // Adding the difference makes the balance exactly 1234, whatever the new profile started
        // with.
        GameData.Instance.addCoins(1234 - GameData.Instance.getCoins(), "test");
        string plain = PackedProfile(GameData.Instance.Player.convertToJsonBytes());
        EngineLoop.Reset();
        PlayerPrefs.SetString("profile", plain);
        PlayerPrefs.Save();
        // The server holds no copy, so the local save is what loads.
        GameServer.Reset();

        Restart();

        Assert.Equal(1234, GameData.Instance.getCoins());
        Assert.Equal(1, GameData.Instance.Player.sessionCount);
    }

    [Fact]
    public void AProfileStringThatDoesNotDecodeKeepsThePlayedProfile()
    {
        StartToMainMenu();
        GameData.Instance.addCoins(300, "test");
        int coins = GameData.Instance.getCoins();

        // These bytes do not decode to a profile, so the played profile, with its extra 300 coins,
        // must stay as it is.
        GameData.Instance.setPlayerDataFromBase64(Convert.ToBase64String(new byte[] { 0x89, 0x78, 9, 0, 0, 5, 1 }));

        Assert.Equal(coins, GameData.Instance.getCoins());
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(5, 1)]
    [InlineData(3000, 3)]
    [InlineData(3000, 251)]
    public void PackedBytesUnpackToTheSameBytes(int length, int period)
    {
        // Each byte is i * 7919 % period, so the data repeats with that period. With period 3 this
        // gives 0, 2, 1 and then repeats; period 1 gives all zeros, and lengths 0 and 5 cover
        // empty and short input.
        byte[] data = Enumerable.Range(0, length).Select(i => (byte)(i * 7919 % period)).ToArray();

        int size = LZPacker.Encode(data, data.Length, out byte[] packed);
        int unpackedSize = LZPacker.Decode(packed, size, out byte[] unpacked);

        Assert.Equal(length, unpackedSize);
        Assert.Equal(data, unpacked);
        // Long input with a short period must pack to under a quarter of its length, so 3000 bytes
        // with period 3 must fit in fewer than 750.
        if (length > 100 && period < 10) Assert.True(size < length / 4, "repeats packed: " + size);
    }

    [Theory]
    [InlineData(new byte[] { 0x89, 0x79, 3, 0, 0, 2, 65, 66, 67 })]
    [InlineData(new byte[] { 0x89, 0x78, 3, 0, 0, 2, 65, 66 })]
    [InlineData(new byte[] { 0x89, 0x78, 3, 0, 0, 0x81, 0x01 })]
    [InlineData(new byte[] { 0x89, 0x78, 2, 0, 0, 2, 65, 66, 67 })]
    public void MalformedPackedBytesUnpackToNothing(byte[] packed)
    {
        // Decode reports rejection by returning 0 and an empty output array, not by throwing.
        Assert.Equal(0, LZPacker.Decode(packed, packed.Length, out byte[] unpacked));
        Assert.Empty(unpacked);
    }
}
