/*
 * Gives one entry point for the cloud-save dialogs and forwards each show or hide request to the
 * matching window component. The login and prompt windows share a single stored callback: showing
 * either one replaces any earlier callback. When that window finishes, FinalizeCloudSaveLogin
 * passes the callback the window's LoadedFromTheCloud value.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class CloudSaveUI : MonoBehaviour
{
    public CloudSaveLogin LoginWindow;
    public CloudSaveLoading LoadingWindow;
    public CloudSaveConflict ConflictWindow;
    public CloudSaveError ErrorWindow;
    public CloudSaveLogout LogoutWindow;
    public CloudSaveLogin PromptWindow;
    public PlayFabWrapper PlayFabWrapper;

    /// <summary>
    /// Holds only the most recent callback; the property lets other code read or replace it between
    /// showing a window and finalizing.
    /// </summary>
    private System.Action<bool> onCloudSaveInitFinalized;
    public System.Action<bool> OnCloudSaveInitFinalized { get { return onCloudSaveInitFinalized; } set { onCloudSaveInitFinalized = value; } }

    public void ShowLoginWindow(System.Action<bool> onCloudSaveInitFinalized)
    {
        this.onCloudSaveInitFinalized = onCloudSaveInitFinalized;

        LoginWindow.Init(() => FinalizeCloudSaveLogin(LoginWindow.LoadedFromTheCloud));
    }

    public void ShowPromptWindow(System.Action<bool> onCloudSaveInitFinalized)
    {
        this.onCloudSaveInitFinalized = onCloudSaveInitFinalized;

        PromptWindow.Init(() => FinalizeCloudSaveLogin(PromptWindow.LoadedFromTheCloud));
    }

    public void ShowLoadingWindow(string text)
    {
        // An open loading window only has its text changed by Refresh; Init is used when it is
        // hidden.
        if (LoadingWindow.Visible)
        {
            LoadingWindow.Refresh(text);
        }
        else
        {
            LoadingWindow.Init(text);
        }
    }

    public void HideLoadingWindow()
    {
        LoadingWindow.Hide(false);
    }

    public void ShowErrorWindow(int buttonGroup, string title, string text, System.Action onHide)
    {
        ErrorWindow.Init(buttonGroup, title, text, onHide);
    }

    public int ErrorWindowButtonPressed { get { return ErrorWindow.ButtonId; } }

    public void ShowConflictWindow(CloudSaveConflictData localData, CloudSaveConflictData cloudData, System.Action onUseLocal, System.Action onUseCloud)
    {
        ConflictWindow.Init(localData, cloudData, onUseLocal, onUseCloud);
    }

    public void HideConflictWindow()
    {
        ConflictWindow.Hide(false);
    }

    public void ShowLogoutWindow(System.Action onHide = null)
    {
        LogoutWindow.Init(onHide);
    }

    public void FinalizeCloudSaveLogin(bool value)
    {
        // Does nothing when no callback has been set, so it can run before either login window was
        // shown.
        if (onCloudSaveInitFinalized != null)
        {
            onCloudSaveInitFinalized(value);
        }
    }
}
