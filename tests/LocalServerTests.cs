/*
 * Exercises LocalServer's offline table: each test adds the scene managers and LocalServer, and
 * most create a practice game, then inspect the actions that StartLocalGame, ResumeLocalGame or
 * ContinueLocalGame return and the GameState those calls leave. Execute applies each action's
 * effect to the state, and Play drains a queue of actions through it. Play asks GameLogic.PlayAI
 * for the computer players after START and after each END_TURN, and PenaltyActions for P1, until
 * an ending action or a chosen P1 turn. The constructor resets the app before every test, so no
 * state carries from one test to the next.
 */
using System.Collections.Generic;
using System.Linq;
using JalraNix;
using Player;
using UnityEngine;
using Xunit;
using Act = GameAction.GameActions;

namespace Tests
{
    /// <summary>The offline game server: a practice table dealt, played by the AI to its end, refereed, resumed and continued; the tutorial deals.</summary>
    public class LocalServerTests
    {
        /// <summary>
        /// The bet of every practice game. Execute deducts it from each of the three players, and
        /// the chips test sets P1's stored chips to four times it.
        /// </summary>
        private const int Bet = 100;

        /// <summary>
        /// xUnit creates a new instance for each test, so this reset runs before every test.
        /// </summary>
        public LocalServerTests()
        {
            Session.FreshApp();
        }

        // scene 0's managers the practice table reads: the offline profile and the built-in opponents
        private static LocalServer Server()
        {
            // The two managers are added before LocalServer, and only LocalServer is returned to
            // the test.
            SceneBuilder.Add<GameDataManager>("GameDataManager");
            SceneBuilder.Add<UserDataManager>("UserDataManager");
            return SceneBuilder.Add<LocalServer>("LocalServer");
        }

        private static GameSettings Practice(GameSettings.DeckTypes deck = GameSettings.DeckTypes.STANDARD)
        {
            // Only the mode, deck and bet are set; everything else keeps GameSettings' defaults.
            return new GameSettings { GameMode = GameSettings.GameModes.OFFLINE, DeckType = deck, BetAmount = Bet };
        }

        /// <summary>
        /// Hand sizes of P1, P2 and P3, then the deck size. A standard deal gives { 13, 12, 12, 15
        /// }, which adds up to 52 cards.
        /// </summary>
        private static int[] Counts(GameState gs)
        {
            return new[] { gs.GetCardIndecesByPlayer(1).Count, gs.GetCardIndecesByPlayer(2).Count, gs.GetCardIndecesByPlayer(3).Count,
                gs.GetPileIndeces((byte)GameState.CardAreas.DECK).Count };
        }

        /// <summary>What GameScreen's action queue does to the GameState offline; false once the round has ended.</summary>
        private static bool Execute(GameState gs, GameAction a)
        {
            // Actions with no case here, such as START, SET_CARDS and DEAL_CARDS, change nothing
            // and return true.
            switch (a.Action)
            {
                case Act.DEDUCT_BETS:
                    // With Bet 100, each player loses 100 and the pot below grows by 300.
                    for (int p = 1; p <= 3; p++) { gs.GetPlayerState(p).Chips -= gs.GameSetting.BetAmount; }
                    gs.HitterPot += gs.GameSetting.BetAmount * 3;
                    break;
                case Act.SET_TURN:
                    int previous = gs.PlayerTurn;
                    gs.PlayerTurn = a.SourcePlayer;
                    gs.GetPlayerState(a.SourcePlayer).DrawPhaseEnabled = a.DeckEnabled;
                    gs.GetPlayerState(a.SourcePlayer).DiscardPhaseEnabled = a.DumpEnabled;
                    // The player whose turn just ended gets its phases re-enabled. A repeated
                    // SET_TURN for the same player leaves its phases as this action set them.
                    if (previous != a.SourcePlayer) { gs.EnablePlayerPhase(previous); }
                    break;
                case Act.PICK:
                case Act.CHOW:
                    // Only P1's draw flag is cleared; the AI players' flags are left as they are.
                    if (a.SourcePlayer == 1) { gs.P1State.DrawPhaseEnabled = false; }
                    break;
                case Act.DUMP:
                    if (a.SourcePlayer == 1) { gs.P1State.DiscardPhaseEnabled = false; }
                    break;
                case Act.END_TURN:
                    gs.DecrementDrawSkips(gs.PlayerTurn);
                    break;
                case Act.BISAKLAT:
                    gs.SetEndGame(GameState.GameStatus.BISAKLAT, a.SourcePlayer);
                    return false;
                case Act.TONGITS:
                    gs.SetEndGame(GameState.GameStatus.TONGITS, a.SourcePlayer);
                    return false;
                case Act.DECK_EMPTY:
                    gs.SetEndGame(GameState.GameStatus.DECK_EMPTY, a.SourcePlayer);
                    return false;
                case Act.FIGHT:
                    gs.SetEndGame(GameState.GameStatus.FIGHT, a.SourcePlayer);
                    if (a.SourcePlayer != 1)
                    {
                        // A fight by a computer player also settles P1's answer, CHALLENGED if P1
                        // can challenge this turn and otherwise FOLDED. A fight by P1 leaves P1's
                        // status as SetEndGame set it.
                        gs.P1State.EndGameState.Status = gs.CanPlayerChallengeThisTurn(1) ? GameState.GameStatus.CHALLENGED : GameState.GameStatus.FOLDED;
                    }
                    return false;
            }
            return true;
        }

