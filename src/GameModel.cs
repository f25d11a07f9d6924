/*
 * Keeps the player's saved game state in one object that survives scene loads: best scores per
 * level, unlocked worlds, daily reward and play streak marks, and a shuffle counter that refills
 * over time. Awake keeps the first instance, sets remote config defaults, loads saved values from
 * PlayerPrefs, starts a once-per-second refill coroutine and may open the game scene for the saved
 * active level. Setting Shuffles or Score raises events for listeners, and the refill loop also
 * reports a countdown each tick. Best scores are posted after a win, friends' scores are requested
 * and returned through an event, and state is written back on pause, destroy and each refill.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using static SocialStuff;
using Area730.Notifications;

public class GameModel : MonoBehaviour
{
    public static string myFBId = string.Empty;
    public static string myName = "Player";
    public static TextAsset levelToLoad;
    public static int lastWorld = 0;
    /// <summary>
    /// Static so it outlives scenes; the 10 here is replaced in LoadParameters by the saved count,
    /// or by SHUFFLE_MAX when nothing is saved.
    /// </summary>
    private static int shuffleCount = 10;
    public static int daysInRow;
    public static string lastFinishedLevel;
    public static string activeLevel;
    public static GameModel Instance;
    public static bool showWorldList;
    public List<Friend> friendCache = new List<Friend>();

    /// <summary>
    /// Static score of the level in play; BestScoreOfCurrent compares it with the stored best when
    /// a level is won.
    /// </summary>
    private static int score;

    /// <summary>
    /// These two values only act as remote config defaults in Awake; LoadParameters then overwrites
    /// both with the remote config values.
    /// </summary>
    private float SHUFFLE_REPLENISH_INTERVAL = 300;
    private int SHUFFLE_MAX = 50;

    public delegate void ShuffleCountChangedListener(int newCount);
    public delegate void ShuffleCountDownListener(int secondsLeft, bool maxed);
    public delegate void ScoreChangedListener(int newScore);
    public delegate void FriendScoresLoadedListener(string[] levels, string data);
    public event ShuffleCountChangedListener shuffleChangedListener;
    public event ShuffleCountDownListener shuffleCountDownListener;
    public event ScoreChangedListener scoreChangedListener;
    public event FriendScoresLoadedListener friendScoresLoadedListener;

    /// <summary>
    /// Refill clock in seconds on the same scale as timeNow in ShuffleGenerator; LoadParameters
    /// sets it to -1 when nothing is saved, which makes the first tick see a long elapsed time and
    /// top the count up to the cap.
    /// </summary>
    private static double lastShuffleUse = 0;
    /// <summary>
    /// Filled in Awake with every level asset name starting with "L_"; WorldLevelStats and
    /// SendScores only look at these names.
    /// </summary>
    private List<string> levelNames = new List<string>();

    private void Awake()
    {
        // A second GameModel created by a later scene load destroys its own object, so the first
        // one, kept by DontDestroyOnLoad, stays the only Instance.
        if (Instance == null)
        {
            Instance = this;
            Dictionary<string, object> defaults = new Dictionary<string, object>();
            defaults.Add("shuffle_replenish_interval", SHUFFLE_REPLENISH_INTERVAL);
            defaults.Add("shuffle_max", SHUFFLE_MAX);
            defaults.Add("ad_interval", 120.0f);
            defaults.Add("show_remove_ads_chance", 0.2f);
            // Defaults are set before LoadParameters so its GetValue calls return these values
            // when no fetched value exists.
            FirebaseRemoteConfig.SetDefaults(defaults);
            DontDestroyOnLoad(this);
            LoadParameters();
            // Started after LoadParameters so the first tick already works with the loaded count
            // and refill clock.
            StartCoroutine(ShuffleGenerator());

            // Marks today by day of year with the year as its value; DaysPlayedInRow reads these
            // keys, so this must run after LoadParameters or today would not count yet.
            PlayerPrefs.SetInt("dayPlayed_" + DateTime.Today.DayOfYear, DateTime.Today.Year);
            PlayerPrefs.Save();

            // Levels load as text assets; only names starting with "L_" are kept, and the one
            // equal to the saved activeLevel becomes levelToLoad.
            TextAsset[] levels = Resources.LoadAll<TextAsset>("Levels/");
            foreach (var l in levels)
            {
                if (l.name.StartsWith("L_"))
                {
                    if (l.name == activeLevel)
                    {
                        levelToLoad = l;
                    }
                    levelNames.Add(l.name);
                }
            }
            // When a level was active at the last save the game resumes straight in GameScene;
            // with no matching asset the current scene stays.
            if(levelToLoad != null)
            {
                SceneManager.LoadScene("GameScene");
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Counts the levels of one world and those with a stored best above zero. For "World_2" the
    /// prefix becomes "l_world 2_", matched case-insensitively, so "L_World 2_5" counts while
    /// "L_World 20_1" does not thanks to the trailing underscore.
    /// </summary>
    public void WorldLevelStats(string worldName, out int total, out int won)
    {
        total = 0;
        won = 0;

        string worldStartName = worldName.ToLower().Replace("world_", "world ");

        foreach (string levelName in levelNames)
        {
            if (levelName.ToLower().StartsWith("l_" + worldStartName + "_"))
            {
                total++;
                if (BestScore(levelName) > 0)
                {
                    won++;
                }
            }
        }
    }

    /// <summary>
    /// Builds a JSON object of every level with a positive best, score as a string, e.g. { "L_a" :
    /// "120","L_b" : "80"}, and posts it with the player id.
    /// </summary>
    public IEnumerator SendScores()
    {
        string json = "{ ";
        foreach (string levelName in levelNames)
        {
            int levelScore = PlayerPrefs.GetInt("best_" + levelName, 0);
            if (levelScore > 0)
            {
                // The object starts as "{ " (2 characters), so this puts a comma before each entry
                // except the first.
                if (json.Length > 3)
                {
                    json += ",";
                }
                json += "\"" + levelName + "\" : \"" + levelScore.ToString() + "\"";
            }
        }
        json += "}";
        byte[] pData = Encoding.ASCII.GetBytes(json.ToCharArray());
        // The JSON goes as Base64 so quotes and braces pass through form encoding; the Base64 is
        // escaped so its plus signs do not turn into spaces.
        string data = "s=" + Uri.EscapeDataString(Convert.ToBase64String(pData)) + "&i=" + myFBId;
        WWW www = new WWW("https://scores.example/mjp", Encoding.ASCII.GetBytes(data));
        // Waits for the request to finish; the response is not read.
        yield return www;
    }

    /// <summary>
    /// With an empty friend list the listeners get empty data at once and no request is made;
    /// otherwise level names ("l") and friend ids ("f") are posted Base64-encoded and the raw
    /// response text goes to the listeners.
    /// </summary>
    public IEnumerator FriendScores(string[] levelnames, List<Friend> friends)
    {
        if (friends.Count == 0)
        {
            OnFriendScoresLoaded(levelnames, string.Empty);
        }
        else
        {
            string json = "{ \"l\" : [";
            int cnt = 0;
            foreach (string s in levelnames)
            {
                if (cnt > 0)
                {
                    json += ",";
                }
                json += "\"" + s + "\"";
                cnt++;
            }
            json += "], \"f\" : [ ";
            cnt = 0;
            foreach (Friend f in friends)
            {
                if (cnt > 0)
                {
                    json += ",";
                }
                json += "\"" + f.id + "\"";
                cnt++;
            }
            json += "] }";
            byte[] pData = Encoding.ASCII.GetBytes(json.ToCharArray());
            string data = "fp=" + Uri.EscapeDataString(Convert.ToBase64String(pData)) + "&i=" + myFBId;
            WWW www = new WWW("https://scores.example/mjg", Encoding.ASCII.GetBytes(data));
            yield return www;
            OnFriendScoresLoaded(levelnames, www.text);
        }
    }

    public int BestScore(string name)
    {
        return PlayerPrefs.GetInt("best_" + name, 0);
    }

    /// <summary>
    /// Uses the key of "default" when no level asset is set. Returns the best including this run:
    /// stored 80 and score 120 with actuallyWon gives 120 and stores it, while without a win it
    /// returns 80 and changes nothing.
    /// </summary>
    public int BestScoreOfCurrent(bool actuallyWon)
    {
        string levelName = "default";
        if (levelToLoad != null)
        {
            levelName = levelToLoad.name;
        }
        int bestScore = PlayerPrefs.GetInt("best_" + levelName, 0);
        if (actuallyWon)
        {
            if (bestScore < score)
            {
                bestScore = score;
                PlayerPrefs.SetInt("best_" + levelName, score);
            }
            lastFinishedLevel = levelName;
            // StartCoroutine runs SendScores up to its first yield right away, so the posted JSON
            // already holds the best set just above.
            StartCoroutine(SendScores());
            PlayerPrefs.Save();
        }
        return bestScore;
    }
    public static bool IsWorldUnlocked(int sceneId)
    {
        return PlayerPrefs.GetInt("unlocked_world_" + sceneId, 0) == 1;
    }

    public static void UnlockWorld(int sceneId)
    {
        PlayerPrefs.SetInt("unlocked_world_" + sceneId, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A level counts as finished once a best above zero is stored, the same rule WorldLevelStats
    /// uses for won levels.
    /// </summary>
    public static bool LevelFinished(string name)
    {
        return PlayerPrefs.GetInt("best_" + name, 0) > 0;
    }

    /// <summary>
    /// Only the singleton saves; a duplicate destroyed in Awake also reaches this through OnDestroy
    /// and would otherwise overwrite saved values with its own defaults.
    /// </summary>
    public void SaveParameters()
    {
        if (Instance == this)
        {
            PlayerPrefs.SetFloat("lastShuffleUse", (float)lastShuffleUse);
            Debug.Log("Saving lastSHuffle use: " + lastShuffleUse);
            PlayerPrefs.SetInt("shuffles", shuffleCount);
            PlayerPrefs.SetInt("lastWorld", lastWorld);
            PlayerPrefs.SetString("activeLevel", activeLevel);
            PlayerPrefs.SetString("myFBId", myFBId);
            PlayerPrefs.SetString("myName", myName);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Rewards naming shuffles take the first space-separated word as the amount, e.g. "5 shuffles"
    /// adds 5 through the Shuffles setter so listeners update; a first word that is not a number
    /// makes int.Parse throw before the claim is recorded.
    /// </summary>
    public void ClaimDailyReward(string reward)
    {
        if (reward.Contains("shuffles"))
        {
            string[] parts = reward.Split(' ');
            Shuffles += int.Parse(parts[0]);
        }
        // Claims are keyed by day of year and hold the year, so last year's claim on the same day
        // does not count.
        PlayerPrefs.SetInt("reward_" + DateTime.Today.DayOfYear, DateTime.Today.Year);
        PlayerPrefs.Save();
    }

    public bool DailyRewardClaimed()
    {
        return PlayerPrefs.GetInt("reward_" + DateTime.Today.DayOfYear, 0) == DateTime.Today.Year;
    }

    /// <summary>
    /// Schedules the shuffles-full notification unless the "Notifications" preference is 0, logs
    /// the event, then quits.
    /// </summary>
    public void QuitGame()
    {
        if (PlayerPrefs.GetInt("Notifications", 1) == 1)
        {
            SetNotification();
        }
        AnalyticsAndAdsAssistant.main.LogGameEvent("QuitGame", string.Empty, 0);
        Application.Quit();
    }

    /// <summary>
    /// SHUFFLE_MAX is read before the saved count so a first start begins at the remote cap; the
    /// streak is computed here, before Awake marks today.
    /// </summary>
    private void LoadParameters()
    {
        if (Instance == this)
        {
            SHUFFLE_REPLENISH_INTERVAL = (float)FirebaseRemoteConfig.GetValue("shuffle_replenish_interval").DoubleValue;
            SHUFFLE_MAX = (int)FirebaseRemoteConfig.GetValue("shuffle_max").LongValue;
            lastShuffleUse = PlayerPrefs.GetFloat("lastShuffleUse", -1);
            shuffleCount = PlayerPrefs.GetInt("shuffles", SHUFFLE_MAX);
            
            lastWorld = PlayerPrefs.GetInt("lastWorld", 0);
            activeLevel = PlayerPrefs.GetString("activeLevel", string.Empty);
            myFBId = PlayerPrefs.GetString("myFBId", "1234");
            myName = PlayerPrefs.GetString("myName", "Player");
            daysInRow = DaysPlayedInRow();
        }
    }

    /// <summary>
    /// Counts today plus each earlier day marked with the matching year, stopping at the first gap
    /// and looking back at most 13 days, so the result is 1 to 14. Marks yesterday and the day
    /// before but none three days ago give 3.
    /// </summary>
    private int DaysPlayedInRow()
    {
        int days = 1;
        for (int i = 1; i < 14; i++)
        {
            DateTime time = DateTime.Today.AddDays(-i);
            if (PlayerPrefs.GetInt("dayPlayed_" + time.DayOfYear, 0) == time.Year)
            {
                days++;
            }
            else
            {
                break;
            }
        }
        // Analytics may not exist yet when this runs from Awake, so the log is skipped then.
        if (AnalyticsAndAdsAssistant.main != null)
        { 
            AnalyticsAndAdsAssistant.main.LogGameEvent("DaysInRow", days.ToString(), 0);
        }
        return days;
    }

    /// <summary>
    /// Every second either grants the shuffles earned since the refill clock or reports the seconds
    /// left to the next one; it never ends while the object lives.
    /// </summary>
    private IEnumerator ShuffleGenerator()
    {
        while(true)
        { 
            // Times are seconds since 2016-01-01 UTC, so lastShuffleUse saved in PlayerPrefs stays
            // comparable across restarts; they are kept as doubles, as a float is 32 s coarse here.
            double timeNow = (DateTime.Now.ToUniversalTime() - new DateTime(2016, 1, 1)).TotalSeconds;
            if (timeNow - lastShuffleUse > SHUFFLE_REPLENISH_INTERVAL && shuffleCount < SHUFFLE_MAX)
            {
                // Whole intervals elapsed, e.g. with a 300 s interval and 1000 s since last use
                // this gives floor(3.33) = 3 shuffles.
                int timePassed = Mathf.FloorToInt((float)((timeNow - lastShuffleUse) / SHUFFLE_REPLENISH_INTERVAL));
                // Caps the grant at the room left: count 48, cap 50 and 3 earned intervals grant
                // 2.
                if (shuffleCount + timePassed >= SHUFFLE_MAX)
                {
                    timePassed = SHUFFLE_MAX - shuffleCount;
                }
                // The clock moves on by one interval for each shuffle granted, so the next ticks
                // do not grant the same time again.
                lastShuffleUse += SHUFFLE_REPLENISH_INTERVAL * timePassed;
                Shuffles += timePassed;
                SaveParameters();
            }
            else
            {
                // Seconds left in the current interval, rounded up: with 300 s per shuffle and 120
                // s elapsed this reports 180; maxed tells listeners the count is at the cap.
                OnShuffleCountdown(Mathf.CeilToInt((float)(SHUFFLE_REPLENISH_INTERVAL - timeNow + lastShuffleUse)), Shuffles >= SHUFFLE_MAX);
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Pausing schedules the refill notification and saves, resuming cancels any pending
    /// notification.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // app is paused
            if (PlayerPrefs.GetInt("Notifications", 1) == 1)
            {
                SetNotification();
            }
            SaveParameters();
        }
        else
        {
            //app resumed
            ClearNotification();
        }
    }

    void OnDestroy()
    {
        SaveParameters();
    }

    /// <summary>
    /// Seconds until the count reaches SHUFFLE_MAX, or 0 when it already has. With cap 50, count
    /// 47, 300 s per shuffle and 400 s since the clock, the first wait is -100, the loop earns one
    /// shuffle and leaves 200 s, and two missing remain, so 200 + 1 × 300 = 500.
    /// </summary>
    private int SecondsTillFullShuffles()
    {
        int secondsResult = 0;

        if (shuffleCount < SHUFFLE_MAX)
        {
            double nextShuffleTime = lastShuffleUse + SHUFFLE_REPLENISH_INTERVAL;
            double timeNow = (DateTime.Now.ToUniversalTime() - new DateTime(2016, 1, 1)).TotalSeconds;
            if (nextShuffleTime < 0)
            {
                nextShuffleTime = timeNow + SHUFFLE_REPLENISH_INTERVAL;
            }
            int timeDiff = (int)Math.Ceiling(nextShuffleTime - timeNow);
            int shufflesMissing = SHUFFLE_MAX - shuffleCount;
            if (timeDiff > 0)
            {
                secondsResult = timeDiff;
            }
            else
            {
                // Each missed interval is treated as a shuffle already earned; what is left of the
                // current one is the wait for the next.
                while (timeDiff < 0)
                {
                    timeDiff += (int)SHUFFLE_REPLENISH_INTERVAL;
                    shufflesMissing--;
                }
                secondsResult = timeDiff;
            }
            // After the next shuffle, each remaining missing one takes a full interval.
            secondsResult += (shufflesMissing - 1) * (int)SHUFFLE_REPLENISH_INTERVAL;
        }
        Debug.Log("Shuffles full in: " + secondsResult);

        return secondsResult;
    }
    
    private void ClearNotification()
    {
        Debug.Log("ClearNotification");
        AndroidNotifications.cancelNotification(NOTIFICATION_ID);
    }
    
    /// <summary>
    /// Schedules one notification for the moment shuffles are full, with the delay in milliseconds;
    /// when the count is already full nothing is scheduled.
    /// </summary>
    private void SetNotification()
    {
        
        int seconds = SecondsTillFullShuffles();
        if (seconds > 0)
        {
            NotificationBuilder builder = new NotificationBuilder(NOTIFICATION_ID, LocalizationAssistant.main.GetString("NotificationTitle"), LocalizationAssistant.main.GetString("NotificationText"))
                .setDefaults(-1)
                .setAlertOnlyOnce(true)
                .setSmallIcon("default_iconmj")
                .setLargeIcon("mjicon_512")
                .setDelay((long)seconds * 1000)
                .setRepeating(false)
                .setAutoCancel(true);
            AndroidNotifications.scheduleNotification(builder.build());
        }
        Debug.Log("SetNotification: " + seconds);
    }

    /// <summary>
    /// The same id schedules and cancels, so ClearNotification removes the pending notification on
    /// resume.
    /// </summary>
    private int NOTIFICATION_ID = 4567;

    /// <summary>
    /// The On* raisers call their event only when a listener is subscribed.
    /// </summary>
    protected virtual void OnShuffleChanged()
    {
        if (shuffleChangedListener != null)
        {
            shuffleChangedListener(shuffleCount);
        }
    }

    protected virtual void OnScoreChanged()
    {
        if (scoreChangedListener != null)
        {
            scoreChangedListener(score);
        }
    }

    protected virtual void OnShuffleCountdown(int seconds, bool maxed)
    {
        if (shuffleCountDownListener != null)
        {
            shuffleCountDownListener(seconds, maxed);
        }
    }

    protected virtual void OnFriendScoresLoaded(string[] levels, string data)
    {
        if (friendScoresLoadedListener != null)
        {
            friendScoresLoadedListener(levels, data);
        }
    }

    /// <summary>
    /// While the count sits at the cap ShuffleGenerator never moves the refill clock, so spending
    /// from a full count restarts the clock now; otherwise the time spent full would be granted
    /// back at once.
    /// </summary>
    public int Shuffles
    {
        get
        {
            return shuffleCount;
        }
        set
        {
            if (shuffleCount == value)
            {
                return;
            }
            if (shuffleCount > value && shuffleCount == SHUFFLE_MAX)
            {
                lastShuffleUse = (DateTime.Now.ToUniversalTime() - new DateTime(2016, 1, 1)).TotalSeconds;
                SaveParameters();
            }
            shuffleCount = value;
            OnShuffleChanged();
        }
    }

    /// <summary>
    /// Listeners hear only real changes; setting the same score raises nothing.
    /// </summary>
    public int Score
    {
        get
        {
            return score;
        }
        set
        {
            if (score == value)
            {
                return;
            }
            score = value;
            OnScoreChanged();
        }
    }
}
