/*
 * Runs the in-level UI: the game over, out of shuffles and rate-us panels, music and sound
 * toggles, an interstitial that grants shuffles, and a remotely fetched cross-promotion. Start
 * subscribes to BoardManager events, GameModel's friend score callback and PurchaseManager's
 * remove-ads event, then applies saved settings. When the board reports game over, GameOver hides
 * the play controls and chooses between the remove-ads button and the cross-promo. It also
 * requests friend scores and fills in the score, best score and win or fail state. Restart
 * reverses the hiding and resets the board.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using UniRx;
public class GameUIManager : MonoBehaviour
{
    public BoardManager boardManager;

    public GameObject gameOverPanel;
    public GameObject buyAdfreeButton;
    public GameObject thankYou;
    public GameObject noMoreShufflesPanel;
    public GameObject noAdsAvailable;
    public GameObject rateUsPanel;

    public Text scoreText;
    public Text bestText;

    public Text winTitle;
    public GameObject winParticles;
    public Text failTitle;

    public Text levelName;

    public GameObject retryButton;
    public GameObject cupImage;

    public GameObject movesLeft;

    public GameObject[] hideOnGameOver;
    public GameObject[] friendScoreHolders;


    public SpriteRenderer background;


    public GameObject musicOff;
    public GameObject sfxOff;

    public GameObject crossPromo;
    public RawImage crossPromoImg;
    public Text crossPromoTitle;

    private const int EXTRA_SHUFFLE_COUNT = 5;


    private string friendScoresBuffer;


    InterstitialAd rewardInter;

    string crossPromoLink;

    // Use this for initialization
    void Start()
    {

        // The same ad instance is reused; Inter_OnAdClosed loads a new ad into it after each
        // close.
        rewardInter = new InterstitialAd("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
        LoadAd();
        rewardInter.OnAdClosed += this.Inter_OnAdClosed;

        boardManager.gameOverListener += GameOver;


        boardManager.outOfShufflesListener += BoardManager_outOfShufflesListener;

        GameModel.Instance.friendScoresLoadedListener += Instance_friendScoresLoadedListener;

        // The saved index picks a sprite such as Backgrounds/background2; if none loads, the
        // scene's own sprite stays.
        Sprite bgsprite = Resources.Load<Sprite>("Backgrounds/background" + PlayerPrefs.GetInt("Background", 0).ToString());
        if (bgsprite != null)
        {
            background.sprite = bgsprite;
        }

        if (movesLeft != null)
            movesLeft.SetActive(PlayerPrefs.GetInt("ShowMoves", 1) == 1);
        

        musicOff.SetActive(PlayerPrefs.GetInt("Music", 1) == 0);
        sfxOff.SetActive(PlayerPrefs.GetInt("Sfx", 1) == 0);

        if (GameModel.activeLevel != null)
        {
            // Spaces become underscores for the localization key, e.g. "Level 3" is looked up as
            // "Level_3".
            levelName.text = LocalizationAssistant.main.GetString(GameModel.activeLevel.Replace(" ", "_"));
        }

        var pcs = FindObjectOfType<PurchaseManager>();
        pcs.onRemoveAds += AdsRemoved;

        // CrossPromoFetched parses the reply; until it arrives, crossPromoLink stays null and
        // GameOver keeps the cross-promo hidden.
        ObservableWWW.Get("http://dorteren.example/newapp.txt").Subscribe(txt=>CrossPromoFetched(txt));
    }

    public void GoCrossPromo()
    {
        Application.OpenURL(crossPromoLink);
    }

    void CrossPromoFetched(string txt)
    {
        // Needs at least five lines: the first two are ignored, the third is the store package id,
        // the fourth the title and the fifth the image address.
        string[] lines = txt.Split(new char[]{'\n'});

        if (lines.Length < 5)
            return;

        crossPromoLink = "https://play.google.com/store/apps/details?id=" + lines[2];
        crossPromoTitle.text = lines[3];

        StartCoroutine(FetchImage(lines[4]));
        
    }


    IEnumerator FetchImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        crossPromoImg.texture = www.texture;
    }

    void AdsRemoved()
    {
        // GameOver checks this flag to keep the remove-ads button hidden.
        PlayerPrefs.SetInt("megvette", 1);
        PlayerPrefs.Save();

        if (thankYou != null)
            thankYou.SetActive(true);

        if (buyAdfreeButton != null)
            buyAdfreeButton.SetActive(false);

    }

    public void NextButton()
    {

        AnalyticsAndAdsAssistant.main.MaybeShowAd();
        
        SceneManager.LoadScene(GameModel.lastWorld);

    }

    public void Quit()
    {
        AnalyticsAndAdsAssistant.main.LogGameEvent("QuitLevel", GameModel.activeLevel);
        // Cleared only after logging, so the event still carries the level being quit.
        GameModel.activeLevel = string.Empty;
        SceneManager.LoadScene(GameModel.lastWorld);
     
    }

    public void Restart()
    {

        // Shows again the controls that GameOver and the out-of-shuffles handler hid.
        for (int i = 0; i < hideOnGameOver.Length; i++)
        {
            hideOnGameOver[i].SetActive(true);
        }

        AnalyticsAndAdsAssistant.main.LogGameEvent("RestartLevel", GameModel.activeLevel);

        boardManager.Restart();
    }

    public void PlayClick()
    {

        AudioAssistant.main.Shot2("click");

    }

    public void ToggleMusic()
    {

        AnalyticsAndAdsAssistant.main.LogGameEvent("ToggleMusic", string.Empty);
        // Flips between 1 (on, the default) and 0; musicOff is visible only while the setting is
        // 0.
        PlayerPrefs.SetInt("Music", PlayerPrefs.GetInt("Music", 1) == 1 ? 0 : 1);
        PlayerPrefs.Save();
        AudioAssistant.main.UpdateMusic();
        musicOff.SetActive(PlayerPrefs.GetInt("Music", 1) == 0);
    }

    public void ToggleSfx()
    {
        AnalyticsAndAdsAssistant.main.LogGameEvent("ToggleSfx", string.Empty);
        PlayerPrefs.SetInt("Sfx", PlayerPrefs.GetInt("Sfx", 1) == 1 ? 0 : 1);
        PlayerPrefs.Save();
        AudioAssistant.main.UpdateSfx();
        sfxOff.SetActive(PlayerPrefs.GetInt("Sfx", 1) == 0);
    }

    public void WatchAdForShuffles()
    {
        // With no ad loaded, the player gets the noAdsAvailable panel and no shuffles.
        if (rewardInter.IsLoaded())
        {

            rewardInter.Show();

            AnalyticsAndAdsAssistant.main.LogGameEvent("WatchAdAdmob", string.Empty);
           
        }
        else
        {

            AnalyticsAndAdsAssistant.main.LogGameEvent("AdNotReady", string.Empty);

            noAdsAvailable.SetActive(true);
        }

    }

    void LoadAd()
    {
        AdRequest req = new AdRequest.Builder().Build();
        rewardInter.LoadAd(req);
    }

    /// <summary>
    /// Each close of the ad grants EXTRA_SHUFFLE_COUNT shuffles and reshuffles the board at once.
    /// It then loads the next ad so a later request can succeed.
    /// </summary>
    void Inter_OnAdClosed(object sender, System.EventArgs e)
    {
        GameModel.Instance.Shuffles += EXTRA_SHUFFLE_COUNT;
        boardManager.DoShuffle();

        LoadAd();

        AnalyticsAndAdsAssistant.main.LogAdEvent("successAdmob", "shuffles", EXTRA_SHUFFLE_COUNT);
    }

    void GameOver()
    {

        for (int i = 0; i < hideOnGameOver.Length; i++)
        {
            hideOnGameOver[i].SetActive(false);
        }

        if (buyAdfreeButton != null)
        {
            // The remote chance is compared with Random.value. With 0.3, a roll of 0.25 shows the
            // button and a roll of 0.5 hides it, and the cross-promo then appears once its link is
            // fetched. Once megvette is 1, the button stays hidden whatever the roll.
            float chance = (float)FirebaseRemoteConfig.GetValue("show_remove_ads_chance").DoubleValue;

            bool show = PlayerPrefs.GetInt("megvette", 0) == 0;
            show = show && chance >= Random.value;
            buyAdfreeButton.SetActive(show);
            crossPromo.SetActive(!show && crossPromoLink != null);
        }

        if (thankYou != null)
            thankYou.SetActive(false);


        string[] levels = new string[1];

        // Scores are requested for the loaded level only; the answer comes back through
        // Instance_friendScoresLoadedListener.
        if (GameModel.levelToLoad != null)
        {

            levels[0] = GameModel.levelToLoad.name;
            StartCoroutine(GameModel.Instance.FriendScores(levels, GameModel.Instance.friendCache));
        }


        AudioAssistant.main.Shot2("gameOver");




        // The level counts as won only when no tiles remain; any other game over is a loss.
        bool levelWon = boardManager.TileCount == 0;

        gameOverPanel.SetActive(true);

        scoreText.text = string.Format("{0:n0}", GameModel.Instance.Score);
        bestText.text = string.Format("{0:n0}", GameModel.Instance.BestScoreOfCurrent(levelWon));
        // The cup appears whenever this score equals the stored best, so a tie with an earlier run
        // also shows it.
        cupImage.SetActive(GameModel.Instance.Score == GameModel.Instance.BestScoreOfCurrent(levelWon));

        winTitle.enabled = levelWon;
        failTitle.enabled = !levelWon;

        winParticles.SetActive(levelWon);

        // Retry is offered only after a loss.
        retryButton.SetActive(!levelWon);


        if (levelWon)
        {
            AnalyticsAndAdsAssistant.main.LogGameEvent("LevelWon", GameModel.activeLevel);

            int counter = PlayerPrefs.GetInt("GamesWon", 0);
            counter++;
            PlayerPrefs.SetInt("GamesWon", counter);

            // The counter is increased before the check, so the rate-us panel appears on the 12th,
            // 15th and 18th win and so on, never before that, and stops once rated is set.
            if (counter > 10 && counter % 3 == 0 && PlayerPrefs.GetInt("rated",0) == 0)
            {
                rateUsPanel.SetActive(true);
            }

        }
        else
        {
            AnalyticsAndAdsAssistant.main.LogGameEvent("LevelFailed", GameModel.activeLevel);
        }

    }

    void BoardManager_outOfShufflesListener()
    {
        // Clears any earlier no-ads notice before the out-of-shuffles panel opens.
        noAdsAvailable.SetActive(false);
        for (int i = 0; i < hideOnGameOver.Length; i++)
        {
            hideOnGameOver[i].SetActive(false);
        }
        noMoreShufflesPanel.SetActive(true);
        AudioAssistant.main.Shot2("outOfShuffles");
    }

    


    /// <summary>
    /// Only the first level name is used, matching the one-level request that GameOver makes.
    /// </summary>
    void Instance_friendScoresLoadedListener(string[] levels, string data)
    {
        friendScoresBuffer = data;
        FillFriendScores(levels[0]);
    }

    void FillFriendScores( string level)
    {
        LevelList.FillFriendScores(friendScoreHolders, friendScoresBuffer, level);
    }

    private void OnDestroy()
    {

        // Unsubscribing stops GameModel from calling into this component once it is destroyed; the
        // ad object is destroyed with it.
        GameModel.Instance.friendScoresLoadedListener -= Instance_friendScoresLoadedListener;
        rewardInter.Destroy();

    }
}
