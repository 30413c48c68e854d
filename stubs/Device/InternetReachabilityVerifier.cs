// Stand-in for the Internet Reachability Verifier plugin: Instance is made on first use (kept across scenes); status is NetVerified unless a test or the host sets it.
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status
    {
        Offline,
        PendingVerification,
        Error,
        Mismatch,
        NetVerified
    }

    // Knob a test or the host sets (reset to NetVerified at StandIn.Engine.Reset).
    internal static Status NetStatus = Status.NetVerified;

    private static InternetReachabilityVerifier instance;

    static InternetReachabilityVerifier()
    {
        StandIn.Engine.Resetting += delegate
        {
            NetStatus = Status.NetVerified;
            instance = null;
        };
    }

    public static InternetReachabilityVerifier Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("InternetReachabilityVerifier");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<InternetReachabilityVerifier>();
            }
            return instance;
        }
    }

    public Status status
    {
        get { return NetStatus; }
    }

    // A verifier a scene puts in place becomes the instance, as the plugin's does.
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
