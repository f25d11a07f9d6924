// One test a job of shared/SCOPE.md, each driving the example's scenes the way a player does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact drives the game through the Play helper. Boot(true, …) starts from the prefs its
/// lambda writes, and Boot(false) keeps the saved state. Do runs scripted inputs such as press,
/// tap, toggle, key and wait, and returns what was printed. Screen and Shown read the printed
/// screen.
/// </summary>
public class JobTests
{
    [Fact]
    public void Job01_StartLoadsSavedStateAndReopensUnfinishedLevel()
    {
        Play.Boot();
        Assert.Equal("50", Play.Shown("Shuffles"));
        Assert.Equal("1", Play.Shown("DayCount"));

        // With lastShuffleUse at now, no refill time has passed. The dayPlayed key for yesterday's
        // day of year, holding its year, makes today the second day in a row, so only the daily
        // reward changes the saved count.
        Play.Boot(true, () =>
        {
            PlayerPrefs.SetInt("shuffles", 7);
            PlayerPrefs.SetFloat("lastShuffleUse", (float)Play.Now());
            PlayerPrefs.SetInt("dayPlayed_" + DateTime.Today.AddDays(-1).DayOfYear, DateTime.Today.AddDays(-1).Year);
        });
        // The saved 7 plus the second day's reward of 5.
        Assert.Equal("12", Play.Shown("Shuffles"));
        Assert.Equal("2", Play.Shown("DayCount"));

        // Open(1, 2) starts level 2 of World 1; leaving it unfinished and booting with saved state
        // kept must reopen it in GameScene.
        Play.Open(1, 2);
        Play.Boot(false);
        Assert.StartsWith("== GameScene", Play.Screen);
        Assert.Equal("Two Rows", Play.Shown("LevelName"));
    }

    [Fact]
    public void Job02_WorldListShowsStatsLocksPremiumAndOpensWorld()
    {
        // The best key is best_ plus the level name, and a stored best of 500 counts level 1 as
        // done, giving Bamboo Garden 1/3.
        Play.Boot(true, () => PlayerPrefs.SetInt("best_L_World 1_Level 1", 500));
        Play.Do("press Play");
        string screen = Play.Screen;
        // Screen lines follow in order, so each Contains checks a card's rows together rather than
        // just their presence somewhere.
        Assert.Contains("Text Title: Bamboo Garden\nText Stats: 1/3", screen);
        Assert.Contains("Text Title: Dragon Hills\nText Stats: 0/3", screen);
        Assert.Contains("Text Title: Golden Pack\nText Stats: 0/1\nButton Open (not interactable)\nButton Locked", screen);

        // Locked opens the pack's purchase panel with one buy button per price and no Open
        // buttons.
        Play.Do("press Locked");
        screen = Play.Screen;
        Assert.Contains("Text PackName: Golden Pack", screen);
        Assert.Contains("Button Buy3\nText Price: $1.99\nText Price: $2.99\nText Price: $3.99", screen);
        Assert.DoesNotContain("Button Open", screen);

        // BackToWorlds returns to the world list, whose second Open button loads World_2.
        Play.Do("press BackToWorlds", "press Open 2");
        Assert.StartsWith("== World_2", Play.Screen);
    }

    [Fact]
    public void Job03_LevelListShowsTitlesBestsDetailsAndNavigates()
    {
        Play.Boot(true, () => PlayerPrefs.SetInt("best_L_World 1_Level 2", 800));
        // World 1's list must show a dash for level 1, which has no best, and the seeded 800 for
        // level 2.
        Play.Do("press Play", "press Open 1");
        Assert.Contains("Text LevelName: First Steps\nText Best: -\nText BestTitle: Best", Play.Screen);
        Assert.Contains("Text LevelName: Two Rows\nText Best: 800", Play.Screen);

        // The details panel of level 2 carries its best and a thumbnail named after the level,
        // with no Name rows.
        Play.Do("press Level 2");
        string details = Play.Screen;
        Assert.Contains("Text Title: Two Rows\nText YourBest: 800\nImage Thumb [L_World 1_Level 2]", details);
        Assert.DoesNotContain("Text Name:", details);
        // Level 3 has no thumbnail, and Next from World 1 loads World_2.
        Play.Do("press Back", "press Level 3");
        Assert.DoesNotContain("Image Thumb", Play.Screen);
        Play.Do("press Back", "press Next");
        Assert.StartsWith("== World_2", Play.Screen);
        // The next scene is the premium world, so World_2 offers no Next.
        Assert.DoesNotContain("Button Next", Play.Screen);
        // PlayFirst starts World 2's first level; Quit then returns to World_2, Back goes on to
        // the world list, and another Back goes to the main menu.
        Play.Do("press PlayFirst");
        Assert.Equal("Bridge", Play.Shown("LevelName"));

        Play.Do("press Quit");
        Assert.StartsWith("== World_2", Play.Screen);
        Play.Do("press Back");
        Assert.Equal("Choose a world", Play.Shown("WorldsTitle"));
        Play.Do("press Back");
        // The Random button's pool must leave out levels named L_World 22_2…, and pressing it must
        // print an empty bad-level report before entering GameScene.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectOfType<RandomLevelButton>().levels, l => l.name.StartsWith("L_World 22_2"));
        Assert.Contains("Bad levels:\n\n", Play.Do("press Random"));
        Assert.StartsWith("== GameScene", Play.Screen);
    }

