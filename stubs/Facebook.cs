// Stand-in for the Facebook SDK's sign-in (Facebook.Unity.FB): initializing and logging in
// succeed at once, with no network. The logged-in player has no friends unless a test sets
// FB.FriendsForTests.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        // Stand-in only: lets a test give the player friends. The program never sets it.
        public static FacebookFriend[] FriendsForTests = new FacebookFriend[0];

        /// <summary>The logged-in player's friends, as the friends list of the player's account answers.</summary>
        public static FacebookFriend[] Friends
        {
            get { return IsLoggedIn ? FriendsForTests : new FacebookFriend[0]; }
        }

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

    public class FacebookFriend
    {
        public string id;
        public string name;
        public string picUrl;
    }
}
