using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules the table rests on: melds, hand value, sapaw and chow, turns, fight and challenge, the AI's
    /// turns, the end of a game and its payout, and the records moved through JsonUtility and the card bytes.</summary>
    public class RulesTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test starts on a fresh app.
        /// </summary>
        public RulesTests()
        {
            Session.FreshApp();
        }

        #region Cards and tables

        private const string Ranks = "A23456789TJQK";
        private const string Suits = "SHCD";

        /// <summary>Cards by name ("AS TH KD": ranks A 2-9 T J Q K, suits S H C D; X1 X2 the jokers), as card indices.</summary>
        private static List<int> Cards(string names)
        {
            // X1 and X2 map to 52 and 53, just past the 52 standard cards.
            return names.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(n => n[0] == 'X' ? 51 + n[1] - '0'
                : CardLogic.GetIndexFromRankAndSuit(Ranks.IndexOf(n[0]) + 1, Suits.IndexOf(n[1]))).ToList();
        }

        private static string Name(int card)
        {
            // Suits[card / 13] means indices run S 0-12, H 13-25, C 26-38 and D 39-51; for
            // example, 13 is AH.
            return card >= 52 ? "X" + (card - 51) : Ranks[CardLogic.GetRankFromValue(card + 1) - 1].ToString() + Suits[card / 13];
        }

        /// <summary>A grouped hand as the table lays it out: melds in brackets, then the loose cards (butaws).</summary>
        private static string Show(List<int> grouped)
        {
            var parts = new List<string>();
            foreach (int group in CardLogic.DecodeCypheredGroupIds(grouped))
            {
                var cards = CardLogic.DetachGroupById(grouped, group, true, true).Select(Name);
                // Only a group that forms a meld is bracketed; the loose cards are written plain.
                parts.Add(CardLogic.IsMeld(CardLogic.DetachGroupById(grouped, group)) ? "[" + string.Join(" ", cards) + "]" : string.Join(" ", cards));
            }
            return string.Join(" ", parts);
        }

        /// <summary>Whether the table accepts the cards as one meld (what CardController and GameScreen ask).</summary>
        private static bool IsMeld(string names)
        {
            return CardLogic.IsMeld(CardLogic.GroupCards(Cards(names), CardLogic.GroupMethods.BEST));
        }

        private static int HandValue(string names)
        {
            return CardLogic.CountButawValue(CardLogic.GroupCards(Cards(names), CardLogic.GroupMethods.BEST));
        }

        /// <summary>A practice table with the given hands, the dump pile in order and every other card in the deck
        /// (the highest index on top). Started unless asked otherwise.</summary>
        private static GameState Table(int turn, string p1, string p2, string p3, string dump = "", bool started = true)
        {
            var gs = new GameState();
            gs.GameSetting.GameType = GameSettings.GameTypes.SINGLE_PLAYER;
            gs.GameSetting.GameMode = GameSettings.GameModes.OFFLINE;
            gs.GameSetting.DeckType = GameSettings.DeckTypes.STANDARD;
            gs.GameSetting.BetAmount = 100;
            // The reset comes before any card is placed, because everything below writes over the
            // reset table.
            gs.ResetGame();
            gs.PlayerTurn = turn;
            string[] hands = { p1, p2, p3 };
            for (int p = 1; p <= 3; p++)
            {
                // Hands are placed first, so the deck loop only takes cards still in the default
                // area.
                Cards(hands[p - 1]).ForEach(c => gs.CardPileState[c].Area = CardLogic.GetCardAreaByPlayer(p, true));
            }
            var dumped = Cards(dump);
            int order = 1;
            for (int c = 0; c < 52; c++)
            {
                // Cards named for the dump are kept out of the deck, so DumpCard can lay them in
                // the given order.
                if (gs.CardPileState[c].Area == CardLogic.AREA_DEFAULT && !dumped.Contains(c))
                {
                    gs.CardPileState[c].Area = CardLogic.AREA_DECKPILE;
                    // Order rises with the index, so the highest index ends up on top of the deck.
                    gs.CardPileState[c].Order = order++;
                }
            }
            dumped.ForEach(gs.DumpCard);
            // An unstarted table keeps the status the reset gave it, for the dealer's opening
            // turn.
            if (started)
            {
                gs.Status = GameState.GameStatus.STARTED;
                gs.IsBisaklatPhase = false;
            }
            return gs;
        }

        /// <summary>Lays cards from the deck down as a meld of the player; returns the meld's group id.</summary>
        private static int Drop(GameState gs, int player, string meld)
        {
            var cards = Cards(meld);
            // Meld cards must come from the deck, so a test cannot take a card that is already in
            // a hand.
            Assert.All(cards, c => Assert.True(gs.CardPileState[c].Area == CardLogic.AREA_DECKPILE));
            gs.DropMeld(cards, CardLogic.GetCardAreaByPlayer(player, false));
            // The test treats the meld's lowest card index as its group id, which SAPAW targets
            // are compared against.
            return cards.Min();
        }

        /// <summary>Where each card lies: its area, its group and skips (in hand too if asked), its place in the deck or dump.</summary>
        private static string Key(GameState gs, bool handGroups = false)
        {
            // Groups and skips count only in drop areas unless asked for, so a regrouping inside a
            // hand does not change the key.
            return string.Join(",", gs.CardPileState.Select(c => c.Value + ":" + c.Area + ":" + (handGroups || CardLogic.IsDropArea(c.Area) ? c.GroupId + "/" + c.Skips : "")
                + ":" + gs.GetPileIndeces(c.Area).IndexOf(c.Value - 1)));
        }

        /// <summary>One call of PlayAI, its actions applied as GameScreen applies them: SET_TURN moves the turn and sets
        /// the phases, END_TURN counts down the player's skips. An AI player's turn (or P1's, played by the table when
        /// P1's time runs out) is replayed on a copy of the table and must be legal and leave the table as the AI left it.</summary>
        private static List<GameAction> Turn(GameState gs, bool p1TimesOut = false)
        {
            var table = new GameState();
            // The copy is made before PlayAI changes gs, field by field so that later changes to
            // gs do not reach it.
            table.CardPileState = gs.CardPileState.Select(c => new CardState { Value = c.Value, GroupId = c.GroupId, Skips = c.Skips, Order = c.Order, Area = c.Area }).ToList();
            List<GameAction> actions = GameLogic.PlayAI(gs);
            GameAction setTurn = actions[0];
            Assert.Equal(GameAction.GameActions.SET_TURN, setTurn.Action);
            int player = setTurn.SourcePlayer, previous = gs.PlayerTurn;
            gs.PlayerTurn = player;
            gs.GetPlayerState(player).DrawPhaseEnabled = setTurn.DeckEnabled;
            gs.GetPlayerState(player).DiscardPhaseEnabled = setTurn.DumpEnabled;
            if (previous != player)
            {
                // The player whose turn ended gets its phases back for its next turn.
                gs.EnablePlayerPhase(previous);
            }
            if (player == 1)
            {
                // For P1 the AI only sets the turn; P1's moves are added only when its time runs
                // out.
                Assert.Single(actions);
                if (!p1TimesOut)
                {
                    return actions;
                }
                actions.AddRange(GameLogic.PenaltyActions(gs, 1, false, true));
            }

            byte hand = CardLogic.GetCardAreaByPlayer(player, true);
            // An empty dump pile means the dealer's opening turn, when no draw is expected.
            bool opening = table.GetPileIndeces(CardLogic.AREA_DUMPPILE).Count == 0;
            int draws = 0, dumps = 0;
            foreach (GameAction a in actions.Skip(1))
            {
                var source = CardLogic.CardBytesToIndeces(a.SourceCards);
                // Every source card must still be in the player's hand at the moment its action is
                // replayed.
                Assert.All(source, c => Assert.Equal(hand, table.CardPileState[c].Area));
                switch (a.Action)
                {
                    case GameAction.GameActions.PICK:
                        // A draw must take the top of the deck, which is the last index.
                        Assert.Equal(table.GetPileIndeces(CardLogic.AREA_DECKPILE).Last(), a.TargetCard);
                        table.PickCard(a.TargetCard, hand);
                        draws++;
                        break;
                    case GameAction.GameActions.CHOW:
                        // A chow must take the top of the dump and form a meld with the hand
                        // cards.
                        Assert.Equal(table.GetPileIndeces(CardLogic.AREA_DUMPPILE).Last(), a.TargetCard);
                        Assert.True(CardLogic.IsMeld(CardLogic.GroupCards(source.Append(a.TargetCard).ToList())));
                        table.ChowCardByPlayer(source, a.TargetCard, player);
                        draws++;
                        break;
                    case GameAction.GameActions.DROP:
                        Assert.True(CardLogic.IsMeld(CardLogic.GroupCards(source)));
                        table.DropMeld(source, CardLogic.GetCardAreaByPlayer(player, false));
                        break;
                    case GameAction.GameActions.SAPAW:
                        var target = table.GetCardIndecesByGroupId(a.TargetCard);
                        Assert.All(target, c => Assert.Equal(CardLogic.GetCardAreaByPlayer(a.TargetPlayer, false), table.CardPileState[c].Area));
                        Assert.True(CardLogic.IsMergeable(source, target));
                        table.SapawCard(source, target, player, a.TargetPlayer);
                        break;
                    case GameAction.GameActions.DUMP:
                        Assert.Equal(hand, table.CardPileState[a.TargetCard].Area);
                        table.DumpCard(a.TargetCard);
                        dumps++;
                        break;
                    case GameAction.GameActions.END_TURN:
                        // Skips are counted down on both tables, or the final comparison would
                        // differ.
                        gs.DecrementDrawSkips(player);
                        table.DecrementDrawSkips(player);
                        break;
                }
            }
            // One draw (none on the dealer's opening turn) and one discard, unless the turn ends in a fight or tongits.
            GameAction.GameActions last = actions.Last().Action;
            Assert.Contains(last, new[] { GameAction.GameActions.END_TURN, GameAction.GameActions.TONGITS, GameAction.GameActions.FIGHT });
            // For example, a normal turn ending in END_TURN has one draw and one dump; a fight has
            // no draw.
            Assert.Equal(last == GameAction.GameActions.FIGHT || opening ? 0 : 1, draws);
            Assert.True(last == GameAction.GameActions.END_TURN ? dumps == 1 : dumps <= 1);
            // The replayed table must match what the AI left, card by card.
            Assert.Equal(Key(table), Key(gs));
            return actions;
        }

        private static void EndGame(GameState gs)
        {
            // Order matters: players are assessed first, then the winner is settled, and the
            // payout is computed from both.
            GameLogic.AssessPlayersForEndGame(gs);
            GameLogic.ValidateWinner(gs);
            GameLogic.CalculatePayout(gs);
        }

        private static int[] Units(GameState gs)
        {
            return new[] { 1, 2, 3 }.Select(p => gs.GetPlayerEndResult(p).GetTotalPayoutUnits()).ToArray();
        }

        #endregion

        [Fact]
        public void MeldsAreSetsOfThreeOrFourOrSameSuitRunsAndSecretsAreFourOrFive()
        {
            // Aces are low only; a joker stands in for a card of a set.
            Assert.All(new[] { "7S 7H 7C", "7S 7H 7C 7D", "5S 3S 4S", "9D TD JD QD KD", "AH 2H 3H", "7S 7H X1" }, m => Assert.True(IsMeld(m), m));
            Assert.All(new[] { "7S 7H", "7S 7H 8C", "3S 4S", "3S 4S 5H", "3S 4S 6S", "QS KS AH", "QH KH AH", "KH AH 2H" }, m => Assert.False(IsMeld(m), m));

            // Secret melds (kept in hand, paid extra): four of a kind, or a run of five.
            Assert.True(CardLogic.IsSecretMeld(CardLogic.EncodeCards(Cards("7S 7H 7C 7D"), 7)));
            // Four in a run is not secret; a run needs five.
            Assert.False(CardLogic.IsSecretMeld(CardLogic.EncodeCards(Cards("3S 4S 5S 6S"), 2)));
            Assert.True(CardLogic.IsSecretMeld(CardLogic.EncodeCards(Cards("3S 4S 5S 6S 7S"), 2)));

            // The lowest hand value lays the eights out as a set; the hidden grouping keeps the five-card run whole.
            List<int> hand = Cards("4S 5S 6S 7S 8S 8H 8C");
            List<int> best = CardLogic.GroupCards(hand, CardLogic.GroupMethods.BEST);
            List<int> secrets = CardLogic.GroupCards(hand, CardLogic.GroupMethods.SECRETS);
            // Under BEST the seven cards are all in melds (run 4S-7S plus the three eights), so
            // the hand's value is 0.
            Assert.Equal(0, CardLogic.CountButawValue(best));
            Assert.Equal(0, CardLogic.CountSecrets(best));
            Assert.Equal("[4S 5S 6S 7S 8S] 8H 8C", Show(secrets));
            Assert.Equal(1, CardLogic.CountSecrets(secrets));
            // Keeping the five-card run leaves 8H and 8C loose: 8 + 8 = 16.
            Assert.Equal(16, CardLogic.CountButawValue(secrets));
        }

        [Fact]
        public void AHandIsGroupedForTheLowestValueOfItsLooseCards()
        {
            List<int> hand = Cards("7S 5C 6S 5H 5S KD");
            // The set of fives leaves 6 + 7 + 10 = 23.
            Assert.Equal("[5S 5H 5C] 6S 7S KD", Show(CardLogic.GroupCards(hand, CardLogic.GroupMethods.RANK)));
            // The run leaves 5 + 5 + 10 = 20.
            Assert.Equal("[5S 6S 7S] 5H 5C KD", Show(CardLogic.GroupCards(hand, CardLogic.GroupMethods.SUIT)));
            // BEST takes the lower of the two, 20.
            Assert.Equal("[5S 6S 7S] 5H 5C KD", Show(CardLogic.GroupCards(hand, CardLogic.GroupMethods.BEST)));

            // Sorted by rank first, then by suit in the order S H C D.
            Assert.Equal("AS AH 2S KS", string.Join(" ", CardLogic.ValueSort(Cards("KS AH 2S AS")).Select(Name)));
            List<int> grouped = CardLogic.GroupCards(Cards("2D 8H 3C 4C 5C 6C 8S 8D"), CardLogic.GroupMethods.BEST);
            Assert.Equal("[8S 8H 8D] [3C 4C 5C 6C] 2D", Show(grouped));
            Assert.Equal("[3C 4C 5C 6C] [8S 8H 8D] 2D", Show(CardLogic.MemberSort(grouped, true)));
            // 7S goes into the run. With all four sevens as a set, 5S and 6S would stay loose at
            // 11.
            Assert.Equal("[5S 6S 7S] [7H 7C 7D]", Show(CardLogic.GroupCards(Cards("7S 7H 7C 7D 5S 6S"), CardLogic.GroupMethods.BEST)));

            // The hand's value counts the loose cards only: ace 1, faces 10, jokers nothing.
            Assert.Equal(1 + 9 + 10 + 10 + 10 + 10, HandValue("AS 9H TC JD QS KH"));
            // The threes make a set; 2 + 10 are left.
            Assert.Equal(2 + 10, HandValue("3S 3H 3C 2D KD"));
            Assert.Equal(0, HandValue("3S 4S 5S 9H 9C 9D"));
            Assert.Equal(4, HandValue("4H X1"));
        }

        [Fact]
        public void SapawAddsACardThatExtendsSomeonesMeld()
        {
            Assert.All(new[] { "8S", "3S 4S", "4S 8S" }, c => Assert.True(CardLogic.IsMergeable(Cards(c), Cards("5S 6S 7S")), c));
            Assert.All(new[] { "9S", "8H", "4S 9S" }, c => Assert.False(CardLogic.IsMergeable(Cards(c), Cards("5S 6S 7S")), c));
            Assert.True(CardLogic.IsMergeable(Cards("9D"), Cards("9S 9H 9C")));
            Assert.False(CardLogic.IsMergeable(Cards("TD"), Cards("9S 9H 9C")));

            // P2 holds the 8 of spades and lays it on P1's run on its turn.
            GameState gs = Table(1, "2H 4D 9C JC KS", "8S AD 3H 6C TD QC", "AC 3D 5H 7C 9D JH", "KD");
            int run = Drop(gs, 1, "5S 6S 7S");
            // P1's discard counts as done, so PlayAI gives the turn to P2.
            gs.P1State.DiscardPhaseEnabled = false;
            List<GameAction> actions = Turn(gs);
            GameAction sapaw = actions.Single(a => a.Action == GameAction.GameActions.SAPAW);
            Assert.Equal(1, sapaw.TargetPlayer);
            Assert.Equal(run, sapaw.TargetCard);
            Assert.Equal(Cards("8S"), CardLogic.CardBytesToIndeces(sapaw.SourceCards));
            Assert.Equal(Cards("5S 6S 7S 8S"), gs.GetCardIndecesByPlayer(1, false));

            // When P1's time runs out the table draws and discards for it, and sapaws only if that empties its hand.
            gs = Table(3, "8H KS QD JC 2C", "AD 3D 6C TD", "AC 4S 9D JH", "4D");
            Drop(gs, 2, "5H 6H 7H");
            actions = Turn(gs, p1TimesOut: true);
            Assert.True(actions.Single(a => a.Action == GameAction.GameActions.PICK).Penalty);
            Assert.DoesNotContain(actions, a => a.Action == GameAction.GameActions.SAPAW);
            // The 8 of hearts stays in P1's hand.
            Assert.Contains(Cards("8H")[0], gs.GetCardIndecesByPlayer(1, true));
        }

        [Fact]
        public void TurnsGoRoundWithTheDealerDiscardingFirstAndOthersDrawingOrChowing()
        {
            // The dealer holds 13 cards, the others 12 each, and the dump is empty.
            GameState gs = Table(1, "9H 2S 4C 6D 8S TC QD KS 3H 5C 7D JS AH", "9S 9C 2H 4D 6S 8C TH QS KC 3D 5H JC",
                "AS 3S 5S 7S 2C 6C QH KD 8D TD JH 4H", started: false);

            // The dealer starts with 13 cards and only discards: no draw, no fight.
            GameAction p1 = Turn(gs)[0];
            Assert.Equal(1, p1.SourcePlayer);
            Assert.False(p1.DeckEnabled);
            Assert.False(p1.FightEnabled);
            Assert.True(p1.DumpEnabled);
            Assert.True(gs.IsPlayerDropPhase(1));
            // The opening turn checked above ran unstarted. From here the game is started and the
            // dealer's discard applied by hand.
            gs.Status = GameState.GameStatus.STARTED;
            gs.IsBisaklatPhase = false;
            gs.DumpCard(Cards("9H")[0]);
            gs.P1State.DiscardPhaseEnabled = false;

            // P2 may take the discarded 9 of hearts: it makes a set with its two nines, laid down at once.
            List<GameAction> p2 = Turn(gs);
            Assert.Equal(2, p2[0].SourcePlayer);
            GameAction chow = p2.Single(a => a.Action == GameAction.GameActions.CHOW);
            Assert.Equal(Cards("9H")[0], chow.TargetCard);
            Assert.Equal(Cards("9S 9C"), CardLogic.CardBytesToIndeces(chow.SourceCards));
            Assert.Equal(Cards("9S 9H 9C"), gs.GetCardIndecesByPlayer(2, false));
            // Two nines were laid down with the chowed one and one card was discarded: 12 - 2 - 1
            // = 9.
            Assert.Equal(12 - 2 - 1, gs.GetCardIndecesByPlayer(2, true).Count);

            Assert.Equal(3, Turn(gs)[0].SourcePlayer);

            // Back to P1, who now draws first (from the deck or the dump) and then discards.
            p1 = Turn(gs)[0];
            Assert.Equal(1, p1.SourcePlayer);
            Assert.True(p1.DeckEnabled);
            Assert.False(gs.IsPlayerDropPhase(1));
            gs.P1State.DrawPhaseEnabled = false;
            // The drop phase follows once the draw is done.
            Assert.True(gs.IsPlayerDropPhase(1));
        }

        [Fact]
        public void FightNeedsALaidDownMeldUnsapawedAndTheDrawPhase()
        {
            GameState gs = Table(3, "KS QH JD", "2S AH 9C", "KC KD QS JC", "2D");
            // P1 has no meld laid down, so it may not fight.
            Assert.False(Turn(gs)[0].FightEnabled);

            int meld = Drop(gs, 1, "5D 6D 7D");
            // Turn moved the turn on, so P3 is set again to make the next turn P1's.
            gs.PlayerTurn = 3;
            Assert.True(Turn(gs)[0].FightEnabled);
            gs.P1State.DrawPhaseEnabled = false;
            // A fight is only allowed in the draw phase.
            Assert.False(gs.CanPlayerFightThisTurn(1));

            // Sapawed by P2: no fight on P1's next turn; after that turn the meld counts again.
            gs.SapawCard(Cards("8D"), gs.GetCardIndecesByGroupId(meld), 2, 1);
            gs.PlayerTurn = 3;
            Assert.False(Turn(gs)[0].FightEnabled);
            // The sapaw's skip runs out only after P2's count and then P1's.
            gs.DecrementDrawSkips(2);
            Assert.False(gs.CanPlayerFightThisTurn(1));
            gs.DecrementDrawSkips(1);
            Assert.True(gs.CanPlayerFightThisTurn(1));

            // TWO_DOWN needs two melds laid down.
            gs.GameSetting.FightMode = GameSettings.FightModes.TWO_DOWN;
            Assert.False(gs.CanPlayerFightThisTurn(1));
            Drop(gs, 1, "3C 4C 5C");
            Assert.True(gs.CanPlayerFightThisTurn(1));

            // The AI fights on its turn when it may and nobody else has laid a meld down.
            gs = Table(1, "KS QH JD", "2S AH 9C", "KC KD QS JC");
            // Only P2 has a meld laid down; its hand 2S AH 9C comes to 12.
            Drop(gs, 2, "5D 6D 7D");
            gs.P1State.DiscardPhaseEnabled = false;
            List<GameAction> actions = Turn(gs);
            Assert.Equal(GameAction.GameActions.FIGHT, actions[1].Action);
            Assert.Equal(2, actions[1].SourcePlayer);
        }

        [Fact]
        public void ChallengeNeedsALaidDownMeldOrASecretMeld()
        {
            // P1 has four sevens kept in hand as a secret meld, and nothing laid down.
            GameState gs = Table(2, "7S 7H 7C 7D 2H", "KS QH JD", "KC KD QS JC");
            Assert.True(gs.CanPlayerChallengeThisTurn(1));
            gs.GameSetting.ChallengeMode = GameSettings.ChallengeModes.NDNC;
            Assert.False(gs.CanPlayerChallengeThisTurn(1));
            gs.GameSetting.ChallengeMode = GameSettings.ChallengeModes.ANYONE;
            Assert.True(gs.CanPlayerChallengeThisTurn(3));

            gs.GameSetting.ChallengeMode = GameSettings.ChallengeModes.SECRETS;
            gs.DumpCard(Cards("7D")[0]);
            // Dumping 7D breaks the secret, and no meld is laid down yet.
            Assert.False(gs.CanPlayerChallengeThisTurn(1));
            Drop(gs, 1, "3C 4C 5C");
            Assert.True(gs.CanPlayerChallengeThisTurn(1));
        }

        [Fact]
        public void TongitsWinsForTheCallerAndBurnsWhoLaidNothingDown()
        {
            GameState gs = Table(2, "3H 4H 5H", "2S 2H 2C", "KC QS JD 9D 8H");
            Drop(gs, 1, "5D 6D 7D");
            Drop(gs, 2, "8S 9S TS");
            gs.SetEndGame(GameState.GameStatus.TONGITS, 2);
            EndGame(gs);

            Assert.Equal(2, gs.WinnerId);
            Assert.Equal(GameState.GameStatus.ENDED, gs.GetEndGame(1));
            Assert.Equal(GameState.GameStatus.BURNED, gs.GetEndGame(3));
            // P1 laid a meld down and only loses. P3 laid nothing down and is burned.
            Assert.Equal(new[] { -2, 5, -3 }, Units(gs));
            // 5 units at a bet of 100 gives 500.
            Assert.Equal(500, gs.GetPayoutForPlayer(2));
        }

        [Fact]
        public void DeckEmptyGoesToTheLowestHandThatIsNotBurned()
        {
            GameState gs = Table(3, "9S 6H", "7S 7H 7C 7D TC 2D", "AS AH 2C");
            Drop(gs, 1, "JC QC KC");
            // Moving the whole deck to the dump is what makes the turn end as DECK_EMPTY.
            gs.GetPileIndeces(CardLogic.AREA_DECKPILE).ForEach(gs.DumpCard);
            List<GameAction> actions = GameLogic.PlayAI(gs);
            Assert.Equal(GameAction.GameActions.DECK_EMPTY, actions.Single().Action);
            Assert.Equal(3, actions[0].SourcePlayer);

            gs.SetEndGame(GameState.GameStatus.DECK_EMPTY, 3);
            EndGame(gs);

            // P3 holds the lowest hand but laid nothing down and has no secret; P2 has none laid down but a secret.
            Assert.Equal(GameState.GameStatus.BURNED, gs.GetEndGame(3));
            Assert.Equal(GameState.GameStatus.ENDED, gs.GetEndGame(2));
            Assert.Equal(2, gs.WinnerId);
            // Hands: P1 9 + 6 = 15; P2 10 + 2 = 12 (the four sevens are a secret); P3 1 + 1 + 2 =
            // 4.
            Assert.Equal(new[] { 15, 12, 4 }, new[] { 1, 2, 3 }.Select(gs.GetPlayerHandsValue));
            Assert.Equal(new[] { -2, 5, -3 }, Units(gs));
        }

        [Fact]
        public void FightIsWonByTheLowestHandAmongFighterAndChallengers()
        {
            // P2 (hand 2S AH = 3) fights; P1 challenges; P3 (40) folds if it laid a meld down, else it is burned.
            GameState Fight(string p1Hand, bool p3Laid)
            {
                GameState gs = Table(2, p1Hand, "2S AH", "KC KD QS JD");
                Drop(gs, 1, "8S 9S TS");
                Drop(gs, 2, "5D 6D 7D");
                if (p3Laid)
                {
                    Drop(gs, 3, "3C 4C 5C");
                }
                gs.SetEndGame(GameState.GameStatus.FIGHT, 2);
                gs.P1State.EndGameState.Status = GameState.GameStatus.CHALLENGED;
                EndGame(gs);
                return gs;
            }

            // KS QH is 20, above the fighter's 3.
            GameState won = Fight("KS QH", true);
            Assert.Equal(GameState.GameStatus.FOLDED, won.GetEndGame(3));
            Assert.Equal(2, won.WinnerId);
            Assert.Equal(new[] { -3, 4, -1 }, Units(won));

            // AS is 1, below 3, so the challenger wins.
            GameState lost = Fight("AS", false);
            Assert.Equal(GameState.GameStatus.BURNED, lost.GetEndGame(3));
            Assert.Equal(1, lost.WinnerId);
            Assert.Equal(new[] { 5, -3, -2 }, Units(lost));
        }

        [Fact]
        public void GameStateAndActionsSurviveJsonAndTheCardBytes()
        {
            GameState gs = Table(2, "2H 4D 9C JC", "AD 3H 6C TD", "AC 3D 5H 6H 7H", "KD QC");
            int run = Drop(gs, 1, "5S 6S 7S");
            gs.SapawCard(Cards("8S"), gs.GetCardIndecesByGroupId(run), 2, 1);
            Drop(gs, 3, "9S 9H 9D");
            gs.UpdateCardGrouping(gs.GetGroupedIndecesFromArea(3, true));
            gs.P2State.DrawPhaseEnabled = false;

            // JsonUtility keeps the groups, skips, turn and phases together.
            GameState back = JsonUtility.FromJson<GameState>(JsonUtility.ToJson(gs));
            Assert.Equal(Key(gs, true), Key(back, true));
            Assert.Equal(GameState.GameStatus.STARTED, back.Status);
            Assert.Equal(2, back.PlayerTurn);
            Assert.True(back.IsPlayerDropPhase(2));

            var decoded = new GameState();
            // The byte form carries the card areas and groups but not the player phases.
            decoded.DeserializeCardsFromByteArray(gs.SerializeCardsToByteArray());
            Assert.Equal(Key(gs, true), Key(decoded, true));
            // The meld P2 sapawed still blocks P1's fight after decoding.
            Assert.False(decoded.CanPlayerFightOnNextTurn(1));

            // The source cards are given out of index order.
            var action = new GameAction { Action = GameAction.GameActions.CHOW, SourcePlayer = 2, SourceCards = CardLogic.CardIndecesToBytes(Cards("9C 9S")), TargetCard = (byte)Cards("9H")[0] };
            GameAction actionBack = JsonUtility.FromJson<GameAction>(JsonUtility.ToJson(action));
            Assert.Equal(action.GetSignature(), actionBack.GetSignature());
            // They come back in index order: 9S then 9C.
            Assert.Equal(Cards("9S 9C"), CardLogic.CardBytesToIndeces(actionBack.SourceCards));
        }
    }
}
