/*
 * Produces from code alone every object the three scenes and their windows need, so the game's
 * components can run without scene files. Register rebuilds the shared prefabs under an inactive
 * holder that survives scene loads, then registers one builder per scene; the builders read the
 * prefab fields, so Register must come first. Each builder makes its top-level objects inactive,
 * fills their fields, wires button listeners through small helpers, and wakes them all together at
 * its end. Sprites are cached by name across calls, so each art name maps to one sprite object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolleLor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Unity's part: builds what the scenes and prefabs would hold, with blank sprites and clips as
    /// art, objects named after the fields that hold them, and buttons wired as the scenes wire them.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Roots of the builder now running, awaiting Activate; empty between builds.
        /// </summary>
        private static readonly List<GameObject> roots = new List<GameObject>();
        /// <summary>
        /// Never cleared, so sprites made for one game are reused by the next Register.
        /// </summary>
        private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// Set by BuildPrefabs and handed to managers and controllers by the scene builders.
        /// </summary>
        private static Transform prefabs;
        private static Symbol[] symbolPrefabs;
        private static LineRenderer linePrefab;
        private static Dialog dialogPrefab;
        private static FreeSpinsPopup fsStartPrefab, fsEndPrefab;
        private static Image darkPrefab;
        private static ShopWindow shopPrefab;

        public static void Register()
        {
            // Pending roots are dropped first; the prefabs are rebuilt on every call, each time
            // under a new holder.
            roots.Clear();
            BuildPrefabs();
            Engine.RegisterScene("00.Splash", Splash);
            Engine.RegisterScene("01.Reels", Reels);
            Engine.RegisterScene("02.Risk", Risk);
        }

        // Scene roots are built inactive, filled, then woken in creation order as Unity does.
        private static GameObject Root(string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            roots.Add(go);
            return go;
        }

        private static void Activate()
        {
            // Wake order is creation order: in Splash the preference and server roots wake before
            // the application root, whose Start reads both instances. Clearing leaves the list
            // empty for the next builder.
            foreach (GameObject go in roots) go.SetActive(true);
            roots.Clear();
        }

        private static GameObject Node(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            // With false, the local position, rotation and scale stay as they are instead of being
            // changed to keep the world placement.
            go.transform.SetParent(parent, false);
            return go;
        }

        private static Sprite Art(string name)
        {
            // One sprite per name: the paytable's pageInactiveSprite and its page markers' sprites
            // are the same object, as are the risk card's closed art and its first typeSprites
            // entry.
            if (!sprites.TryGetValue(name, out Sprite sprite)) sprites[name] = sprite = Sprite.Create(name);
            return sprite;
        }

        private static AudioClip Clip(string name, float seconds)
        {
            // Mono, 44100 samples a second; length times rate is truncated to whole samples, so
            // 0.1 s gives 4410 and 60 s gives 2646000.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        private static T Label<T>(string name, Transform parent, string key = null, bool upper = false) where T : Graphic
        {
            GameObject go = Node(name, parent);
            T label = go.AddComponent<T>();
            // A key adds LocalizedText carrying the key and the upper-case flag; without a key the
            // label gets no LocalizedText.
            if (key != null)
            {
                LocalizedText localized = go.AddComponent<LocalizedText>();
                localized.textKey = key;
                localized.isUpperCase = upper;
            }
            return label;
        }

        private static Text Text(string name, Transform parent, string key = null, bool upper = false)
        {
            return Label<Text>(name, parent, key, upper);
        }

        private static TextMeshProUGUI Tmp(string name, Transform parent)
        {
            return Label<TextMeshProUGUI>(name, parent);
        }

        private static Image Picture(string name, Transform parent, string sprite)
        {
            Image image = Node(name, parent).AddComponent<Image>();
            // A null art name leaves the image without a sprite, and Game's image list skips such
            // images.
            image.sprite = sprite == null ? null : Art(sprite);
            return image;
        }

        private static Button Press(string name, Transform parent, params UnityAction[] actions)
        {
            Button button = Node(name, parent).AddComponent<Button>();
            // Listeners run in the order passed; the object takes the given name, which is what
            // Click matches.
            foreach (UnityAction action in actions) button.onClick.AddListener(action);
            return button;
        }

        private static Image[] Pictures(string name, int count, Transform parent, string sprite)
        {
            // The index is appended to the name: ("round", 5) gives round0 to round4.
            return Enumerable.Range(0, count).Select(i => Picture(name + i, parent, sprite)).ToArray();
        }

        private static void BuildPrefabs()
        {
            var holder = new GameObject("Prefabs");
            // Inactive, so prefabs never wake and fail Game's activeInHierarchy test;
            // DontDestroyOnLoad keeps them across scene loads.
            holder.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(holder);
            prefabs = holder.transform;

            symbolPrefabs = new Symbol[12];
            // Twelve symbol prefabs, ids 0 to 11, each with an Animator, a SpriteRenderer showing
            // symbol plus its id, and its id set. Only id 11 gets a BoxCollider2D and
            // InstantBonusSymbol in place of Symbol, so it alone receives the OnMouseDown that
            // Game's tap sends.
            for (uint id = 0; id < symbolPrefabs.Length; id++)
            {
                var go = new GameObject("symbol" + id);
                go.transform.SetParent(prefabs);
                go.AddComponent<Animator>();
                go.AddComponent<SpriteRenderer>().sprite = Art("symbol" + id);
                if (id == 11) go.AddComponent<BoxCollider2D>();
                symbolPrefabs[id] = id == 11 ? go.AddComponent<InstantBonusSymbol>() : go.AddComponent<Symbol>();
                symbolPrefabs[id].id = id;
            }
            var line = new GameObject("line");
            line.transform.SetParent(prefabs);
            linePrefab = line.AddComponent<LineRenderer>();

            darkPrefab = Picture("darkBg", prefabs, null);
            // Fully transparent, so Game's alpha filter leaves it out of the print while Reachable
            // still finds it by name.
            darkPrefab.color = new Color(0, 0, 0, 0);

            // Each button text is a child of its button, and each button calls the prefab's own
            // matching handler.
            dialogPrefab = Node("Dialog", prefabs).AddComponent<Dialog>();
            Transform d = dialogPrefab.transform;
            dialogPrefab.defaultTitle = Picture("defaultTitle", d, "coins_header");
            dialogPrefab.titleTF = Text("titleTF", d);
            dialogPrefab.descriptionTF = Text("descriptionTF", d);
            dialogPrefab.closeButton = Press("closeButton", d, dialogPrefab.OnCloseButton);
            dialogPrefab.bigButton = Press("bigButton", d, dialogPrefab.OnActionButton);
            dialogPrefab.bigButtonTF = Text("bigButtonTF", dialogPrefab.bigButton.transform);
            dialogPrefab.redButton = Press("redButton", d, dialogPrefab.OnRedButton);
            dialogPrefab.redButtonTF = Text("redButtonTF", dialogPrefab.redButton.transform);
            dialogPrefab.greenButton = Press("greenButton", d, dialogPrefab.OnGreenButton);
            dialogPrefab.greenButtonTF = Text("greenButtonTF", dialogPrefab.greenButton.transform);

            // Both popups come from the same helper and differ only in their texts.
            fsStartPrefab = Popup("FreeSpinsStartPopup", false);
            fsEndPrefab = Popup("FreeSpinsEndPopup", true);

            shopPrefab = Node("ShopWindow", prefabs).AddComponent<ShopWindow>();
            Transform s = shopPrefab.transform;
            shopPrefab.title = Tmp("title", s);
            shopPrefab.boughtFailed = Text("boughtFailed", s);
            shopPrefab.boughtFailed.text = "Purchase failed";
            // The smallPack button calls OnWatchAdd, while each other pack calls its own handler.
            shopPrefab.watchAdd = Text("watchAdd", s);
            shopPrefab.smallPack = Press("smallPack", s, shopPrefab.OnWatchAdd);
            shopPrefab.mediumPack = Press("mediumPack", s, shopPrefab.OnMediumPack);
            shopPrefab.bigPack = Press("bigPack", s, shopPrefab.OnBigPack);
            shopPrefab.hugePack = Press("hugePack", s, shopPrefab.OnHugePack);
            shopPrefab.giantPack = Press("giantPack", s, shopPrefab.OnGiantPack);
            shopPrefab.smallAmountTF = Tmp("smallAmountTF", shopPrefab.smallPack.transform);
            shopPrefab.mediumAmountTF = Tmp("mediumAmountTF", shopPrefab.mediumPack.transform);
            shopPrefab.bigAmountTF = Tmp("bigAmountTF", shopPrefab.bigPack.transform);
            shopPrefab.hugeAmountTF = Tmp("hugeAmountTF", shopPrefab.hugePack.transform);
            shopPrefab.giantAmountTF = Tmp("giantAmountTF", shopPrefab.giantPack.transform);
            shopPrefab.smallPriceTF = Text("smallPriceTF", shopPrefab.smallPack.transform);
            shopPrefab.mediumPriceTF = Text("mediumPriceTF", shopPrefab.mediumPack.transform);
            shopPrefab.bigPriceTF = Text("bigPriceTF", shopPrefab.bigPack.transform);
            shopPrefab.hugePriceTF = Text("hugePriceTF", shopPrefab.hugePack.transform);
            shopPrefab.giantPriceTF = Text("giantPriceTF", shopPrefab.giantPack.transform);
            shopPrefab.successPanel = Node("successPanel", s);
            shopPrefab.successTF = Tmp("successTF", shopPrefab.successPanel.transform);
            // successTF and successCoin start at Color.clear, so Game's alpha filter hides them
            // until they are given a colour.
            shopPrefab.successTF.color = Color.clear;
            shopPrefab.successCoin = Picture("successCoin", shopPrefab.successPanel.transform, "coin");
            shopPrefab.successCoin.color = Color.clear;
            // This close button is wired but kept in no field.
            Press("closeButton", s, shopPrefab.OnClose);
        }

        /// <summary>
        /// end picks the variant: true adds an upper-case localized label with key win plus
        /// winSummTF, false adds topTF and fsAmountTF. Both get a coin, three stars a side named
        /// leftStar0 to leftStar2 and rightStar0 to rightStar2, and an actionButton, which only the
        /// start variant labels.
        /// </summary>
        private static FreeSpinsPopup Popup(string name, bool end)
        {
            FreeSpinsPopup popup = Node(name, prefabs).AddComponent<FreeSpinsPopup>();
            Transform p = popup.transform;
            if (end)
            {
                Text("winLabel", p, "win", true);
                popup.winSummTF = Text("winSummTF", p);
            }
            else
            {
                popup.topTF = Text("topTF", p);
                popup.fsAmountTF = Text("fsAmountTF", p);
            }
            popup.coin = Picture("coin", p, "coin");
            popup.leftStars = Pictures("leftStar", 3, p, "star");
            popup.rightStars = Pictures("rightStar", 3, p, "star");
            Button action = Press("actionButton", p, popup.OnActionButton);
            if (!end) Text("actionLabel", action.transform, "free_spins_spin_btn");
            return popup;
        }

        private static void Splash()
        {
            Root("PreferencesManager").AddComponent<PreferencesManager>();
            Root("LocalizationManager").AddComponent<LocalizationManager>();
            Root("ServerManager").AddComponent<ServerManager>();
            Root("ApplicationManager").AddComponent<ApplicationManager>();

            GameObject audio = Root("AudioManager");
            AudioManager sound = audio.AddComponent<AudioManager>();
            // Music, effects and reel sounds each get their own AudioSource under AudioManager.
            sound.musicSource = Node("musicSource", audio.transform).AddComponent<AudioSource>();
            sound.sfxSource = Node("sfxSource", audio.transform).AddComponent<AudioSource>();
            sound.reelSource = Node("reelSource", audio.transform).AddComponent<AudioSource>();
            sound.musicClip = Clip("music", 60);
            sound.buttonTapClip = Clip("button_tap", 0.1f);
            sound.autoOnClip = Clip("auto_on", 0.2f);
            sound.autoOffClip = Clip("auto_off", 0.2f);
            sound.maxBetButtonClip = Clip("max_bet", 0.3f);
            sound.paytableListClip = Clip("paytable_list", 0.2f);
            sound.reelSpinClip = Clip("reel_spin", 1);
            // Twelve line-win clips, line_win_0 to line_win_11, as many as there are symbol
            // prefabs.
            sound.lineWinClips = Enumerable.Range(0, 12).Select(i => Clip("line_win_" + i, 0.8f)).ToArray();
            sound.shortLineWinClip = Clip("short_line_win", 0.3f);
            sound.lineOfFiveWinClip = Clip("line_of_five_win", 1.5f);
            sound.scatterWinClip = Clip("scatter_win", 1.5f);
            sound.freeSpinsEndClip = Clip("free_spins_end", 1.5f);
            sound.instantBonusWinClip = Clip("instant_bonus_win", 1);
            sound.instantBonusBangClip = Clip("instant_bonus_bang", 0.5f);
            sound.instantBonusCoinsClip = Clip("instant_bonus_coins", 1);
            sound.riskButtonClip = Clip("risk_button", 0.3f);
            sound.riskCardOpenClip = Clip("risk_card_open", 0.3f);
            sound.riskWinClip = Clip("risk_win", 1);
            sound.riskLoseClip = Clip("risk_lose", 1);

            GameObject camera = Root("CameraManager");
            // The camera component sits on the CameraManager object itself.
            camera.AddComponent<CameraManager>().mainCamera = camera.AddComponent<Camera>();

            DialogManager dialogs = Root("DialogManager").AddComponent<DialogManager>();
            // Every window prefab built in BuildPrefabs goes to the DialogManager.
            dialogs.dialogPrefab = dialogPrefab;
            dialogs.fsStartPopupPrefab = fsStartPrefab;
            dialogs.fsEndPopupPrefab = fsEndPrefab;
            dialogs.darkPrefab = darkPrefab;
            dialogs.shopPrefab = shopPrefab;

            Root("AndroidPuchase").AddComponent<AndroidPuchase>();

            GameObject splash = Root("Splash");
            Picture("splashImage", splash.transform, "splash");
            // SplashSceneController and its LevelManager share the Splash object.
            splash.AddComponent<SplashSceneController>().levelManager = splash.AddComponent<LevelManager>();
            // Wakes the nine roots in the order they were made, the Splash root last.
            Activate();
        }

        private static BalancePanel Balance(Transform parent)
        {
            // Used by both game scenes; a scene may add listeners to storeButton after the panel's
            // own.
            BalancePanel panel = Node("balancePanel", parent).AddComponent<BalancePanel>();
            panel.balanceTF = Text("balanceTF", panel.transform);
            panel.storeButton = Press("storeButton", panel.transform, panel.OnStoreButton);
            return panel;
        }

        /// <summary>The paytable starts hidden, with its Canvas on the paytable object.</summary>
        private static PaytableController Paytable(Transform parent)
        {
            GameObject go = Node("paytable", parent);
            // Deactivated before its components are added, so they don't wake now, and Visible
            // skips the paytable and its buttons until something activates it.
            go.SetActive(false);
            PaytableController table = go.AddComponent<PaytableController>();
            // The scene controllers take this Canvas as paytableCanvas.
            go.AddComponent<Canvas>();
            Transform t = go.transform;
            table.titleTF = Text("titleTF", t);
            table.pages = Node("pages", t);
            // Twelve count and twelve win texts, symbolCounts0 to symbolCounts11 and symbolWins0
            // to symbolWins11, all under pages.
            table.symbolCounts = Enumerable.Range(0, 12).Select(i => Text("symbolCounts" + i, table.pages.transform)).ToArray();
            table.symbolWins = Enumerable.Range(0, 12).Select(i => Text("symbolWins" + i, table.pages.transform)).ToArray();
            // Previous and next pass -1 and 1 to OnList.
            table.prevPageButton = Press("prevPageButton", t, () => table.OnList(-1));
            table.nextPageButton = Press("nextPageButton", t, () => table.OnList(1));
            table.pageActiveSprite = Art("page_active");
            table.pageInactiveSprite = Art("page_inactive");
            // Four markers, all starting on the inactive page sprite.
            table.pageMarkers = Pictures("pageMarker", 4, t, "page_inactive");
            table.swipeDetector = Node("paytableSwipe", t).AddComponent<Swipe>();
            Press("continueButton", t, table.OnContinue);
            Press("privacyButton", t, table.OnPrivacyPolicy);
            return table;
        }

        private static void Reels()
        {
            GameObject machineObject = Root("machine");
            Machine machine = machineObject.AddComponent<Machine>();
            machine.symbolHeight = 1f;
            // Reel i sits at x = i - 2, so the five reels run from (-2, 1) to (2, 1) one unit
            // apart, the same unit as the symbol sizes set here and for linesController. Three
            // symbols each make the fifteen cells that Game indexes.
            machine.reelsPositions = Enumerable.Range(0, 5).Select(i => new Vector2(i - 2, 1)).ToArray();
            machine.reelsSymbolsAmount = new uint[] { 3, 3, 3, 3, 3 };
            // Speeds rise by 2 from the first reel to the last.
            machine.reelsSpeeds = new float[] { 20, 22, 24, 26, 28 };
            machine.symbolPrefabs = symbolPrefabs;

            GameObject fg = Root("fgCanvas");
            Canvas fgCanvas = fg.AddComponent<Canvas>();
            // Game hides everything under this banner while it sits at or below y -280.
            BigWinMessage bigWin = Node("bigWinPopup", fg.transform).AddComponent<BigWinMessage>();
            bigWin.particles = Node("particles", bigWin.transform).AddComponent<ParticleSystem>();
            // The description is a TextMeshProUGUI, and the field takes its GameObject.
            bigWin.descTFObject = Tmp("bigWinText", bigWin.transform).gameObject;

            LinesController lines = Root("linesController").AddComponent<LinesController>();
            lines.lineRendererPrefab = linePrefab;
            lines.symbolWidth = 1f;
            lines.symbolHeight = 1f;

            HighlightController highlight = Node("highlightController", fg.transform).AddComponent<HighlightController>();
            highlight.linesController = lines;
            highlight.machine = machine;
            highlight.bigWinPopup = bigWin;
            // Three instant-bonus texts, instantBonusText0 to instantBonusText2, on fgCanvas.
            highlight.instantBonusTexts = Enumerable.Range(0, 3).Select(i => Text("instantBonusText" + i, fg.transform)).ToArray();
            highlight.loop = true;

            GameObject bg = Root("bgCanvas");
            Canvas bgCanvas = bg.AddComponent<Canvas>();
            // The controller exists before the GUI so the button lambdas below can capture it; it
            // stays inactive until Activate.
            GameObject controllerObject = Root("reelsSceneController");
            ReelsSceneController scene = controllerObject.AddComponent<ReelsSceneController>();

            ReelsGuiController gui = Node("guiController", bg.transform).AddComponent<ReelsGuiController>();
            Transform g = gui.transform;
            // Lambdas fix the arguments: the lines and bet buttons pass +1 or -1,
            // autoInactiveButton passes true and autoActiveButton false.
            gui.spinButton = Press("spinButton", g, () => scene.OnSpin());
            gui.spinTF = Text("spinTF", gui.spinButton.transform, "spin", true);
            gui.stopButton = Press("stopButton", g, () => scene.OnStop());
            gui.linesPlusButton = Press("linesPlusButton", g, () => scene.OnLinesChange(1));
            gui.linesMinusButton = Press("linesMinusButton", g, () => scene.OnLinesChange(-1));
            gui.betPlusButton = Press("betPlusButton", g, () => scene.OnBetChange(1));
            gui.betMinusButton = Press("betMinusButton", g, () => scene.OnBetChange(-1));
            gui.maxBetButton = Press("maxBetButton", g, scene.OnMaxBet);
            gui.autoInactiveButton = Press("autoInactiveButton", g, () => scene.OnAutoChanged(true));
            gui.autoActiveButton = Press("autoActiveButton", g, () => scene.OnAutoChanged(false));
            gui.riskButton = Press("riskButton", g, scene.OnRisk);
            gui.infoButton = Press("infoButton", g, scene.OnInfo);
            gui.betTF = Text("betTF", g);
            gui.linesTF = Text("linesTF", g);
            gui.totalBetTF = Text("totalBetTF", g);
            gui.totalBetLabel = Text("totalBetLabel", g, "total_bet");
            gui.winTF = Text("winTF", g);
            gui.winLabel = Text("winLabel", g);
            gui.lineWinBG = Picture("lineWinBG", fg.transform, "line_win_bg");
            gui.lineWinTF = Text("lineWinTF", gui.lineWinBG.transform);
            gui.balancePanel = Balance(g);
            // Added after the panel's own listener, so a press runs OnStoreButton, then OnStore.
            gui.balancePanel.storeButton.onClick.AddListener(scene.OnStore);

            SoundControlPanel soundPanel = Node("soundControlPanel", g).AddComponent<SoundControlPanel>();
            // Each button passes the opposite of its name: the enabled button passes false, the
            // disabled one true.
            soundPanel.musicEnabledButton = Press("musicEnabledButton", soundPanel.transform, () => soundPanel.SetMusicEnabled(false));
            soundPanel.musicDisabledButton = Press("musicDisabledButton", soundPanel.transform, () => soundPanel.SetMusicEnabled(true));
            soundPanel.soundEnabledButton = Press("soundEnabledButton", soundPanel.transform, () => soundPanel.SetSoundEnabled(false));
            soundPanel.soundDisabledButton = Press("soundDisabledButton", soundPanel.transform, () => soundPanel.SetSoundEnabled(true));

            PaytableController paytable = Paytable(fg.transform);
            scene.machineObject = machineObject;
            scene.linesController = lines;
            scene.guiController = gui;
            scene.highlightController = highlight;
            scene.levelManager = controllerObject.AddComponent<LevelManager>();
            scene.paytableController = paytable;
            // The swipe detector and the LevelManager sit on the controller's own object.
            scene.swipeDetector = controllerObject.AddComponent<Swipe>();
            scene.bgCanvas = bgCanvas;
            scene.fgCanvas = fgCanvas;
            scene.paytableCanvas = paytable.GetComponent<Canvas>();
            scene.bigWinPopup = bigWin;
            // Wakes machine, fgCanvas, linesController, bgCanvas and reelsSceneController, in that
            // order.
            Activate();
        }

        private static void Risk()
        {
            GameObject fg = Root("fgCanvas");
            Canvas fgCanvas = fg.AddComponent<Canvas>();
            RiskCard card = Picture("card", fg.transform, "card_closed").gameObject.AddComponent<RiskCard>();
            // Index 0 is the closed art, then hearts, diamonds, spades and clubs.
            card.typeSprites = new[] { "card_closed", "card_hearts", "card_diamonds", "card_spades", "card_clubs" }.Select(Art).ToArray();

            GameObject controllerObject = Root("riskSceneController");
            RiskSceneController scene = controllerObject.AddComponent<RiskSceneController>();
            // The risk GUI sits under fgCanvas, while its controller is a separate root.
            RiskGuiController gui = Node("guiController", fg.transform).AddComponent<RiskGuiController>();
            Transform g = gui.transform;
            gui.infoTF = Text("infoTF", g);
            gui.yourChoiceTF = Text("yourChoiceTF", g);
            gui.orTF = Text("orTF", g);
            gui.nowWinTF = Text("nowWinTF", g);
            gui.willbeX2WinTF = Text("willbeX2WinTF", g);
            gui.willbeX4WinTF = Text("willbeX4WinTF", g);
            gui.historyTF = Text("historyTF", g);
            // Each colour and suit button passes its RiskGuiController constant to OnChoose;
            // takeWinButton passes true to OnTakeWin.
            gui.redButton = Press("redButton", g, () => scene.OnChoose(RiskGuiController.CHOICE_RED));
            gui.blackButton = Press("blackButton", g, () => scene.OnChoose(RiskGuiController.CHOICE_BLACK));
            gui.heartsButton = Press("heartsButton", g, () => scene.OnChoose(RiskGuiController.CHOICE_HEARTS));
            gui.diamondsButton = Press("diamondsButton", g, () => scene.OnChoose(RiskGuiController.CHOICE_DIAMONDS));
            gui.spadesButton = Press("spadesButton", g, () => scene.OnChoose(RiskGuiController.CHOICE_SPADES));
            gui.clubsButton = Press("clubsButton", g, () => scene.OnChoose(RiskGuiController.CHOICE_CLUBS));
            gui.takeWinButton = Press("takeWinButton", g, () => scene.OnTakeWin(true));
            gui.infoButton = Press("infoButton", g, scene.OnInfo);
            gui.balancePanel = Balance(g);
            // Both choice cards start without a sprite.
            gui.choiceCard1 = Picture("choiceCard1", g, null);
            gui.choiceCard2 = Picture("choiceCard2", g, null);
            gui.activeRoundSprite = Art("round_active");
            gui.inactiveRoundSprite = Art("round_inactive");
            // Five round markers, round0 to round4, all starting on round_inactive.
            gui.roundItems = Pictures("round", 5, g, "round_inactive");
            gui.heartsSprite = Art("hearts");
            gui.diamondsSprite = Art("diamonds");
            gui.spadesSprite = Art("spades");
            gui.clubsSprite = Art("clubs");
            gui.firstCardX = -300;
            gui.historyCards = Pictures("history", 6, g, null);
            // History cards stand 60 units apart from firstCardX at y -250: history0 at x -300,
            // history5 at 0.
            for (int i = 0; i < gui.historyCards.Length; i++) gui.historyCards[i].transform.localPosition = new Vector3(gui.firstCardX + 60 * i, -250, 0);

            // Same paytable builder as the reels scene.
            PaytableController paytable = Paytable(fg.transform);
            scene.card = card;
            scene.winParticles = Node("winParticles", fg.transform).AddComponent<ParticleSystem>();
            scene.guiController = gui;
            scene.levelManager = controllerObject.AddComponent<LevelManager>();
            scene.paytableController = paytable;
            scene.fgCanvas = fgCanvas;
            scene.paytableCanvas = paytable.GetComponent<Canvas>();
            // Wakes fgCanvas, then riskSceneController.
            Activate();
        }
    }
}