    [Fact]
    public void Job04_PlaySelectsUnselectsAndMatchesFreeTilesForPoints()
    {
        Play.Boot();
        Play.Open(1, 3);
        List<Play.TileView> tiles = Play.Tiles();
        // Level 3 of World 1 deals 36 tiles with 16 free, and exactly the blocked ones are printed
        // as dimmed.
        Assert.Equal(36, tiles.Count);
        Assert.Equal(16, tiles.Count(t => t.Free));
        Assert.All(tiles, t => Assert.Equal(!t.Free, t.Line.Contains("(dimmed)")));
        Assert.Equal("36", Play.Shown("Tiles"));

        // The blocked tile is the one with the largest Y. Tapping it must not select it, while a
        // free tile selects with a sound and a second tap unselects it.
        Play.TileView blocked = tiles.Where(t => !t.Free).OrderByDescending(t => t.Y).First();
        Assert.DoesNotContain("Sound: select", Play.Do("tap " + blocked.At));
        Play.TileView free = tiles.First(t => t.Free);
        Assert.Contains("Sound: select", Play.Do("tap " + free.At));
        Assert.Contains(free.Line + " (Select)", Play.Screen);
        Play.Do("tap " + free.At);
        Assert.DoesNotContain("(Select)", Play.Screen);

        // MatchPair returns true when it made a match. The first match scores 100 and removes two
        // tiles; the second adds 120, giving 220.
        Assert.True(Play.MatchPair());
        Assert.Equal("100", Play.Shown("Score"));
        Assert.Equal("100", Play.Shown("Points"));
        Assert.Equal("34", Play.Shown("Tiles"));
        // Pairs shows while ShowMoves is on, as it is by default; Job10 turns it off and expects
        // Pairs gone.
        Assert.NotNull(Play.Shown("Pairs"));
        Assert.True(Play.MatchPair());
        Assert.Equal("220", Play.Shown("Score"));
        Assert.Equal("32", Play.Shown("Tiles"));
    }

    [Fact]
    public void Job05_GameOverOnWinAndOnLoss()
    {
        // GamesWon starts at 11, so this win also brings up the rating prompt, which Later
        // dismisses.
        Play.Boot(true, () => PlayerPrefs.SetInt("GamesWon", 11));
        Play.Open(1, 1);
        // Matching until MatchPair returns false clears the level for a win.
        while (Play.MatchPair())
        {
        }
        string screen = Play.Screen;
        Assert.Contains("Text WinTitle: You won!", screen);
        Assert.DoesNotContain("FailTitle", screen);
        Assert.Equal(Play.Shown("Score"), Play.Shown("FinalScore"));
        Assert.Equal(Play.Shown("FinalScore"), Play.Shown("BestScore"));
        // FinalScore may carry thousands separators, so commas are removed before comparing it
        // with the stored best.
        Assert.Equal(int.Parse(Play.Shown("FinalScore").Replace(",", string.Empty)), PlayerPrefs.GetInt("best_L_World 1_Level 1"));
        Assert.Contains("Text Cup:", screen);
        Assert.Contains("Text RateUsTitle: Enjoying the game?", screen);
        Assert.DoesNotContain("Button Restart", screen);
        Assert.DoesNotContain("Button Shuffle", screen);
        Play.Do("press Later", "press Next");
        Assert.StartsWith("== World_1", Play.Screen);

        // World 2 level 3 is expected to dead-end: Shuffle logs that no good shuffle was found,
        // and a second later the game ends with No more moves and a Restart button.
        Play.Do("press Back", "press Open 2", "press Level 3", "press Start");
        Assert.Contains("Log: Failed to get good shuffle!", Play.Do("press Shuffle", "wait 1"));
        screen = Play.Screen;
        Assert.Contains("Text FailTitle: No more moves", screen);
        Assert.Contains("Button Restart", screen);
        Play.Do("press Restart");
        Assert.DoesNotContain("GameOverTitle", Play.Screen);
        Assert.Contains("Button Shuffle", Play.Screen);
        // Restart hides the game-over panel and redeals all four tiles.
        Assert.Equal(4, Play.Tiles().Count);
    }

