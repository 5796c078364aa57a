/*
 * Checks the game's rules: upgrade values and prices at every level, paying with cash, resolving
 * cloud conflicts, which hazards end a run or give way to the rocket and the laser, a crash in
 * slow motion, and ad results. It uses GameTest's fresh start and command helpers, and most cases
 * are theories that run one scenario for each hazard, pair of saves or ad result.
 */
using System.Linq;
using System.Text;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void PowerUpDescGivesEachLevelItsValuesAndPricesWithMaxAtTheTop()
    {
        // Prices exist for levels 0 to 3 only, while the value tables have a fifth entry for the
        // top level. For example, at level 2 the rocket lasts 6 s with a 500 boost, the magnet
        // lasts 7 s with radius 35, the gun has 3 ammo, and each upgrade costs 10000 coins or 50
        // cash.
        int[] money = { 1000, 5000, 10000, 15000 }, cash = { 20, 40, 50, 60 };
        int[] durationR = { 4, 5, 6, 7, 8 }, boost = { 200, 400, 500, 700, 800 }, durationM = { 5, 6, 7, 8, 10 }, radius = { 25, 30, 35, 40, 45 };
        string[] tabs = { "RocketTab", "MagnetTab", "GunTab" };
        PowerUpDesc desc = Object.FindObjectOfType<PowerUpDesc>();
        for (int level = 0; level <= 4; level++)
        {
            // All three power-ups are set to the same level, and the three update calls refresh
            // the static values and tab texts compared below; the Radius object's x scale must
            // equal the radius.
            GameData.instance.rocket = GameData.instance.magnet = GameData.instance.gun = level;
            desc.updateRValues();
            desc.updateMValues();
            desc.updateGValues();
            Assert.Equal((durationR[level], boost[level], durationM[level], radius[level], level + 1),
                (PowerUpDesc.durationR, PowerUpDesc.speedBoost, PowerUpDesc.durationM, PowerUpDesc.radius, PowerUpDesc.ammo));
            Assert.Equal(radius[level], Find("Radius").transform.localScale.x);
            if (level < 4)
                Assert.All(tabs, tab => Assert.Equal((money[level] + "", cash[level] + "", "Upgrade"),
                    (Child(tab, "Price").text, Child(tab, "CashPrice").text, Child(tab, tab.Replace("Tab", "Upgrade")).text)));
        }
        // After level 4, each tab reads MAX, hides both prices and deactivates every button inside
        // it.
        Assert.All(tabs, tab =>
        {
            Assert.Equal("MAX", Child(tab, tab.Replace("Tab", "Upgrade")).text);
            Assert.False(Child(tab, "Price").enabled || Child(tab, "CashPrice").enabled);
            Assert.All(Find(tab).GetComponentsInChildren<UnityEngine.UI.Button>(), b => Assert.False(b.gameObject.activeSelf));
        });
    }

    [Fact]
    public void ShopPaysWithCashWithoutTouchingTheCoins()
    {
        // Cash pays for gun level 1: 25 - 20 = 5, and the coins stay at 5000. Level 2 costs 40,
        // more than the 5 left, so that upgrade is refused.
        GameData.instance.coin = 5000;
        GameData.instance.cash = 25;
        Restart();
        Run("click Shop\nclick TabGun\nclick CashUpgrade");
        Assert.Equal((1, 5, 5000), (GameData.instance.gun, GameData.instance.cash, GameData.instance.coin));
        Assert.Equal("5", Text("ShopCash"));
        Run("click CashUpgrade");
        Assert.True(Active("ErrorPanel"));
        Assert.Equal(1, GameData.instance.gun);
    }

    /// <summary>
    /// original is the cloud copy and unmerged is the conflicting one. A missing side never wins;
    /// otherwise the save with the higher high score is kept, whichever side holds it.
    /// </summary>
    [Theory]
    [InlineData(null, "{\"highscore\":5}", 5)]
    [InlineData("{\"highscore\":5}", null, 5)]
    [InlineData("{\"highscore\":5}", "{\"highscore\":9}", 9)]
    [InlineData("{\"highscore\":9}", "{\"highscore\":5}", 9)]
    public void ACloudConflictKeepsTheSaveWithTheHigherHighScore(string original, string unmerged, int highscore)
    {
        var cloud = PlayGamesPlatform.Instance.SavedGame;
        if (original != null)
            cloud.saves["gameData"] = Encoding.ASCII.GetBytes(original);
        // A null unmerged value still adds the key, holding null.
        cloud.unmerged["gameData"] = unmerged == null ? null : Encoding.ASCII.GetBytes(unmerged);
        PlayGamesPlatform.Instance.SignOut();
        GoogleServices.signInFlag = true;
        SceneManager.LoadScene("Game");
        Run("frames 1");
        Assert.Equal(highscore, GameData.instance.highscore);
    }

    [Theory]
    [InlineData("monster")]
    [InlineData("lava")]
    [InlineData("acid")]
    public void MonstersLavaAndAcidEndTheRun(string hazard)
    {
        Run($"click Play\nput {hazard} 0 10\nframes 60");
        Assert.True(Player.collisionFlag && Active("GameOverPanel"));
        // Only the monster's Animator is checked, and it must be in the Attack state.
        if (hazard == "monster")
            Assert.Equal("Attack", Copy("monster").GetComponent<Animator>().state);
    }

    [Theory]
    [InlineData("lava")]
    [InlineData("acid")]
    public void TheRocketCrossesLavaAndAcid(string hazard)
    {
        Run($"click Play\nframes 10\nput rocket 0 5\nframes 20\nput {hazard} 0 30\nframes 60");
        Assert.False(Player.collisionFlag);
    }

    [Theory]
    [InlineData("obstacle")]
    [InlineData("monster")]
    public void TheLaserHitsObstaclesAndDamagesMonsters(string thing)
    {
        Run($"click Play\nframes 10\nput {thing} 0 40\nclick Scope\nclick Shoot\ntap");
        Assert.Contains(Engine.objects, o => o.name == "LaserEffect" && o.activeSelf);
        // The null-conditional gives null for the obstacle, which has no Animator, while a monster
        // that is hit must be in the Damage state.
        Assert.Equal(thing == "monster" ? "Damage" : null, Copy(thing).GetComponent<Animator>()?.state);
    }

    [Fact]
    public void ACrashInSlowMotionResetsTheTime()
    {
        // The obstacle at z = 1.1 is hit while the scope has slowed time; the crash must restore a
        // time scale of 1 and leave first person.
        Run("click Play\nput obstacle 0 1.1\nclick Scope\nframes 60");
        Assert.True(Player.collisionFlag);
        Assert.Equal(1, Time.timeScale);
        Assert.False(CamControls.firstPersonFlag || Active("ScopeView"));
    }

    [Theory]
    [InlineData(ShowResult.Skipped)]
    [InlineData(ShowResult.Failed)]
    public void ASkippedOrFailedAdGivesNoCash(ShowResult result)
    {
        // Only a Finished ad pays out; Skipped and Failed leave cash at 0.
        Advertisement.result = result;
        Run("click Shop\nclick Ad");
        Assert.Equal(0, GameData.instance.cash);
    }
}
