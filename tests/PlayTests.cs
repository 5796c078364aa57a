/*
 * Drives the game through text commands and checks what the player sees and what gets saved.
 * GameTest's constructor clears the static and stored values the game reads, installs
 * Program.Build as the scene builder and loads the scene, so each test begins at the start menu.
 * Tests then pass command lines to Program.Run through Run and read objects back from
 * Engine.objects with the lookup helpers. Restart saves through GoogleServices before it reloads,
 * so a test can seed GameData, restart, and watch the values get loaded, shown and written back.
 */
using System.Linq;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from the example's scene, fresh: empty PlayerPrefs, a new GameData, signed out of the services
public abstract class GameTest
{
    /// <summary>
    /// Static values such as GameData.instance, the camera and missile flags and the time scale
    /// survive from one test to the next, so each one is reset here; Restart must come last because
    /// loading the scene reads them.
    /// </summary>
    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        GameData.instance = new GameData();
        GoogleServices.signInFlag = true;
        PlayerControls.missleFlag = CamControls.firstPersonFlag = false;
        Social.localUser.authenticated = Application.quit = false;
        Social.leaderboards.Clear();
        // A new SavedGameClient drops any cloud saves and unmerged conflicts left by earlier
        // tests.
        PlayGamesPlatform.Instance.SavedGame = new SavedGameClient();
        // Ads report Finished unless a test sets another result before it clicks Ad.
        Advertisement.result = ShowResult.Finished;
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
        // LoadScene builds its objects through Program.Build, so each reload produces a new copy
        // of the game.
        SceneManager.builder = Program.Build;
        Restart();
    }

    // saves and reloads the scene, as the game does after a run
    protected static void Restart()
    {
        // The null-conditional skips saving until a scene has created a GoogleServices instance.
        // Saving first means values a test writes into GameData.instance are stored and then
        // loaded back by the new scene.
        GoogleServices.instance?.saveData();
        SceneManager.LoadScene("Game");
        // One frame lets the new scene's objects start before any assertion runs.
        Run("frames 1");
    }

    /// <summary>
    /// Each command separated by a newline goes to Program.Run. An empty reply means it ran; any
    /// other text fails the test and appears in the assertion's difference.
    /// </summary>
    protected static void Run(string commands)
    {
        foreach (string line in commands.Split('\n'))
            Assert.Equal("", Program.Run(line));
    }

    /// <summary>
    /// Uses Last rather than First, so when names repeat the object listed most recently is chosen;
    /// it throws when nothing matches.
    /// </summary>
    protected static GameObject Find(string name) => Engine.objects.Last(o => o.name == name);
    /// <summary>
    /// Unlike Find, this checks every object with the name and counts one only if it and all its
    /// parents are active.
    /// </summary>
    protected static bool Active(string name) => Engine.objects.Any(o => o.name == name && o.activeInHierarchy);
    protected static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;
    protected static TextMeshProUGUI Child(string tab, string name) => Find(tab).GetComponentsInChildren<TextMeshProUGUI>().First(t => t.gameObject.name == name);
    protected static PlayerControls Player => Object.FindObjectOfType<PlayerControls>();
    /// <summary>
    /// Returns the first active object with the tag, or null, which Any turns into true or false.
    /// </summary>
    protected static GameObject Copy(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    protected static bool Any(string tag) => Copy(tag) != null;
    /// <summary>
    /// The JSON stored under the gameData key; tests search it for fragments such as "coin":2
    /// instead of parsing it.
    /// </summary>
    protected static string Saved => PlayerPrefs.GetString("gameData");
}

public class PlayTests : GameTest
{
    [Fact]
    public void PlayStartsARunWithTheTutorialOnTheFirstRunOnly()
    {
        // The first run shows the Learn1 tutorial, which is gone 425 frames later; after a save
        // and reload it does not appear again, so whether it shows depends on saved progress.
        Run("click Play\nframes 1");
        Assert.True(Active("ScorePanel") && Active("MoneyPanel") && Active("ScopePanel") && !Active("StartPanel"));
        Assert.True(Active("Learn1"));
        Run("frames 425");
        Assert.False(Active("Learn1"));
        Restart();
        Run("click Play\nframes 1");
        Assert.False(Active("Learn1"));
    }

