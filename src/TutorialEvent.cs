/*
 * Wraps a tutorial as a queued UI event: activating it starts the tutorial through TutorialSystem,
 * and the event resolves when the tutorial ends, or at once if the player's progress already
 * covers every step.
 */
using UnityEngine;

public class TutorialEvent : UIEvent
{
    private TutorialSystem.TutorialType tutorialType;
    private System.Action onTutorialActivated;
    private System.Action onTutorialComplete;

    public TutorialEvent(TutorialSystem.TutorialType tutorialType, System.Action onTutorialActivated = null, System.Action onTutorialComplete = null)
    {
        this.tutorialType = tutorialType;
        this.onTutorialActivated = onTutorialActivated;
        this.onTutorialComplete = onTutorialComplete;
    }

	public override void Activate(System.Action onResolved)
    {
        base.Activate(onResolved);

        if (onTutorialActivated != null)
        {
            // The activation callback runs even when the tutorial turns out to be finished
            // already.
            onTutorialActivated();
        }

        if (Player.Instance.TutorialProgress[(int)tutorialType] >= TutorialSystem.Instance.TutorialLibrary.Tutorials[(int)tutorialType].Steps.Length)
        {
            MarkAsResolved();
            return;
        }

        if (tutorialType == TutorialSystem.TutorialType.WeaponUpgrade || tutorialType == TutorialSystem.TutorialType.Challenges)
            TutorialSystem.Instance.AdvanceTabState();

        TutorialSystem.Instance.InitTutorial(tutorialType, MarkAsResolved);
    }

    protected override void MarkAsResolved()
    {
        // Resolving first lets the queue move on, so a following event may already be active when
        // onTutorialComplete runs.
        base.MarkAsResolved();

        if (onTutorialComplete != null)
        {
            onTutorialComplete();
        }
    }
}