    [Fact]
    public void Job06_HintAfterTenIdleSecondsUnlessSwitchedOff()
    {
        Play.Boot();
        Play.Open(1, 1);
        // Nine idle seconds stay short of the ten-second limit. Two more pass it and mark two
        // tiles with the same sprite, which is a matching pair.
        Play.Do("wait 9");
        Assert.DoesNotContain("(Hint)", Play.Screen);
        Play.Do("wait 2");
        List<Play.TileView> hinted = Play.Tiles().Where(t => t.Line.EndsWith("(Hint)")).ToList();
        Assert.Equal(2, hinted.Count);
        Assert.Equal(hinted[0].Sprite, hinted[1].Sprite);

        // The Hints pref at 0 turns hints off, so even 11 idle seconds mark nothing.
        Play.Boot(true, () => PlayerPrefs.SetInt("Hints", 0));
        Play.Open(1, 1);
        Play.Do("wait 11");
        Assert.DoesNotContain("(Hint)", Play.Screen);
    }

    [Fact]
    public void Job07_ShuffleButtonOutOfShufflesPanelAndWatchingAnAd()
    {
        Play.Boot();
        Play.Open(1, 2);
        // One shuffle takes the count from 50 to 49 and starts the five-minute refill timer. The
        // timer is matched as 05:00 or 04:5x, since a second may pass, and the shuffle keeps all
        // 16 tiles.
        Assert.Contains("Sound: shuf", Play.Do("press Shuffle", "wait 1"));
        Assert.Equal("49", Play.Shown("Shuffles"));
        Assert.Matches("^0(4:5\\d|5:00)$", Play.Shown("ShuffleTimer"));
        Assert.Equal(16, Play.Tiles().Count);

        // Zero shuffles with the last use at now leaves no refill due. Shuffle therefore opens the
        // Out of shuffles panel, which hides the game buttons until Close.
        Play.Boot(true, () =>
        {
            PlayerPrefs.SetInt("shuffles", 0);
            PlayerPrefs.SetFloat("lastShuffleUse", (float)Play.Now());
        });
        Play.Open(1, 2);
        Play.Do("press Shuffle");
        Assert.Equal("Out of shuffles", Play.Shown("OutOfShufflesTitle"));
        Assert.DoesNotContain("Button Hint", Play.Screen);
        Play.Do("press Close");
        Assert.Null(Play.Shown("OutOfShufflesTitle"));
        Assert.Contains("Button Shuffle\nButton Hint\nButton Zoom", Play.Screen);
        Play.Do("press Shuffle");
        // WatchAd shows an interstitial, and a second later grants 4 shuffles and closes the
        // panel; Hint and Zoom then still answer, Zoom with its zoom-in sound.
        Assert.Contains("Interstitial ad shown", Play.Do("press WatchAd", "wait 1"));
        Assert.Equal("4", Play.Shown("Shuffles"));
        Assert.Null(Play.Shown("OutOfShufflesTitle"));
        Assert.Contains("Sound: zoomin", Play.Do("press Hint", "press Zoom"));
    }

    [Fact]
    public void Job08_ZoomFitsAndPansTheBoard()
    {
        Play.Boot();
        Play.Open(1, 1);
        List<Play.TileView> fitted = Play.Tiles();
        // Fitted tiles all lie within the 720-pixel Screen.width.
        Assert.All(fitted, t => Assert.InRange(t.X, 0, 720));
        float Spread(List<Play.TileView> tiles)
        {
            List<int> xs = tiles.Select(t => t.X).ToList();
            return xs.Max() - xs.Min();
        }
        Assert.Contains("Sound: zoomin", Play.Do("press Zoom"));
        List<Play.TileView> zoomed = Play.Tiles();
        // Zoom must widen the tiles' X spread by more than 1.4 times and keep at least one tile on
        // the 720×1280 screen.
        Assert.True(Spread(zoomed) > Spread(fitted) * 1.4f);
        Assert.Contains(zoomed, t => t.X >= 0 && t.X <= 720 && t.Y >= 0 && t.Y <= 1280);
        int x = zoomed[0].X;
        // Dragging 100 pixels right must move the first tile 100 pixels, with ±2 of slack.
        Play.Do("drag 360 640 460 640");
        Assert.InRange(Play.Tiles()[0].X - x, 98, 102);
        Assert.Contains("Sound: zoomout", Play.Do("press Zoom"));
        // Zooming out must return every tile to its fitted position, in the same order.
        Assert.Equal(fitted.Select(t => t.At), Play.Tiles().Select(t => t.At));
    }

