/// <summary>
/// Menu scene screen ids, as plain ints for UISystem.SwitchTo. Travel is the base screen.
/// </summary>
public static class ScreenType
{
    public const int Travel = 1;
}
