// The scene builders' shared tools: objects carrying components, UI objects under a canvas, blank art,
// and what a scene file would hold beyond the fields Wire fills.
using System;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
    static partial void RegisterScenes()
    {
        Scenes.Register("Init", 0, BuildInit);
        Scenes.Register("Intro", 1, BuildIntro);
        Scenes.Register("Menu", 2, BuildMenu);
        Scenes.Register("CratesDay", 3, BuildCrates);
        Scenes.Register("CratesNight", 4, BuildCrates);
        Scenes.Register("Area2D", 5, BuildArea2D);
        Scenes.Register("Game", 6, BuildGame);
    }

    // A new object under parent (a UI object when the parent is one) carrying T, then the other types.
    static T Add<T>(string name, Component parent = null, params Type[] with) where T : Component
    {
        return (T)Add(typeof(T), name, parent, with);
    }

    static Component Add(Type type, string name, Component parent, params Type[] with)
    {
        GameObject go = parent != null && parent.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        Component main = go.GetComponent(type) ?? go.AddComponent(type);
        foreach (Type t in with) go.AddComponent(t);
        return main;
    }

    // Screens or tabs, in order, each named after its type (each fades through a CanvasGroup on its object).
    static T[] Panels<T>(Component parent, params Type[] types) where T : Component
    {
        return Array.ConvertAll(types, t => (T)Add(t, t.Name, parent));
    }

    // count objects named name0, name1, ... under parent.
    static T[] Many<T>(string name, Component parent, int count, params Type[] with) where T : Component
    {
        T[] items = new T[count];
        for (int i = 0; i < count; i++) items[i] = Add<T>(name + i, parent, with);
        return items;
    }

    // count blank art assets (Sprite, AudioClip, ...).
    static T[] Blank<T>(string name, int count) where T : Object
    {
        T[] items = new T[count];
        for (int i = 0; i < count; i++) items[i] = (T)Assets.Placeholder(typeof(T), name + i);
        return items;
    }

    // The root of a scene's UI: a screen-space canvas with its scaler.
    static Canvas UI(string name)
    {
        return Add<Canvas>(name, null, typeof(CanvasScaler));
    }

    // One object of each type under parent: the windows several screens share (Wire gives every
    // field of a game type the scene's first component of that type).
    static void Shared(Component parent, params Type[] types)
    {
        foreach (Type t in types) Add(t, t.Name, parent);
    }

    // An object of its own for each named field of c (a child named after it), where a scene has
    // one for each field rather than one shared.
    static void Own(Component c, params string[] fields)
    {
        foreach (string field in fields)
        {
            FieldInfo f = c.GetType().GetField(field);
            f.SetValue(c, Add(f.FieldType, field, c));
        }
    }

    // The scripts that fade through a CanvasGroup on their own object (a scene file has it there).
    static readonly Type[] Faded =
    {
        typeof(UIScreen), typeof(UIScreenContent), typeof(ModalWindow), typeof(ConfirmationWindow), typeof(FAQWindow),
        typeof(HealthMoraleMoneyInfo), typeof(LocationUnderAttack), typeof(NewLocationInfo), typeof(NotEnoughMoney),
        typeof(PurchaseInitiated), typeof(ShopOffline), typeof(SpecialOfferWindow), typeof(TurnOnNotifications),
        typeof(UnlockNewLocation), typeof(UnlockExtractionPoint), typeof(CappedLocationNext), typeof(AdScreen),
        typeof(WeaponEquip), typeof(WeaponLevelUp), typeof(WeaponLevelUpInfo), typeof(WeaponPurchase), typeof(WeaponUpgrade),
        typeof(WeaponPurchaseExperimental), typeof(StatsUpdateEffectSystem), typeof(SupplyIcon),
    };

    // The other parts the scripts take with GetComponent from their own object.
    static readonly (Type owner, Type part)[] Beside =
    {
        (typeof(SupplyIcon), typeof(Button)), (typeof(MissionButton), typeof(Button)), (typeof(IAP), typeof(Button)),
        (typeof(SOIAP), typeof(Button)), (typeof(CrateSlot), typeof(Image)), (typeof(FireSelector), typeof(Image)),
        (typeof(MyTouchPad), typeof(Image)), (typeof(ScrollRectSnapping), typeof(ScrollRect)), (typeof(AnimLight), typeof(Light)),
    };

    // After Wire: the parts beside the scripts, clips for each random sound, the cloud-save error's
    // button group (its Ok button), segments for each bar, and the pop-up windows (the types with a
    // Visible property) hidden, as a scene file has them until they are shown.
    static void Finish()
    {
        foreach (Type owner in Faded)
        {
            foreach (Object o in World.Find(owner, true, false, null)) if (Built(o)) With((Component)o, typeof(CanvasGroup));
        }
        foreach ((Type owner, Type part) in Beside)
        {
            foreach (Object o in World.Find(owner, true, false, null)) if (Built(o)) With((Component)o, part);
        }
        foreach (Object o in World.Find(typeof(MonoBehaviour), true, false, null))
        {
            Component c = (Component)o;
            if (!Built(c)) continue;
            if (c is RandomSound sound && sound.sounds.Length == 0) sound.sounds = Blank<AudioClip>(sound.name, 2);
            if (c is CloudSaveError error && error.ButtonGroups.Length == 0) error.ButtonGroups = new[] { Add<Button>("OkBtn", error, typeof(Image)).gameObject };
            if ((c is StatBar || c is ProgressBar) && ((Image[])c.GetType().GetField("Items").GetValue(c)).Length == 0) Segments(20, c);
            if (c.GetType().GetProperty("Visible") != null && !(c is WaitingForAdReward)) c.gameObject.SetActive(false);
        }
    }

    // The segments (Items) of stat and progress bars; the bars a builder leaves get 20, the most
    // a StatBar counts.
    static void Segments(int count, params Component[] bars)
    {
        foreach (Component bar in bars) bar.GetType().GetField("Items").SetValue(bar, Many<Image>("Item", bar, count));
    }

    // Made by the scene builder that runs now.
    static bool Built(Object o)
    {
        return ((Component)o).gameObject.scene == Scenes.Building;
    }

    // Adds the types to the object of c where the scripts expect them beside c; returns c.
    static C With<C>(C c, params Type[] types) where C : Component
    {
        foreach (Type t in types) if (c.GetComponent(t) == null) c.gameObject.AddComponent(t);
        return c;
    }

    // The tutorial overlay: its window, and the arrow whose home is the overlay.
    static TutorialSystem Tutorial(Canvas ui, bool gameScreen)
    {
        TutorialSystem tutorial = Add<TutorialSystem>("TutorialSystem", ui);
        tutorial.GameScreen = gameScreen;
        tutorial.Window = Add<RectTransform>("Window", tutorial, typeof(CanvasGroup));
        tutorial.TutorialArrow = Add<TutorialArrow>("TutorialArrow", tutorial);
        tutorial.TutorialArrow.ParentContainer = tutorial.transform;
        return tutorial;
    }

    static CanvasGroup Hidden(CanvasGroup group)
    {
        group.alpha = 0f;
        group.gameObject.SetActive(false);
        return group;
    }
}
