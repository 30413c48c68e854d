/*
 * Walks the tutorials and checks the services the menus use. Walk reads the current tutorial's
 * steps from the tutorial library and checks where the arrow and highlight sit at each step. It
 * then repeats the step's host commands until the step advances. ToMenuWith writes save values
 * between two launches, so a test can start partway through progression. The other tests build
 * components by hand, or read the engine's recorded audio plays, analytics events, mixer values
 * and screen settings.
 */
using System.Linq;
using SRDebugger.Internal;
using StandIn;
using TORVONO;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

// The tutorials walked step by step, music and volumes, a sound pool, analytics, the safe area, the bug-report screenshot.
public class TutorialsServicesTests : EngineTest
{
    /// <summary>
    /// One trigger pull and a short wait, joined by ';' so that Walk runs it as a single step
    /// action.
    /// </summary>
    const string Fire = "press PlayerController.PullTrigger;press PlayerController.ReleaseTrigger;wait 0.3";
    const string Continue = "press TutorialSystem.CompleteTutorialStep";
    /// <summary>
    /// Presses through both debriefing pages and the progression window back to the map; the waits
    /// cover the transitions.
    /// </summary>
    static readonly string[] ToMapAfterMission =
    {
        "press DebriefingScreen.OnContinueBtn", "wait 3", "press DebriefingScreen.OnContinueBtn", "wait 2", "press ProgressionWindow.OnContinueBtn",
    };

    // Walks the tutorial shown: at each step the arrow is on the object the step names (or back in
    // its container) and the highlight is on when it names one; then the step's host commands
    // (split by ';') run until the step is done.
    static void Walk(params string[] actions)
    {
        Program.Execute("wait 1");
        TutorialSystem tutorial = TutorialSystem.Instance;
        // The step list of the tutorial in progress, indexed by its type.
        TutorialStepLibraryItem[] steps = tutorial.TutorialLibrary.Tutorials[(int)tutorial.CurTutorial].Steps;
        Assert.True(tutorial.TutorialShown);
        // One action per step; a count mismatch fails before any step runs.
        Assert.Equal(steps.Length, actions.Length);
        for (int step = 0; step < steps.Length; step++)
        {
            Assert.Equal(step, tutorial.CurStep);
            string target = steps[step].ObjectToPointTo;
            // A step with an empty target leaves the arrow parented to the tutorial system itself.
            Assert.Equal(target == "" ? "TutorialSystem" : target, tutorial.TutorialArrow.transform.parent.name);
            // Steps marked TemporaryHidden are not checked for the highlight.
            if (!steps[step].TemporaryHidden) Assert.Equal(steps[step].ObjectToHighlight != "", tutorial.ShadeHighlight.Frame.activeSelf);
            // Repeats the action up to 300 times while the step has not advanced, so an action
            // needed more than once is run again; if the step never advances, the next CurStep
            // check fails.
            for (int i = 0; i < 300 && tutorial.CurStep == step; i++)
            {
                foreach (string command in actions[step].Split(';')) Program.Execute(command);
            }
            Program.Execute("wait 1");
        }
        // After the last step the tutorial must be closed.
        Assert.False(tutorial.TutorialShown);
    }

    // Relaunches to the menu as a returning player whose save holds these values (Player.Save's keys).
    void ToMenuWith(params (string key, object value)[] saved)
    {
        // The first launch creates a returning player's save, and the values written over it are
        // read by the second launch below.
        Play.ToMenu(DataPath, returning: true);
        foreach ((string key, object value) in saved)
        {
            // Ints are stored as ints and everything else is cast to string, so a value of any
            // other type throws at the cast.
            if (value is int number) PlayerPrefs.SetInt(key, number);
            else PlayerPrefs.SetString(key, (string)value);
        }
        // Flushes the prefs before the relaunch reads them.
        PlayerPrefs.Save();
        Play.ToMenu(DataPath);
    }

