using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalraNix;
using JalraNix.Addons;
using JalraNix.Addons.SimpleRaffle;
using JalraNix.Addons.TongitsWarsApi;
using JalraNix.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The four scenes as the game's scenes hold them. Scene 0: AppFramework and each manager on its own object, the
    /// popups, transitions, pools, sprites and sounds under the keys the code asks for. Scenes 1-3: WelcomeScreen,
    /// LobbyScreen and GameScreen with the parts they reference. SceneBuilder fills what a field's type says; the
    /// tables below fill the rest.
    /// </summary>
    public static class Scenes
    {
        #region Tables

        /// <summary>The managers AppFramework links, and those the scenes reach by Instance.</summary>
        private static readonly Type[] Managers =
        {
            typeof(AppSettingsManager), typeof(ObjectPoolManager), typeof(LocalizationManager), typeof(WebAccessManager),
            typeof(ConnectivityManager), typeof(NotificationManager), typeof(SoundClipManager), typeof(ParticleFxManager),
            typeof(WebDebug), typeof(SpriteLibrary), typeof(FacebookManager), typeof(TapDaqManager), typeof(FyberManager),
            typeof(UnityPurchaseManager), typeof(InGameAdsManager), typeof(LocalServer), typeof(GameDataManager),
            typeof(UserDataManager), typeof(SmartFoxManager), typeof(FirebaseAuthManager), typeof(ChatManager),
            typeof(TongitsWarsApiManager), typeof(FirebaseAnalyticsManager), typeof(FirebaseMessagingManager),
            typeof(FirebaseRemoteConfigManager), typeof(FirebaseDynamicLinkManager), typeof(SimpleRaffle),
            typeof(PopupWindowManager), typeof(TransitionManager), typeof(AdColonyManager), typeof(OguryManager)
        };

        /// <summary>The popup keys NotificationManager shows, and the popup each key opens.</summary>
        private static readonly Dictionary<string, Type> Popups = new Dictionary<string, Type>
        {
            { "INFO", typeof(ModalPopup) }, { "ALERT", typeof(ModalPopup) }, { "GUIDE", typeof(ModalPopup) },
            { "CONFIRM", typeof(ModalPopup) }, { "PUSH_MESSAGE", typeof(ModalPopup) }, { "CONSENT_MESSAGE", typeof(ModalPopup) },
            { "ENEMY_FIGHT", typeof(ModalPopup) }, { "ENEMY_FIGHT_SK", typeof(ModalPopup) }, { "PLAYER_FIGHT", typeof(ModalPopup) },
            { "VIP_UPGRADE", typeof(ModalPopup) }, { "LOGIN", typeof(LoginPopup) }, { "DISPLAY_NAME", typeof(DisplayNamePopup) },
            { "APP_SETTINGS", typeof(AppSettingsPopup) }, { "VOUCHER_INPUT", typeof(VoucherInputPopup) },
            { "SHOP", typeof(InAppShopPopup) }, { "LOAD_SAVED", typeof(LoadSavedPopup) }, { "RESULT", typeof(ResultPopup) },
            { "PAYOUT", typeof(PayoutPopup) }, { "GAME_OVER", typeof(GameOverPopup) }, { "SEND_REPORT", typeof(SendReportPopup) },
            { "SELECT_GAME", typeof(SelectGamePopup) }, { "SELECT_BATTLE", typeof(SelectBattlePopup) },
            { "FRIENDS_BATTLE", typeof(FriendsBattlePopup) }, { "BATTLE_INVITATION", typeof(BattleInvitationPopup) },
            { "LEVEL_UP", typeof(LevelUpPopup) }, { "BONUS", typeof(BonusPopup) }, { "CHOW_TREAT", typeof(ChipsOfferPopup) },
            { "CHOW_MAGIC", typeof(ChipsOfferPopup) }, { "ORDER", typeof(OrderPopup) }, { "VOUCHER_REDEEM", typeof(VoucherRedeemPopup) },
            { "SPECIAL_PRIZE", typeof(SpecialPrizePopup) }, { "JACKPOT_WINNER", typeof(JackpotWinnerPopup) },
            { "NEW_RECORD", typeof(NewRecordPopup) }, { "PROFILE", typeof(PlayerProfilePopup) },
            { "ENEMY_PROFILE", typeof(OpponentProfilePopup) }, { "TOURNAMENT", typeof(TournamentPopup) }, { "LINK_APP", typeof(LinkAppPopup) }
        };

        /// <summary>The transition keys AppFramework shows; LOCKER, FLASHER and PROGRESS are plain overlays.</summary>
        private static readonly Dictionary<string, Type> Transitions = new Dictionary<string, Type>
        {
            { "FADER", typeof(FaderTransition) }, { "LOCKER", typeof(FaderTransition) }, { "FLASHER", typeof(FaderTransition) },
            { "PROGRESS", typeof(FaderTransition) }, { "MASCOT", typeof(MascotTransition) },
            { "EXPRESSION", typeof(MascotExpressionTransition) }, { "LOADER", typeof(LoaderTransition) },
            { "STATUS", typeof(StatusTransition) }, { "COUNTDOWN", typeof(CountdownTransition) }
        };

        /// <summary>Pools of spawned objects: the key and the component its prefab holds.</summary>
        private static readonly Dictionary<string, Type> Pools = new Dictionary<string, Type>
        {
            { "GENERIC", typeof(BubbleText) }, { "NEGATIVE_CHIPS", typeof(BubbleText) }, { "POSITIVE_CHIPS", typeof(BubbleText) },
            { "BET_CHIPS", typeof(BetChips) }, { "BET_TOKENS", typeof(BetChips) }, { "ChatPoolKey", typeof(ChatEntry) },
            { "SHOP_CURRENCY", typeof(ShopCurrencyEntry) }, { "SHOP_VIP", typeof(ShopVipEntry) },
            { "INVITE_BUDDY", typeof(InviteEntry) }, { "BUDDY", typeof(BuddyEntry) }, { "GIFT", typeof(GiftEntry) },
            { "REFERRAL", typeof(InboxEntry) }, { "INBOX", typeof(InboxEntry) }, { "RAFFLE_PRIZE1", typeof(PrizeWinnerEntry) },
            { "RAFFLE_PRIZE2", typeof(PrizeWinnerEntry) }, { "PROMO_SPLASH", typeof(DynamicImage) },
            { "JACKPOT1_WINNER", typeof(MegaJackpotWinner) }, { "JACKPOT2_WINNER", typeof(MegaJackpotWinner) },
            { "PROFILE_ITEM", typeof(ItemEntry) }, { "APP_LINK", typeof(AppLinkEntry) },
            { "PRIZE_LABEL", typeof(LeaderboardEntry) }, { "PRIZE_DETAIL", typeof(LeaderboardEntry) },
            { "LEAGUE_RANK_LABEL", typeof(LeaderboardEntry) }, { "LEAGUE_RANK_INFO", typeof(LeaderboardEntry) },
            { "TOURNAMENT_RANK", typeof(LeaderboardEntry) }, { "RANK_DETAILS", typeof(LeaderboardEntry) }
        };

        /// <summary>The pool keys set in the inspector.</summary>
        private static readonly Dictionary<string, string> PoolKeyFields = new Dictionary<string, string>
        {
            { "InviteToPlay._BuddyPoolKey", "INVITE_BUDDY" }, { "BuddiesScreen._BuddyPoolKey", "BUDDY" },
            { "BuddiesScreen._GiftPoolKey", "GIFT" }, { "BuddiesScreen._ReferralPoolKey", "REFERRAL" },
            { "UserInboxScreen._InboxPoolKey", "INBOX" }, { "RaffleScreen._PrizePoolKey1", "RAFFLE_PRIZE1" },
            { "RaffleScreen._PrizePoolKey2", "RAFFLE_PRIZE2" }, { "PromoSplashScreen._PoolKey", "PROMO_SPLASH" },
            { "MegaJackpotScreen._Jackpot1PoolKey", "JACKPOT1_WINNER" }, { "MegaJackpotScreen._Jackpot2PoolKey", "JACKPOT2_WINNER" },
            { "PlayerProfilePopup._ItemPoolKey", "PROFILE_ITEM" }, { "LinkAppPopup._PoolKey", "APP_LINK" }
        };

        /// <summary>The screens' tab toggles and how many each has.</summary>
        private static readonly Dictionary<string, int> TabFields = new Dictionary<string, int>
        {
            { "InAppShopPopup._TabButtons", 3 }, { "UserInboxScreen._TabButtons", 3 }, { "RaffleScreen._TabButtons", 2 },
            { "BuddiesScreen._TabButtons", 3 }, { "LeaderboardScreen._TabButtons", 3 }, { "MegaJackpotScreen._TabButtons", 2 }
        };

        /// <summary>The leaderboard's pools: a league and a column ("WORLD_RANK", ...).</summary>
        private static readonly IEnumerable<string> LeaderboardPools =
            from league in new[] { "WORLD", "COUNTRY", "BUDDY" }
            from column in new[] { "_RANK", "_CHIPS_WON", "_TWO_HITS", "_GRAND_SLAMS", "_FIGHTS_WON", "_TONGITS_WON", "_BATTLES_WON", "_BASICS_WON", "_BEST" }
            select league + column;

        private static readonly string[] Sounds =
        {
            "ADD_ITEM", "APPLAUSE1", "APPLAUSE2", "BATTLE_START", "BONUS_CHIPS", "BONUS_COINS", "CARD_DEAL", "CARD_DROP",
            "CARD_FLIP", "CARD_MOVE", "CARD_SAPAW", "CARD_SELECT", "CARD_SORT", "CHEST_GOOD_PICK", "CHEST_OPEN_ALL",
            "CHEST_OPEN_NORMAL", "CHEST_OPEN_SPECIAL", "CHOW_AHA", "CHOW_EXCELLENT", "CHOW_FANTASTIC", "CHOW_GOOD",
            "CHOW_GREAT", "CHOW_WELLDONE", "CHOW_WOOHOO", "CHOW_YEAH", "DECK_DROP", "DRUM_ROLL", "GOAL_COMPLETED",
            "GOAL_REACHED", "JAR_CRACK", "LOSE_NORMAL", "MELD_DROP", "POT_CHIPS", "TABLE_SIT_COMPLETE", "TABLE_SIT_IN",
            "TABLE_SIT_OUT", "TIMER_EXPIRED", "TIMER_WARNING", "TURN_ENEMY", "TURN_PLAYER_A", "TURN_PLAYER_B",
            "WIN_NORMAL", "WIN_TWOHITS"
        };

        private static readonly string[] Effects = { "CHALLENGE", "FIGHT_HIT", "FOLD", "FIREWORKS", "DROP_FIRE", "SAPAW_BUFF", "BLAST_JAR", "HIT_JAR" };

        private static readonly string[] Sprites =
        {
            "DEFAULT", "CHIP", "CHIPS_STACKED", "TOKEN", "FLAG_PH", "P1", "P2", "P3", "Demo_Green",
            "VIP_BASIC_BIG", "VIP_BRONZE_BIG", "VIP_SILVER_BIG", "VIP_GOLD_BIG", "VIP_PLATINUM_BIG"
        };

        private static readonly string[] Anchors =
        {
            "P1_CHIP", "P1_CHIP_VALUE", "P2_CHIP", "P2_CHIP_VALUE", "P3_CHIP", "P3_CHIP_VALUE", "P1_HAND", "P2_DROP", "P3_DROP",
            "HITTER_POT", "KILLER_POT"
        };

        /// <summary>The game screen's panels that start hidden (each shows itself when called for).</summary>
        private static readonly string[] HiddenPanels =
        {
            "_ChatPanel", "_SidekickScreen", "_MegaJackpotScreen", "_GameSettingsScreen", "_HitterSpinScreen", "_InviteToPlay",
            "_FriendsWait", "_BattleWait", "_BattleReady", "_MascotDialog"
        };

        /// <summary>Fields whose type doesn't say what they hold, set as the scenes set them.</summary>
        private static void FillTable(string webUrl)
        {
            Dictionary<string, Func<Component, object>> table = SceneBuilder.Table;
            table.Clear();

            // server settings: the stand-ins on this machine
            table["AppFramework._DefaultSocketLiveURI"] = c => "127.0.0.1";
            table["AppFramework._DefaultSocketTestURI"] = c => "127.0.0.1";
            table["AppFramework._OverrideAppVersion"] = c => "2.0.5";
            // the developer's override-cards switch: practice deals P1 LocalServer's override hand
            table["AppFramework._OverrideCards"] = c => Environment.GetEnvironmentVariable("PLAYER_OVERRIDE_CARDS") == "1";
            table["ConnectivityManager._PrimaryURI"] = c => webUrl + "web-tools/loadbalancer.php";
            table["ConnectivityManager._SecondaryURI"] = c => webUrl + "web-tools/loadbalancer.php";
            table["ConnectivityManager._GeoLocatorURI"] = c => webUrl + "web-tools/geolocator.php";
            table["TongitsWarsApiManager._WebServerURI"] = c => webUrl + "api/";
            table["SimpleRaffle._WebServerURL"] = c => webUrl + "simple-raffle/index.php";
            table["WebDebug._WebDebugURI"] = c => webUrl + "web-debug/index.php";
            // the game's Facebook page: the page-like check asks Graph for /me/likes/tongitswars
            table["FacebookManager._FacebookAppPageId"] = c => "tongitswars";
            table["UnityPurchaseManager._ProductCodes"] = c => new[] { "gold100", "gold500" };
            table["LocalizationManager._ContentFile"] = c => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization.xml"))) { name = "Localization" };

            // scene 0: keyed entries
            table["PopupWindowManager._PopupWindows"] = c => Popups.Select(p => SceneBuilder.Entry(Nested(typeof(PopupWindowManager), "PopupWindowEntry"),
                "PopupKey", p.Key, "Popup", SceneBuilder.Add(p.Value, p.Key, c.transform, false).GetComponent<PopupWindow>()));
            table["TransitionManager._TransitionWindows"] = c => Transitions.Select(p => SceneBuilder.Entry(Nested(typeof(TransitionManager), "TransitionEntry"),
                "TransitionKey", p.Key, "Transition", SceneBuilder.Add(p.Value, p.Key, c.transform, false).GetComponent<TransitionWindow>()));
            table["SpriteLibrary.SpriteEntries"] = c => Sprites.Select(key => SceneBuilder.Entry(Nested(typeof(SpriteLibrary), "SpriteEntry"),
                "SpriteKey", key, "SpriteObj", new Sprite { name = key }));
            table["FaderTransition._FaderImage"] = c => FaderImage(c);

            // the table: 52 cards and 2 jokers, each showing its face when flipped up
            table["CardController._CardPile"] = c => Enumerable.Range(1, 54).Select(value => Card(c, value));
            table["Card._CardFace"] = c => SceneBuilder.FilledChild(c, "CardFace", typeof(Image));
            table["Card._CardBack"] = c => SceneBuilder.FilledChild(c, "CardBack", typeof(Image));
            table["Card._CardBackSkin"] = c => SceneBuilder.Get<GameObject>(c, "_CardBack").GetComponent<Image>();
            table["Card._CardGlow"] = c => SceneBuilder.FilledChild(c, "CardGlow", typeof(Image), typeof(TweenColorImage));
            table["Card._tweenScale"] = c => Tween(c, typeof(TweenScaleUI), ((Card)c).OnCardScaleComplete);
            table["Card._tweenPosition"] = c => Tween(c, typeof(TweenPositionUI), ((Card)c).OnCardMoveComplete);
            table["Card._tweenRotation"] = c => Tween(c, typeof(TweenRotateVerticalUI), ((Card)c).OnCardFlipComplete);
            table["TableController._TutorialGuides"] = c => Enum.GetNames(typeof(TableController.TutorialIndicators))
                .Select(name => SceneBuilder.Child(c.transform, name));

            // P1's hand area spans the screen's width at the bottom: cards are laid out and dragged within it
            table["TableController._P1HandPanel"] = c => Sized(SceneBuilder.FilledChild(c, "P1HandPanel", typeof(PlayerPanel)), 1280, 250).GetComponent<PlayerPanel>();

            // the table's anchors by the keys the code asks for
            table["AnchorLibrary.AnchorEntries"] = c => Anchors.Select(key => new AnchorLibrary.AnchorEntry
                { AnchorKey = key, AnchorObj = (RectTransform)SceneBuilder.Child(c.transform, key).transform });

            // a tweened number shows on its tweener's text
            table["AnimatedTextPro._TextTweener"] = c => Driven(SceneBuilder.FilledChild(c, "TextValue", typeof(TweenValueTextPro)).GetComponent<TweenValueTextPro>());
            table["AnimatedTextPro._TextValue"] = c => SceneBuilder.Get<TweenValueTextPro>(c, "_TextTweener").GetComponent<TMPro.TextMeshProUGUI>();
            // its tween's end ends the animated text's update (its sound and icon stop); the hitter spin's won chips then end the spin
            table["TweenValueTextPro._OnTweenComplete"] = c => Listener(c.transform.parent.GetComponent<AnimatedTextPro>(), "OnTweenComplete");
            table["AnimatedTextPro._OnTweenComplete"] = c => Listener(c.transform.parent?.GetComponent<HitterSpinScreen>(), "OnUpdateChipsComplete");

            // the lobby's game creation: a chip selector for each of the 15 bet chips, and its buttons' events
            table["CreateGameScreen._ChipSelectors"] = c => Enumerable.Range(1, 15)
                .Select(i => SceneBuilder.FilledChild(c, "Chip " + i, typeof(BetChipSelector)).GetComponent<BetChipSelector>());
            table["SelectBattlePopup._BetChipSelectors"] = c => Enumerable.Range(1, 15)
                .Select(i => SceneBuilder.FilledChild(c, "Chip " + i, typeof(BetChipSelector)).GetComponent<BetChipSelector>());
            table["CreateGameScreen.OnCreateGame"] = c => Event(() => UnityEngine.Object.FindObjectOfType<LobbyScreen>().OnLobbyAction("CREATE_GAME"));
            table["CreateGameScreen.OnCancel"] = c => Event(((CreateGameScreen)c).Hide);
            table["CreateGameScreen._ChallengeMode"] = c => Options(SceneBuilder.FilledChild(c, "ChallengeMode", typeof(Dropdown)),
                "Secret Melds can Challenge", "No Drop, No Challenge", "Anyone can Challenge");

            // the mega chest screen's twelve chests, one for each multiplier
            table["ChestBonusScreen._AnimatedChests"] = c => Enumerable.Range(1, 12)
                .Select(i => SceneBuilder.FilledChild(c, "Chest " + i, typeof(AnimatedChest)).GetComponent<AnimatedChest>());

            // a spin wheel's twelve slots: each shows its prize and grows when the wheel stops on it
            table["SpinWheel._TextMultipliers"] = c => Enumerable.Range(1, 12)
                .Select(i => SceneBuilder.FilledChild(c, "Slot " + i, typeof(TMPro.TextMeshProUGUI), typeof(TweenScaleUI)).GetComponent<TMPro.TextMeshProUGUI>());
            table["SpinWheel._TextScaleTweeners"] = c => SceneBuilder.Get<TMPro.TextMeshProUGUI[]>(c, "_TextMultipliers")
                .Select(slot => Driven(slot.GetComponent<TweenScaleUI>()));

            // the sidekick screen's advisers on its selection box, as the code picks them (1-2 for sidekick1, 3-4 for sidekick2,
            // 5-7 for sidekick3)
            table["SidekickScreen._SidekickProfiles"] = c =>
            {
                GameObject selection = SceneBuilder.Child(c.transform, "SelectionBox");
                SceneBuilder.Set(c, "_SelectionBox", selection);
                return Enumerable.Range(1, 7).Select(i => Adviser(SceneBuilder.Child(selection.transform, "Sidekick " + i)));
            };

            // the tournament screen's league list: choosing a league shows its details
            table["TournamentScreen._DropSelectedLeague"] = c =>
            {
                TMPro.TMP_Dropdown leagues = SceneBuilder.FilledChild(c, "DropSelectedLeague", typeof(TMPro.TMP_Dropdown)).GetComponent<TMPro.TMP_Dropdown>();
                leagues.onValueChanged.AddListener(index => ((TournamentScreen)c).OnSelectLeague());
                return leagues;
            };

            // a bubble text hides (back to its pool) when its fade ends
            table["TweenAlphaTextPro._OnTweenComplete"] = c => Listener(c.transform.parent.GetComponent<BubbleText>(), "OnTweenComplete");

            // the free chips countdown on the freebies screen tells the lobby when the offer is ready; a bonus timer's countdown
            // tells its bonus timer
            table["TimeRemaining._OnTimerComplete"] = c => c.transform.parent.GetComponent<FreebiesScreen>() == null
                ? Listener(c.transform.parent.GetComponent<BonusTimer>(), "OnTimerComplete")
                : Event(() => UnityEngine.Object.FindObjectOfType<LobbyScreen>().OnLobbyAction("FREE_CHIPS_READY"));

            // the raffle screen's timer: when it is ready the raffle screen closes and the lobby loads the raffle again
            table["BonusTimer._OnBonusReady"] = c => Listener(c.transform.parent.GetComponent<RaffleScreen>(), "OnTimerComplete");

            // P1's avatar on the table warns as its turn timer runs down and tells the table when it runs out
            table["PlayerAvatar._EnableWarningSounds"] = c => c.transform.parent.name == "P1HandPanel";
            table["PlayerAvatar._OnTimerExpired"] = c => c.transform.parent.name != "P1HandPanel" ? new UnityEngine.Events.UnityEvent()
                : Event(() => UnityEngine.Object.FindObjectOfType<TableController>().OnTimerExpired());

            // the battle wait room's tips (the game's battle rules)
            table["BattleWait._BattleTips"] = c => new[]
            {
                "You have 30 seconds to finish your turn, otherwise, the server will end it by force.",
                "If you get disconnected while playing, you have 2 minutes to come back and then the game will resume."
            };

            foreach (KeyValuePair<string, string> field in PoolKeyFields)
            {
                table[field.Key] = c => field.Value;
            }

            // tab toggles, each calling its screen's OnTabSelect with its index
            foreach (KeyValuePair<string, int> tabs in TabFields)
            {
                table[tabs.Key] = c => Tabs(c, tabs.Value);
            }
        }

        #endregion

        #region Scenes

        /// <summary>Registers scenes 0-3; the web stand-in's address goes into the server settings.</summary>
        public static void Register(string webUrl)
        {
            FillTable(webUrl);
            SceneManager.AddSceneBuilder(0, "AppFramework", BuildAppFramework);
            SceneManager.AddSceneBuilder(1, "WelcomeScreen", () => BuildScreen<WelcomeScreen>(1));
            SceneManager.AddSceneBuilder(2, "LobbyScreen", () => BuildScreen<LobbyScreen>(2));
            SceneManager.AddSceneBuilder(3, "GameScreen", () => BuildScreen<GameScreen>(3));
        }

        private static void BuildAppFramework()
        {
            SceneBuilder.Parts.Clear();
            foreach (Type manager in Managers)
            {
                SceneBuilder.Add(manager, manager.Name);
            }
            Transform pools = ObjectPoolManager.Instance.transform;
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(prefabs);
            foreach (KeyValuePair<string, Type> pool in Pools.Concat(LeaderboardPools.Select(key => KeyValuePair.Create(key, typeof(LeaderboardEntry)))))
            {
                GameObject prefab = SceneBuilder.Add(pool.Value, pool.Key, prefabs.transform).gameObject;
                if (pool.Value == typeof(DynamicImage))
                {
                    // a promo banner is clicked
                    prefab.AddComponent<Button>();
                }
                AddPool(pools, pool.Key, prefab);
            }
            foreach (string sound in Sounds)
            {
                GameObject prefab = SceneBuilder.Child(prefabs.transform, sound, typeof(AudioSource), typeof(DisableOnPlayComplete));
                prefab.GetComponent<AudioSource>().clip = new AudioClip(1f) { name = sound };
                AddPool(pools, sound, prefab);
            }
            foreach (string effect in Effects)
            {
                AddPool(pools, effect, SceneBuilder.Child(prefabs.transform, effect, typeof(ParticleSystem), typeof(DisableShurikenOnComplete)));
            }
            SceneBuilder.Add<AppFramework>("AppFramework");
        }

        private static void AddPool(Transform pools, string key, GameObject prefab)
        {
            PoolableObject poolable = prefab.AddComponent<PoolableObject>();
            SceneBuilder.Add<ObjectPool>(key + " Pool", pools, setup: pool =>
            {
                SceneBuilder.Set(pool, "_PoolKey", key);
                SceneBuilder.Set(pool, "_Prefab", poolable);
            });
        }

        private static void BuildScreen<T>(int sceneIndex) where T : GameManagerBase
        {
            SceneBuilder.AddMain<T>(typeof(T).Name, screen =>
            {
                SceneBuilder.Set(screen, "_SceneBuildIndex", sceneIndex);
                SceneBuilder.Set(screen, "_IsLive", true);
                if (screen is LobbyScreen)
                {
                    // the tournament screen counts down from the lobby's tournament timer
                    TournamentTimer timer = SceneBuilder.Get<TournamentTimer>(screen, "_TournamentTimer");
                    SceneBuilder.Set(SceneBuilder.Get<TournamentScreen>(screen, "_TournamentScreen"), "_BaseTimeRemaining",
                        SceneBuilder.Get<TimeRemaining>(timer, "_TimeRemaining"));
                }
                if (screen is GameScreen)
                {
                    foreach (string panel in HiddenPanels)
                    {
                        SceneBuilder.Get<Component>(screen, panel).gameObject.SetActive(false);
                    }
                }
            });
        }

        #endregion

        #region Helpers

        private static Card Card(Component cardController, int value)
        {
            Card card = SceneBuilder.FilledChild(cardController, "Card" + value, typeof(Card)).GetComponent<Card>();
            string rank = new[] { "K", "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q" }[value % 13];
            string face = value > 52 ? "JOKER" : rank + " " + (CardLogic.Suits)(CardLogic.GetSuitFromValue(value) - 1);
            SceneBuilder.Get<GameObject>(card, "_CardFace").GetComponent<Image>().sprite = new Sprite { name = face };
            return card;
        }

        /// <summary>The object's dropdown, holding the options set in the inspector.</summary>
        private static Dropdown Options(GameObject go, params string[] options)
        {
            Dropdown dropdown = go.GetComponent<Dropdown>();
            dropdown.options = options.Select(text => new Dropdown.OptionData(text)).ToList();
            return dropdown;
        }

        /// <summary>A sidekick's profile: the texts and image its product shows on, and its advice on a fight and a challenge.</summary>
        private static object Adviser(GameObject sidekick)
        {
            Func<string, Type, Component> part = (name, type) => SceneBuilder.Child(sidekick.transform, name, type).GetComponent(type);
            Type text = typeof(TMPro.TextMeshProUGUI);
            return SceneBuilder.Entry(Nested(typeof(SidekickScreen), "SidekickProfile"), "Name", part("Name", text), "Alias", part("Alias", text),
                "Accuracy", part("Accuracy", text), "Price", part("Price", text), "Avatar", part("Avatar", typeof(Image)),
                "PositiveFight", "Fight! Your hand has the lowest value.", "NegativeFight", "Don't fight, a lower hand may beat yours.",
                "PositiveChallenge", "Challenge! Your hand can beat the fighter's.", "NegativeChallenge", "Fold, the fighter's hand may be lower.");
        }

        /// <summary>An object with the size its rectangle has in the scene's layout.</summary>
        private static GameObject Sized(GameObject go, float width, float height)
        {
            ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
            return go;
        }

        /// <summary>The fader's image, on the object its alpha tweener works on.</summary>
        private static Image FaderImage(Component fader)
        {
            GameObject image = SceneBuilder.FilledChild(fader, "FaderImage", typeof(TweenAlphaImage));
            SceneBuilder.Set(fader, "_FaderTweener", Driven(image.GetComponent<TweenAlphaImage>()));
            return image.GetComponent<Image>();
        }

        /// <summary>
        /// A tween on the owner's object, off until the owner turns it on, whose completion calls the owner back, as
        /// set in the inspector.
        /// </summary>
        private static Component Tween(Component owner, Type type, UnityEngine.Events.UnityAction onComplete)
        {
            Component tween = SceneBuilder.Own(owner, type);
            ((Behaviour)tween).enabled = false;
            SceneBuilder.Get<UnityEngine.Events.UnityEvent>(tween, "_OnTweenComplete").AddListener(onComplete);
            return tween;
        }

        /// <summary>A tween its owner starts: it doesn't start itself when enabled.</summary>
        private static T Driven<T>(T tween) where T : TweenBase
        {
            tween._AutoStart = false;
            return tween;
        }

        /// <summary>
        /// Tab toggles in one group (turning one on turns the others off; all may be off), each calling the owner's
        /// OnTabSelect with its index when it changes, as set in the inspector.
        /// </summary>
        private static List<Toggle> Tabs(Component owner, int count)
        {
            System.Reflection.MethodInfo select = owner.GetType().GetMethod("OnTabSelect");
            ToggleGroup group = owner.gameObject.AddComponent<ToggleGroup>();
            group.allowSwitchOff = true;
            return Enumerable.Range(0, count).Select(i =>
            {
                Toggle tab = SceneBuilder.FilledChild(owner, "Tab" + i, typeof(Toggle)).GetComponent<Toggle>();
                object index = select.GetParameters()[0].ParameterType == typeof(int) ? (object)i : i.ToString();
                tab.onValueChanged.AddListener(isOn => select.Invoke(owner, new[] { index }));
                tab.group = group;
                return tab;
            }).ToList();
        }

        /// <summary>An inspector-wired event: it calls the action.</summary>
        private static UnityEngine.Events.UnityEvent Event(UnityEngine.Events.UnityAction action)
        {
            var unityEvent = new UnityEngine.Events.UnityEvent();
            unityEvent.AddListener(action);
            return unityEvent;
        }

        /// <summary>
        /// An event wired in the inspector to the target's method (none without a target): Instantiate carries it to
        /// the clone's own object.
        /// </summary>
        private static UnityEngine.Events.UnityEvent Listener(Component target, string method)
        {
            var unityEvent = new UnityEngine.Events.UnityEvent();
            if (target != null)
            {
                unityEvent.AddPersistentListener(target, method);
            }
            return unityEvent;
        }

        private static Type Nested(Type owner, string name)
        {
            return owner.GetNestedType(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
        }

        #endregion
    }
}
