/// <summary>
/// Values of Player.TutorialTabState, the row of TutorialSystem's tab states. ShowHardCurrency is
/// the last row, where every tab is on.
/// </summary>
public static class GameTutorialTabState
{
    public const int ShowHardCurrency = 2;
}