    [Fact]
    public void Job09_LevelInProgressResumesFromItsSavedBoard()
    {
        Play.Boot();
        Play.Open(1, 1);
        // One match leaves 6 of level 1's 8 tiles. Booting with saved state kept must then restore
        // the level, the score and the remaining sprites in order.
        Assert.True(Play.MatchPair());
        List<string> left = Play.Tiles().Select(t => t.Sprite).ToList();
        Play.Boot(false);
        Assert.Equal("First Steps", Play.Shown("LevelName"));
        Assert.Equal("100", Play.Shown("Score"));
        Assert.Equal("6", Play.Shown("Tiles"));
        Assert.Equal(left, Play.Tiles().Select(t => t.Sprite));

        // Another level with the same tile count starts from a new deal.
        Play.Do("press Quit");
        // The numbers come in groups of three, one per tile, so eight groups give eight tiles. A
        // score of 0 shows that the saved board of level 1 was not reused.
        Play.OpenCustom("L_Custom_8", 2, 4, 1, 8, 4, 1, 14, 4, 1, 20, 4, 1, 2, 10, 1, 8, 10, 1, 14, 10, 1, 20, 10, 1);
        Assert.Equal(8, Play.Tiles().Count);
        Assert.Equal("8", Play.Shown("Tiles"));
        Assert.Equal("0", Play.Shown("Score"));
    }

