// The scenes at build index 0 (the start: the OBB check, and the services every scene uses) and 1 (the intro).
using StandIn;
using UnityEngine;

public static partial class Program
{
    static void BuildInit()
    {
        Canvas ui = UI("Canvas");
        InitScene init = Add<InitScene>("InitScene", ui);
        init.OBBDownloader = Add<OBBDownloader>("OBBDownloader");
        init.ErrorWindow = Add<ErrorWindow>("ErrorWindow", ui, typeof(CanvasGroup));
        init.ErrorWindow.CanvasGroup = Hidden(init.ErrorWindow.GetComponent<CanvasGroup>());
        // The services every scene uses start here, once, on one object: the analytics wrappers keep
        // it alive across scenes (DontDestroyOnLoad), and with it the first AudioManager, Settings
        // and AdManager, which serve as Instance from then on.
        GameObject services = Add<FlurryWrapper>("Services", null, typeof(UnityAnalyticsWrapper), typeof(AppsFlyerWrapper), typeof(Settings), typeof(AdManager)).gameObject;
        AudioManager audio = services.AddComponent<AudioManager>();
        audio.MenuMusicClip = Blank<AudioClip>("Menu", 2);
        audio.ActionMusicClip = Blank<AudioClip>("Action", 2);
        audio.PaperSounds = Blank<AudioClip>("Paper", 3);
        audio.ArmorySounds = Blank<AudioClip>("Armory", 4);
        audio.UpgradesSounds = Blank<AudioClip>("Upgrades", 3);
        audio.ShopSounds = Blank<AudioClip>("Shop", 3);
        audio.DebriefingCoinzSounds = Blank<AudioClip>("Coinz", 3);
        audio.DebriefingProgressionBarFill = Blank<AudioClip>("BarFill", 3);
        audio.WatchAdSounds = Blank<AudioClip>("WatchAd", 3);
        Scenes.Wire();
        // The retry button shows only after a failed fetch.
        init.LoadingRetryBtn.SetActive(false);
        Finish();
    }

    static void BuildIntro()
    {
        Add<Intro>("Intro");
    }
}
