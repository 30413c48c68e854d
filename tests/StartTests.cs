using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start: the launch to the menu (through the OBB fetch and the intro when the OBB is missing), and a
// first mission played, won, and back in the menu.
public class StartTests : EngineTest
{
    [Fact]
    public void LaunchShowsTheSplashScreenToANewPlayerAndTheBaseScreenToAReturningOne()
    {
        // The first launch with the OBB missing: fetched, then the intro, then the menu.
        Program.Start(DataPath, "--obb missing");
        Program.Execute("wait 1.5");
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Program.Execute("wait 1");
        Assert.Equal(1, GooglePlayObbDownloadManager.FetchCount);
        Assert.IsType<SplashScreen>(UISystem.Instance.CurScreen);

        Play.ToMenu(DataPath, returning: true);
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        Assert.Empty(Engine.Exceptions);

        // The downloader gone when asked again with no scene given: its error shows on the launch's scene.
        Program.Start(DataPath, "--obb fails");
        Program.Execute("wait 1");
        GooglePlayObbDownloadManager.DownloaderAvailable = false;
        InitScene init = UnityEngine.Object.FindObjectOfType<InitScene>();
        Assert.False(init.OBBDownloader.InitDownloader(null));
        Assert.Equal("Downloader not available!", init.ErrorWindow.ErrorMessage.text);
    }

    [Fact]
    public void FirstMissionIsWonAndItsRewardsAreSavedBackInTheMenu()
    {
        Play.ToMenu(DataPath);
        int softCurrency = Player.Instance.SoftCurrency;
        float xp = Player.Instance.CurXP;
        Program.Execute("press SplashScreen.PlayBtn");
        Program.Execute("press SplashScreen.ConfirmFirstTime");
        Program.Execute("wait 1");
        Assert.True(EnemyManager.Enemies2DPlanned > 0);
        Assert.True(Player.Instance.CurWeapon.gameObject.activeSelf);

        Play.WinMission();
        Assert.True(GameManager.Instance.IsLevelCompleted);
        // The debriefing counts up; its level bar ends at the round's 25 XP of the 200 to level 2.
        Program.Execute("wait 8");
        Assert.Equal(0.125f, ((DebriefingScreen)UISystem.Instance.CurScreen).NextLevelBar.GetValues(), 4);
        Program.Execute("press DebriefingScreen.OnContinueBtn");
        Program.Execute("wait 2");

        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);
        Assert.Equal(EnemyManager.Enemies2DPlanned, EnemyManager.Enemies2DDied);
        Assert.Equal(1, PlayerPrefs.GetInt("day"));
        Assert.StartsWith("1,", PlayerPrefs.GetString("areaLevels"));
        Assert.True(PlayerPrefs.GetInt("softCurrency") > softCurrency && PlayerPrefs.GetFloat("curXP") > xp);
        Assert.Empty(Engine.Exceptions);
    }
}
