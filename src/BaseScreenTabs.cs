/// <summary>
/// The tabs of BaseScreen, as indices into its Tabs and TabButtons arrays and the columns of
/// TutorialSystem's tab states.
/// </summary>
public enum BaseScreenTabs
{
    Mission = 0,
    Armory = 1,
    Challenges = 2,
    Shop = 3,
    Settings = 4,
}
