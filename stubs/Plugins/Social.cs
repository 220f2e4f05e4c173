// Stand-in for the social-network sharing plugin: nobody is ever logged in, no dialog opens, and a status update fails.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class FacebookAndroid
    {
        public static void init(bool printKeyHash = true) { }

        public static void showFacebookShareDialog(Dictionary<string, object> parameters) { }
    }

    public class FacebookManager : MonoBehaviour
    {
#pragma warning disable 67 // never raised: no session ever opens
        public static event Action sessionOpenedEvent;
        public static event Action reauthorizationSucceededEvent;
#pragma warning restore 67
    }

    public class P31Error
    {
    }
}

public static class TwitterCombo
{
    public static void init(string consumerKey, string consumerSecret) { }

    public static bool isLoggedIn() { return false; }

    public static void showLoginDialog() { }

    public static string loggedInUsername() { return null; }

    /// <summary>
    /// The status is never sent in this stub: each call at once raises requestDidFailEvent, while
    /// the plugin posts the update to Twitter.
    /// </summary>
    public static void postStatusUpdate(string status)
    {
        TwitterManager.RaiseRequestDidFail("not logged in");
    }

    public static void logout() { }
}

public class TwitterManager : MonoBehaviour
{
#pragma warning disable 67 // never raised: nobody logs in, no request succeeds
    public static event Action<string> loginSucceededEvent;
    public static event Action<object> requestDidFinishEvent;
#pragma warning restore 67
    public static event Action<string> requestDidFailEvent;

    internal static void RaiseRequestDidFail(string error)
    {
        requestDidFailEvent?.Invoke(error);
    }
}