    [Fact]
    public void Job10_SettingsTogglesChoicesAndSoundInGame()
    {
        Play.Boot();
        Play.Do("press Settings");
        // All eight toggles start on, and the music line reports on.
        foreach (string name in new[] { "Hints", "AutoShuffle", "ShowFree", "ShowMoves", "AutoZoom", "Notifications", "Music", "Sfx" })
        {
            Assert.Contains("Toggle " + name + ": on", Play.Screen);
        }
        Assert.Contains("Music music: on", Play.Screen);
        // This turns ShowMoves, ShowFree and Music off and picks tile set 1 and background 1; the
        // unchosen tile-set button is then dimmed.
        Play.Do("toggle ShowMoves", "toggle ShowFree", "toggle Music", "press TileSet1", "press Background1");
        Assert.Contains("Toggle ShowMoves: off", Play.Screen);
        Assert.Contains("Music music: off", Play.Screen);
        // The added newline lets the pattern require that TileSet1's line ends there with no
        // (dimmed) mark, even when it is the last screen line.
        Assert.Contains("Button TileSet0 (dimmed)\nButton TileSet1\n", Play.Screen + "\n");
        // This reads with a default of 1, so only a stored 0 passes.
        Assert.Equal(0, PlayerPrefs.GetInt("ShowMoves", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("Background"));
        Play.Do("press Back");
        Play.Open(1, 3);
        List<Play.TileView> tiles = Play.Tiles();
        // Tiles now use the tiles1_ sprites. With ShowFree off, blocked tiles are no longer
        // dimmed, and with ShowMoves off, Pairs is gone.
        Assert.All(tiles, t => Assert.StartsWith("tiles1_", t.Sprite));
        Assert.Contains(tiles, t => !t.Free);
        Assert.DoesNotContain(tiles, t => t.Line.Contains("(dimmed)"));
        Assert.Null(Play.Shown("Pairs"));

        // The in-game Sfx button mutes effects, so the tap prints no sound; MusicOff shows because
        // Music was switched off in settings.
        Play.Do("press Sfx");
        Assert.Equal("off", Play.Shown("SfxOff"));
        Play.TileView first = tiles.First(t => t.Free);
        Assert.DoesNotContain("Sound:", Play.Do("tap " + first.At));
        Assert.Equal("off", Play.Shown("MusicOff"));
        Play.Do("press Sfx", "press Music");
        // Shot2 with an unknown name must print nothing.
        AudioAssistant.main.Shot2("NoSuchSound");
        Assert.DoesNotContain("Sound:", Play.Do());
        // The second tap takes a free tile with another sprite, so it cannot match the tile still
        // selected from the muted tap. It must play the select sound now that effects are on.
        Assert.Contains("Sound: select", Play.Do("tap " + tiles.First(t => t.Free && t.Sprite != first.Sprite).At));
        Assert.Null(Play.Shown("SfxOff"));
        Assert.Null(Play.Shown("MusicOff"));
        Assert.Contains("Music music: on", Play.Screen);
        // Music switched back on in game is saved as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Music", 1));
    }

    [Fact]
    public void Job11_LocalizationPicksTheSystemLanguageElseTheFirstFile()
    {
        Play.Boot();
        Assert.Equal("Mahjong Solitaire", Play.Shown("MainTitle"));
        LocalizationAssistant main = LocalizationAssistant.main;
        // TutorialStep counts steps from zero, so step 0 of level 4 reads step 1.
        Assert.Equal("Don't forget: shuffles help when you are stuck.", main.TutorialStep(1, 2));
        Assert.Equal("Tutorial on level 4, step 1", main.TutorialStep(4, 0));
        // A missing key gives an empty string and a warning in the log.
        Assert.Equal(string.Empty, main.GetString("NoSuchKey"));
        Assert.Contains("Warning: String missing: NoSuchKey", Play.Do());

        // This builds a LocalizationAssistant on an inactive object, so its translations and
        // objects are set before activation, with the system language set only for that moment.
        LocalizationAssistant Load(SystemLanguage language)
        {
            Application.systemLanguage = language;
            GameObject go = new GameObject("Loc");
            go.SetActive(false);
            LocalizationAssistant loc = go.AddComponent<LocalizationAssistant>();
            loc.translations = new[]
            {
                new TextAsset("<resources><string name=\"Hi\">Hello</string></resources>") { name = "strings_English" },
                new TextAsset("<resources><string name=\"Hi\">Szia</string><string name=\"Hi\">Hello again</string></resources>") { name = "strings_Hungarian" },
            };
            loc.objects = new GameObject[0];
            go.SetActive(true);
            Application.systemLanguage = SystemLanguage.English;
            return loc;
        }
        // Hungarian picks strings_Hungarian, whose repeated Hi keeps the first value and logs a
        // duplicate warning. German has no file, so the first file, English, is used.
        Assert.Equal("Szia", Load(SystemLanguage.Hungarian).GetString("Hi"));
        Assert.Contains("Duplicate translation: Hi", Play.Do());
        Assert.Equal("Hello", Load(SystemLanguage.German).GetString("Hi"));
    }

    [Fact]
    public void Job12_EuConsentFromTheGeoCheckWithTogglesAcceptAndDetails()
    {
        // LocalWeb answers the geo check with 1, meaning the player is in the EU, and gives null
        // for every other URL; Requests records what was asked.
        using (LocalWeb web = new LocalWeb(url => url == "http://dorteren.example/geo/iseu.php" ? "1\n" : null))
        {
            Play.Boot();
            // Before any choice, no consent analytics event is sent, the consent panel replaces
            // the menu, and the analytics pref reads 0.
            Assert.DoesNotContain("Analytics: ui_eu consent gdpr", Play.Do());
            Assert.Equal("Your privacy", Play.Shown("ConsentTitle"));
            Assert.DoesNotContain("Button Play", Play.Screen);
            Assert.Equal(0, PlayerPrefs.GetInt("gdpr_anal", 1));

            // Accept is disabled while Ads is unchecked and enabled again once it is checked.
            Play.Do("toggle Ads");
            Assert.Contains("Button Accept (not interactable)", Play.Screen);
            Play.Do("toggle Ads", "toggle Analytics", "toggle PersonalAds");
            // Details opens the Android privacy page and sends no analytics event.
            string log = Play.Do("press Details");
            Assert.Contains("Open URL: http://dorteren.example/android_privacy.txt", log);
            Assert.DoesNotContain("Analytics:", log);
            // Accept stores the consent and the choices and returns to the main menu. Entering a
            // world then reports non-personalized ads, and starting a level still sends no
            // analytics event.
            Play.Do("press Accept");
            Assert.Equal("Mahjong Solitaire", Play.Shown("MainTitle"));
            Assert.Equal(1, PlayerPrefs.GetInt("euaccept_gdpr"));
            Assert.Equal(1, PlayerPrefs.GetInt("gdpr_ads"));
            log = Play.Do("press Play", "press Open 1");
            Assert.Contains("Non-Personalized ads: 1", log);
            Assert.DoesNotContain("Analytics:", Play.Do("press Level 1", "press Start"));

            // After a restart with saved state, the geo check is not asked again, leaving one
            // request.
            Play.Boot(false);
            Assert.Single(web.Requests, "http://dorteren.example/geo/iseu.php");
        }
        // An answer of 0 means outside the EU: no consent panel appears, and a random level start
        // sends its analytics event.
        using (LocalWeb web = new LocalWeb(url => "0"))
        {
            Play.Boot();
            Assert.Contains("http://dorteren.example/geo/iseu.php", web.Requests);
            Assert.Null(Play.Shown("ConsentTitle"));
            Assert.Contains("Analytics: game_LevelStart", Play.Do("press Random"));
        }
    }

    [Fact]
    public void Job13_PurchasesRefusedByTheStoreOrPaidUnlockAndRemoveAds()
    {
        Play.Boot();
        Play.Do("press Play", "press Locked");
        // Until PaysForTests is set, the purchase fails as declined and the pack stays locked.
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'levelpack_1_1', PurchaseFailureReason: PaymentDeclined", Play.Do("press Buy1"));
        Play.Do("press BackToWorlds");
        Assert.Contains("Button Open (not interactable)", Play.Screen);

        UnityEngine.Purchasing.StandInStore.PaysForTests = true;
        // With payment on, Buy2 buys the second product, stores world_22_2_BOUGHT and turns Locked
        // into an enabled Open button.
        Assert.Contains("ProcessPurchase: PASS. Product: 'world_22_2_2'", Play.Do("press Locked", "press Buy2"));
        Assert.Equal(1, PlayerPrefs.GetInt("world_22_2_BOUGHT"));
        Assert.Contains("Text Title: Golden Pack\nText Stats: 0/1\nButton Open\n", Play.Screen + "\n");
        Assert.DoesNotContain("Button Locked", Play.Screen);
        // The third Open loads the pack's scene, whose first level is Golden Gate.
        Play.Do("press Open 3");
        Assert.StartsWith("== world_22_2", Play.Screen);
        Assert.Equal("Golden Gate", Play.Do("press Level 1") == null ? null : Play.Shown("Title"));

        Play.Do("press Back", "press Back", "press Back", "press Settings");
        // Restore is refused on Android, the platform Application.platform reports.
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Play.Do("press Restore"));
        Play.Do("press Back");
        Play.Open(1, 1);
        UnityEngine.Object.FindObjectOfType<PurchaseManager>().BuyAdFree();
        Assert.Equal(1, PlayerPrefs.GetInt("megvette"));
    }

