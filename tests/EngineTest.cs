using System;
using System.IO;
using StandIn;

/// <summary>
/// Base of the tests: each test starts a fresh stand-in world (Engine.Reset) in its own temporary data
/// folder, inside its own temporary folder (which also holds its host-cloud), removed afterwards. The
/// engine is static, so tests never run in parallel (xunit.runner.json).
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath;

    protected EngineTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "data");
        Engine.Reset(DataPath);
    }

    public virtual void Dispose()
    {
        try { Directory.Delete(Path.GetDirectoryName(DataPath), true); }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
    }
}