    [Fact]
    public void NewPlayerIsWalkedThroughAimAndShootProgressionAndWeaponUpgradeWhoseArmoryTabAppears()
    {
        Play.ToMenu(DataPath);
        // Starts as a new player and confirms, which opens the first tutorial mission.
        Program.Execute("press SplashScreen.PlayBtn");
        Program.Execute("press SplashScreen.ConfirmFirstTime");
        // Six steps: drag the aim, two shots, sight with the aim button, a shot, then continue.
        Walk("drag 300 0", Fire, Fire, "press PlayerController.ToggleIronSight;press GameScreen.OnAimButton", Fire, Continue);
        Play.WinMission();
        foreach (string command in ToMapAfterMission) Program.Execute(command);
        // On the map: continue, select the mission, then play it.
        Walk(Continue, "press MissionButton.ToggleSelect", "press MissionContent.OnPlayBtn");
        Program.Execute("wait 1");
        Play.WinMission();
        foreach (string command in ToMapAfterMission) Program.Execute(command);

        // The WeaponUpgrade tutorial begins: the Armory tab appears (its step 0 points at it), the rest stay hidden.
        Walk("press BaseScreen.OnTabBtn 1", Continue, "press ArmoryContent.ShowUpgradeWeapon", "press ArmoryContent.UpgradeWeapon 0",
            "press WeaponUpgrade.OnBuyBtn", "press BaseScreen.OnTabBtn 0", "press MissionButton.ToggleSelect", "press MissionContent.OnPlayBtn");
        // The challenges tab button does not exist yet.
        Assert.Null(GameObject.Find("ChallengesTabBtn"));
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialTabState"));
        // After one purchase, the first entry of the saved upgrades is 1.
        Assert.StartsWith("1,", PlayerPrefs.GetString("weaponUpgrades"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RunningOutOfAmmoIsWalkedToTheGiveUpButton()
    {
        Play.ToMenu(DataPath, returning: true);
        Program.Execute("press MissionButton.ToggleSelect");
        Program.Execute("press MissionContent.OnPlayBtn");
        Program.Execute("wait 2");
        // Firing at nothing, as fast as the weapon allows, until no round is left.
        for (int i = 0; i < 400 && !TutorialSystem.Instance.TutorialShown; i++)
        {
            Program.Execute("press PlayerController.PullTrigger");
            Program.Execute("press PlayerController.ReleaseTrigger");
            Program.Execute("wait 0.1");
        }
        Assert.Equal(TutorialSystem.TutorialType.RanOutOfAmmo, TutorialSystem.Instance.CurTutorial);
        // A tap on the button within the half second before the step shows does not count for it.
        Program.Execute("press GameScreen.OnFastForward");
        Walk("press GameScreen.OnFastForward");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EnoughGearWalksWeaponPurchaseAndTheNextMissionWeaponSwitch()
    {
        // The save written here makes the weapon purchase tutorial show in the menu.
        ToMenuWith(("areaLevels", "6"), ("tutorialProgress", "6,3,8"), ("tutorialTabState", 1), ("hardCurrency", 15));
        // Nine steps, from opening the Armory through buying, equipping in slot 1 and starting the
        // mission.
        Walk("press BaseScreen.OnTabBtn 1", "press ArmoryContent.BuyWeapon false", "press WeaponPurchase.OnBuyBtn", "wait 0.5", "press ArmoryContent.ShowEquip",
            "press ArmoryContent.Equip 1", "press BaseScreen.OnTabBtn 0", "press MissionButton.ToggleSelect", "press MissionContent.OnPlayBtn");
        // The purchase spent all 15 hard currency.
        Assert.Equal(0, Player.Instance.HardCurrency);
        // In the mission, the one step is the swap to the new weapon.
        Walk("press PlayerController.SwapWeapons");
        Assert.Same(Player.Instance.Weapon1, Player.Instance.CurWeapon);
        Assert.Equal(1, Player.Instance.Weapon1Id);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ChallengesShowTheLastTabsThenFreeCrateAndWeaponLevelUpAreWalked()
    {
        ToMenuWith(("areaLevels", "4"), ("tutorialProgress", "6,3,8,9"), ("tutorialTabState", 1));
        Program.Execute("wait 1");
        // The challenges tutorial is due, and its arrow sits on the challenges tab.
        Assert.Equal(TutorialSystem.TutorialType.Challenges, TutorialSystem.Instance.CurTutorial);
        Assert.Equal("ChallengesTabBtn", TutorialSystem.Instance.TutorialArrow.transform.parent.name);
        Assert.All(BaseScreen.Instance.TabButtons, button => Assert.True(button.gameObject.activeSelf));
        // A swipe to the Armory and back queues it again; finished by then, that one resolves at once.
        foreach (string command in new[] { "press BaseScreen.NextTab", "wait 1", "press BaseScreen.PrevTab", "wait 1", "press BaseScreen.OnTabBtn 2", "wait 1", Continue, "wait 1" })
        {
            Program.Execute(command);
        }
        Assert.False(TutorialSystem.Instance.TutorialShown);

        // A second save, with 5000 soft currency, makes the free crate tutorial show.
        ToMenuWith(("areaLevels", "5"), ("tutorialProgress", "6,3,8,9,0,0,0,2"), ("tutorialTabState", 2), ("softCurrency", 5000), ("weaponUpgrades", "4"));
        // Two steps: open the free crate, then take its reward.
        Walk("press MissionContent.OpenFreeCrate", "press FreeCrateScreen.OnMainBtn;wait 1");
        Assert.Contains(AppsFlyer.Events, e => e.Name == "af_tutorial_completition");
        // The crate's reward raised the saved soft currency above 5000.
        Assert.True(PlayerPrefs.GetInt("softCurrency") > 5000);

        // The upgrade flow runs outside Walk; the level-up tutorial then shows with a single step.
        foreach (string command in new[] { "press BaseScreen.OnTabBtn 1", "press ArmoryContent.ShowUpgradeWeapon", "press ArmoryContent.UpgradeWeapon 0", "press WeaponUpgrade.OnBuyBtn" })
        {
            Program.Execute(command);
        }
        Walk(Continue);
        // The first saved upgrade went from 4 to 5.
        Assert.StartsWith("5,", PlayerPrefs.GetString("weaponUpgrades"));
        Assert.Empty(Engine.Exceptions);
    }

    // The tutorial's highlight, hidden between steps, shows again on the target it had; the simpler one
    // slides on to a new target and takes its size.
    [Fact]
    public void HighlightsShowTheirNextTargetAfterBeingHiddenOrSlidOn()
    {
        Play.ToMenu(DataPath, returning: true);
        ShadeHighlight shade = TutorialSystem.Instance.ShadeHighlight;
        RectTransform target = (RectTransform)BaseScreen.Instance.TabButtons[0].transform;
        // Show, hide, show: Move with a target shows the frame, and Move with no argument hides
        // it.
        foreach (bool shown in new[] { true, false, true })
        {
            if (shown) shade.Move(target, false, null);
            else shade.Move();
            Program.Execute("wait 1");
            Assert.Equal(shown, shade.Frame.activeSelf);
        }

        // The root stays inactive while its fields are wired, so the component starts with them
        // already set when the root is activated.
        GameObject root = new GameObject("Highlight2", typeof(RectTransform));
        root.SetActive(false);
        RectTransform Child(string name) => (RectTransform)new GameObject(name, typeof(RectTransform), typeof(Image)).transform;
        ShadeHighlight2 shade2 = root.AddComponent<ShadeHighlight2>();
        (shade2.ShadeOrigin, shade2.Shade, shade2.Dot) = (Child("Origin"), Child("Shade").GetComponent<Image>(), Child("Dot").GetComponent<Image>());
        RectTransform first = Child("First"), next = Child("Next");
        first.SetParent(root.transform, false);
        next.SetParent(root.transform, false);
        next.sizeDelta = new Vector2(300f, 60f);
        root.SetActive(true);
        shade2.Move(first);
        Program.Execute("wait 1");
        shade2.Move2(next);
        Program.Execute("wait 1");
        // The shade takes the new target's size less 2 each way, so 300 by 60 gives 298 by 58.
        Assert.Equal(new Vector2(298f, 58f), shade2.ShadeOrigin.sizeDelta);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MusicFollowsTheSceneAtTheSavedVolumes()
    {
        PlayerPrefsX.SetBool("settingsExists", true);
        PlayerPrefs.SetFloat("soundVolume", 0.1f);
        PlayerPrefs.SetFloat("musicVolume", 0.5f);
        PlayerPrefs.Save();
        Play.ToMenu(DataPath, returning: true);
        Program.Execute("wait 1");
        AudioManager audio = AudioManager.Instance;
        audio.Mixer.GetFloat("SoundVolume", out float sound);
        audio.Mixer.GetFloat("MusicVolume", out float music);
        // The mixer holds -40 for a sound volume of 0.1, and 40·log10(0.25), about -24.1, for a
        // music volume of 0.5.
        Assert.Equal(-40f, sound, 3);
        Assert.Equal(40f * Mathf.Log10(0.25f), music, 3);
        Assert.True(audio.MenuMusic.playing);
        // Each music type selected again replaces its chain of one-second tracks: one change a second.
        int Plays(AudioSource source, float seconds)
        {
            int before = AudioSource.Played.Count(r => r.Source == source);
            Program.Execute(System.FormattableString.Invariant($"wait {seconds}"));
            return AudioSource.Played.Count(r => r.Source == source) - before;
        }
        audio.SelectMusicType(0);
        // Four or five plays in 4.5 seconds means one track change a second.
        Assert.InRange(Plays(audio.MenuMusic, 4.5f), 4, 5);
        // A second manager that runs until the scene changes leaves the music to the first.
        AudioManager second = new GameObject("AudioManager").AddComponent<AudioManager>();
        // Copies every public field, so the second manager holds the same sources, clips and
        // snapshots as the first.
        foreach (System.Reflection.FieldInfo field in typeof(AudioManager).GetFields()) field.SetValue(second, field.GetValue(audio));

        Program.Execute("press MissionButton.ToggleSelect");
        Program.Execute("press MissionContent.OnPlayBtn");
        Program.Execute("wait 5");
        Assert.True(audio.ActionMusic.playing && !audio.MenuMusic.playing);
        Assert.Same(audio.ActionSnapshot, UnityEngine.Audio.AudioMixerSnapshot.Current);
        // The stinger plays exactly once although two managers exist.
        Assert.Single(AudioSource.Played, r => r.Clip == audio.Stinger1);
        audio.SelectMusicType(1);
        Assert.InRange(Plays(audio.ActionMusic, 4.5f), 4, 5);

        Play.WinMission();
        Program.Execute("wait 5");
        // Back at the menu after the win, the menu music and snapshot return.
        Assert.True(audio.MenuMusic.playing && !audio.ActionMusic.playing);
        Assert.Same(audio.MenuSnapshot, UnityEngine.Audio.AudioMixerSnapshot.Current);
    }

    [Fact]
    public void ARandomSoundPoolPlaysTheClipAskedFromEachOfItsSources()
    {
        GameObject go = new GameObject("Pool");
        // The pool stays inactive while it is configured, so it starts with its sample, sounds and
        // count already set.
        go.SetActive(false);
        RandomSoundPool pool = go.AddComponent<RandomSoundPool>();
        pool.SampleAudioSource = new GameObject("Sample").AddComponent<AudioSource>();
        pool.Sounds = new[] { new AudioClip("Clip0", 1f), new AudioClip("Clip1", 1f) };
        pool.Count = 2;
        go.SetActive(true);
        // One frame lets the pool build its sources before Play is called.
        Engine.Step();
        pool.Play(0);
        pool.Play(0);
        // Both plays of index 0 are recorded as Clip0.
        Assert.Equal(new[] { "Clip0", "Clip0" }, AudioSource.Played.Select(r => r.ToString()));
    }

    [Fact]
    public void AnalyticsEventsAreSentAtTheFirstLaunchThePlayButtonAndTheMissionEnd()
    {
        Play.ToMenu(DataPath);
        Assert.True(FlurryAnalytics.SessionStarted && AppsFlyer.Initialized);
        Program.Execute("press SplashScreen.PlayBtn");
        Program.Execute("press SplashScreen.ConfirmFirstTime");
        Play.WinMission();

        // The four events in order, the same list in both analytics streams.
        string[] expected = { "FirstVersionTag", "DailyChallengeReset", "InitialPlayButton", "FTUEPlay" };
        Assert.Equal(expected, FlurryAnalytics.Events.Select(e => e.Name));
        Assert.Equal(expected, AnalyticsEvent.Events.Select(e => e.Name));
        // The mission end's Success is the string "1" in one stream and the bool true in the
        // other.
        Assert.Equal("1", FlurryAnalytics.Events[3].Parameters["Success"]);
        Assert.Equal(true, AnalyticsEvent.Events[3].Parameters["Success"]);
    }

    [Fact]
    public void SafeAreaCorrectionFitsTheMenusScreensToANotchedScreen()
    {
        // Starts without going to the menu, so the screen is set before the menu loads.
        Program.Start(DataPath);
        // Before the menu loads, a landscape iPhone X (the script's own simulation data): 2436x1125, safe area 132,63 2172x1062.
        Screen.s_Width = 2436;
        Screen.s_Height = 1125;
        Screen.s_SafeArea = new Rect(132, 63, 2172, 1062);
        Program.Execute("wait 1");
        RectTransform panel = (RectTransform)UISystem.Instance.CurScreen.transform.parent;

        // Worked: min is 132/2436 and 63/1125; max x is (132+2172)/2436 = 2304/2436, and max y is
        // (63+1062)/1125 = 1.
        Vector2 min = new Vector2(132 / 2436f, 63 / 1125f), max = new Vector2(2304 / 2436f, 1f);
        Assert.True(panel.GetComponent<SafeAreaCorrection>() != null);
        Assert.True((panel.anchorMin - min).magnitude < 1e-5f && (panel.anchorMax - max).magnitude < 1e-5f);
    }

    [Fact]
    public void BugReportScreenshotGivesThePngOfTheScreen()
    {
        Play.ToMenu(DataPath);
        // Cleared so that the data read below can only come from this capture.
        BugReportScreenshotUtil.ScreenshotData = null;
        // Any live MonoBehaviour can host the coroutine; the audio manager is used here.
        AudioManager.Instance.StartCoroutine(BugReportScreenshotUtil.ScreenshotCaptureCo());
        Program.Execute("wait 0.1");

        // The 2x2 size is replaced by the image's own size on loading.
        Texture2D image = new Texture2D(2, 2, TextureFormat.RGB24, false);
        Assert.True(image.LoadImage(BugReportScreenshotUtil.ScreenshotData));
        Assert.Equal((1920, 1080), (image.width, image.height));
    }
}
