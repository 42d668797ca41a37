using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The practice table: a round against the computer players, P1's moves, fights, the hand tools, the table's menus,
    /// the end of a round and the tutorial. Deals are repeatable; the player's PLAYER_OVERRIDE_CARDS setting deals P1
    /// LocalServer's override hand.
    /// </summary>
    public class TableTests : Session
    {
        /// <summary>
        /// These are area codes as GetCardAreaById returns them; Area and AreaOf compare against
        /// them, so any change in CardController's numbering must be made here too.
        /// </summary>
        private const int P1Hand = 81, P1Drop = 85, P2Drop = 86, P3Drop = 87, Deck = 89, Dump = 90;

        [Fact]
        public void APracticeRoundDeductsTheBetsDealsAndPassesTheTurnsThroughTheComputerPlayers()
        {
            string table = StartPractice();
            // Each seat drops from 10,000 to 9,900, and the pot holds the three bets of 100: 3 ×
            // 100 = 300.
            Assert.Equal(3, Count(table, "HandPanel/Chips/TextValue: \"9,900\""));
            Assert.Contains("HittersPot/TextValue: \"300\"", table);
            Assert.Equal(13, Area(P1Hand).Count);
            Assert.Equal(15, Area(Deck).Count);

            // the dealer dumps; each computer player draws and dumps in turn, then melds through the rounds
            DumpCard("Card51");
            Do("wait 30");
            // After the dealer's dump, each computer player drew one card (15 − 2 = 13), and three
            // cards now lie on the dump.
            Assert.Equal(13, Area(Deck).Count);
            Assert.Equal(3, Area(Dump).Count);
            // The deal is repeatable, so each named card is the one on top of the deck when P1
            // picks it.
            PickAndDump("Card11", "Card21", "Card13");
            Assert.NotEmpty(Area(P2Drop));
            Assert.NotEmpty(Area(P3Drop));
            // The deck panel offering PICK shows the turn has come back to P1.
            Assert.Contains("DeckPanel/PanelAction: \"PICK\"", Shown());
        }

        [Fact]
        public void P1PicksSapawsDropsDumpsChowsAndCallsTongitsAndInvalidMovesAreRefused()
        {
            // P1 deals and holds A-2-3 of spades, three fours, 9-10-J of diamonds, K-K of spades and hearts, Q of clubs
            StartPractice(overrideCards: true);
            DumpCard("Card10");
            Do("wait 30");

            // a dump before the pick is taken for a chow and refused
            DumpCard("Card38");
            Assert.Contains("ALERT/Title: \"Invalid Action\"", Shown());
            Do("call ALERT OnPopupAction OK");
            // The refused dump leaves Card38 in P1's hand area.
            Assert.Equal(P1Hand, AreaOf("Card38"));

            // the deck's top card is picked; the queen of clubs lays off on P3's queens, so sapaw is mandatory for it
            Tap("Card28");
            Do("wait 2");
            Assert.Equal(P1Hand, AreaOf("Card28"));
            DumpCard("Card38");
            Assert.Contains("ALERT/Content: \"You cannot dump a <color=#FFFFFF>Sapaw</color> card", Shown());
            Do("call ALERT OnPopupAction OK");
            // Card38 is selected first; tapping Card12, one of P3's dropped queens, then sends it
            // onto that meld.
            Tap("Card38");
            Tap("Card12");
            Do("wait 3");
            Assert.Equal(P3Drop, AreaOf("Card38"));

            // the kings' pair is no meld to drop; the spades' run is
            Do("call TableController SortP1Hand SORT_BEST", "wait 1");
            // A single selected king is not a meld, so the drop is refused and Card13 stays in the
            // hand.
            Tap("Card13");
            Do("call TableController OnTouchPanel P1DROP", "wait 1");
            Assert.Equal(P1Hand, AreaOf("Card13"));
            // AreaOf and Area use the card number minus one, so Card1 to Card3 (the run) are ids
            // 0, 1 and 2.
            Tap("Card1");
            Do("call TableController OnTouchPanel P1DROP", "wait 3");
            Assert.Equal(new[] { 0, 1, 2 }, Area(P1Drop));
            DumpCard("Card28");
            Do("wait 30");

            // P3 dumped the king of clubs: chowed with the kings' pair, the hand's value is zero for Tongits
            Tap("Card13");
            // CHOW takes P3's dumped king into a meld with the selected kings, so Card39 ends
            // among P1's dropped cards.
            Do("call TableController OnTouchPanel CHOW", "wait 3");
            Assert.Equal(P1Drop, AreaOf("Card39"));
            Do("call TableController OnTableAction TONGITS", "wait 10");
            string result = Shown();
            Assert.Contains("RESULT/Title: \"You Win!\"", result);
            Assert.Contains("RESULT/P1ResultEntry/EndResult: \"Tongits!\"", result);
        }

        [Fact]
        public void P1CallsAFightWhenAllowedAndTheComputerPlayersAnswerIt()
        {
            StartPractice(overrideCards: true);
            // Before P1's first turns are played, FIGHT is refused with the invalid-action alert.
            Do("call TableController OnTableAction FIGHT", "wait 1");
            Assert.Contains("ALERT/Title: \"Invalid Action\"", Shown());
            Do("call ALERT OnPopupAction OK");
            PlayOverrideTurnsOneAndTwo();

            // a practice table runs no turn timer: its expiry plays no penalty move
            Do("call TableController OnTimerExpired", "wait 3");
            Assert.Equal(11, Area(Deck).Count);

            Do("call TableController OnTableAction FIGHT", "wait 1");
            string fight = Shown();
            Assert.Contains("PLAYER_FIGHT/Content: \"Your Hand's Value is 20", fight);
            Assert.DoesNotContain("Sidekick", fight);
            // Confirming the fight lets each computer player choose its answer; the result popup
            // then lists one end result per seat.
            Do("call PLAYER_FIGHT OnPopupAction CONFIRM", "wait 8");
            string result = Shown();
            Assert.Contains("RESULT/P1ResultEntry/EndResult: \"Fight!\"", result);
            Assert.Contains("RESULT/P2ResultEntry/EndResult: \"Challenged\"", result);
            Assert.Contains("RESULT/P3ResultEntry/EndResult: \"Folded\"", result);
            Assert.Contains("RESULT/P1ResultEntry/Winnings: \"400\"", result);
        }

        /// <summary>
        /// Each row gives P1's answer to P3's fight and the end result and winnings the result
        /// popup must then show.
        /// </summary>
        [Theory]
        [InlineData("CONFIRM", "Challenged with Secret Meld", "-300")]
        [InlineData("CANCEL", "Folded", "-100")]
        public void P1AnswersAComputerFightByChallengeOrFold(string answer, string endResult, string winnings)
        {
            // "Anyone can Challenge" lets P1 challenge with no dropped meld
            StartPractice(challengeMode: 2);
            DumpCard("Card51");
            Do("wait 30");
            PickAndDump("Card11", "Card21", "Card13");
            string fight = Shown();
            // After the third pick and dump, P3 calls a fight and the popup titled with its name
            // offers Challenge.
            Assert.Contains("ENEMY_FIGHT/Title: \"Maria Clara\"", fight);
            Assert.Contains("ENEMY_FIGHT/ButtonCaption2: \"Challenge\"", fight);

            Do("call ENEMY_FIGHT OnPopupAction " + answer, "wait 8");
            string result = Shown();
            Assert.Contains("RESULT/P1ResultEntry/EndResult: \"" + endResult + "\"", result);
            Assert.Contains("RESULT/P1ResultEntry/Winnings: \"" + winnings + "\"", result);
            Assert.Contains("RESULT/P3ResultEntry/EndResult: \"Fight!\"", result);
        }

        [Fact]
        public void InAVersusGameP1sTurnTimerRunningOutPlaysItsPenaltyMoveAndRelaysIt()
        {
            // signed in, a battle joined by its bet is a versus game against computer players; P1 deals on a turn timer
            JObject lobby = JObject.Parse(LobbyData.Json);
            // The shared LobbyData.Json payload is reused with its DUB and DUN lists emptied.
            lobby["DUB"] = lobby["DUN"] = new JArray();
            PlayerPrefs.SetInt("BattleRulesShown", 1);
            PlayerPrefs.SetInt("MechanicsShown", 1);
            // The web answers are given before the waits that use them: server addresses, no
            // static ads, and the tutorial and GDPR tasks at tier 1. The guest sign-in, the GLD
            // lobby data and the battle join then follow in order.
            Do("web web-tools/loadbalancer.php SERVER_UP,127.0.0.1,127.0.0.1,127.0.0.1", "web api/fl-op {\"StaticAds\":[]}",
                "web api/tw-op {\"GameTasks\":[{\"TaskId\":\"1\",\"TaskCode\":\"TUTORIAL\"},{\"TaskId\":\"2\",\"TaskCode\":\"GDPR\"}],"
                + "\"UserTasks\":[{\"TaskId\":\"1\",\"TierStatus\":\"1\"},{\"TaskId\":\"2\",\"TierStatus\":\"1\"}]}", "wait 8",
                "call WelcomeScreen OnButtonAction PLAY_GUEST", "wait 1", "call CONFIRM OnPopupAction CONFIRM", "wait 3",
                "server GLD " + lobby.ToString(Formatting.None), "wait 8",
                "call LobbyScreen OnLobbyAction SELECT_MULTIPLAYER", "wait 1", "call SELECT_BATTLE OnJoinTable 0", "wait 3");
            // GGS and GTS are sent as given; only the three seats are built by Seat and merged
            // into the same object.
            JObject table = JObject.FromObject(new { GGS = "0A1D341E283C0146500000000000000001000A1E010000000100000000000000",
                GTS = "00000000340001010000000000000000", GCP = "", GTN = "Table 7", GBM = "", GRP = 1, GHP = 0, GKP = 0 });
            table.Merge(Seat(1, "5001", "Juan"));
            table.Merge(Seat(2, "6002", "Rosa"));
            table.Merge(Seat(3, "6003", "Ben"));
            Do("server GJV " + JsonConvert.SerializeObject(new { OPR = 5000, DGS = table }), "wait 18",
                "server GSG {\"OPR\":5000}", "server GPG {\"OPR\":5000,\"XAC\":4}", "wait 8");
            // A countdown in the 20s shows P1's turn timer is running.
            Assert.Matches("P1HandPanel/PlayerAvatar/TimerCountdown: \"2[0-9]\"", Shown());

            // the time runs out: P1's highest loose card, the king of clubs, is dumped with a penalty
            Do("wait 30.5");
            string penalty = Shown();
            Assert.Contains("GENERIC(Clone)/textRenderer: \"PENALTY!\"", penalty);
            Assert.Contains("TableController/HandsValue: \"79\"", penalty);
            // Card39, the king of clubs, is the card dumped; the countdown is gone once the
            // penalty move is played.
            Assert.Equal(Dump, AreaOf("Card39"));
            Assert.DoesNotContain("P1HandPanel/PlayerAvatar/TimerCountdown", penalty);

            // relayed once the server has acknowledged the turn: 6 P1's dump (13) of card 38, 7 its end of turn, 8 P2's turn
            Do("server GPG {\"OPR\":5000,\"XAC\":5}", "wait 1");
            Sfs2X.Entities.Data.ISFSArray relayed = GameServer.LastRequest("OPG", "GPG").Params.GetSFSArray("DGX");
            Assert.StartsWith("060D01000026", relayed.GetSFSObject(0).GetUtfString("XAP"));
            Assert.StartsWith("070801", relayed.GetSFSObject(1).GetUtfString("XAP"));
            Assert.StartsWith("080702", relayed.GetSFSObject(2).GetUtfString("XAP"));
        }

        [Fact]
        public void TheHandToolsSortTheHandKeepTheSortLockAcrossRoundsAndViewTheDump()
        {
            StartPractice();
            // The shown hand value tracks the sort: ranks and best give 59, suits and default give
            // 89, so each value confirms the last sort command took effect.
            Assert.Equal("89", HandsValue());
            Do("call TableController SortP1Hand SORT_RANKS", "wait 1");
            Assert.Equal("59", HandsValue());
            Do("call TableController SortP1Hand SORT_SUITS", "wait 1");
            Assert.Equal("89", HandsValue());
            Do("call TableController SortP1Hand SORT_BEST", "wait 1");
            Assert.Equal("59", HandsValue());
            Do("call TableController SortP1Hand SORT_DEFAULT", "wait 1");
            Assert.Equal("89", HandsValue());

            // locked, the sort button keeps its mode; the lock holds into the next round
            Do("call TableController SetSortLock true", "call TableController RotateSortButtons SORT_RIGHT", "wait 1");
            // SortBest staying active after the rotation shows the lock kept the button's mode.
            Assert.True(Player.Program.Find("TableController/SortBest").activeSelf);
            DumpCard("Card51");
            Do("wait 30", "call TableController OnTableAction VIEW_DUMP", "wait 1");
            Assert.True(Player.Program.Find("CardController/ViewDump").activeSelf);
            Do("call CardController OnCloseDumpClick", "wait 1");
            // Find throws ArgumentException for an object that is no longer shown, so the closed
            // dump view is checked through the throw.
            Assert.Throws<System.ArgumentException>(() => Player.Program.Find("CardController/ViewDump"));

            // These five pick-and-dump turns bring the round to its result popup; PLAY there deals
            // round two.
            PickAndDump("Card11", "Card21", "Card13", "Card27", "Card52");
            Do("call RESULT OnPopupAction PLAY", "wait 10", "call INFO OnPopupAction OK");
            Assert.Contains("TableController/RoundNum: \"2\"", Shown());
            // SortLockOn still active in round two shows that the lock survived the new deal.
            Assert.True(Player.Program.Find("TableController/SortLockOn").activeSelf);
        }

        [Fact]
        public void TheTableMenusShowItsRulesHelpAndTheSeatsProfiles()
        {
            StartPractice();
            Do("call TableController OnTableAction GAME_SETTINGS", "wait 1");
            string rules = Shown();
            // A table created without opening the settings shows the default bet, challenge mode
            // and sapaw mode.
            Assert.Contains("GameSettingsScreen/BetAmount: \"100\"", rules);
            Assert.Contains("GameSettingsScreen/ChallengeMode: \"Secret Melds can Challenge\"", rules);
            Assert.Contains("GameSettingsScreen/SapawMode: \"Sapaw is Mandatory\"", rules);

            Do("call TableController OnTableAction GAME_HELP", "wait 1");
            Assert.Contains("INFO/Title: \"Game Mechanics\"", Shown());
            // P1's own profile is offline at a practice table, so an alert replaces it; P2 and P3
            // open the computer profile popup.
            Do("call INFO OnPopupAction OK", "call TableController OnViewProfile P1", "wait 1");
            Assert.Contains("ALERT/Title: \"Profile Offline\"", Shown());
            Do("call ALERT OnPopupAction OK", "call TableController OnViewProfile P2", "wait 1");
            Assert.Contains("ENEMY_PROFILE/ShortName: \"Florante\"", Shown());
            Do("call ENEMY_PROFILE OnPopupAction OK", "call TableController OnViewProfile P3", "wait 1");
            Assert.Contains("ENEMY_PROFILE/ShortName: \"Maria Clara\"", Shown());
        }

        [Fact]
        public void TheEndOfARoundRevealsTheCardsPaysOutContinuesOnTheSameTableAndQuitsToTheLobby()
        {
            StartPractice(overrideCards: true);
            PlayOverrideTurnsOneAndTwo();
            Tap("Card13");
            Do("call TableController OnTouchPanel CHOW", "wait 3", "call TableController OnTableAction TONGITS", "wait 10");
            string result = Shown();
            // Once the round ends, all 52 faces are shown, against 13 during play.
            Assert.Equal(52, Count(result, "/CardFace: image"));
            Assert.Contains("RESULT/P1ResultEntry/Winnings: \"400\"", result);
            Assert.Contains("RESULT/P2ResultEntry/HandValue: \"21\"", result);
            Assert.Contains("RESULT/P3ResultEntry/Winnings: \"-200\"", result);
            // P1 now has 9,900 after the bet plus the 400 won: 10,300.
            Assert.Contains("P1HandPanel/Chips/TextValue: \"10,300\"", result);

            Do("call RESULT OnPopupAction PAYOUT", "wait 1");
            string payout = Shown();
            Assert.Contains("PAYOUT/P1PayoutEntry/TongitsValue: \"200\"", payout);
            Assert.Contains("PAYOUT/P2PayoutEntry/NormalValue: \"-100\"", payout);
            Assert.Contains("PAYOUT/P3PayoutEntry/TongitsValue: \"-100\"", payout);

            // a practice table offers no chips offer nor hitter spin: the next round is dealt
            Do("call PAYOUT OnPopupAction PLAY", "wait 10");
            string next = Shown();
            Assert.Contains("TableName: \"Practice Table\"", next);
            Assert.Contains("RoundNum: \"2\"", next);
            Assert.Contains("HitterAvatar/PlayerName: \"You\"", next);
            // Round two takes another bet of 100: 10,300 − 100 = 10,200.
            Assert.Contains("P1HandPanel/Chips/TextValue: \"10,200\"", next);
            Assert.DoesNotContain("CHOW_TREAT", next);

            Do("call INFO OnPopupAction OK", "call TableController OnTableAction LOBBY", "wait 1",
                "call CONFIRM OnPopupAction CONFIRM", "wait 6", "call WelcomeScreen OnButtonAction PLAY_OFFLINE", "wait 8");
            Assert.NotNull(Object.FindObjectOfType<LobbyScreen>());
        }

        [Fact]
        public void TheTutorialRunsEveryStepOnItsDealAndIsMarkedComplete()
        {
            // No tutorial id is set after FreshApp, so PLAY_OFFLINE starts the tutorial and shows
            // its welcome guide.
            Do("wait 5", "call WelcomeScreen OnButtonAction PLAY_OFFLINE", "wait 8");
            Assert.Contains("GUIDE/Title: \"Welcome!\"", Shown());
            Do("call GUIDE OnPopupAction OK", "wait 3");
            // Step checks the mascot subject before sending its lines, so these steps must follow
            // the tutorial's own order.
            Step("Hand Area", "call TableController OnTouchPanel PANEL_P1");
            Step("Group Your Cards", Drag("Card13", "Card26"));
            // A drag target can be a card, a panel or a screen point such as 400,150; the cards
            // dragged onto Card7 and Card23 form two groups.
            Step("More Melds", Drag("Card7", "P1HandPanel").Concat(Drag("Card20", "Card7")).Concat(Drag("Card33", "Card7"))
                .Concat(Drag("Card46", "Card7")).Concat(Drag("Card23", "400,150")).Concat(Drag("Card24", "Card23"))
                .Concat(Drag("Card25", "Card23")).ToArray());
            // Each group is ungrouped by two pointer-up calls on its first card.
            Step("Ungroup Your Cards", "call Card7 OnPointerUp Card7", "call Card7 OnPointerUp Card7", "wait 1",
                "call Card23 OnPointerUp Card23", "call Card23 OnPointerUp Card23");
            Step("Automatic Sort", "call TableController SortP1Hand SORT_BEST");
            Step("Unlock Sort Options", "call TableController ToggleSortLock");
            Step("Other Sort Options", "call TableController SortP1Hand SORT_BEST");
            Assert.Contains("GUIDE/Title: \"Main Goal\"", Shown());
            Do("call GUIDE OnPopupAction OK", "wait 2");
            Step("Pick", TapLines("Card48"));
            Step("Dump", TapLines("Card52").Append("call TableController OnTouchPanel DUMP").ToArray());
            Step("Drop", new[] { "call TableController SortP1Hand SORT_BEST", "wait 1" }.Concat(TapLines("Card8"))
                .Append("call TableController OnTouchPanel P1DROP").ToArray());
            Step("Block or Sapaw", TapLines("Card46").Concat(TapLines("Card43")).ToArray());
            Step("Grab or Chow", new[] { "call TableController SortP1Hand SORT_BEST", "wait 1" }.Concat(TapLines("Card12"))
                .Append("call TableController OnTouchPanel CHOW").ToArray());
            Step("Fight", "call TableController OnTableAction FIGHT");
            Assert.Contains("GUIDE/Title: \"Well Done!\"", Shown());

            Do("call GUIDE OnPopupAction OK", "wait 8");
            // Finishing the tutorial stores 0, the same value StartPractice sets to skip it; the
            // -1 default would reveal an unset key.
            Assert.Equal(0, PlayerPrefs.GetInt("TW-TutorialId", -1));
            Assert.NotNull(Object.FindObjectOfType<WelcomeScreen>());
        }

        #region Helpers

        /// <summary>
        /// PLAYER_OVERRIDE_CARDS is process-wide and FreshApp does not clear it, so it is cleared
        /// here before the base check runs.
        /// </summary>
        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("PLAYER_OVERRIDE_CARDS", null);
            base.Dispose();
        }

        /// <summary>A seat of the server's game state; its stats mark the seat, P1's discard phase, a computer player, seated and connected.</summary>
        private static JObject Seat(int n, string acctId, string name)
        {
            // There are 32 stats, each written as two hex digits, so GP holds 64 characters; seat
            // 2 starts with "02".
            int[] stats = new int[32];
            stats[0] = n;
            // Seat 1 gets the discard-phase flag and not the computer flag; seats 2 and 3 get the
            // reverse.
            stats[9] = n == 1 ? 1 : 0;
            stats[27] = n == 1 ? 0 : 1;
            stats[28] = stats[29] = 1;
            return new JObject
            {
                ["GI" + n] = acctId, ["GN" + n] = name, ["GA" + n] = "", ["GL" + n] = "PH", ["GC" + n] = 50000, ["GB" + n] = 1000,
                ["GW" + n] = 0, ["GR" + n] = 0, ["GS" + n] = 0, ["GP" + n] = string.Concat(stats.Select(b => b.ToString("X2")))
            };
        }

        /// <summary>A dealt practice table from the lobby (the tutorial skipped); optionally a custom challenge mode.</summary>
        private string StartPractice(bool overrideCards = false, int challengeMode = 0)
        {
            // The variable is set to null when false, so a value from an earlier test cannot leak
            // into this deal.
            Environment.SetEnvironmentVariable("PLAYER_OVERRIDE_CARDS", overrideCards ? "1" : null);
            Do("wait 10");
            PlayerPrefs.SetInt("TW-TutorialId", 0);
            Do("call WelcomeScreen OnButtonAction PLAY_OFFLINE", "wait 8", "call LobbyScreen OnLobbyAction GO_OFFLINE");
            // Only a positive mode opens the settings and sets the ChallengeMode control; 0 keeps
            // the table's default.
            if (challengeMode > 0)
            {
                Do("call CreateGameScreen OnSettingsClick", "wait 1", "call ChallengeMode set_value " + challengeMode);
            }
            // The INFO popup shown after the deal is closed before the table's text is returned.
            Do("call CreateGameScreen OnCreateClick", "wait 8", "call INFO OnPopupAction OK");
            return Shown();
        }

        /// <summary>The override deal's first two turns: a dump; a pick, a sapaw on P3's queens, a drop and a dump.</summary>
        private void PlayOverrideTurnsOneAndTwo()
        {
            // These moves must fit the override deal; changing a card here changes every later
            // state that the fight and end-of-round tests assert.
            DumpCard("Card10");
            Do("wait 30");
            Tap("Card28");
            Do("wait 2");
            Tap("Card38");
            Tap("Card12");
            Do("wait 3", "call TableController SortP1Hand SORT_BEST", "wait 1");
            Tap("Card1");
            Do("call TableController OnTouchPanel P1DROP", "wait 3");
            DumpCard("Card28");
            Do("wait 30");
        }

        /// <summary>Each turn P1 picks the deck's top card (the one named) and dumps it, and the others play.</summary>
        private void PickAndDump(params string[] cards)
        {
            foreach (string card in cards)
            {
                Tap(card);
                // The 2-second wait lets the pick land before the dump; the 30-second wait covers
                // both computer turns.
                Do("wait 2");
                DumpCard(card);
                Do("wait 30");
            }
        }

        private void DumpCard(string card)
        {
            Tap(card);
            Do("call TableController OnTouchPanel DUMP");
        }

        private void Tap(string card)
        {
            Do(TapLines(card));
        }

        private static string[] TapLines(string card)
        {
            // A tap is a pointer-down then a pointer-up, both on the card itself.
            return new[] { "call " + card + " OnPointerDown " + card, "call " + card + " OnPointerUp " + card };
        }

        private static string[] Drag(string card, string target)
        {
            // A drag ends its pointer-up on the target, not on the dragged card.
            return new[] { "call " + card + " OnPointerDown " + card, "call " + card + " OnDrag " + target, "call " + card + " OnPointerUp " + target };
        }

        /// <summary>The tutorial shows the step's mascot dialog; the lines play it.</summary>
        private void Step(string subject, params string[] lines)
        {
            // Fails unless the tutorial is on the expected step; the 4-second wait lets the next
            // dialog appear.
            Assert.Contains("MascotDialog/Subject: \"" + subject + "\"", Shown());
            Do(lines);
            Do("wait 4");
        }

        /// <summary>The cards (0-based indices) the table holds in an area, as CardController keeps them.</summary>
        private static List<int> Area(int area)
        {
            CardController cards = Object.FindObjectOfType<CardController>();
            // Ids are checked from 0 to 53 in ascending order, which the exact-list comparison of
            // P1's drop relies on.
            return Enumerable.Range(0, 54).Where(i => cards.GetCardAreaById(i) == area).ToList();
        }

        private static int AreaOf(string card)
        {
            // Card names are 1-based after the four letters "Card": Card39 becomes 39 − 1 = 38,
            // the id CardController uses.
            return Object.FindObjectOfType<CardController>().GetCardAreaById(int.Parse(card.Substring(4)) - 1);
        }

        private string HandsValue()
        {
            string shown = Shown();
            // For the text HandsValue: "59", at points just past the opening quote, and the next
            // quote ends the value, so "59" is returned.
            int at = shown.IndexOf("TableController/HandsValue: \"") + "TableController/HandsValue: \"".Length;
            return shown.Substring(at, shown.IndexOf('"', at) - at);
        }

        private static int Count(string text, string part)
        {
            // Non-overlapping matches are counted the same way as in the start tests: removed
            // length divided by the part's length.
            return (text.Length - text.Replace(part, string.Empty).Length) / part.Length;
        }

        #endregion
    }
}