    [Fact]
    public void TheRunnerMovesForwardAndSteersUntilItLeavesTheTrack()
    {
        Run("click Play\nframes 60");
        Vector3 p = Player.transform.position;
        Assert.True(p.z > 5 && p.x == 0 && Player.forwardSpeed > 1000);
        // The sky dome follows the player's z exactly, and its texture is scrolled sideways.
        Assert.Equal(p.z, Find("SkyDome").transform.position.z);
        Assert.NotEqual(0, Find("SkyDome").GetComponent<Renderer>().material.mainTextureOffset.x);
        Run("key d 30");
        float x = Player.transform.position.x;
        Assert.True(x > 0.5f);
        // Tilting left must take back more than one unit of the rightward move made with the d
        // key.
        Run("tilt -0.2 12");
        Assert.True(Player.transform.position.x < x - 1);
        // Steering right long enough drives the player off the track; it falls below y = -1 and
        // the run ends.
        Run("key d 150\nframes 90");
        Assert.True(Player.transform.position.y < -1);
        Assert.True(Player.collisionFlag && Active("GameOverPanel"));
    }

    [Fact]
    public void TheNextTrackSetIsPlacedAheadAndPassedOnesAreDestroyed()
    {
        // After 400 frames, with the player past z = 100, only the track set at z = 100 is still
        // active, and the obstacle placed at z = 10 is gone along with the passed set.
        Run("click Play\nput obstacle 5 10\nframes 400");
        Assert.True(Player.transform.position.z > 100);
        Assert.Equal(new[] { 100f }, Engine.objects.Where(o => o.name.StartsWith("TrackSet") && o.activeSelf).Select(o => o.transform.position.z));
        Assert.False(Any("obstacle"));
    }

    [Fact]
    public void ScoreIsAThirdOfTheDistanceAndANewHighScoreIsSavedAndReported()
    {
        Run("click Play\nframes 120");
        // For example, a player at z = 450 gives a score of "150". That same text must appear on
        // both panels, become the high score, reach the local save and be posted to the
        // leaderboard.
        string score = (Player.transform.position.z / 3).ToString("0");
        Assert.Equal((score, score), (Text("Score"), Text("GameOverScore")));
        Assert.Equal(int.Parse(score), GameData.instance.highscore);
        Assert.Contains($"\"highscore\":{score}", Saved);
        Assert.Equal(int.Parse(score), Social.leaderboards["YOUR_LEADERBOARD_ID"]);
    }

    [Fact]
    public void CoinsCountInTheRunAndGoIntoTheWallet()
    {
        Run("click Play\nput coin 0 10\nput coin 0 12\nframes 60");
        Assert.Equal("2", Text("RunMoney"));
        Assert.False(Any("coin"));
        // The run's coins reach GameData.coin only after a crash ends the run: 0 + 2 = 2.
        Run("put obstacle 0 5\nframes 30");
        Assert.Equal(2, GameData.instance.coin);
        Assert.Contains("\"coin\":2", Saved);
    }

    [Fact]
    public void AnObstacleEndsTheRunAndTheSceneReloadsWithTheWalletKept()
    {
        // Restart saves the seeded wallet of 5 and loads it. The one coin picked up before the
        // crash makes 6 after the scene reloads on its own.
        GameData.instance.coin = 5;
        Restart();
        Run("click Play\nput coin 0 5\nput obstacle 0 10\nframes 60");
        Assert.True(Player.collisionFlag && Active("GameOverPanel") && !Active("MoneyPanel"));
        GameManager before = Object.FindObjectOfType<GameManager>();
        // The extra 120 frames let the game reload the scene itself; the old GameManager then
        // compares equal to null because it was destroyed.
        Run("frames 120");
        Assert.True(before == null && Active("StartPanel") && !Active("GameOverPanel"));
        Assert.Equal(("6", 6), (Text("MoneyText"), GameData.instance.coin));
    }

    [Fact]
    public void TheRocketSpeedsUpAndProtectsForItsDuration()
    {
        // The speed is recorded before the rocket so the test can check that it comes back once
        // the boost ends.
        Run("click Play\nframes 10");
        float speed = Player.forwardSpeed;
        Run("put rocket 0 5\nframes 20");
        Material skin = Player.GetComponent<Renderer>().material;
        Assert.True(Player.rocketFlag && Active("Propeller") && Active("RocketStatus"));
        // While boosted, the speed is 3200 and the skin turns blue (red 0, blue 1); an obstacle
        // and lava passed during that time do not end the run.
        Assert.Equal(3200, Player.forwardSpeed);
        Assert.Equal((0, 1), (skin.color.r, skin.color.b));
        Run("put obstacle 0 30\nput lava 0 60\nframes 60");
        Assert.False(Player.collisionFlag);
        // Partway through the boost the Progress fill must be between 0.2 and 0.8.
        float fill = Find("Progress").GetComponent<Image>().fillAmount;
        Assert.True(fill > 0.2f && fill < 0.8f);
        // After 180 more frames the rocket has run out, and both speed and colour are back to what
        // they were.
        Run("frames 180");
        Assert.False(Player.rocketFlag || Active("RocketStatus"));
        Assert.Equal((speed, 1, 0), (Player.forwardSpeed, skin.color.r, skin.color.b));
    }

