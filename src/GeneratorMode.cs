/// <summary>
/// Offsets for Player.GetNextXPRequirement: Main is the next level's requirement, None the
/// previous one.
/// </summary>
public static class GeneratorMode
{
    public const int Main = 0;
    public const int None = -1;
}