        /// <summary>Runs the queue to the round's end: PlayAI after START and each END_TURN, P1 played by PenaltyActions.</summary>
        private static void Play(GameState gs, List<GameAction> actions, int stopAtP1Turn = 0)
        {
            // Actions returned later are enqueued behind those already waiting, so they run in the
            // order the server and AI produced them.
            var queue = new Queue<GameAction>(actions);
            int p1Turns = 0;
            while (queue.Count > 0)
            {
                GameAction a = queue.Dequeue();
                if (!Execute(gs, a))
                {
                    return;
                }
                if (a.Action == Act.START || a.Action == Act.END_TURN)
                {
                    // After each AI step the round is marked STARTED again and the bisaklat phase
                    // is switched off before the next action is taken.
                    GameLogic.PlayAI(gs).ForEach(queue.Enqueue);
                    gs.Status = GameState.GameStatus.STARTED;
                    gs.IsBisaklatPhase = false;
                }
                else if (a.Action == Act.SET_TURN && a.SourcePlayer == 1)
                {
                    // With the default of 0 this never matches, because the counter is at least 1
                    // here, so the round is played to its end.
                    if (++p1Turns == stopAtP1Turn)
                    {
                        return;
                    }
                    // P1's own moves are left to PenaltyActions, which queues them like any other
                    // action.
                    GameLogic.PenaltyActions(gs, 1, true, true).ForEach(queue.Enqueue);
                }
            }
            // Reached only when the queue empties without an ending action.
            Assert.Fail("the round stopped before its end");
        }

        [Fact]
        public void PracticeGameIsDealtWithBetsDeducted()
        {
            LocalServer server = Server();

            // The JOKERS deck is chosen so the counts below can show the two extra cards.
            GameState gs = server.CreateLocalGame(Practice(GameSettings.DeckTypes.JOKERS));
            List<GameAction> actions = server.StartLocalGame(gs);

            Assert.Equal("You", gs.P1State.Name);
            Assert.True(gs.P2State.IsNpc && gs.P3State.IsNpc && gs.P2State.AcctId != gs.P3State.AcctId);
            // the computer players match P1's chips; the table takes the bets when it runs DEDUCT_BETS, before the cards are laid out
            Assert.All(new[] { gs.P1State, gs.P2State, gs.P3State }, p => Assert.Equal(10000, p.Chips));
            // Only the action list is returned; nothing is executed, so the chips above are still
            // untouched.
            Assert.Equal(new[] { Act.DEDUCT_BETS, Act.SET_CARDS, Act.DEAL_CARDS, Act.START }, actions.Select(a => a.Action));
            // actions[2] is DEAL_CARDS, and it deals with the deck shown.
            Assert.True(actions[2].DeckEnabled);
            // the jokers deck: two more cards, every one dealt somewhere
            Assert.Equal(new[] { 13, 12, 12, 17 }, Counts(gs));
            Assert.DoesNotContain(gs.CardPileState, c => c.Area == CardLogic.AREA_DEFAULT);
        }

        [Fact]
        public void SavedGameResumesWhereItStopped()
        {
            LocalServer server = Server();
            GameState gs = server.CreateLocalGame(Practice());
            // Stops when P1's second turn starts: P1's SET_TURN has run, but none of its moves are
            // queued yet, so the round is mid-play.
            Play(gs, server.StartLocalGame(gs), stopAtP1Turn: 2);
            // The JSON round trip gives the server a separate copy, like a saved game read back.
            GameState saved = JsonUtility.FromJson<GameState>(JsonUtility.ToJson(gs));

            List<GameAction> actions = server.ResumeLocalGame(saved);

            // No DEDUCT_BETS, so resuming does not take the bets a second time; the deal is laid
            // out without the deck.
            Assert.Equal(new[] { Act.SET_CARDS, Act.DEAL_CARDS, Act.START }, actions.Select(a => a.Action));
            Assert.False(actions[1].DeckEnabled);
            Assert.Equal(gs.GetCardIndecesByPlayer(1), saved.GetCardIndecesByPlayer(1));
            Assert.Equal(gs.GetPileIndeces((byte)GameState.CardAreas.DECK), saved.GetPileIndeces((byte)GameState.CardAreas.DECK));
            // The saved turn is still P1's, so the AI yields a single SET_TURN back to P1 with
            // drawing allowed.
            GameAction turn = GameLogic.PlayAI(saved).Single();
            Assert.Equal(Act.SET_TURN, turn.Action);
            Assert.True(turn.SourcePlayer == 1 && turn.DeckEnabled);
        }