    [Fact]
    public void TheMagnetPullsCoinsAtTheSideIntoThePlayer()
    {
        // A coin six units to the side is missed without the magnet and collected with it.
        Run("click Play\nframes 10\nput coin 6 25\nframes 90");
        Assert.Equal("0", Text("RunMoney"));
        Run("put magnet 0 5\nput coin 6 20\nframes 120");
        Assert.True(Player.magnetFlag);
        Assert.Equal("1", Text("RunMoney"));
    }

    [Fact]
    public void TheGunFiresAMissilePerAmmoOfItsLevel()
    {
        // Gun level 1 gives 2 ammo (level + 1, as RuleTests checks). Each of the two tapped shots
        // removes its obstacle and leaves an explosion; gunFlag reads false after the first shot
        // and true after the second. The third obstacle is not removed and ends the run.
        GameData.instance.gun = 1;
        Restart();
        Run("click Play\nframes 10\nput gun 0 5\nframes 20");
        Assert.True(Active("Guns") && Active("Learn2"));
        for (int ammo = 2; ammo > 0; ammo--)
        {
            Run("put obstacle 0 30\ntap\nframes 60");
            Assert.False(Any("obstacle") || Player.collisionFlag);
            Assert.Contains(Engine.objects, o => o.name == "Explosion" && o.activeSelf);
            Assert.Equal(ammo == 1, Player.animGun.bools["gunFlag"]);
        }
        Run("put obstacle 0 30\ntap\nframes 150");
        Assert.True(Player.collisionFlag);
    }

