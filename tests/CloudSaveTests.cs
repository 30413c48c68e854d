using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The jobs: cloud-save login from Settings (upload when the cloud has no save, a conflict window when it
// differs), logout, and the error window when the sign-in or the store fails.
public class CloudSaveTests : EngineTest
{
    CloudSaveUI ui;
    SettingsScreen settings;
    readonly List<bool> finalized = new List<bool>();

    public CloudSaveTests()
    {
        Scenes.Register("CloudSaveTest", 90, () =>
        {
            Resources.Load<ProgressionBalance>("ProgressionBalance");
            new GameObject("Audio").AddComponent<AudioManager>().enabled = false;
            new GameObject("Tutorial").AddComponent<TutorialSystem>();
            new GameObject("Settings").AddComponent<Settings>();
            ui = new GameObject("CloudSaveUI").AddComponent<CloudSaveUI>();
            ui.LoginWindow = Window<CloudSaveLogin>();
            ui.PromptWindow = Window<CloudSaveLogin>();
            ui.ErrorWindow = Window<CloudSaveError>();
            ui.ConflictWindow = Window<CloudSaveConflict>();
            ui.ConflictWindow.ConfirmationWindow = Window<CloudSaveError>();
            ui.LoadingWindow = Window<CloudSaveLoading>();
            ui.LogoutWindow = Window<CloudSaveLogout>();
            settings = new GameObject("SettingsScreen").AddComponent<SettingsScreen>();
        });
        SceneManager.LoadScene("CloudSaveTest");
        Engine.Step();
    }

    static T Window<T>() where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.AddComponent<CanvasGroup>();
        return go.AddComponent<T>();
    }

    void Login()
    {
        ui.ShowLoginWindow(finalized.Add);
        Engine.Run(0.5f);
        ui.LoginWindow.OnFacebookBtn();
        Engine.Run(0.5f);
    }

    Dictionary<string, string> CloudSave()
    {
        string path = PlayFab.PathOf(PlayerPrefs.GetString("facebookToken"));
        return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : null;
    }

    [Fact]
    public void LoginWithNoCloudSaveUploadsTheLocalOneAndLogoutShowsTheLoginButtonAgain()
    {
        Player.Instance.GetReward(100, 0, 0, AdManager.RewardedPlacement.Mission);
        Player.Instance.Save();
        settings.OnCloudSaveLoginBtn();
        Engine.Run(0.5f);
        ui.LoginWindow.OnFacebookBtn();
        Engine.Run(0.5f);

        Assert.Equal(Player.Instance.SoftCurrency.ToString(), CloudSave()["softCurrency"]);
        Assert.False(ui.LoginWindow.Visible);
        Assert.False(settings.CloudSaveLoginBtn.gameObject.activeSelf);
        Assert.True(settings.CloudSaveLogoutBtn.gameObject.activeSelf);

        settings.OnCloudSaveLogoutBtn();
        Engine.Run(0.5f);
        ui.LogoutWindow.OnLogoutBtn();
        Assert.False(PlayerPrefs.HasKey("facebookToken"));
        Assert.True(settings.CloudSaveLoginBtn.gameObject.activeSelf);
        Assert.False(settings.CloudSaveLogoutBtn.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LoginWithADifferentCloudSaveOpensTheConflictAndEachChoiceGivesItsSave(bool useCloud)
    {
        Player.Instance.Save();
        Login();
        int cloudCoins = Player.Instance.SoftCurrency;
        Player.Instance.GetReward(100, 0, 0, AdManager.RewardedPlacement.Mission);
        Player.Instance.Save();
        finalized.Clear();

        Login();
        Assert.True(ui.ConflictWindow.Visible);
        if (useCloud)
            ui.ConflictWindow.OnUseCloudSave();
        else
        {
            ui.ConflictWindow.OnUseLocalSave();
            Engine.Run(0.5f);
            ui.ConflictWindow.ConfirmationWindow.OnOkBtn();
        }
        Engine.Run(0.5f);

        int expected = useCloud ? cloudCoins : cloudCoins + 100;
        Assert.Equal(expected, Player.Instance.SoftCurrency);
        Assert.Equal(expected.ToString(), CloudSave()["softCurrency"]);
        Assert.Equal(new[] { useCloud }, finalized);
        Assert.False(ui.ConflictWindow.Visible);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AFailingSignInOrStoreOpensTheErrorWindow(bool signIn)
    {
        if (signIn) FacebookLogin.Fail = true;
        else PlayFab.Fail = true;
        Login();

        Assert.True(ui.ErrorWindow.Visible);
        ui.ErrorWindow.OnOkBtn();
        Assert.Equal(new[] { false }, finalized);
        Assert.Equal(!signIn, PlayerPrefs.HasKey("facebookToken"));
    }
}