    [Fact]
    public void Job14_NotificationScheduledOnPauseOrQuitWhileShufflesAreNotFull()
    {
        // The last use is taken once, 100 seconds back, so the seeding and the expected delay use
        // the same value.
        float lastUse = (float)(Play.Now() - 100);
        Play.Boot(true, () =>
        {
            PlayerPrefs.SetInt("shuffles", 40);
            PlayerPrefs.SetFloat("lastShuffleUse", lastUse);
        });
        // With 40 of 50 shuffles, ten refills are due; pausing schedules the refill notification,
        // and the log gives its delay in seconds after SetNotification:.
        string log = Play.Do("pause");
        Assert.Contains("Notification 4567 scheduled: \"Shuffles refilled\" / \"Your shuffles are full again. Come back and play!\"", log);
        int seconds = int.Parse(log.Split("SetNotification: ")[1].Split('\n')[0]);
        // The next shuffle one interval after the saved use, to the second, then nine more.
        double expected = lastUse - Play.Now() + 300 + 9 * 300;
        // With lastUse 100 seconds back this is -100 + 300 + 2700 = 2900 seconds, with ±2 of slack
        // for time passing.
        Assert.InRange(seconds, expected - 2, expected + 2);
        // Resume cancels the notification, and Exit schedules it again before quitting.
        Assert.Contains("Notification 4567 cancelled", Play.Do("resume"));
        log = Play.Do("press Exit");
        Assert.Contains("Notification 4567 scheduled", log);
        Assert.Contains("Application quit", log);

        // With Notifications at 0, pausing schedules nothing.
        Play.Boot(false, () => PlayerPrefs.SetInt("Notifications", 0));
        Assert.DoesNotContain("scheduled", Play.Do("pause"));
        // A fresh start has full shuffles, so pausing sets a zero delay and schedules nothing.
        Play.Boot();
        log = Play.Do("pause");
        Assert.Contains("SetNotification: 0", log);
        Assert.DoesNotContain("scheduled", log);
    }

    [Fact]
    public void Job15_DailyRewardShownAndClaimedOncePerDay()
    {
        // Yesterday's play record makes today day 2, whose 5-shuffle reward takes the default 50
        // to 55.
        Play.Boot(true, () => PlayerPrefs.SetInt("dayPlayed_" + DateTime.Today.AddDays(-1).DayOfYear, DateTime.Today.AddDays(-1).Year));
        Assert.Equal("2", Play.Shown("DayCount"));
        Assert.Equal("5 shuffles", Play.Shown("RewardDesc"));
        Assert.Equal("55", Play.Shown("Shuffles"));
        Play.Do("press Close");
        Assert.Null(Play.Shown("DailyTitle"));

        // A second start on the same day shows no reward panel and adds nothing.
        Play.Boot(false);
        Assert.Null(Play.Shown("DailyTitle"));
        Assert.Equal("55", Play.Shown("Shuffles"));
    }

