// The engine's part that the scene files would do: the build list, and each scene composed from
// the game's own classes with its objects, components, inspector fields and buttons wired to
// their handlers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    public static readonly string[] Worlds = { "World_1", "World_2", "world_22_2" };
    static readonly string[] PremiumWorlds = { "world_22_2" };

    /// <summary>Registers the build list: Main = 0, GameScene = 1, then one scene per world.</summary>
    public static void Register()
    {
        EngineHost.AddScene("Main", MainScene);
        EngineHost.AddScene("GameScene", GameScene);
        foreach (string world in Worlds)
        {
            string w = world;
            EngineHost.AddScene("Scenes/Worlds/" + world, () => WorldScene(w));
        }
    }

    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, params UnityAction[] onClick)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        foreach (UnityAction a in onClick)
        {
            b.onClick.AddListener(a);
        }
        return b;
    }

    static GameObject Window(string name, Transform parent, bool active = false, UnityAction onClose = null)
    {
        GameObject go = Obj(name, parent, active);
        WindowUtil w = go.AddComponent<WindowUtil>();
        Button close = Btn("Close", go.transform, w.Deactivate);
        if (onClose != null)
        {
            close.onClick.AddListener(onClose);
        }
        return go;
    }

    static Sprite Art(string name)
    {
        Texture2D texture = new Texture2D(1, 1);
        texture.name = name;
        return Sprite.Create(texture, new Rect(0, 0, 1, 1), Vector2.zero, 100);
    }

    static TextAsset[] LevelFiles(string folder)
    {
        return Resources.LoadAll<TextAsset>("Levels/" + folder).Where(l => l.name.StartsWith("L_")).ToArray();
    }

    /// <summary>The Resources folder of a world's level files.</summary>
    static string LevelFolder(string world)
    {
        return PremiumWorlds.Contains(world) ? world : world.Replace('_', ' ');
    }

    static LocalizationAssistant Managers(GameObject go, bool purchases)
    {
        go.AddComponent<AnalyticsAndAdsAssistant>();
        LocalizationAssistant loc = go.AddComponent<LocalizationAssistant>();
        loc.translations = Resources.LoadAll<TextAsset>("Localization");
        if (purchases)
        {
            go.AddComponent<PurchaseManager>();
        }
        SocialStuff social = go.AddComponent<SocialStuff>();
        social.showIfLoggedIn = new GameObject[0];
        social.hideIfLoggedIn = new GameObject[0];
        return loc;
    }

    /// <summary>Labels named by their localization key, collected for LocalizationAssistant.objects.</summary>
    static void Labels(List<GameObject> labels, Transform parent, params string[] keys)
    {
        labels.AddRange(keys.Select(k => Label(k, parent).gameObject));
    }

    /// <summary>Three hidden holders of a friend's score: "Name", "Best" and "Pic".</summary>
    static GameObject[] FriendHolders(Transform parent)
    {
        GameObject[] holders = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            holders[i] = Obj("Friend", parent, false);
            Label("Name", holders[i].transform);
            Label("Best", holders[i].transform);
            Obj("Pic", holders[i].transform).AddComponent<Image>();
        }
        return holders;
    }

    static void MainScene()
    {
        GameObject model = Obj("GameModel", null);
        model.AddComponent<GameModel>();
        AudioAssistant audio = model.AddComponent<AudioAssistant>();
        for (int i = 0; i < 3; i++)
        {
            model.AddComponent<AudioSource>();
        }
        model.GetComponents<AudioSource>()[2].clip = Clip("music");
        audio.clack = new[] { Clip("clack") };
        audio.click = new[] { Clip("click") };
        audio.shuf = new[] { Clip("shuf") };
        audio.zoomin = new[] { Clip("zoomin") };
        audio.zoomout = new[] { Clip("zoomout") };
        audio.select = new[] { Clip("select") };
        audio.gameOver = new[] { Clip("gameOver") };
        audio.outOfShuffles = new[] { Clip("outOfShuffles") };

        GameObject managers = Obj("Managers", null);
        LocalizationAssistant loc = Managers(managers, true);
        SocialStuff social = managers.GetComponent<SocialStuff>();
        PurchaseManager pm = managers.GetComponent<PurchaseManager>();

        GameObject canvas = Obj("Canvas", null);
        PanelManager panels = canvas.AddComponent<PanelManager>();
        EuConsentControl eu = canvas.AddComponent<EuConsentControl>();

        GameObject main = Obj("Main", canvas.transform);
        GameObject worlds = Obj("Worlds", canvas.transform, false);
        GameObject settings = Obj("Settings", canvas.transform, false);
        GameObject consent = Obj("EUconsent", canvas.transform, false);
        panels.panels = new[] { main, worlds, settings, consent };
        panels.shuffleCounters = new[] { Label("Shuffles", main.transform), Label("Shuffles", worlds.transform) };
        panels.shuffleTimers = new[] { Label("ShuffleTimer", main.transform), Label("ShuffleTimer", worlds.transform) };

        // Main panel
        List<GameObject> labels = new List<GameObject>();
        Labels(labels, main.transform, "MainTitle");
        Btn("Play", main.transform, () => panels.ShowPanel("Worlds"), panels.PlayClick);
        Btn("Settings", main.transform, () => panels.ShowPanel("Settings"), panels.PlayClick);
        Button random = Btn("Random", main.transform);
        RandomLevelButton randomLevel = random.gameObject.AddComponent<RandomLevelButton>();
        randomLevel.levels = Worlds.Except(PremiumWorlds).SelectMany(w => LevelFiles(LevelFolder(w))).ToArray();
        random.onClick.AddListener(randomLevel.StartRandomLevel);
        Btn("Exit", main.transform, panels.ExitGame);
        social.connectButton = Btn("Connect", main.transform, social.LogInOut);
        social.fbLogIn = Art("fbLogIn");
        social.fbLogOut = Art("fbLogOut");
        social.loadFriends = true;
        Btn("Share", main.transform, social.ShareScore);
        Button invite = Btn("Invite", main.transform, social.Invite);
        social.showIfLoggedIn = new[] { invite.gameObject };
        social.hideIfLoggedIn = new[] { Label("LogInHint", main.transform, "Log in to play with friends").gameObject };
        GameObject daily = Window("DailyReward", main.transform, true);
        DailyReward reward = daily.AddComponent<DailyReward>();
        Labels(labels, daily.transform, "DailyTitle");
        reward.dayCount = Label("DayCount", daily.transform);
        reward.rewardDesc = Label("RewardDesc", daily.transform);

        // Worlds panel
        Labels(labels, worlds.transform, "WorldsTitle");
        GameObject listObj = Obj("WorldList", worlds.transform);
        WorldList list = listObj.AddComponent<WorldList>();
        list.sceneNames = Worlds;
        list.premiumScenes = PremiumWorlds;
        list.worldList = Obj("List", listObj.transform);
        GameObject container = Obj("Container", list.worldList.transform);
        list.container = container.AddComponent<RectTransform>();
        container.AddComponent<VerticalLayoutGroup>();
        GameObject item = Obj("WorldItem", null);
        item.AddComponent<RectTransform>().sizeDelta = new Vector2(0, 100);
        WorldListItem wli = item.AddComponent<WorldListItem>();
        Label("Title", item.transform);
        Label("Stats", item.transform);
        wli.startButton = Btn("Open", item.transform);
        wli.lockedButton = Btn("Locked", item.transform);
        EngineHost.MakePrefab(item);
        list.worldListItemPrefab = item;
        GameObject buy = Obj("BuyPanel", listObj.transform, false);
        BuyLevelPackPanel buyPanel = buy.AddComponent<BuyLevelPackPanel>();
        buyPanel.pm = pm;
        Labels(labels, buy.transform, "BuyTitle");
        buyPanel.levelName = Label("PackName", buy.transform);
        buyPanel.buy1 = Btn("Buy1", buy.transform, () => buyPanel.Purchase(1));
        buyPanel.buy2 = Btn("Buy2", buy.transform, () => buyPanel.Purchase(2));
        buyPanel.buy3 = Btn("Buy3", buy.transform, () => buyPanel.Purchase(3));
        foreach (Button b in new[] { buyPanel.buy1, buyPanel.buy2, buyPanel.buy3 })
        {
            Label("Price", b.transform);
        }
        list.buyPanel = buyPanel;
        list.otherBack = Btn("BackToWorlds", listObj.transform, list.ClosePurchasePanel);
        list.backButton = Btn("Back", worlds.transform, () => panels.ShowPanel("Main")).gameObject;
        list.loadingBar = Label("Loading", worlds.transform, "Loading...").gameObject;
        list.loadingBar.SetActive(false);

        // Settings panel
        Labels(labels, settings.transform, "SettingsTitle");
        foreach (string name in new[] { "Hints", "AutoShuffle", "ShowFree", "ShowMoves", "AutoZoom", "Notifications", "Music", "Sfx" })
        {
            GameObject t = Obj(name, settings.transform);
            t.AddComponent<Toggle>();
            SettingToggler toggler = t.AddComponent<SettingToggler>();
            toggler.settingName = name;
            toggler.defaultValue = true;
        }
        foreach (string name in new[] { "TileSet", "Background" })
        {
            GameObject choice = Obj(name, settings.transform);
            SettingsMultiSelect select = choice.AddComponent<SettingsMultiSelect>();
            select.settingName = name;
            for (int i = 0; i < 2; i++)
            {
                int index = i;
                Button b = Btn(name + i, choice.transform, () => select.ButtonClicked(index));
                Obj("Border", b.transform).AddComponent<Image>();
            }
        }
        Btn("RemoveAds", settings.transform, pm.BuyAdFree);
        Btn("Restore", settings.transform, pm.RestorePurchases);
        Btn("Back", settings.transform, () => panels.ShowPanel("Main"));

        // EU consent panel
        Labels(labels, consent.transform, "ConsentTitle", "ConsentText");
        eu.theMenu = consent;
        eu.acceptAds = ConsentToggle("Ads", consent.transform, eu);
        eu.acceptPads = ConsentToggle("PersonalAds", consent.transform, eu);
        eu.acceptAnalytics = ConsentToggle("Analytics", consent.transform, eu);
        eu.acceptButton = Btn("Accept", consent.transform, eu.Accept);
        Btn("Details", consent.transform, eu.Details);

        loc.objects = labels.ToArray();
    }

    static Toggle ConsentToggle(string name, Transform parent, EuConsentControl eu)
    {
        Toggle t = Obj(name, parent).AddComponent<Toggle>();
        t.onValueChanged.AddListener(on => eu.Toggled());
        return t;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    static void WorldScene(string world)
    {
        GameObject managers = Obj("Managers", null);
        LocalizationAssistant loc = Managers(managers, false);
        SocialStuff social = managers.GetComponent<SocialStuff>();

        GameObject root = Obj("LevelList", null);
        LevelList list = root.AddComponent<LevelList>();
        list.social = social;
        list.playedLevelColor = new Color(0.4f, 0.8f, 0.4f);
        list.levelFiles = LevelFiles(LevelFolder(world));
        list.levelScroll = Obj("Scroll", root.transform);
        GameObject container = Obj("Container", list.levelScroll.transform);
        list.container = container.AddComponent<RectTransform>();
        GameObject item = Obj("Level", null);
        item.AddComponent<RectTransform>().sizeDelta = new Vector2(0, 80);
        item.AddComponent<Image>();
        item.AddComponent<Button>();
        Label("LevelName", item.transform);
        Label("Best", item.transform);
        Label("BestTitle", item.transform);
        EngineHost.MakePrefab(item);
        list.levelListItemPrefab = item;
        int next = System.Array.IndexOf(Worlds, world) + 1;
        if (next < Worlds.Length && !PremiumWorlds.Contains(Worlds[next]))
        {
            Btn("Next", list.levelScroll.transform, list.NextWorld);
        }
        Btn("PlayFirst", list.levelScroll.transform).gameObject.AddComponent<LevelButton>().level = list.levelFiles[0];

        GameObject details = Obj("Details", root.transform, false);
        list.levelSelectedPanel = details;
        list.levelSelected = details;
        Label("Title", details.transform);
        list.yourBestScore = Label("YourBest", details.transform);
        list.levelThumb = Obj("Thumb", details.transform).AddComponent<Image>();
        list.friendScoreHolders = FriendHolders(details.transform);
        Btn("Start", details.transform, list.StartGame);
        list.inviteButton = Btn("Invite", details.transform, social.Invite).gameObject;
        social.showIfLoggedIn = new[] { list.inviteButton };
        Btn("Back", root.transform, list.BackButton);
        loc.objects = new GameObject[0];
    }

    static void GameScene()
    {
        GameObject managers = Obj("Managers", null);
        LocalizationAssistant loc = Managers(managers, true);
        SocialStuff social = managers.GetComponent<SocialStuff>();
        PurchaseManager pm = managers.GetComponent<PurchaseManager>();

        GameObject cam = Obj("Main Camera", null);
        cam.transform.position = new Vector3(0, 0, -10);
        Camera camera = cam.AddComponent<Camera>();
        camera.orthographicSize = 10;
        SpriteRenderer background = Obj("Background", null).AddComponent<SpriteRenderer>();

        GameObject tile = Obj("Tile", null);
        Tile t = tile.AddComponent<Tile>();
        tile.AddComponent<Animator>();
        tile.AddComponent<BoxCollider2D>().size = new Vector2(BoardManager.TILE_HALF_OFFSET_X * 2, BoardManager.TILE_HALF_OFFSET_Y * 2);
        tile.AddComponent<SpriteRenderer>();
        Obj("Symbol", tile.transform).AddComponent<SpriteRenderer>();
        t.shine = Obj("Shine", tile.transform, false);
        EngineHost.MakePrefab(tile);

        GameObject boardObj = Obj("Board", null);
        boardObj.AddComponent<RectTransform>();
        LevelManager level = boardObj.AddComponent<LevelManager>();
        level.level = new LevelProfile();
        BoardManager board = boardObj.AddComponent<BoardManager>();
        board.tilePrefab = tile;
        InputProcessor input = boardObj.AddComponent<InputProcessor>();
        input.mainCamera = camera;
        board.pointCanvs = new PointCanvas[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject points = Obj("Points", null);
            points.AddComponent<Text>();
            board.pointCanvs[i] = points.AddComponent<PointCanvas>();
            board.pointCanvs[i].showColor = Color.white;
            board.pointCanvs[i].hideColor = new Color(1, 1, 1, 0);
        }

        GameObject canvas = Obj("UI", null);
        GameUIManager ui = canvas.AddComponent<GameUIManager>();
        InGameCounters counters = canvas.AddComponent<InGameCounters>();
        ui.boardManager = board;
        ui.background = background;
        ui.levelName = Label("LevelName", canvas.transform);
        counters.score = Label("Score", canvas.transform);
        counters.pairCount = Label("Pairs", canvas.transform);
        ui.movesLeft = counters.pairCount.gameObject;
        counters.totalCount = Label("Tiles", canvas.transform);
        counters.shuffleCount = Label("Shuffles", canvas.transform);
        counters.shuffleTimer = Label("ShuffleTimer", canvas.transform);
        counters.chainCircle = Obj("Chain", canvas.transform).AddComponent<Image>();
        GameObject hud = Obj("HUD", canvas.transform);
        ui.hideOnGameOver = new[] { hud };
        Btn("Shuffle", hud.transform, board.DoShuffle);
        Btn("Hint", hud.transform, board.ShowHint);
        Btn("Zoom", hud.transform, input.ToggleZoomMode);
        ui.musicOff = Label("MusicOff", Btn("Music", canvas.transform, ui.ToggleMusic).transform, "off").gameObject;
        ui.sfxOff = Label("SfxOff", Btn("Sfx", canvas.transform, ui.ToggleSfx).transform, "off").gameObject;
        Btn("Quit", canvas.transform, ui.Quit);

        GameObject over = Obj("GameOver", canvas.transform, false);
        ui.gameOverPanel = over;
        List<GameObject> labels = new List<GameObject>();
        Labels(labels, over.transform, "GameOverTitle");
        ui.winTitle = Label("WinTitle", over.transform);
        ui.failTitle = Label("FailTitle", over.transform);
        labels.AddRange(new[] { ui.winTitle.gameObject, ui.failTitle.gameObject });
        ui.scoreText = Label("FinalScore", over.transform);
        ui.bestText = Label("BestScore", over.transform);
        ui.friendScoreHolders = FriendHolders(over.transform);
        ui.cupImage = Label("Cup", over.transform, "(cup)").gameObject;
        ui.winParticles = Obj("Fireworks", over.transform);
        ui.retryButton = Btn("Restart", over.transform, ui.Restart, () => over.SetActive(false)).gameObject;
        Btn("Next", over.transform, ui.NextButton);
        Btn("Quit", over.transform, ui.Quit);
        Btn("Share", over.transform, social.ShareScore);
        ui.buyAdfreeButton = Btn("BuyAdfree", over.transform, pm.BuyAdFree).gameObject;
        ui.thankYou = Label("ThankYou", over.transform).gameObject;
        labels.Add(ui.thankYou);
        ui.crossPromo = Btn("CrossPromo", over.transform, ui.GoCrossPromo).gameObject;
        ui.crossPromoTitle = Label("PromoTitle", ui.crossPromo.transform);
        ui.crossPromoImg = Obj("PromoImage", ui.crossPromo.transform).AddComponent<RawImage>();

        UnityAction backToGame = () => hud.SetActive(true);
        ui.noMoreShufflesPanel = Window("OutOfShuffles", canvas.transform, false, backToGame);
        Labels(labels, ui.noMoreShufflesPanel.transform, "OutOfShufflesTitle");
        WindowUtil shuffleWindow = ui.noMoreShufflesPanel.GetComponent<WindowUtil>();
        Btn("WatchAd", ui.noMoreShufflesPanel.transform, ui.WatchAdForShuffles, shuffleWindow.Deactivate, backToGame);
        ui.noAdsAvailable = Window("NoAds", canvas.transform);
        Labels(labels, ui.noAdsAvailable.transform, "NoAdsTitle");

        ui.rateUsPanel = Window("RateUs", canvas.transform);
        RatingControl rating = ui.rateUsPanel.AddComponent<RatingControl>();
        WindowUtil rateWindow = ui.rateUsPanel.GetComponent<WindowUtil>();
        Labels(labels, ui.rateUsPanel.transform, "RateUsTitle");
        Btn("Later", ui.rateUsPanel.transform, rating.RateLater, rateWindow.Deactivate);
        Btn("Yes", ui.rateUsPanel.transform, rating.RateYes, rateWindow.Deactivate);

        loc.objects = labels.ToArray();
    }
}
