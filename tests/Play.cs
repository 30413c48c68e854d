using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the game through the host (Program.Start, and Program.Execute with the host's commands), as
/// a player at the host would.
/// </summary>
public static class Play
{
    /// <summary>
    /// Launches the game (build index 0) and runs it to the menu: the splash screen for a new player,
    /// the base screen for a returning one (one who has played a mission, saved in dataPath).
    /// </summary>
    public static void ToMenu(string dataPath, bool returning = false)
    {
        Program.Start(dataPath);
        if (returning)
        {
            Player.Instance.IncreaseDay(true);
            Program.Start(dataPath);
        }
        Program.Execute("wait 1");
    }

    /// <summary>
    /// In a mission: follows the tutorial where it asks (aim, the aim button, continue), drags the
    /// crosshair onto the nearest enemy that can be hit and fires, until the debriefing shows.
    /// </summary>
    public static void WinMission()
    {
        float pixelsPerUnit = 87f;
        for (int i = 0; i < 400 && !(UISystem.Instance.CurScreen is DebriefingScreen); i++)
        {
            TutorialSystem tutorial = TutorialSystem.Instance;
            int step = tutorial.TutorialShown ? tutorial.CurStep : -1;
            if (step == 0) Program.Execute("drag 300 0");
            if (step == 3) Program.Execute("press PlayerController.ToggleIronSight");
            if (step == 3) Program.Execute("press GameScreen.OnAimButton");
            if (step == 5) Program.Execute("press TutorialSystem.CompleteTutorialStep");
            Enemy2D target = Object.FindObjectsOfType<Enemy2D>().Where(e => e.CanBeHitChecked)
                .OrderBy(e => ((Vector2)e.SpriteRenderer.bounds.center - Aim()).magnitude).FirstOrDefault();
            if (target != null)
            {
                Vector2 from = Aim(), offset = (Vector2)target.SpriteRenderer.bounds.center - from;
                Program.Execute(FormattableString.Invariant($"drag {offset.x * pixelsPerUnit} {offset.y * pixelsPerUnit}"));
                Program.Execute("wait 0.5");
                float moved = (Aim() - from).magnitude;
                if (moved > 0.1f) pixelsPerUnit *= offset.magnitude / moved;
            }
            else if (step < 0)
            {
                Program.Execute("wait 0.5");
                continue;
            }
            Program.Execute("press PlayerController.PullTrigger");
            Program.Execute("press PlayerController.ReleaseTrigger");
            Program.Execute("wait 0.3");
        }
    }

    static Vector2 Aim()
    {
        return PlayerController.Instance.Crosshair.transform.position;
    }
}
