using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The cloud-save jobs from the Menu scene builder: login from the Settings buttons and the splash
// screen's (upload when the cloud has none, the conflict window when it differs), the upload of each
// save while logged in, login again at launch with a stored token, logout, and the error window when
// the sign-in or the store fails.
public class CloudSaveTests : EngineTest
{
    static Dictionary<string, string> CloudSave()
    {
        return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PlayFab.PathOf("local-user")));
    }

    static void Press(params string[] buttons)
    {
        foreach (string button in buttons)
        {
            Program.Execute("press " + button);
            Program.Execute("wait 1");
        }
    }

    static void LoginFromSettingsTab()
    {
        Press("BaseScreen.OnTabBtn 4", "SettingsContent.OnCloudSaveLoginBtn", "CloudSaveLogin.OnFacebookBtn");
    }

    [Fact]
    public void LoginWithNoCloudSaveUploadsALaunchLogsInAgainAndLogoutShowsTheLoginButton()
    {
        Play.ToMenu(DataPath, returning: true);
        LoginFromSettingsTab();
        // A mission played while logged in is saved to the cloud too: the relaunch finds no conflict.
        Player.Instance.IncreaseDay(true);
        Program.Execute("wait 1");
        SettingsContent settings = Object.FindObjectOfType<SettingsContent>();
        Assert.Equal(PlayerPrefs.GetInt("softCurrency").ToString(), CloudSave()["softCurrency"]);
        Assert.True(settings.CloudSaveLogoutBtn.gameObject.activeSelf && !settings.CloudSaveLoginBtn.gameObject.activeSelf);

        // The stored token opens the splash screen, whose login moves the returning player on.
        Program.Execute("quit");
        Play.ToMenu(DataPath);
        Assert.IsType<BaseScreen>(UISystem.Instance.CurScreen);

        Press("BaseScreen.OnTabBtn 4", "SettingsContent.OnCloudSaveLogoutBtn", "CloudSaveLogout.OnLogoutBtn");
        settings = Object.FindObjectOfType<SettingsContent>();
        Assert.True(settings.CloudSaveLoginBtn.gameObject.activeSelf && !settings.CloudSaveLogoutBtn.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LoginWithADifferentCloudSaveOpensTheConflictAndEachChoiceGivesItsSave(bool useCloud)
    {
        Play.ToMenu(DataPath, returning: true);
        Player.Instance.ChallengeAddKill(3, 0);
        Player.Instance.Save();
        LoginFromSettingsTab();
        // Another device (data folder): a new player, not logged in.
        Program.Execute("quit");
        Play.ToMenu(DataPath + "2");

        Press("SplashScreen.CloudSaveBtn", "CloudSaveLogin.OnFacebookBtn");
        Assert.True(Object.FindObjectOfType<CloudSaveConflict>().Visible);
        // Until the choice the login is unsettled: a save leaves the cloud as it was and no token is stored.
        Player.Instance.Save();
        Assert.Equal(("1", false), (CloudSave()["day"], PlayerPrefs.HasKey("facebookToken")));
        if (useCloud) Press("CloudSaveConflict.OnUseCloudSave");
        else Press("CloudSaveConflict.OnUseLocalSave", "CloudSaveError.OnOkBtn");

        Assert.Equal((useCloud ? 1 : 0, useCloud ? 3 : 0), (Player.Instance.Day, Player.Instance.GeneralChallengeCounts[0]));
        Assert.Equal(useCloud ? "1" : "0", CloudSave()["day"]);
        Assert.Equal(useCloud, UISystem.Instance.CurScreen is BaseScreen);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AFailingSignInOrStoreOpensTheErrorWindow(bool signIn)
    {
        Play.ToMenu(DataPath);
        if (signIn) FacebookLogin.Fail = true;
        else PlayFab.Fail = true;
        Press("SplashScreen.SettingsBtn", "SettingsScreen.OnCloudSaveLoginBtn", "CloudSaveLogin.OnFacebookBtn");
        CloudSaveUI ui = Object.FindObjectOfType<CloudSaveUI>();
        Assert.True(ui.ErrorWindow.Visible && ui.ErrorWindow.ButtonGroups[0].activeSelf);

        Press("CloudSaveError.OnOkBtn");
        Assert.False(ui.LoginWindow.Visible || File.Exists(PlayFab.PathOf("local-user")));
        Assert.False(Object.FindObjectOfType<SettingsScreen>().CloudSaveLogoutBtn.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
}
