/// <summary>
/// Screen ids of the Game scene's UISystem.
/// </summary>
public enum UIState
{
    MissionCompleted = 2,
}
