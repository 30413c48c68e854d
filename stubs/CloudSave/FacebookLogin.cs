// Stand-in for the Facebook sign-in: answers on a later frame with a token for the local user.
using System;

public static class FacebookLogin
{
    // Knob a test sets (cleared at StandIn.Engine.Reset): the sign-in answers with an error instead.
    internal static bool Fail;

    static FacebookLogin()
    {
        StandIn.Engine.Resetting += () => Fail = false;
    }

    public static void LogIn(Action<string> onToken, Action<string> onError)
    {
        SdkLater.Run(1, () =>
        {
            if (Fail) onError("Facebook login failed.");
            else onToken("local-user");
        });
    }
}
