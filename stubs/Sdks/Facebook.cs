// Stand-in for the Facebook Unity SDK (FB): init answers at once; a login succeeds only as a test set it beforehand.
using System;

/// <summary>
/// The real FBResult carries the response text and any error; this stub's is empty.
/// </summary>
public class FBResult
{
    internal FBResult()
    {
    }
}

public sealed class FB
{
    private static bool nextLoginSucceeds;
    private static string nextUserId;

    public static string AppId;

    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; }

    public static void Init(Action onInitComplete, string appId, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests)
    {
        AppId = appId;
        onInitComplete();
    }

    public static void Init(Action onInitComplete, Action<bool> onHideUnity, string authResponse)
    {
        onInitComplete();
    }

    public static void Login(string scope, Action<FBResult> callback)
    {
        IsLoggedIn = nextLoginSucceeds;
        UserId = nextLoginSucceeds ? nextUserId : null;
        nextLoginSucceeds = false;
        nextUserId = null;
        callback(new FBResult());
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = null;
    }

    public static void ActivateApp()
    {
    }

    public static void SetNextLoginForTest(bool success, string userId)
    {
        nextLoginSucceeds = success;
        nextUserId = userId;
    }

    public static void ResetForTest()
    {
        Logout();
        nextLoginSucceeds = false;
        nextUserId = null;
        AppId = null;
    }
}