    [Fact]
    public void Job16_PanelsBackKeyCountersWindowsAndRatingYes()
    {
        // Using shuffle 49 just now starts the refill timer near 05:00, and GamesWon at 14 makes
        // the next win bring up the rating prompt.
        Play.Boot(true, () =>
        {
            PlayerPrefs.SetInt("shuffles", 49);
            PlayerPrefs.SetFloat("lastShuffleUse", (float)Play.Now());
            PlayerPrefs.SetInt("GamesWon", 14);
        });
        Play.Do("press Close", "press Play", "wait 1");
        Assert.Equal("49", Play.Shown("Shuffles"));
        Assert.Matches("^0[45]:\\d\\d$", Play.Shown("ShuffleTimer"));
        // Escape closes the world list back to the main menu, and escape on the main menu quits.
        Play.Do("key escape");
        Assert.Equal("Mahjong Solitaire", Play.Shown("MainTitle"));
        Assert.Contains("Application quit", Play.Do("key escape"));
        PanelManager panels = UnityEngine.Object.FindObjectOfType<PanelManager>();
        // An unknown panel name leaves no button on screen, and escape then does not quit.
        panels.ShowPanel("NoSuchPanel");
        Assert.DoesNotContain("Button", Play.Screen);
        Assert.DoesNotContain("Application quit", Play.Do("key escape"));

        Play.Boot(false);
        Play.Open(1, 1);
        while (Play.MatchPair())
        {
        }
        // Yes on the rating prompt opens the store page, closes the prompt and stores rated as 1.
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.mahjong", Play.Do("press Yes"));
        Assert.Null(Play.Shown("RateUsTitle"));
        Assert.Equal(1, PlayerPrefs.GetInt("rated"));
    }

    [Fact]
    public void Job17_SocialLogInAndOutWithShareAndInvite()
    {
        Play.Boot();
        Play.Do("press Play", "press Open 1", "press Level 1");
        // While logged out, the level details have no Invite button, and the menu shows the log-in
        // sprite and hint.
        Assert.DoesNotContain("Button Invite", Play.Screen);
        Play.Do("press Back", "press Back", "press Back");
        Assert.Contains("Button Connect [fbLogIn]", Play.Screen);
        Assert.DoesNotContain("Button Invite", Play.Screen);
        Assert.NotNull(Play.Shown("LogInHint"));
        // Picture URLs answer with an empty body and other URLs with null; FriendsForTests
        // supplies the two friends the log-in returns.
        using (LocalWeb web = new LocalWeb(url => url.StartsWith("http://pics.example/") ? string.Empty : null))
        {
            Facebook.Unity.FB.FriendsForTests = new[] {
                new Facebook.Unity.FacebookFriend { id = "11", name = "Ann", picUrl = "http://pics.example/11.png" },
                new Facebook.Unity.FacebookFriend { id = "12", name = "Bob", picUrl = "http://pics.example/12.png" } };
            Assert.Contains("Facebook: logged in", Play.Do("press Connect"));
            // Logging in fetches each friend's picture, in friend order.
            Assert.Equal(new[] { "http://pics.example/11.png", "http://pics.example/12.png" }, web.Requests);
            Play.Do("press Play", "press Open 1");
            // Entering World 1 then asks the scores host last.
            Assert.Equal("scores.example:443", web.Requests.Last());
            Play.Do("press Back", "press Back");
            // Four groups of three make four tiles, so two matches win L_Duo and bring up the
            // game-over screen.
            Play.OpenCustom("L_Duo", 2, 10, 1, 8, 10, 1, 14, 10, 1, 20, 10, 1);
            Assert.True(Play.MatchPair() && Play.MatchPair());
            // This feeds the non-public OnFriendScoresLoaded the level list and lines of
            // level|friend id|score. Only L_Duo lines are shown, each friend with name, best and
            // picture, so the other level's 999 is left out.
            typeof(GameModel).GetMethod("OnFriendScoresLoaded", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameModel.Instance,
                new object[] { new[] { "L_Duo" }, "L_Duo|11|500\nL_Duo|12|300\nL_Other|11|999" });
            string over = Play.Screen;
            Assert.Contains("Text Name: Ann\nText Best: 500\nImage Pic [http://pics.example/11.png]\n", over);
            Assert.Contains("Text Name: Bob\nText Best: 300\nImage Pic [http://pics.example/12.png]\n", over);
            Assert.DoesNotContain("999", over);
            Play.Do("press Quit", "press Back", "press Back");
        }
        // The user is still logged in after the LocalWeb block: the log-out sprite shows, the hint
        // is gone, and Invite and Share each send an analytics event.
        Assert.Contains("Button Connect [fbLogOut]", Play.Screen);
        Assert.Null(Play.Shown("LogInHint"));
        Assert.Contains("Analytics: game_Invite", Play.Do("press Invite"));
        Assert.Contains("Analytics: game_ShareScore", Play.Do("press Share"));
        Play.Do("press Play", "press Open 1", "press Level 1");
        Assert.Contains("Button Invite", Play.Screen);
        Play.Do("press Back", "press Back", "press Back");
        // Connect while logged in logs out and brings back the log-in state.
        Assert.Contains("Facebook: logged out", Play.Do("press Connect"));
        Assert.Contains("Button Connect [fbLogIn]", Play.Screen);
        Assert.DoesNotContain("Button Invite", Play.Screen);
    }

