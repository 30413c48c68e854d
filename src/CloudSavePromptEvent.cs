/*
 * Event that opens the cloud-save prompt and resolves when the prompt closes; resolution happens
 * before any screen change.
 */
using System;
public class CloudSavePromptEvent : UIEvent
{
    private CloudSaveUI cloudSaveUI;

    public CloudSavePromptEvent(CloudSaveUI cloudSaveUI)
    {
        this.cloudSaveUI = cloudSaveUI;
    }

    public override void Activate(Action onResolved)
    {
        base.Activate(onResolved);
        cloudSaveUI.ShowPromptWindow(OnCloudSaveLoginWindowClosed);
    }

    public void OnCloudSaveLoginWindowClosed(bool value)
    {
        this.MarkAsResolved();
        // A true result switches to screen 0 and then straight to screen 1.
        if (value)
        {
            UISystem.Instance.SwitchTo(0);
            UISystem.Instance.SwitchTo(1);
        }
    }
}