    [Fact]
    public void TheScopeSlowsTimeAndTheLaserOpensAGate()
    {
        // The scope slows time below 0.052 and moves the camera to the player's eye, 0.6 ahead on
        // z, which matches CamControls.eyeOffset.
        Run("click Play\nframes 10\nput gate 0 60\nclick Scope");
        Assert.True(Time.timeScale < 0.052f);
        Assert.Equal(Player.transform.position.z + 0.6f, Find("Main Camera").transform.position.z, 3);
        Assert.True(Active("ScopeView") && !Active("Scope"));
        // The laser moves the gate's Door to y = -15, so the player gets past z = 70 without a
        // collision, and both normal time and the third-person camera return.
        Run("click Shoot\ntap\nframes 600");
        Assert.Equal(-15, Find("Door").transform.position.y);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Player.transform.position.z > 70 && !Player.collisionFlag);
        Assert.True(Find("Main Camera").transform.position.z < Player.transform.position.z && Active("Scope"));
    }

    [Fact]
    public void ShopUpgradesAPowerUpWithCoinsAndRefusesWhenShort()
    {
        // 1000 coins pay exactly for rocket level 1, leaving 0, and the duration goes from 4s to
        // 5s. The next level costs 5000, so the second click only opens the error panel.
        GameData.instance.coin = 1000;
        Restart();
        Run("click Shop\nclick TabRocket");
        Assert.True(Active("RocketTab") && !Active("SkinTab") && !Active("StartPanel"));
        Assert.Contains("Duration: 4s", Text("RocketDesc"));
        Run("click MoneyUpgrade");
        Assert.Equal((1, 0, "0"), (GameData.instance.rocket, GameData.instance.coin, Text("ShopMoney")));
        Assert.Equal("5000", Child("RocketTab", "Price").text);
        Assert.Contains("Duration: 5s", Text("RocketDesc"));
        Assert.Contains("\"rocket\":1", Saved);
        Run("click MoneyUpgrade");
        Assert.True(Active("ErrorPanel"));
        Assert.Equal(1, GameData.instance.rocket);
        Run("click CloseError\nclick CloseShop");
        Assert.True(Active("StartPanel") && !Active("ShopPanel") && !Active("ErrorPanel"));
    }

    [Fact]
    public void SkinsAreBoughtSelectedAndKept()
    {
        // 5000 coins buy skin 1 and leave 0, while Buy2 is refused even with 5000. Selecting skin
        // 1 sets cubeSkin to 1 and gives the player the cube02 mesh and cube02T texture, and both
        // survive a restart.
        GameData.instance.coin = 5000;
        Restart();
        Run("click Shop\nclick Buy2");
        Assert.True(Active("ErrorPanel"));
        Run("click CloseError\nclick Buy1");
        Assert.Equal((0, 1), (GameData.instance.coin, GameData.instance.cube01));
        Assert.True(Active("Select1") && !Active("Buy1"));
        Run("click Select1");
        Assert.Equal(1, GameData.instance.cubeSkin);
        Assert.Equal("cube02", Player.GetComponent<MeshFilter>().mesh.name);
        Assert.Equal("cube02T", Player.GetComponent<Renderer>().material.mainTexture.name);
        // Dragging turns the preview away from facing +z, and Reset turns it back.
        Run("drag 1 0");
        Assert.NotEqual(0, Find("Preview").transform.forward.x, 3);
        Run("click Reset");
        Assert.Equal(1, Find("Preview").transform.forward.z, 3);
        Restart();
        Run("click Shop");
        Assert.True(Active("Select1") && !Active("Buy1") && !Active("Select2"));
        Assert.Equal("cube02", Player.GetComponent<MeshFilter>().mesh.name);
    }

    [Fact]
    public void CashComesFromPurchasesAndAWatchedAd()
    {
        Run("click Shop\nclick Buy1");
        Run("click Cash");
        Assert.True(Active("IAPPanel") && !Active("ErrorPanel"));
        Run("click CloseIAP");
        Assert.False(Active("IAPPanel"));
        // The three purchases add 30 + 60 + 150, and one finished ad adds 3, for 243 in total.
        GameManager gm = Object.FindObjectOfType<GameManager>();
        gm.onCash30Success();
        gm.onCash60Success();
        gm.onCash150Success();
        Run("click Ad");
        Assert.Equal((243, "243"), (GameData.instance.cash, Text("ShopCash")));
        Assert.Contains("\"cash\":243", Saved);
    }

    [Fact]
    public void TheLocalSaveAndThenTheCloudSaveAreLoaded()
    {
        // A local save is loaded when the scene starts. After signing in again, a cloud save
        // overrides it and is written to PlayerPrefs; a later save goes back to the cloud with the
        // ad's 3 cash added.
        PlayerPrefs.SetString("gameData", "{\"coin\":42}");
        SceneManager.LoadScene("Game");
        Run("frames 1");
        Assert.Equal((42, "42"), (GameData.instance.coin, Text("MoneyText")));
        PlayGamesPlatform.Instance.SavedGame.saves["gameData"] = Encoding.ASCII.GetBytes("{\"coin\":77}");
        PlayGamesPlatform.Instance.SignOut();
        GoogleServices.signInFlag = true;
        SceneManager.LoadScene("Game");
        Run("frames 1");
        Assert.Equal((77, "77"), (GameData.instance.coin, Text("MoneyText")));
        Assert.Contains("\"coin\":77", Saved);
        SceneManager.LoadScene("Game");
        Run("frames 1\nclick Shop\nclick Ad");
        Assert.Contains("\"coin\":77,\"cash\":3", Encoding.ASCII.GetString(PlayGamesPlatform.Instance.SavedGame.saves["gameData"]));
    }

    [Fact]
    public void GooglePlaySignsInAtTheStartAndOutOnExit()
    {
        // A new scene starts signed in. Exit quits and signs out, and Leaderboard signs in again.
        Assert.True(Social.localUser.authenticated);
        Run("click Exit");
        Assert.True(Application.quit);
        Assert.False(Social.localUser.authenticated);
        Run("click Leaderboard");
        Assert.True(Social.localUser.authenticated);
    }

    [Fact]
    public void SettingsShowTheStoredVolume()
    {
        Run("click Settings");
        Assert.True(Active("SettingsPanel") && !Active("StartPanel"));
        // With nothing stored, the slider and the volume key both read 1; a stored 0.4 shows on
        // the slider after a reload.
        Assert.Equal((1f, 1f), (Find("Volume").GetComponent<Slider>().value, PlayerPrefs.GetFloat("volume")));
        Run("click CloseSettings");
        Assert.True(Active("StartPanel") && !Active("SettingsPanel"));
        PlayerPrefs.SetFloat("volume", 0.4f);
        Restart();
        Assert.Equal(0.4f, Find("Volume").GetComponent<Slider>().value);
    }

    [Fact]
    public void TheLoadingSliderMovesEachFrame()
    {
        Slider loader = Find("Loading").GetComponent<Slider>();
        float before = loader.value;
        Run("frames 1");
        Assert.True(loader.value > before);
    }
}