        [Fact]
        public void NextRoundIsDealtByTheWinner()
        {
            LocalServer server = Server();
            GameState gs = server.CreateLocalGame(Practice());
            Play(gs, server.StartLocalGame(gs));

            // the AI-played round is refereed: one winner, paid what the others pay
            server.ProcessGameResult(gs);
            Assert.Equal(GameState.GameStatus.ENDED, gs.Status);
            int winner = gs.WinnerId;
            Assert.InRange(winner, 1, 3);
            int[] payouts = { gs.GetPayoutForPlayer(1), gs.GetPayoutForPlayer(2), gs.GetPayoutForPlayer(3) };
            // Payouts balance: what the winner gains, the other two lose.
            Assert.Equal(0, payouts.Sum());
            Assert.True(payouts[winner - 1] > 0);

            // ContinueLocalGame prepares the next round and StartLocalGame deals it; the
            // assertions below check the resulting state.
            server.ContinueLocalGame(gs);
            List<GameAction> actions = server.StartLocalGame(gs);

            Assert.Equal(2, gs.RoundsPlayed);
            Assert.Equal(winner, gs.HitterId);
            Assert.Equal(winner, gs.PlayerTurn);
            Assert.Equal(Act.DEDUCT_BETS, actions[0].Action);
            // The winner deals and is dealt 13 cards; the other two get 12 each, 37 in all,
            // leaving 15 in the standard deck.
            Assert.Equal(13, gs.GetCardIndecesByPlayer(winner).Count);
            Assert.Equal(37, Counts(gs).Take(3).Sum());
        }

        [Fact]
        public void TutorialDealsTheHandsItsFirstStepsAskFor()
        {
            LocalServer server = Server();
            var gs = new GameState();
            // Card index from a rank and a suit, used here for the kings of rank 13.
            int K(int rank, CardLogic.Suits suit) => CardLogic.GetIndexFromRankAndSuit(rank, (int)suit);

            // Tutorial step 3 gives P1 three kings, which group with nothing left over, so
            // CountButawValue is 0.
            server.OverrideCardsForTutorial(gs, 3);
            List<int> kings = gs.GetCardIndecesByPlayer(1);
            Assert.Equal(new[] { K(13, CardLogic.Suits.SPADE), K(13, CardLogic.Suits.HEART), K(13, CardLogic.Suits.CLUB) }.OrderBy(i => i), kings.OrderBy(i => i));
            Assert.Equal(0, CardLogic.CountButawValue(CardLogic.GroupCards(kings, CardLogic.GroupMethods.BEST)));

            server.OverrideCardsForTutorial(gs, 4);
            List<int> melds = gs.GetCardIndecesByPlayer(1);
            // Step 4's hand leaves a value of 1 once it is grouped, against 59 when it is counted
            // ungrouped.
            Assert.Equal(1, CardLogic.CountButawValue(CardLogic.GroupCards(melds, CardLogic.GroupMethods.BEST)));
            Assert.Equal(59, CardLogic.CountButawValue(CardLogic.EncodeCards(melds, CardLogic.GROUP_DEFAULT), false));
            // 8 + 12 + 12 + 20 = 52, so the tutorial deal still places every card of the deck.
            Assert.Equal(new[] { 8, 12, 12, 20 }, Counts(gs));
        }

        [Fact]
        public void PlayerShortOfChipsIsToldSoInsteadOfADeal()
        {
            // P1's stored chips are set to 400, four times the bet, before the server and the game
            // are created.
            AppPrefs.SetFloat("P1ChipsTemp", 4 * Bet);
            LocalServer server = Server();
            GameState gs = server.CreateLocalGame(Practice());

            List<GameAction> actions = server.StartLocalGame(gs);

            // Instead of the four deal actions, the game starts with one NOCHIPS action addressed
            // to P1.
            GameAction noChips = Assert.Single(actions);
            Assert.Equal(Act.NOCHIPS, noChips.Action);
            Assert.Equal(1, noChips.SourcePlayer);
        }
    }
}
