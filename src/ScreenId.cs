/// <summary>
/// Screen ids of the Menu scene's UISystem.
/// </summary>
public enum ScreenId
{
    BaseScreen = 1,
}
