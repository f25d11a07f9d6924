// Stand-in for the Facebook SDK's sign-in (Facebook.Unity.FB): initializing and logging in
// succeed at once, with no network.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogIn(Action onLoggedIn)
        {
            IsLoggedIn = true;
            Debug.Log("Facebook: logged in");
            if (onLoggedIn != null)
            {
                onLoggedIn();
            }
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
            Debug.Log("Facebook: logged out");
        }
    }
}
