// Stand-in for the Android runtime-permissions plugin: permissions granted by default; a request is answered on a later frame as a test or the host set.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPermissionCallback
{
    private readonly Action<string> onGranted;
    private readonly Action<string> onDenied;
    private readonly Action<string> onDeniedAndNeverAskAgain;

    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback, Action<string> onDeniedAndNeverAskAgainCallback)
    {
        onGranted = onGrantedCallback;
        onDenied = onDeniedCallback;
        onDeniedAndNeverAskAgain = onDeniedAndNeverAskAgainCallback;
    }

    public virtual void OnPermissionGranted(string permissionName)
    {
        if (onGranted != null)
            onGranted(permissionName);
    }

    public virtual void OnPermissionDenied(string permissionName)
    {
        if (onDenied != null)
            onDenied(permissionName);
    }

    public virtual void OnPermissionDeniedAndNeverAskAgain(string permissionName)
    {
        if (onDeniedAndNeverAskAgain != null)
            onDeniedAndNeverAskAgain(permissionName);
    }
}

public class AndroidPermissionsManager
{
    internal enum Answer
    {
        Grant,
        Deny,
        DenyAndNeverAskAgain
    }

    // Knobs a test or the host sets (cleared at StandIn.Engine.Reset).
    // The permissions the user has not granted (every other one is granted).
    internal static readonly HashSet<string> NotGranted = new HashSet<string>();
    // How the user answers the next permission dialogs.
    internal static Answer RequestAnswer = Answer.Grant;
    // The permission names the game asked for, in order.
    internal static readonly List<string> Requests = new List<string>();

    static AndroidPermissionsManager()
    {
        StandIn.Engine.Resetting += delegate
        {
            NotGranted.Clear();
            RequestAnswer = Answer.Grant;
            Requests.Clear();
        };
    }

    public static bool IsPermissionGranted(string permissionName)
    {
        return !NotGranted.Contains(permissionName);
    }

    // The user's answer comes on a later frame, one call on the callback per permission.
    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        Requests.AddRange(permissionNames);
        Debug.Log("AndroidPermissionsManager: RequestPermission " + string.Join(",", permissionNames));
        Answer answer = RequestAnswer;
        SdkLater.Run(1, delegate
        {
            foreach (string name in permissionNames)
            {
                if (answer == Answer.Grant)
                {
                    NotGranted.Remove(name);
                    callback.OnPermissionGranted(name);
                }
                else if (answer == Answer.Deny)
                {
                    callback.OnPermissionDenied(name);
                }
                else
                {
                    callback.OnPermissionDeniedAndNeverAskAgain(name);
                }
            }
        });
    }
}