    [Fact]
    public void Job18_LevelFileLoadValidateEditPrintCloneAndEditorPreview()
    {
        Play.Boot();
        TextAsset file = Resources.Load<TextAsset>("Levels/World 1/L_World 1_Level 3");
        LevelProfile level = new LevelProfile();
        // World 1 level 3 must load, validate with 36 tiles over layers 1 to 3, and print back to
        // the same text.
        Assert.True(level.LoadFromText(file.text));
        List<LevelProfile.ShortTileInfo> tiles = new List<LevelProfile.ShortTileInfo>();
        Assert.True(level.Validate(tiles));
        Assert.Equal(36, level.lastTileCount);
        Assert.Equal(new[] { 1, 2, 3 }, tiles.Select(t => t.layer).Distinct().OrderBy(l => l));
        Assert.Equal(file.text, level.ToString());

        // PutTile on the clone adds a 37th tile while the original keeps 36, so the clone shares
        // no tile data.
        LevelProfile clone = level.GetClone();
        clone.PutTile(0, 0, 1);
        Assert.True(clone.Validate());
        Assert.Equal(37, clone.lastTileCount);
        Assert.NotEqual(level.ToString(), clone.ToString());
        Assert.True(level.Validate());
        Assert.Equal(36, level.lastTileCount);

        // A name alone is rejected. Two rows of 11 under the name and a 1 make one tile, and
        // dropping the second row loads but fails validation.
        Assert.False(level.LoadFromText("Name only"));
        Assert.True(level.LoadFromText("Short\n1\n11\n11"));
        Assert.True(level.Validate());
        Assert.Equal(1, level.lastTileCount);
        level.LoadFromText("Half\n1\n11\n");
        Assert.False(level.Validate());
        // A digit at the end of a row, above a tile in the last two columns, is an incomplete tile.
        Assert.True(level.LoadFromText("Edge\n1\n" + new string('0', 30) + "12\n" + new string('0', 30) + "11"));
        Assert.False(level.Validate());
        // The complete tile still counts even though validation fails.
        Assert.Equal(1, level.lastTileCount);

        Play.Open(1, 3);
        // The editor preview creates 36 objects with " @ " in their names, 12 of them ending in @
        // 2 or @ 3.
        UnityEngine.Object.FindObjectOfType<BoardManager>().GenerateBoardForEditor();
        List<GameObject> preview = EngineHost.Objects.Where(o => o.name.Contains(" @ ")).ToList();
        Assert.Equal(36, preview.Count);
        Assert.Equal(12, preview.Count(o => o.name.EndsWith("@ 2") || o.name.EndsWith("@ 3")));

        // A level counts as finished once a best is stored for it, and BestScore reads that best.
        Assert.False(GameModel.LevelFinished("L_World 1_Level 3"));
        PlayerPrefs.SetInt("best_L_World 1_Level 3", 900);
        Assert.True(GameModel.LevelFinished("L_World 1_Level 3"));
        Assert.Equal(900, GameModel.Instance.BestScore("L_World 1_Level 3"));
        // World 3 starts locked, and UnlockWorld(3) unlocks it alone, leaving 4 locked.
        Assert.False(GameModel.IsWorldUnlocked(3));
        GameModel.UnlockWorld(3);
        Assert.True(GameModel.IsWorldUnlocked(3));
        Assert.False(GameModel.IsWorldUnlocked(4));
    }
}
