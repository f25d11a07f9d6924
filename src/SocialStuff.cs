/*
 * Connects to the Facebook SDK and shows the login state in the UI. When loadFriends is set, it
 * copies the friend list into GameModel's cache and downloads friend pictures one after another.
 * Awake starts SDK initialization, and both its completion and LogInOut lead to LogInChanged,
 * which toggles the two object lists and the connect button sprite.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class SocialStuff : MonoBehaviour 
{
    public Button connectButton;
    public bool hideLogInIfLoggedIn;
    public Text debug;
    public Image debugImage;
    

    public GameObject inviteListFriendPrefab;
    public RectTransform inviteListContainer;

    public GameObject[] showIfLoggedIn;
    public GameObject[] hideIfLoggedIn;

    public bool loadFriends;

    public Sprite fbLogIn;
    public Sprite fbLogOut;
    LocalizationAssistant locAss;
    
	void Awake () 
    {
        locAss = GetComponent<LocalizationAssistant>();
        FB.Init(InitComplete);
	}

    public void LogInOut()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
            // Logout updates the UI at once; login waits for the SDK callback and reads the
            // resulting state, so a cancelled login shows as logged out.
            LogInChanged(false);
        }
        else
        {
            FB.LogIn(() => LogInChanged(FB.IsLoggedIn));
        }
    }

    public void ShareScore() 
    {
        AnalyticsAndAdsAssistant.main.LogGameEvent("ShareScore", string.Empty);
    }

    public void Invite()
    {
        AnalyticsAndAdsAssistant.main.LogGameEvent("Invite", string.Empty);
    }

    private void InitComplete()
    {
        LogInChanged(FB.IsLoggedIn);
    }

    private void LogInChanged(bool loggedin)
    {
        for (int i = 0; i< showIfLoggedIn.Length; ++i)
        {
            showIfLoggedIn[i].SetActive(loggedin);
        }


        for (int i = 0; i < hideIfLoggedIn.Length; ++i)
        {
            hideIfLoggedIn[i].SetActive(!loggedin);
        }

        if (connectButton != null)
        {
            // The button sprite changes only in the scene with build index 0.
            if (SceneManager.GetActiveScene().buildIndex == 0)
            {
                connectButton.GetComponent<Image>().sprite = loggedin ? fbLogOut : fbLogIn;
            }
        }

        if (loggedin && loadFriends)
        {
            // The cache is rebuilt from scratch on each login, so repeated logins add no
            // duplicates.
            GameModel.Instance.friendCache.Clear();
            foreach (FacebookFriend f in FB.Friends)
            {
                GameModel.Instance.friendCache.Add(new Friend { id = f.id, name = f.name, picUrl = f.picUrl });
            }
            if (GameModel.Instance.friendCache.Count > 0)
                StartCoroutine(LoadPic(GameModel.Instance.friendCache[0]));
        }

    }


    IEnumerator LoadPic(Friend f)
    {
        WWW www = new WWW(f.picUrl);
        yield return www;


        // Friend is a struct, so the picture is written back into the list by index; the lookup
        // runs before pic is set, so it still matches the stored copy.
        int ind = GameModel.Instance.friendCache.IndexOf(f);
        f.pic = www.texture;
        GameModel.Instance.friendCache[ind] = f;
        // Each finished download starts the next, so pictures load one at a time in list order.
        if (GameModel.Instance.friendCache.Count > ind + 1)
            StartCoroutine(LoadPic(GameModel.Instance.friendCache[ind + 1]));
    }

    int currentLoading;

    public struct Friend
    {
        public string name;
        public string picUrl;
        public string id;
        public Texture2D pic;
        
    }
}
