/*
 * Decides the computer seats' moves and settles each round on a shared GameState, and returns each
 * move as a GameAction for the caller to play out. PlayAI is the per-turn entry point. It checks
 * for a Bisaklat claim and for ending statuses, moves the turn on, and for a computer seat chains
 * PickChowAI, SapawAI, DropAI and DumpTongitsAI. Each of those helpers changes the GameState and
 * appends its action, so every later step sees what the earlier ones did. At round end,
 * AssessPlayersForEndGame records each seat's status and grouping, ValidateWinner ranks the seats
 * and sets WinnerId, and CalculatePayout reads that WinnerId. Chance decisions use the integer
 * UnityEngine.Random.Range, which excludes its upper bound.
 */
using System;
using System.Collections.Generic;
using JalraNix.Utilities;
using UnityEngine;

/// <summary>
/// Has only static members, so all state lives in the GameState passed in. Most helpers change that
/// state and append the matching GameAction in the same step, which keeps the returned list in line
/// with the state.
/// </summary>
public class GameLogic
{
    /// <summary>
    /// One sapaw found by SapawAI's trial search, kept until SapawAI decides which to send. It
    /// holds the player whose meld is extended, the cards laid off, and the target meld's cards in
    /// encoded form.
    /// </summary>
    class SapawAction
    {
        public int TargetPlayer;
        public List<int> SourceIndeces;
        public List<int> EncodedTargetIndeces;

        public SapawAction()
        {
            TargetPlayer = 0;
            SourceIndeces = new List<int>();
            EncodedTargetIndeces = new List<int>();
        }
    }

    /// <summary>
    /// TryFight considers a fight on hand size alone when the hand value is at or below this.
    /// SelectSegregatedButaw uses it as the lowest rank of its top discard bucket, and
    /// AssessPlayerForChallenge as one of its two random challenge thresholds.
    /// </summary>
    const int FIGHT_THV_THRESHOLD = 10;
    /// <summary>
    /// Floor on the opponents' hand values in TryFight's low-card rule, and the lowest rank of
    /// SelectSegregatedButaw's middle bucket.
    /// </summary>
    const int FIGHT_LOW_THV_THRESHOLD = 5;
    /// <summary>
    /// TryFight compares grouped-entry counts against this, and in its last low-value rule also
    /// compares the opponents' hand values against it.
    /// </summary>
    const int FIGHT_LOW_CARD_THRESHOLD = 5;

    /// <summary>
    /// Levels for PerformSmartAI; a higher level makes a true result more likely.
    /// </summary>
    const int AI_LOW = 1;
    const int AI_MEDIUM = 2;
    const int AI_HIGH = 3;
    const int AI_INSANE = 4;

    /// <summary>
    /// Builds the action list for the current turn and advances GameState as it goes. Precedence is
    /// a Bisaklat claim, then an empty deck, then a pending fight or Tongits, and only then a
    /// normal turn. The empty-deck case is checked before any AI step runs, so the pick path in
    /// PickChowAI is never reached from here with an empty deck.
    /// </summary>
    public static List<GameAction> PlayAI(GameState gameState)
    {
        var gameActions = new List<GameAction>();
        // Starts as the game status and switches to BISAKLAT when a claim is found, so this one
        // variable steers every branch below.
        var instigator = gameState.Status;
        if (gameState.IsBisaklatPhase)
        {
            // TryBisaklat returns 0 when no seat qualifies. Otherwise the claiming seat also takes
            // the turn, and no other action follows the BISAKLAT.
            int playerBisaklat = TryBisaklat(gameState);
            if (playerBisaklat > 0)
            {
                instigator = GameState.GameStatus.BISAKLAT;
                gameActions.Add(new GameAction { Action = GameAction.GameActions.BISAKLAT, SourcePlayer = (byte)playerBisaklat });
                gameState.PlayerTurn = playerBisaklat;
            }
        }

        if (instigator != GameState.GameStatus.BISAKLAT)
        {
            var deckIndeces = gameState.GetPileIndeces((int)GameState.CardAreas.DECK);
            var playerTurn = (byte)gameState.PlayerTurn;

            if (deckIndeces.Count == 0)
            {
                gameActions.Add(new GameAction { Action = GameAction.GameActions.DECK_EMPTY, SourcePlayer = playerTurn });
            }
            else if (instigator == GameState.GameStatus.FIGHT)
            {
                gameActions.Add(new GameAction { Action = GameAction.GameActions.SET_TURN, SourcePlayer = playerTurn });
                gameActions.Add(new GameAction { Action = GameAction.GameActions.FIGHT, SourcePlayer = playerTurn });
            }
            else if (instigator == GameState.GameStatus.TONGITS)
            {
                gameActions.Add(new GameAction { Action = GameAction.GameActions.SET_TURN, SourcePlayer = playerTurn });
                gameActions.Add(new GameAction { Action = GameAction.GameActions.TONGITS, SourcePlayer = playerTurn });
            }
            else
            {
                // Only a freshly started status moves the turn on; under any other status
                // PlayerTurn stays where it is.
                if (instigator == GameState.GameStatus.STARTED)
                {
                    // A computer seat always hands the turn on. Player 1 hands it on only once
                    // their discard phase has been switched off, so a repeated call while Player 1
                    // is still discarding keeps the turn with them.
                    bool isProceedNeeded = false;
                    if (playerTurn == (byte)GameState.PlayerIds.PLAYER_1)
                    {
                        if (!gameState.P1State.DiscardPhaseEnabled) // Checks if Player 1 has discarded.
                        {
                            isProceedNeeded = true;
                        }
                    }
                    else
                    {
                        isProceedNeeded = true;
                    }

                    if (isProceedNeeded)
                    {
                        // playerTurn is rebound to the new seat, so everything built below is for
                        // that seat, and its phases are enabled before the AI reads them.
                        playerTurn = (byte)gameState.GetNextPlayerFromCurrent();
                        gameState.EnablePlayerPhase(playerTurn);
                    }
                }

                var dumpIndeces = gameState.GetPileIndeces((int)GameState.CardAreas.DUMP);
                if (playerTurn == (byte)GameState.PlayerIds.PLAYER_1)
                {
                    // Player 1 gets only a SET_TURN action carrying enable flags; no moves are
                    // chosen for that seat here.
                    gameActions.Add(SetP1Turn(gameState, deckIndeces.Count, dumpIndeces.Count));
                }
                else
                {
                    gameActions.Add(SetEnemyTurn(gameState, playerTurn));
                    // In versus games a reserved seat plays the penalty routine with both smart
                    // flags off. It never chows, never drops, sapaws only when that empties its
                    // butaw value, and discards with the simple selector.
                    if (gameState.GameSetting.IsVersusGame() && gameState.GetPlayerState(playerTurn).IsReserved)
                    {
                        gameActions.AddRange(PenaltyActions(gameState, playerTurn, false, false));
                    }
                    else
                    {
                        gameActions.AddRange(GetEnemyActions(gameState, playerTurn, deckIndeces, dumpIndeces));
                    }
                }
            }
        }
        return gameActions;
    }

    /// <summary>
    /// Checks each seat with IsPlayerBankrupt. If none is bankrupt, it returns the round-start
    /// actions in the order deduct, deal, start. If one is bankrupt, it returns a single NOCHIPS
    /// with that seat as SourcePlayer. If two are, the earlier of P1, P2, P3 becomes SourcePlayer
    /// and the later TargetPlayer. When all three are bankrupt no branch matches and the list comes
    /// back empty.
    /// </summary>
    public static List<GameAction> DeductBets(GameState gameState)
    {
        var gameActions = new List<GameAction>();
        var isBurnedP1 = gameState.IsPlayerBankrupt((int)GameState.PlayerIds.PLAYER_1, 5);
        var isBurnedP2 = gameState.IsPlayerBankrupt((int)GameState.PlayerIds.PLAYER_2, 5);
        var isBurnedP3 = gameState.IsPlayerBankrupt((int)GameState.PlayerIds.PLAYER_3, 5);
        if (!isBurnedP1 && !isBurnedP2 && !isBurnedP3)
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.DEDUCT_BETS });
            gameActions.Add(new GameAction { Action = GameAction.GameActions.DEAL_CARDS, DeckEnabled = true });
            gameActions.Add(new GameAction { Action = GameAction.GameActions.START });
        }
        else if (!isBurnedP1 && !isBurnedP2 && isBurnedP3)
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.NOCHIPS, SourcePlayer = (byte)GameState.PlayerIds.PLAYER_3 });
        }
        else if (!isBurnedP1 && isBurnedP2 && !isBurnedP3)
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.NOCHIPS, SourcePlayer = (byte)GameState.PlayerIds.PLAYER_2 });
        }
        else if (isBurnedP1 && !isBurnedP2 && !isBurnedP3)
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.NOCHIPS, SourcePlayer = (byte)GameState.PlayerIds.PLAYER_1 });
        }
        else if (!isBurnedP1 && isBurnedP2 && isBurnedP3)
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.NOCHIPS, SourcePlayer = (byte)GameState.PlayerIds.PLAYER_2, TargetPlayer = (byte)GameState.PlayerIds.PLAYER_3 });
        }
        else if (isBurnedP1 && !isBurnedP2 && isBurnedP3)
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.NOCHIPS, SourcePlayer = (byte)GameState.PlayerIds.PLAYER_1, TargetPlayer = (byte)GameState.PlayerIds.PLAYER_3 });
        }
        else if (isBurnedP1 && isBurnedP2 && !isBurnedP3)
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.NOCHIPS, SourcePlayer = (byte)GameState.PlayerIds.PLAYER_1, TargetPlayer = (byte)GameState.PlayerIds.PLAYER_2 });
        }
        return gameActions;
    }

    /// <summary>
    /// Sets Player 1's enable flags. Drawing needs the draw phase and a non-empty deck.
    /// FightEnabled also needs CanPlayerFightThisTurn, and DeckEnabled also needs a non-empty dump
    /// pile. Example: draw phase on, 20 deck cards and an empty dump pile leave DeckEnabled false
    /// while FightEnabled may still be true.
    /// </summary>
    static GameAction SetP1Turn(GameState gameState, int deckCount, int dumpCount)
    {
        var gameAction = new GameAction
        {
            Action = GameAction.GameActions.SET_TURN,
            SourcePlayer = (byte)GameState.PlayerIds.PLAYER_1,
            TurnTimer = 30
        };

        var p1State = gameState.P1State;
        var deckEnabled = gameState.IsPlayerDrawPhase((int)GameState.PlayerIds.PLAYER_1) && deckCount > 0;
        gameAction.FightEnabled = gameState.CanPlayerFightThisTurn((int)GameState.PlayerIds.PLAYER_1) && deckEnabled;
        gameAction.DeckEnabled = dumpCount > 0 && deckEnabled;
        gameAction.DumpEnabled = gameState.P1State.DiscardPhaseEnabled;
        // The default of 30 is replaced by Player 1's own timer only in versus games and only when
        // that timer is positive. The cast to byte keeps only values from 0 to 255 intact.
        if (gameState.GameSetting.IsVersusGame() && p1State.TurnTimer > 0)
        {
            gameAction.TurnTimer = (byte)p1State.TurnTimer;
        }
        return gameAction;
    }

    /// <summary>
    /// Plays a restricted turn for a seat. With useSmartActions false the draw never chows and its
    /// PICK is flagged Penalty, no meld is dropped, and sapaws are sent only when they leave zero
    /// butaw value. The draw and discard steps each run only when that phase is enabled. Nothing is
    /// drawn when the dump pile is empty, because PickChowAI acts only on a non-empty dump pile.
    /// </summary>
    public static List<GameAction> PenaltyActions(GameState gameState, int playerTurn, bool useSmartActions, bool useSmartDump)
    {
        var gameActions = new List<GameAction>();

        var deckIndeces = gameState.GetPileIndeces((int)GameState.CardAreas.DECK);
        var playerState = gameState.GetPlayerState(playerTurn);
        if (deckIndeces.Count > 0 && playerState.DrawPhaseEnabled)
        {
            var dumpIndeces = gameState.GetPileIndeces((int)GameState.CardAreas.DUMP);
            PickChowAI(gameActions, gameState, playerTurn, deckIndeces, dumpIndeces, useSmartActions);
        }

        if (playerState.DiscardPhaseEnabled)
        {
            if (useSmartActions)
            {
                DropAI(gameActions, gameState, playerTurn);
            }
            SapawAI(gameActions, gameState, playerTurn, !useSmartActions);
            DumpTongitsAI(gameActions, gameState, playerTurn, useSmartDump);
        }
        return gameActions;
    }

    /// <summary>
    /// Sets all three enable flags only for Player 2 and Player 3. Any other id gets a SET_TURN
    /// with a timer of 30 and the flags left at their defaults.
    /// </summary>
    static GameAction SetEnemyTurn(GameState gameState, int player)
    {
        var gameAction = new GameAction
        {
            Action = GameAction.GameActions.SET_TURN,
            SourcePlayer = (byte)player,
            TurnTimer = 30
        };

        switch (player)
        {
            case (int)GameState.PlayerIds.PLAYER_2:
            case (int)GameState.PlayerIds.PLAYER_3:
                gameAction.FightEnabled = true;
                gameAction.DeckEnabled = true;
                gameAction.DumpEnabled = true;
                break;
        }
        return gameAction;
    }

    /// <summary>
    /// A successful TryFight ends the turn with a single FIGHT action. Otherwise the steps run as
    /// draw, sapaw, drop, then discard or Tongits, because each step reads the hand the step before
    /// changed. A drawn or chowed card can be laid off, and the drop works on whatever is left.
    /// </summary>
    static List<GameAction> GetEnemyActions(GameState gameState, int playerTurn, List<int> deckIndeces, List<int> dumpIndeces)
    {
        var gameActions = new List<GameAction>();

        if (TryFight(gameState, playerTurn))
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.FIGHT, SourcePlayer = (byte)playerTurn });
        }
        else
        {
            var isVersusMode = gameState.GameSetting.IsVersusGame();
            var isWifiReconUsed = false;
            var isWiFiLowSent = false;
            var pState = gameState.GetPlayerState(playerTurn);
            // Versus games open with an ACTION_DELAY. A BAD_NET seat then has a 1 in 4 chance,
            // since Range(1, 5) yields 1 to 4, of being allowed a WIFI_LOW this turn.
            if (isVersusMode)
            {
                ActionDelayAI(gameActions, gameState);
                if (pState.Behavior == PlayerState.Behaviors.BAD_NET)
                {
                    isWifiReconUsed = UnityEngine.Random.Range(1, 5) == 1;
                }
            }

            // WIFI_LOW is tried up to three times, before drawing, before sapaw and before
            // dropping, each with a further 1 in 4 roll. Once one is sent the flag blocks the
            // rest, so a turn carries at most one.
            if (isWifiReconUsed && !isWiFiLowSent)
            {
                isWiFiLowSent = ActionWiFiLowAI(gameActions, pState, playerTurn);
            }

            PickChowAI(gameActions, gameState, playerTurn, deckIndeces, dumpIndeces, true);

            if (isWifiReconUsed && !isWiFiLowSent)
            {
                isWiFiLowSent = ActionWiFiLowAI(gameActions, pState, playerTurn);
            }
            SapawAI(gameActions, gameState, playerTurn, false);

            if (isWifiReconUsed && !isWiFiLowSent)
            {
                isWiFiLowSent = ActionWiFiLowAI(gameActions, pState, playerTurn);
            }
            DropAI(gameActions, gameState, playerTurn);

            DumpTongitsAI(gameActions, gameState, playerTurn, true);
            if (isVersusMode)
            {
                // Delays are assigned only after the list is complete, because the default delay
                // range depends on how many actions the turn holds.
                SetActionDelays(gameState, gameActions);
            }
        }
        return gameActions;
    }

    /// <summary>
    /// Appends a bare ACTION_DELAY; SetActionDelays fills in its TurnTimer later.
    /// </summary>
    static void ActionDelayAI(List<GameAction> gameActions, GameState gameState)
    {
        gameActions.Add(new GameAction { Action = GameAction.GameActions.ACTION_DELAY });
    }

    /// <summary>
    /// Re-checks BAD_NET, rolls 1 to 4 and sends WIFI_LOW only on a 1. The return value tells the
    /// caller to stop trying for the rest of the turn.
    /// </summary>
    static bool ActionWiFiLowAI(List<GameAction> gameActions, PlayerState pState, int playerTurn)
    {
        bool isSent = false;
        if (pState.Behavior == PlayerState.Behaviors.BAD_NET && UnityEngine.Random.Range(1, 5) == 1)
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.WIFI_LOW, SourcePlayer = (byte)playerTurn });
            isSent = true;
        }
        return isSent;
    }

    /// <summary>
    /// Writes a random TurnTimer into each action according to its type. The bound for default
    /// actions is 20 divided, as integers, by the action count minus two. Example: seven actions
    /// give 20 / 5 = 4, so default actions wait 1 to 3. ACTION_DELAY, DROP and SAPAW always get 1
    /// to 3, WIFI_LOW gets 3 to 5, and ACKNOWLEDGE, END_TURN and TONGITS keep the value they
    /// already have.
    /// </summary>
    static void SetActionDelays(GameState gameState, List<GameAction> gameActions)
    {
        var length = gameActions.Count - 2;
        var divider = 20 / length;
        foreach (var ga in gameActions)
        {
            switch (ga.Action)
            {
                case GameAction.GameActions.ACTION_DELAY:
                    ga.TurnTimer = (byte)UnityEngine.Random.Range(1, 4);
                    break;
                case GameAction.GameActions.ACKNOWLEDGE:
                case GameAction.GameActions.END_TURN:
                case GameAction.GameActions.TONGITS:
                    break;
                case GameAction.GameActions.DROP:
                case GameAction.GameActions.SAPAW:
                    ga.TurnTimer = (byte)UnityEngine.Random.Range(1, 4);
                    break;
                case GameAction.GameActions.WIFI_LOW:
                    ga.TurnTimer = (byte)UnityEngine.Random.Range(3, 6);
                    break;
                default:
                    ga.TurnTimer = (byte)UnityEngine.Random.Range(1, divider);
                    break;
            }
        }
    }

    /// <summary>
    /// Draw step; the top of a pile is the last element of its index list. When TryChow finds a
    /// meld and tryChow is true, the seat takes the dump top together with the hand cards it melds
    /// with. Otherwise it picks the deck top into its hand, and the PICK is flagged Penalty exactly
    /// when chowing was not allowed. When the dump pile is empty nothing happens. Callers check
    /// that the deck is non-empty, because the pick path indexes its last element.
    /// </summary>
    static void PickChowAI(List<GameAction> gameActions, GameState gameState, int playerTurn, List<int> deckIndeces, List<int> dumpIndeces, bool tryChow)
    {
        if (dumpIndeces.Count > 0)
        {
            var dumpTopIdx = dumpIndeces[dumpIndeces.Count - 1];
            var chowCards = TryChow(gameState.GetCardIndecesByPlayer(playerTurn, true), dumpTopIdx);
            if (chowCards.Count > 0 && tryChow)
            {
                var cardArea = CardLogic.GetCardAreaByPlayer(playerTurn, false);
                // The meld, dump card included, goes to the area from GetCardAreaByPlayer with
                // false, the same area DropAI drops into. A pick goes to the true area instead.
                gameState.ChowCard(chowCards, cardArea);
                // The dump card is removed after the move so that SourceCards lists only the hand
                // cards and the dump card is reported once, as TargetCard.
                chowCards.Remove(dumpTopIdx);
                gameActions.Add(new GameAction
                {
                    Action = GameAction.GameActions.CHOW,
                    SourcePlayer = (byte)playerTurn,
                    SourceCards = CardLogic.CardIndecesToBytes(chowCards, true),
                    TargetCard = (byte)dumpTopIdx
                });
            }
            else
            {
                var deckTopIdx = deckIndeces[deckIndeces.Count - 1];
                gameState.PickCard(deckTopIdx, CardLogic.GetCardAreaByPlayer(playerTurn, true));
                gameActions.Add(new GameAction
                {
                    Action = GameAction.GameActions.PICK,
                    SourcePlayer = (byte)playerTurn,
                    TargetCard = (byte)deckTopIdx,
                    Penalty = !tryChow
                });
            }
        }
    }

    /// <summary>
    /// Asks TryDrop for one meld to lay down. An empty list means no drop, so at most one meld is
    /// dropped per call.
    /// </summary>
    static void DropAI(List<GameAction> gameActions, GameState gameState, int playerTurn)
    {
        var dropMeld = TryDrop(gameState, playerTurn);
        if (dropMeld.Count > 0)
        {
            var cardArea = CardLogic.GetCardAreaByPlayer(playerTurn, false);
            gameState.DropMeld(dropMeld, cardArea);
            gameActions.Add(new GameAction { Action = GameAction.GameActions.DROP, SourcePlayer = (byte)playerTurn, SourceCards = CardLogic.CardIndecesToBytes(dropMeld, true) });
        }
    }

    /// <summary>
    /// Finds sapaws by applying them for real to gameState, then rolls the state back to a snapshot
    /// and reapplies only the sapaws it chooses to send. With isPenalty set nothing is sent unless
    /// the cards DetachGroups keeps after the search have zero butaw value or there are none.
    /// </summary>
    static void SapawAI(List<GameAction> gameActions, GameState gameState, int playerTurn, bool isPenalty)
    {
        var sapawActions = new List<SapawAction>();
        var isSapawable = true;
        var isVersusMode = gameState.GameSetting.IsVersusGame();
        var deckCount = gameState.GetPileIndeces((int)GameState.CardAreas.DECK).Count;

        // The snapshot is built from new CardState objects, so the trial sapaws below change the
        // live entries and leave this copy as it was.
        var cardPileState = new List<CardState>();
        foreach (var cs in gameState.CardPileState)
        {
            cardPileState.Add(new CardState { Value = cs.Value, GroupId = cs.GroupId, Skips = cs.Skips, Order = cs.Order, Area = cs.Area });
        }

        var sapawSequence = GetSapawSequence(playerTurn, gameState.HitterId);
        // Runs whole passes again while a pass lays off at least one card, because each sapaw
        // changes both the hand and the target melds and can make another card fit.
        while (isSapawable)
        {
            isSapawable = false;
            var groupedIndeces = gameState.GetGroupedIndecesFromArea(playerTurn, true);
            // Each candidate card is tried on its own. For that card, the first player in the
            // sequence with a matching meld takes it and the rest are skipped. The candidate list
            // is rebuilt only at the start of the next pass.
            var mergableIndeces = CardLogic.DetachGroups(groupedIndeces, 71, true, true);
            foreach (var mi in mergableIndeces)
            {
                var iterableIndeces = new List<int>();
                iterableIndeces.Add(mi);
                var sourceIndeces = iterableIndeces;
                foreach (var targetPlayerId in sapawSequence)
                {
                    var encodedTargetIndeces = TrySapaw(gameState, targetPlayerId, sourceIndeces);
                    if (encodedTargetIndeces.Count > 0)
                    {
                        // Applied at once so that later candidates and later passes see the
                        // extended meld and the smaller hand.
                        gameState.SapawCard(CardLogic.DecodeCardIndeces(encodedTargetIndeces), sourceIndeces, playerTurn, targetPlayerId);
                        // SourceIndeces gets its own copy, so ConsolidateSapawActions can append
                        // to it without touching iterableIndeces.
                        sapawActions.Add(new SapawAction
                        {
                            TargetPlayer = targetPlayerId,
                            SourceIndeces = new List<int>(sourceIndeces),
                            EncodedTargetIndeces = encodedTargetIndeces
                        });
                        isSapawable = true;
                        break;
                    }
                }
            }
        }

        var sapawGameActions = new List<GameAction>();
        // isEmptyButaw is measured on the state after every trial sapaw, so it tells whether
        // sending all of them would clear the butaw value. An empty remainder counts as zero.
        if (sapawActions.Count > 0)
        {
            var groupedIndecesP1 = gameState.GetGroupedIndecesFromArea(playerTurn, true);
            var mergableIndecesP1 = CardLogic.DetachGroups(groupedIndecesP1, 71, true, false);
            var isEmptyButaw = true;
            if (mergableIndecesP1.Count > 0)
            {
                isEmptyButaw = CardLogic.CountButawValue(mergableIndecesP1, true) == 0;
            }
            if (!isPenalty || isEmptyButaw)
            {
                if (isVersusMode)
                {
                    var leftOpponent = gameState.GetLeftOpponent(playerTurn);
                    var rightOpponent = gameState.GetRightOpponent(playerTurn);
                    var canOpponentFight = (gameState.CanPlayerFightOnNextTurn(playerTurn) || gameState.CanPlayerFightOnNextTurn(leftOpponent) || gameState.CanPlayerFightOnNextTurn(rightOpponent));
                    var isLowDeckCount = (deckCount <= 2);

                    // Sends everything, merged per target meld, when any of three things holds:
                    // this seat or either opponent can fight next turn, two or fewer deck cards
                    // remain, or the butaw value would be cleared. Otherwise at most one sapaw per
                    // other seat is kept, plus every sapaw onto the seat's own melds.
                    var isGenerousSapaw = (canOpponentFight || isLowDeckCount || isEmptyButaw);
                    if (isGenerousSapaw)
                    {
                        sapawGameActions.AddRange(ConsolidateSapawActions(sapawActions, playerTurn));
                    }
                    else
                    {
                        sapawGameActions.AddRange(SingularizeSapawActions(sapawActions, playerTurn));
                    }
                }
                else
                {
                    // Outside versus games every sapaw found is sent as its own action, without
                    // merging.
                    sapawGameActions.AddRange(SapawActionToGameAction(sapawActions, playerTurn));
                }
            }
        }

        // Only the sapaws sent to the table may stay in the state the rest of the turn is decided on.
        gameState.CardPileState = cardPileState;
        foreach (var ga in sapawGameActions)
        {
            // Replays each sent action against the restored state. TargetCard holds the target
            // meld's group id, and GetCardIndecesByGroupId turns it back into that meld's cards.
            gameState.SapawCard(CardLogic.CardBytesToIndeces(ga.SourceCards), gameState.GetCardIndecesByGroupId(ga.TargetCard), playerTurn, ga.TargetPlayer);
        }
        gameActions.AddRange(sapawGameActions);
    }

    /// <summary>
    /// Gives the order in which seats' melds are tried: the two other seats first, the acting
    /// seat's own melds always last. For P1 and P2, P3 goes first when it is the hitter; for P3, P2
    /// goes first when it is the hitter. Example: P2 acting with P3 as hitter tries P3, P1, P2, and
    /// otherwise P1, P3, P2. An unlisted seat gets P1, P2, P3.
    /// </summary>
    static int[] GetSapawSequence(int playerTurn, int hitterId)
    {
        var sapawSequence = new[] { (int)GameState.PlayerIds.PLAYER_1, (int)GameState.PlayerIds.PLAYER_2, (int)GameState.PlayerIds.PLAYER_3 };
        switch (playerTurn)
        {
            case (int)GameState.PlayerIds.PLAYER_1:
                sapawSequence = hitterId == (int)GameState.PlayerIds.PLAYER_3 ? new[] { (int)GameState.PlayerIds.PLAYER_3, (int)GameState.PlayerIds.PLAYER_2, (int)GameState.PlayerIds.PLAYER_1 } : new[] { (int)GameState.PlayerIds.PLAYER_2, (int)GameState.PlayerIds.PLAYER_3, (int)GameState.PlayerIds.PLAYER_1 };
                break;
            case (int)GameState.PlayerIds.PLAYER_2:
                sapawSequence = hitterId == (int)GameState.PlayerIds.PLAYER_3 ? new[] { (int)GameState.PlayerIds.PLAYER_3, (int)GameState.PlayerIds.PLAYER_1, (int)GameState.PlayerIds.PLAYER_2 } : new[] { (int)GameState.PlayerIds.PLAYER_1, (int)GameState.PlayerIds.PLAYER_3, (int)GameState.PlayerIds.PLAYER_2 };
                break;
            case (int)GameState.PlayerIds.PLAYER_3:
                sapawSequence = hitterId == (int)GameState.PlayerIds.PLAYER_2 ? new[] { (int)GameState.PlayerIds.PLAYER_2, (int)GameState.PlayerIds.PLAYER_1, (int)GameState.PlayerIds.PLAYER_3 } : new[] { (int)GameState.PlayerIds.PLAYER_1, (int)GameState.PlayerIds.PLAYER_2, (int)GameState.PlayerIds.PLAYER_3 };
                break;
        }
        return sapawSequence;
    }

    /// <summary>
    /// Emits one SAPAW per entry and identifies the target meld by the group id decoded from its
    /// first encoded card. Entries only reach this point when TrySapaw returned a non-empty list,
    /// so that first element exists.
    /// </summary>
    static List<GameAction> SapawActionToGameAction(List<SapawAction> sapawActions, int playerTurn)
    {
        var gameActions = new List<GameAction>();
        for (var i = 0; i < sapawActions.Count; i++)
        {
            var tc = CardLogic.DecodeCardGroupId(sapawActions[i].EncodedTargetIndeces[0], true);
            gameActions.Add(new GameAction
            {
                Action = GameAction.GameActions.SAPAW,
                SourcePlayer = (byte)playerTurn,
                TargetPlayer = (byte)sapawActions[i].TargetPlayer,
                SourceCards = CardLogic.CardIndecesToBytes(sapawActions[i].SourceIndeces, true),
                TargetCard = (byte)tc
            });
        }
        return gameActions;
    }

    /// <summary>
    /// Merges actions that land on the same meld. An action joins the first kept action that has
    /// the same target player and shares a decoded card index in its target cards, and its source
    /// cards are appended there. Otherwise it is kept as a new entry. Example: two cards laid off
    /// one by one on the same P2 meld become one SAPAW carrying both. Kept entries are changed in
    /// place.
    /// </summary>
    static List<GameAction> ConsolidateSapawActions(List<SapawAction> sapawActions, int playerTurn)
    {
        var consolidatedActions = new List<SapawAction>();
        foreach (var sa in sapawActions)
        {
            if (consolidatedActions.Count == 0)
            {
                consolidatedActions.Add(sa);
            }
            else
            {
                var isAdded = false;
                foreach (var csa in consolidatedActions)
                {
                    if (csa.TargetPlayer == sa.TargetPlayer)
                    {
                        foreach (var ti in csa.EncodedTargetIndeces)
                        {
                            foreach (var ti2 in sa.EncodedTargetIndeces)
                            {
                                if (CardLogic.DecodeCardIndex(ti) == CardLogic.DecodeCardIndex(ti2))
                                {
                                    csa.SourceIndeces.AddRange(sa.SourceIndeces);
                                    isAdded = true;
                                    break;
                                }
                            }
                            if (isAdded)
                            {
                                break;
                            }
                        }
                    }
                    if (isAdded)
                    {
                        break;
                    }
                }
                if (!isAdded)
                {
                    consolidatedActions.Add(sa);
                }
            }
        }
        return SapawActionToGameAction(consolidatedActions, playerTurn);
    }

    /// <summary>
    /// Keeps the first action, then only those whose target player has not been seen yet or is the
    /// acting seat itself, and passes the survivors on to be merged per meld. Example: sapaws onto
    /// P2, P2, P1 and an own meld keep the first onto P2, the one onto P1 and the own-meld one.
    /// </summary>
    static List<GameAction> SingularizeSapawActions(List<SapawAction> sapawActions, int playerTurn)
    {
        var singularActions = new List<SapawAction>();
        var uniquePlayers = new List<int>();
        foreach (var sa in sapawActions)
        {
            bool isAdded = false;
            var targetPlayer = sa.TargetPlayer;
            if (singularActions.Count == 0)
            {
                isAdded = true;
            }
            else if (uniquePlayers.IndexOf(targetPlayer) == -1 || targetPlayer == playerTurn)
            {
                isAdded = true;
            }

            if (isAdded)
            {
                singularActions.Add(sa);
                uniquePlayers.Add(targetPlayer);
            }
        }
        return ConsolidateSapawActions(singularActions, playerTurn);
    }

    /// <summary>
    /// Ends the turn. It discards one card when a selector returns one, with −1 meaning none. It
    /// then declares TONGITS if the remaining grouped hand has zero butaw value and the deck type
    /// allows it, and END_TURN otherwise. Every call adds exactly one of these two closing actions.
    /// </summary>
    static void DumpTongitsAI(List<GameAction> gameActions, GameState gameState, int playerTurn, bool useSmartDump)
    {
        var butawIdx = useSmartDump ? SmartSelectButaw(gameState, playerTurn) : SelectButaw(gameState, playerTurn);
        if (butawIdx != -1)
        {
            gameState.DumpCard(butawIdx);
            gameActions.Add(new GameAction { Action = GameAction.GameActions.DUMP, SourcePlayer = (byte)playerTurn, TargetCard = (byte)butawIdx });
        }
        var isTongits = false;
        var groupedIndeces = gameState.GetGroupedIndecesFromArea(playerTurn, true);
        // With a standard deck a zero value always leads to Tongits. With jokers it does so only
        // when nothing was discarded, or when the hitter is this seat or Player 1. The grouping is
        // written back only when Tongits is declared.
        if (CardLogic.CountButawValue(groupedIndeces, true) == 0)
        {
            if (gameState.GameSetting.DeckType == GameSettings.DeckTypes.STANDARD ||
            (gameState.GameSetting.DeckType == GameSettings.DeckTypes.JOKERS && (butawIdx == -1 || gameState.HitterId == playerTurn || gameState.HitterId == (int)GameState.PlayerIds.PLAYER_1)))
            {
                isTongits = true;
                gameState.UpdateCardGrouping(groupedIndeces);
            }
        }
        if (isTongits)
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.TONGITS, SourcePlayer = (byte)playerTurn });
        }
        else
        {
            gameActions.Add(new GameAction { Action = GameAction.GameActions.END_TURN, SourcePlayer = (byte)playerTurn });
        }
    }

    /// <summary>
    /// Checks the three seats starting from the current turn and moving on with GetNextPlayer. It
    /// returns the first seat whose grouped hand has zero butaw value, or 0 when none has. Starting
    /// from the current turn gives that seat priority when more than one qualifies.
    /// </summary>
    static int TryBisaklat(GameState gameState)
    {
        var playerBisaklat = 0;
        var bisaklatChecker = gameState.PlayerTurn;
        for (int i = 1; i <= 3; i++)
        {
            var groupedIndeces = gameState.GetGroupedIndecesFromArea(bisaklatChecker, true);
            if (CardLogic.CountButawValue(groupedIndeces, true) == 0)
            {
                playerBisaklat = bisaklatChecker;
                break;
            }
            bisaklatChecker = gameState.GetNextPlayer(bisaklatChecker);
        }
        return playerBisaklat;
    }

    /// <summary>
    /// Predicts from Player 1's side whether Player 1 would come out ahead against P2 and P3. An
    /// opponent with no dropped meld is grouped with the SECRETS method, otherwise with BEST. The
    /// opponent is flagged only when it has no dropped meld and that grouping counts no secrets.
    /// isFight selects between a fight Player 1 would start and the case where another seat is on
    /// turn.
    /// </summary>
    public static bool GetSidekickFightAnalysis(GameState gameState, bool isFight)
    {
        var projectedFightOutcome = false;
        var opponent1 = (int)GameState.PlayerIds.PLAYER_2;
        var opponent2 = (int)GameState.PlayerIds.PLAYER_3;

        var dropMeldCount1 = gameState.GetDroppedMeldIds(opponent1).Count;
        var dropMeldCount2 = gameState.GetDroppedMeldIds(opponent2).Count;

        var p1Hand = gameState.GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer((int)GameState.PlayerIds.PLAYER_1, true), false);
        var p2Hand = gameState.GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer(opponent1, true), false);
        var p3Hand = gameState.GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer(opponent2, true), false);

        var p2Melds = dropMeldCount1 == 0 ? CardLogic.GroupCards(p2Hand, CardLogic.GroupMethods.SECRETS) : CardLogic.GroupCards(p2Hand, CardLogic.GroupMethods.BEST);
        var p3Melds = dropMeldCount2 == 0 ? CardLogic.GroupCards(p3Hand, CardLogic.GroupMethods.SECRETS) : CardLogic.GroupCards(p3Hand, CardLogic.GroupMethods.BEST);

        bool isOpponent1Secret = (dropMeldCount1 == 0 && CardLogic.CountSecrets(p2Melds) == 0);
        bool isOpponent2Secret = (dropMeldCount2 == 0 && CardLogic.CountSecrets(p3Melds) == 0);
        
        var p1HandGrouped = CardLogic.GroupCards(p1Hand, CardLogic.GroupMethods.BEST);
        var p1HandsValue = CardLogic.CountButawValue(p1HandGrouped, true);
        var p2HandsValue = CardLogic.CountButawValue(p2Melds, true);
        var p3HandsValue = CardLogic.CountButawValue(p3Melds, true);

        // When Player 1 fights, the result is true if both opponents are flagged, if a flagged
        // opponent is the hitter, or if Player 1's value is strictly below both. Example: values
        // 12, 15 and 20 give true; 12, 12 and 20 give false.
        if (isFight)
        {
            if (isOpponent1Secret && isOpponent2Secret)
            {
                projectedFightOutcome = true;
            }
            else if ((isOpponent1Secret && gameState.HitterId == opponent1) || 
                    (isOpponent2Secret && gameState.HitterId == opponent2))
            {
                projectedFightOutcome = true;
            }
            else if (p1HandsValue < p2HandsValue && p1HandsValue < p3HandsValue)
            {
                projectedFightOutcome = true;
            }
        }
        else
        {
            // When P2 or P3 is on turn, Player 1 may tie that seat but must be strictly below the
            // other one. Example: P2 on turn with values 12, 12 and 20 gives true. With Player 1
            // on turn this branch gives false.
            if (gameState.PlayerTurn == opponent1 && p1HandsValue <= p2HandsValue && p1HandsValue < p3HandsValue)
            {
                projectedFightOutcome = true;
            }
            else if (gameState.PlayerTurn == opponent2 && p1HandsValue <= p3HandsValue && p1HandsValue < p2HandsValue)
            {
                projectedFightOutcome = true;
            }
        }
        return projectedFightOutcome;
    }

    /// <summary>
    /// Decides whether the seat on turn fights now, and only when CanPlayerFightThisTurn allows it.
    /// Opponents without dropped melds can settle it at once. Otherwise it compares hand values and
    /// grouped-entry counts, with looser rules for aggressive seats. On a true result the best
    /// grouping used here is saved to the state.
    /// </summary>
    static bool TryFight(GameState gameState, int playerTurn)
    {
        var p1Hand = gameState.GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer(playerTurn, true), false);
        var p1Hand2 = CardLogic.GroupCards(p1Hand, CardLogic.GroupMethods.BEST);

        var opponent1 = gameState.GetLeftOpponent(playerTurn);
        var opponent2 = gameState.GetRightOpponent(playerTurn);
        var dropMeldCount1 = gameState.GetDroppedMeldIds(opponent1).Count;
        var dropMeldCount2 = gameState.GetDroppedMeldIds(opponent2).Count;

        var fight = false;
        if (gameState.CanPlayerFightThisTurn(playerTurn))
        {
            // Fights at once when neither opponent has dropped a meld, or when an opponent without
            // a dropped meld is the hitter.
            if (dropMeldCount1 == 0 && dropMeldCount2 == 0)
            {
                fight = true;
            }
            else if ((dropMeldCount1 == 0 && gameState.HitterId == opponent1) ||
                    (dropMeldCount2 == 0 && gameState.HitterId == opponent2))
            {
                fight = true;
            }
            else
            {
                var pState = gameState.GetPlayerState(playerTurn);
                var isAggressive = pState.IsAggressive();

                var p2Hand = gameState.GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer(opponent1, true), false);
                var p2Melds = CardLogic.GroupCards(p2Hand, CardLogic.GroupMethods.BEST);

                var p3Hand = gameState.GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer(opponent2, true), false);
                var p3Melds = CardLogic.GroupCards(p3Hand, CardLogic.GroupMethods.BEST);

                var handCount = p1Hand2.Count;
                var meldCount1 = p2Melds.Count;
                var meldCount2 = p3Melds.Count;

                var handsValue = CardLogic.CountButawValue(p1Hand2, true);
                var handsValue1 = CardLogic.CountButawValue(p2Melds, true);
                var handsValue2 = CardLogic.CountButawValue(p3Melds, true);

                // Covers own values of 10 or less. If both opponents have more grouped entries
                // than this seat, it fights when both exceed 5 entries, or when it holds fewer
                // than 5 and both opponents' values exceed 5. If that entry test fails, it fights
                // when both opponents' values reach 5. Example: own count 4 against counts 7 and 7
                // fights by the first rule.
                if (handsValue <= FIGHT_THV_THRESHOLD)
                {
                    if (meldCount1 > handCount && meldCount2 > handCount)
                    {
                        if ((meldCount1 > FIGHT_LOW_CARD_THRESHOLD && meldCount2 > FIGHT_LOW_CARD_THRESHOLD))
                        {
                            fight = true;
                        }
                        else if ((handCount < FIGHT_LOW_CARD_THRESHOLD && handsValue1 > FIGHT_LOW_THV_THRESHOLD && handsValue2 > FIGHT_LOW_THV_THRESHOLD))
                        {
                            fight = true;
                        }
                    }
                    else if (handsValue1 >= FIGHT_LOW_CARD_THRESHOLD && handsValue2 >= FIGHT_LOW_CARD_THRESHOLD)
                    {
                        fight = true;
                    }
                }
                else if (isAggressive)
                {
                    // A higher own value leads to a fight only for aggressive seats, and only
                    // while enough deck cards remain: 11 or more for the first rule and 7 or more
                    // for the second. Example at HIGH: opponents at 22 and 24, own 30 and a
                    // 12-card deck fight by the first rule.
                    var endGameStatus = gameState.GetPileIndeces((int)GameState.CardAreas.DECK).Count;
                    switch (pState.Aggressiveness)
                    {
                        case PlayerState.AggressivenessLevels.INSANE:
                            if (handsValue1 > 35 && handsValue2 > 35 && handsValue <= 50 && endGameStatus >= 11)
                            {
                                fight = true;
                            }
                            else if (handsValue1 > 25 && handsValue <= 35 && handsValue2 > 25 && handsValue <= 35 && endGameStatus >= 7)
                            {
                                fight = true;
                            }
                            break;
                        case PlayerState.AggressivenessLevels.HIGH:
                            if (handsValue1 > 20 && handsValue2 > 20 && handsValue <= 35 && endGameStatus >= 11)
                            {
                                fight = true;
                            }
                            else if (handsValue1 > 15 && handsValue <= 25 && handsValue2 > 15 && handsValue <= 25 && endGameStatus >= 7)
                            {
                                fight = true;
                            }
                            break;
                        case PlayerState.AggressivenessLevels.MED:
                        case PlayerState.AggressivenessLevels.LOW:
                        // MED, LOW and any other level share this table. Its first rule caps the
                        // own value at 30, where HIGH allows 35.
                        default:
                            if (handsValue1 > 20 && handsValue2 > 20 && handsValue <= 30 && endGameStatus >= 11)
                            {
                                fight = true;
                            }
                            else if (handsValue1 > 15 && handsValue <= 25 && handsValue2 > 15 && handsValue <= 25 && endGameStatus >= 7)
                            {
                                fight = true;
                            }
                            break;
                    }
                }
            }
        }
        if (fight)
        {
            gameState.UpdateCardGrouping(p1Hand2);
        }
        return fight;
    }

    /// <summary>
    /// Returns the cards, dump card included, of the meld the dump card would join, or an empty
    /// list. The dump card must not raise the best-grouping butaw value and must land in a group
    /// that IsMeld accepts. Example: a value of 15 before and 9 after passes; 15 before and 18
    /// after does not. The dump card is appended to the cardIndeces list that was passed in.
    /// </summary>
    static List<int> TryChow(List<int> cardIndeces, int dumpTopIdx)
    {
        var chowIndeces = new List<int>();
        var oldHandsValue = CardLogic.CountButawValue(CardLogic.GroupCards(cardIndeces, CardLogic.GroupMethods.BEST), true);

        cardIndeces.Add(dumpTopIdx);
        var newMeldIndeces = CardLogic.GroupCards(cardIndeces, CardLogic.GroupMethods.BEST);
        var newHandsValue = CardLogic.CountButawValue(newMeldIndeces, true);

        if (newHandsValue <= oldHandsValue)
        {
            var chowGroupId = 0;
            foreach (var meldCypher in newMeldIndeces)
            {
                if (CardLogic.DecodeCardIndex(meldCypher) == dumpTopIdx)
                {
                    // Only the dump card's own group is checked. The loop stops at that group
                    // whether or not it forms a meld.
                    chowGroupId = CardLogic.DecodeCardGroupId(meldCypher, false);
                    if (CardLogic.IsMeld(CardLogic.DetachGroupById(newMeldIndeces, chowGroupId, true)))
                    {
                        chowIndeces = CardLogic.DetachGroupById(newMeldIndeces, chowGroupId, true, true);
                    }
                    break;
                }
            }
        }
        return chowIndeces;
    }

    /// <summary>
    /// Chooses at most one meld to lay down. A normal drop is considered only before the seat's
    /// first dropped meld. That happens with two or fewer deck cards and no secret, or when an
    /// opponent can fight next turn under NDNC mode or under SECRETS mode without a secret. An
    /// aggressive seat whose dropped-meld count is not yet valid for fighting also gets a 1 in 2
    /// forced drop.
    /// </summary>
    static List<int> TryDrop(GameState gameState, int playerTurn)
    {
        var dropMeld = new List<int>();
        var groupedIndeces = gameState.GetGroupedIndecesFromArea(playerTurn, true);
        var dropMeldCount = gameState.GetDroppedMeldIds(playerTurn).Count;

        var doDrop = false;
        var doForceDrop = false;
        var hasSecret = CardLogic.CountSecrets(groupedIndeces) > 0;
        var hasDropMeld = dropMeldCount > 0;
        var isAggressive = gameState.GetPlayerState(playerTurn).IsAggressive();

        if (isAggressive && !gameState.GameSetting.IsMeldCountValidForFight(dropMeldCount))
        {
            doForceDrop = UnityEngine.Random.Range(1, 3) == 1;
        }

        if (!hasDropMeld)
        {
            var deckIndeces = gameState.GetPileIndeces((int)GameState.CardAreas.DECK);
            if (deckIndeces.Count <= 2 && !hasSecret)
            {
                doDrop = true;
            }
            else
            {
                var opponent1 = gameState.GetLeftOpponent(playerTurn);
                var opponent2 = gameState.GetRightOpponent(playerTurn);
                if (gameState.CanPlayerFightOnNextTurn(opponent1) || gameState.CanPlayerFightOnNextTurn(opponent2))
                {
                    if (gameState.GameSetting.ChallengeMode == GameSettings.ChallengeModes.NDNC ||
                        (gameState.GameSetting.ChallengeMode == GameSettings.ChallengeModes.SECRETS && !hasSecret))
                    {
                        doDrop = true;
                    }
                }
            }
        }

        // Determines which drop meld is a dropable.
        if ((doDrop || doForceDrop))
        {
            var sameRankIndeces = new List<int>();
            var sequenceIndeces = new List<int>();
            var validCardGroupId = -1;
            var encodedCardIndex = 0;
            // Each candidate group is packed with EncodeCard: same-rank groups as rank, size,
            // group id, and sequences as size, rank, group id. The lists are then sorted, and
            // DecodeCardSkips later reads the group id back from the third field. Entries equal to
            // 99 are skipped.
            var encodedGroupedIndeces = CardLogic.DecodeCypheredGroupIds(groupedIndeces, 50);
            foreach (var gi in encodedGroupedIndeces)
            {
                if (gi != 99)
                {
                    var iterableIndeces = CardLogic.DetachGroupById(groupedIndeces, gi, true);
                    if (CardLogic.IsXofaKind(iterableIndeces))
                    {
                        sameRankIndeces.Add(CardLogic.EncodeCard(CardLogic.GetRankFromEncodedIndex(iterableIndeces[0]), iterableIndeces.Count, gi));
                    }
                    else if (CardLogic.IsStraightFlush(iterableIndeces))
                    {
                        sequenceIndeces.Add(CardLogic.EncodeCard(iterableIndeces.Count, CardLogic.GetRankFromEncodedIndex(iterableIndeces[0]), gi));
                    }
                }
            }
            // Refine drop option on same rank drop meld.
            if (sameRankIndeces.Count > 0)
            {
                // The first sorted same-rank candidate whose decoded index is below 4 supplies the
                // group id.
                sameRankIndeces.Sort();
                foreach (var sri in sameRankIndeces)
                {
                    encodedCardIndex = CardLogic.DecodeCardIndex(sri);
                    if (encodedCardIndex < 4)
                    {
                        validCardGroupId = CardLogic.DecodeCardSkips(sri);
                        break;
                    }
                }
            }

            // Refine drop option on sequence drop meld.
            if (sequenceIndeces.Count > 0 && validCardGroupId == -1)
            {
                // Sequences count only when no same-rank candidate qualified; the first sorted one
                // whose decoded group-id field is below 5 is taken.
                sequenceIndeces.Sort();
                foreach (var si in sequenceIndeces)
                {
                    encodedCardIndex = CardLogic.DecodeCardGroupId(si, true);
                    if (encodedCardIndex < 5)
                    {
                        validCardGroupId = CardLogic.DecodeCardSkips(si);
                        break;
                    }
                }
            }

            // When no candidate passed those limits, a normal drop still takes the first sorted
            // same-rank group, or failing that the first sequence. A forced drop on its own gives
            // up instead.
            if (validCardGroupId == -1 && doDrop)
            {
                if (sameRankIndeces.Count > 0)
                {
                    validCardGroupId = CardLogic.DecodeCardSkips(sameRankIndeces[0]);
                }
                else if (sequenceIndeces.Count > 0)
                {
                    validCardGroupId = CardLogic.DecodeCardSkips(sequenceIndeces[0]);
                }
            }

            if (validCardGroupId != -1)
            {
                dropMeld = CardLogic.DetachGroupById(groupedIndeces, validCardGroupId, true, true);
            }
        }
        return dropMeld;
    }

    /// <summary>
    /// Walks the target seat's meld area one group at a time, in the order DecodeCypheredGroupIds
    /// lists the groups. It returns the encoded cards of the first group that IsMergeable accepts
    /// with the given cards, or an empty list. Entries equal to 99 are skipped.
    /// </summary>
    static List<int> TrySapaw(GameState gameState, int targetPlayer, List<int> cardIndeces)
    {
        var encodedMergeIndeces = new List<int>();
        var dropMeldIndeces = gameState.GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer(targetPlayer, false), true);
        var encodedGroupIds = CardLogic.DecodeCypheredGroupIds(dropMeldIndeces, 50);
        foreach (var gId in encodedGroupIds)
        {
            if (gId != 99)
            {
                var iterableIndeces = CardLogic.DetachGroupById(dropMeldIndeces, gId, true);
                if (CardLogic.IsMergeable(CardLogic.DecodeCardIndeces(iterableIndeces), cardIndeces))
                {
                    encodedMergeIndeces = iterableIndeces;
                    break;
                }
            }
        }
        return encodedMergeIndeces;
    }

    /// <summary>
    /// Simple discard. It takes the last card after ValueSort among all hand cards except the two
    /// plain jokers, without looking at melds. It returns −1 when the hand is empty or holds only
    /// plain jokers.
    /// </summary>
    static int SelectButaw(GameState gameState, int playerTurn)
    {
        var butawIdx = -1;
        var butaws = gameState.GetCardIndecesByPlayer(playerTurn, true);
        butaws.Remove((int)GameState.JokerIds.PLAIN1);
        butaws.Remove((int)GameState.JokerIds.PLAIN2);
        butawIdx = SelectHighestButaw(butaws);
        return butawIdx;
    }

    /// <summary>
    /// Returns −1 when the first DetachGroups call leaves no cards or those cards have zero butaw
    /// value. Otherwise the candidates are the list from the DetachGroups call with false, minus
    /// plain jokers, plus any pair cards that SplitDuosToButaws releases. SelectSegregatedButaw
    /// then picks among them.
    /// </summary>
    static int SmartSelectButaw(GameState gameState, int playerTurn)
    {
        var butawIdx = -1;
        var chowPlayer = gameState.GetChowPlayer(playerTurn);
        var groupedIndeces = CardLogic.DetachGroups(gameState.GetGroupedIndecesFromArea(playerTurn, true), 71, true, false);
        if (groupedIndeces.Count > 0)
        {
            var mergableIndeces = CardLogic.DetachGroups(CardLogic.DetachGroups(groupedIndeces, 70, true, false), 71, true, true);
            var lessSortedIndeces = CardLogic.DetachGroups(groupedIndeces, 71, false, true);
            var deckIds = gameState.GetPileIndeces((int)GameState.CardAreas.DECK);
            if (CardLogic.CountButawValue(groupedIndeces, true) != 0)
            {
                lessSortedIndeces.Remove((int)GameState.JokerIds.PLAIN1);
                lessSortedIndeces.Remove((int)GameState.JokerIds.PLAIN2);
                // The jokers are removed before the emptiness test in the argument is evaluated,
                // so a list that held only plain jokers forces every pair to split. The chow
                // player's grouped cards count as places a pair could still be completed from.
                lessSortedIndeces.AddRange(SplitDuosToButaws(mergableIndeces, lessSortedIndeces.Count > 0 ? false : true, deckIds, gameState.GetGroupedIndecesFromArea(chowPlayer, true)));

                // Whether the dump player is the hitter, and whether 9 or fewer deck cards remain,
                // steer which rank bucket the discard comes from.
                var isDumpPlayerHitter = gameState.GetDumpPlayer(playerTurn) == gameState.HitterId;
                butawIdx = SelectSegregatedButaw(lessSortedIndeces, isDumpPlayerHitter, deckIds.Count <= 9);
            }
        }
        return butawIdx;
    }

    /// <summary>
    /// Reads duoIndeces as consecutive pairs, so the list needs an even count. With
    /// PerformSmartAI(AI_MEDIUM)'s 1 in 3 chance, each pair that IsUpgradableToMeld rejects is
    /// released for discard. If nothing was released, because the roll failed or every pair can
    /// still grow, and forceSplit is set, every pair card is released.
    /// </summary>
    static List<int> SplitDuosToButaws(List<int> duoIndeces, bool forceSplit, List<int> deckIndeces, List<int> opponentGroupedIndeces)
    {
        var isPerfom = false;
        var unsortedButaws = new List<int>();
        if (duoIndeces.Count > 0)
        {
            isPerfom = PerformSmartAI(AI_MEDIUM);
            if (isPerfom)
            {
                var d = duoIndeces.Count;
                int duoIndex1;
                int duoIndex2;
                for (int i = 0; i < d; i += 2)
                {
                    duoIndex1 = duoIndeces[i];
                    duoIndex2 = duoIndeces[i + 1];

                    if (!IsUpgradableToMeld(duoIndex1, duoIndex2, deckIndeces, opponentGroupedIndeces))
                    {
                        unsortedButaws.Add(duoIndex1);
                        unsortedButaws.Add(duoIndex2);
                    }
                }
            }

            // Force Duo Split - Typically on first dump (FND) scenario
            if (unsortedButaws.Count == 0 && forceSplit)
            {
                foreach (var i in duoIndeces)
                {
                    unsortedButaws.Add(i);
                }
            }
        }
        return unsortedButaws;
    }

    /// <summary>
    /// True when a card that would turn the pair into a meld is still in the deck or among the
    /// opponent's grouped cards. A same-rank pair looks for the other suits of its rank. A mixed
    /// pair looks one index below duoIdx1 and one above duoIdx2, so duoIdx1 is expected to be the
    /// lower card. It skips the low side at rank 1 and the high side at rank 13.
    /// </summary>
    static bool IsUpgradableToMeld(int duoIdx1, int duoIdx2, List<int> deckIndeces, List<int> enemyGroupedIndeces)
    {
        bool isUpgradable = false;
        // Ranks come from the index plus one, the same offset SelectSegregatedButaw uses.
        List<int> ranks = new List<int> { CardLogic.GetRankFromValue(duoIdx1 + 1), CardLogic.GetRankFromValue(duoIdx2 + 1) };
   
        List<int> upgradableIndeces = new List<int>();
        int upgradeIdx = 0;
        if (ranks[0] == ranks[1])
        {
            for (int i=0;i<=3;i++)
            {
                // Loops over suits 0 to 3 and leaves out the two cards already held, so a
                // same-rank pair ends with two candidates.
                upgradeIdx = CardLogic.GetIndexFromRankAndSuit(ranks[0], i);
                if (upgradeIdx != duoIdx1 && upgradeIdx != duoIdx2)
                {
                    upgradableIndeces.Add(upgradeIdx);
                }
            }
        }
        else
        {
            ranks.Sort();
            if (ranks[0] != 1)
            {
                upgradableIndeces.Add(duoIdx1 - 1);
            }
            if (ranks[1] != 13)
            {
                upgradableIndeces.Add(duoIdx2 + 1);
            }
        }

        foreach (int i in upgradableIndeces)
        {
            if (CardLogic.IndecesContainsIndex(i, deckIndeces) || 
                CardLogic.IndecesContainsIndex(i, enemyGroupedIndeces))
            {
                isUpgradable = true;
                break;
            }
        }

        return isUpgradable;
    }

    /// <summary>
    /// Returns the last element after ValueSort, or −1 for an empty list.
    /// </summary>
    static int SelectHighestButaw(List<int> butawIndeces)
    {
        var butawIdx = -1;
        if (butawIndeces.Count > 0)
        {
            butawIndeces = CardLogic.ValueSort(butawIndeces, 52);
            butawIdx = butawIndeces[butawIndeces.Count - 1];
        }
        return butawIdx;
    }

    /// <summary>
    /// Splits candidates by rank into high (10 and up), middle (5 to 9) and low (below 5). A high
    /// card is picked at random, unless the dump player is the hitter, the deck is not almost empty
    /// and a middle card exists. The middle bucket is then used: highest first, or at random when
    /// the dump player is the hitter and the deck is not almost empty. Low cards go highest first,
    /// and the last fallback runs only on an empty list, returning −1. Example: ranks 12, 7 and 3
    /// with the dump player as hitter and 20 deck cards give 7.
    /// </summary>
    static int SelectSegregatedButaw(List<int> butawIndeces, bool isDumpPlayerHitter, bool isDeckAlmostEmpty)
    {
        var segregatedDeck1 = new List<int>();
        var segregatedDeck2 = new List<int>();
        var segregatedDeck3 = new List<int>();

        var butawIdx = -1;
        foreach (var i in butawIndeces)
        {
            var rank = CardLogic.GetRankFromValue(i + 1);
            if (rank >= FIGHT_THV_THRESHOLD)
            {
                segregatedDeck1.Add(i);
            }
            else if (rank >= FIGHT_LOW_THV_THRESHOLD)
            {
                segregatedDeck2.Add(i);
            }
            else
            {
                segregatedDeck3.Add(i);
            }
        }

        if (segregatedDeck1.Count > 0)
        {
            if (!isDumpPlayerHitter || isDeckAlmostEmpty || segregatedDeck2.Count == 0)
            {
                butawIdx = CollectionUtils.GetRandomElement(segregatedDeck1.ToArray());
            }
        }

        if (segregatedDeck2.Count > 0 && butawIdx == -1)
        {
            if (isDeckAlmostEmpty || !isDumpPlayerHitter)
            {
                butawIdx = SelectHighestButaw(segregatedDeck2);
            }
            else
            {
                butawIdx = CollectionUtils.GetRandomElement(segregatedDeck2.ToArray());
            }
        }

        if (segregatedDeck3.Count > 0 && butawIdx == -1)
        {
            butawIdx = SelectHighestButaw(segregatedDeck3);
        }

        if (butawIdx == -1)
        {
            butawIdx = SelectHighestButaw(butawIndeces);
        }

        return butawIdx;
    }

    /// <summary>
    /// A random roll whose odds rise with the level: INSANE always true, HIGH 1 in 2, MEDIUM 1 in 3
    /// and LOW 1 in 4.
    /// </summary>
    static bool PerformSmartAI(int level = AI_MEDIUM)
    {
        int IMPROBABLE_NUMBER = 1;
        switch (level)
        {
            case AI_INSANE:
                IMPROBABLE_NUMBER = 2;
                break;
            case AI_HIGH:
                IMPROBABLE_NUMBER = 3;
                break;
            case AI_MEDIUM:
                IMPROBABLE_NUMBER = 4;
                break;
            case AI_LOW:
                IMPROBABLE_NUMBER = 5;
                break;
        }

        return UnityEngine.Random.Range(1, IMPROBABLE_NUMBER) == 1;
    }

    /// <summary>
    /// Records each seat's end-of-round status and grouping in id order. The end-game rules apply
    /// unless the round ended in a fight, in which case the challenge rules apply.
    /// </summary>
    public static void AssessPlayersForEndGame(GameState gameState)
    {
        var instigator = gameState.Status;
        if (instigator != GameState.GameStatus.FIGHT)
        {
            AssessPlayerForEndGame((int)GameState.PlayerIds.PLAYER_1, gameState);
            AssessPlayerForEndGame((int)GameState.PlayerIds.PLAYER_2, gameState);
            AssessPlayerForEndGame((int)GameState.PlayerIds.PLAYER_3, gameState);
        }
        else
        {
            AssessPlayerForChallenge((int)GameState.PlayerIds.PLAYER_1, gameState);
            AssessPlayerForChallenge((int)GameState.PlayerIds.PLAYER_2, gameState);
            AssessPlayerForChallenge((int)GameState.PlayerIds.PLAYER_3, gameState);
        }
    }

    /// <summary>
    /// The seat on turn starts with the game status as its result, and every other seat with ENDED.
    /// A seat with no dropped meld becomes BURNED unless the best grouping, or a grouping made for
    /// secrets, finds a secret, and in the second case the secret grouping is kept. The seat on
    /// turn has a status recorded only when the deck ran out, but every seat's grouping is saved.
    /// </summary>
    static void AssessPlayerForEndGame(int player, GameState gameState)
    {
        GameState.GameStatus endGameState = player == gameState.PlayerTurn ? gameState.Status : GameState.GameStatus.ENDED;
        var playerCardIndeces = gameState.GetCardIndecesByPlayer(player, true);
        var groupedCardIndeces = CardLogic.GroupCards(playerCardIndeces, CardLogic.GroupMethods.BEST);
        if (player != gameState.PlayerTurn || gameState.Status == GameState.GameStatus.DECK_EMPTY)
        {
            var dropMeldCount = gameState.GetDroppedMeldCount(player);
            if (dropMeldCount == 0)
            {
                var secretsCount = CardLogic.CountSecrets(groupedCardIndeces);
                if (secretsCount == 0)
                {
                    var secretedCardIndeces = CardLogic.GroupCards(playerCardIndeces, CardLogic.GroupMethods.SECRETS);
                    var segregatedSecretsCount = CardLogic.CountSecrets(secretedCardIndeces);
                    if (segregatedSecretsCount == 0)
                    {
                        endGameState = GameState.GameStatus.BURNED;
                    }
                    else
                    {
                        groupedCardIndeces = secretedCardIndeces;
                    }
                }
            }
            gameState.SetPlayerEndGame(player, endGameState);
        }
        gameState.UpdateCardGrouping(groupedCardIndeces);
    }

    /// <summary>
    /// The seat on turn only has its best grouping saved. Any other seat starts as FOLDED and
    /// becomes a challenger if it has a dropped meld or the mode is ANYONE. Otherwise it needs a
    /// secret: with one it challenges only in SECRETS mode, and with none it is BURNED.
    /// </summary>
    static void AssessPlayerForChallenge(int player, GameState gameState)
    {
        GameState.GameStatus endGameState = GameState.GameStatus.ENDED;
        var playerCardIndeces = gameState.GetCardIndecesByPlayer(player, true, false);
        var groupedCardIndeces = CardLogic.GroupCards(playerCardIndeces, CardLogic.GroupMethods.BEST);

        if (player == gameState.PlayerTurn)
        {
            gameState.UpdateCardGrouping(groupedCardIndeces);
        }
        else
        {
            GameSettings gameSetting = gameState.GameSetting;
            var challenge = gameSetting.ChallengeMode;

            endGameState = GameState.GameStatus.FOLDED;
            var dropMeldCount = gameState.GetDroppedMeldCount(player);
            var isChallenger = false;
            if (dropMeldCount > 0 || challenge == GameSettings.ChallengeModes.ANYONE)
            {
                isChallenger = true;
            }
            else
            {
                var testGroupedMelds = groupedCardIndeces;
                var secretsCount = CardLogic.CountSecrets(groupedCardIndeces);
                if (secretsCount == 0)
                {
                    testGroupedMelds = CardLogic.GroupCards(playerCardIndeces, CardLogic.GroupMethods.SECRETS);
                    secretsCount = CardLogic.CountSecrets(testGroupedMelds);
                }

                if (secretsCount > 0)
                {
                    groupedCardIndeces = testGroupedMelds;
                    if (challenge == GameSettings.ChallengeModes.SECRETS)
                    {
                        isChallenger = true;
                    }
                    else
                    {
                        endGameState = GameState.GameStatus.FOLDED;
                    }
                }
                else
                {
                    endGameState = GameState.GameStatus.BURNED;
                }
            }

            if (isChallenger)
            {
                // Player 1 and multiplayer seats keep the status already held on their player
                // state instead of having one chosen here.
                if (player == (int)GameState.PlayerIds.PLAYER_1 || gameSetting.IsMultiplayerGame())
                {
                    endGameState = gameState.GetPlayerState(player).EndGameState.Status;
                }
                else
                {
                    // A computer seat draws a threshold of 10 or 15 at even odds and tests it
                    // against the fighting player's value with IsHandsValueWithinThreshold.
                    // Example: with a threshold of 15 and an own value of 14 it challenges
                    // whatever the fighter holds. In versus games a reserved seat always folds.
                    int threshold = UnityEngine.Random.Range(1, 3) == 2 ? GameLogic.FIGHT_THV_THRESHOLD : 15;
                    
                    var handsValue = CardLogic.CountButawValue(groupedCardIndeces, true);
                    var p1HandsValue = CardLogic.CountButawValue(gameState.GetGroupedIndecesFromArea(gameState.GetFightingPlayer(), true), true);
                    if (IsHandsValueWithinThreshold(threshold, handsValue, p1HandsValue))
                    {
                        endGameState = GameState.GameStatus.CHALLENGED;
                    }
                    else
                    {
                        endGameState = GameState.GameStatus.FOLDED;
                    }

                    if (gameSetting.IsVersusGame() && gameState.GetPlayerState(player).IsReserved)
                    {
                        endGameState = GameState.GameStatus.FOLDED;
                    }
                }
            }
            gameState.SetPlayerEndGame(player, endGameState);
        }
        gameState.UpdateCardGrouping(groupedCardIndeces);
    }

    /// <summary>
    /// True when the hand value is at or under the threshold. It is also true when the opponent's
    /// value exceeds one of the edges 15, 25 and so on up to 135 and the hand value is below that
    /// edge plus 10. In effect the limit is ten above the highest edge the opponent passes.
    /// Example: an opponent at 30 passes 25, so any hand under 35 qualifies; an opponent at 15
    /// passes no edge, leaving only the threshold.
    /// </summary>
    static bool IsHandsValueWithinThreshold(int countThreshold, int handsValue, int opponentHandsValue)
    {
        bool isHandsValueWithinThreshold = false;
        if ((handsValue <= countThreshold)                                                                                                                          ||
            (opponentHandsValue > 15 && handsValue < 25)                                                                                                            ||
            (opponentHandsValue > 25 && handsValue < 35)                                                                                                            ||
            (opponentHandsValue > 35 && handsValue < 45)                                                                                                            ||
            (opponentHandsValue > 45 && handsValue < 55)                                                                                                            ||
            (opponentHandsValue > 55 && handsValue < 65)                                                                                                            ||
            (opponentHandsValue > 65 && handsValue < 75)                                                                                                            ||
            (opponentHandsValue > 75 && handsValue < 85)                                                                                                            ||
            (opponentHandsValue > 85 && handsValue < 95)                                                                                                            ||
            (opponentHandsValue > 95 && handsValue < 105)                                                                                                           ||
            (opponentHandsValue > 105 && handsValue < 115)                                                                                                          ||
            (opponentHandsValue > 115 && handsValue < 125)                                                                                                          ||
            (opponentHandsValue > 125 && handsValue < 135)                                                                                                          ||
            (opponentHandsValue > 135 && handsValue < 145))
        {
            isHandsValueWithinThreshold = true;
        }

        return isHandsValueWithinThreshold;
    }

    public static void ValidateWinner(GameState gameState)
    {
        var instigator = gameState.Status;

        // The hands values stored from these groupings are what GetEffectiveCount ranks and what
        // TrySecretScheme compares against.
        var p1Melds = CardLogic.MemberSort(gameState.GetCardIndecesByPlayer((int)GameState.PlayerIds.PLAYER_1, true, true), true);
        var p2Melds = CardLogic.MemberSort(gameState.GetCardIndecesByPlayer((int)GameState.PlayerIds.PLAYER_2, true, true), true);
        var p3Melds = CardLogic.MemberSort(gameState.GetCardIndecesByPlayer((int)GameState.PlayerIds.PLAYER_3, true, true), true);

        gameState.P1State.EndGameState.HandsValue = CardLogic.CountButawValue(p1Melds, true);
        gameState.P2State.EndGameState.HandsValue = CardLogic.CountButawValue(p2Melds, true);
        gameState.P3State.EndGameState.HandsValue = CardLogic.CountButawValue(p3Melds, true);

        switch (instigator)
        {
            case GameState.GameStatus.TONGITS:
            case GameState.GameStatus.BISAKLAT:
                // Tongits and Bisaklat go to the first of P1 and P2 that is in Tongits state, and
                // otherwise to P3 without checking it.
                if (gameState.P1State.IsTongitsState())
                {
                    gameState.WinnerId = (int)GameState.PlayerIds.PLAYER_1;
                }
                else if (gameState.P2State.IsTongitsState())
                {
                    gameState.WinnerId = (int)GameState.PlayerIds.PLAYER_2;
                }
                else
                {
                    gameState.WinnerId = (int)GameState.PlayerIds.PLAYER_3;
                }
                break;

            default:
                // Seats are visited from the one on turn onward, and the visit position 1, 2, 3 is
                // passed as the tie-break digit. A seat replaces the current winner only when its
                // count is strictly lower and below 888, which leaves out burned and folded seats.
                // If every seat is at 888 or more, WinnerId stays as it was.
                var winnerId = gameState.PlayerTurn;
                var effectiveCountMax = 888;
                var effectiveCount = 0;

                for (var i = (int)GameState.PlayerIds.PLAYER_1; i <= 3; i++)
                {
                    switch (winnerId)
                    {
                        case (int)GameState.PlayerIds.PLAYER_1:
                            effectiveCount = GetEffectiveCount(instigator, gameState.P1State.EndGameState.Status, gameState.P1State.EndGameState.HandsValue, i);
                            break;
                        case (int)GameState.PlayerIds.PLAYER_2:
                            effectiveCount = GetEffectiveCount(instigator, gameState.P2State.EndGameState.Status, gameState.P2State.EndGameState.HandsValue, i);
                            break;
                        case (int)GameState.PlayerIds.PLAYER_3:
                            effectiveCount = GetEffectiveCount(instigator, gameState.P3State.EndGameState.Status, gameState.P3State.EndGameState.HandsValue, i);
                            break;
                    }

                    if (effectiveCount < effectiveCountMax)
                    {
                        effectiveCountMax = effectiveCount;
                        gameState.WinnerId = winnerId;
                    }
                    winnerId = gameState.GetNextPlayer(winnerId);
                }

                switch (gameState.WinnerId)
                {
                    case (int)GameState.PlayerIds.PLAYER_1:
                        TrySecretScheme((int)GameState.PlayerIds.PLAYER_1, gameState, CardLogic.CountSecrets(p1Melds));
                        break;
                    case (int)GameState.PlayerIds.PLAYER_2:
                        TrySecretScheme((int)GameState.PlayerIds.PLAYER_2, gameState, CardLogic.CountSecrets(p2Melds));
                        break;
                    case (int)GameState.PlayerIds.PLAYER_3:
                        TrySecretScheme((int)GameState.PlayerIds.PLAYER_3, gameState, CardLogic.CountSecrets(p3Melds));
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Appends one digit to the hands value, which equals the value times ten plus the digit. The
    /// digit is the visit position, or 4 minus it after a fight, so ties go to the seat on turn
    /// normally and to the last seat visited after a fight. Example: value 12 at position 1 gives
    /// 121, or 123 after a fight. Burned and folded seats get 888.
    /// </summary>
    static int GetEffectiveCount(GameState.GameStatus endGameStatus, GameState.GameStatus playerEndGameState, int handsValue, int endGameRank)
    {
        var effectiveCount = 888;
        if (playerEndGameState != GameState.GameStatus.BURNED && playerEndGameState != GameState.GameStatus.FOLDED)
        {
            var effectiveCountSTr = handsValue.ToString();
            effectiveCountSTr += endGameStatus == GameState.GameStatus.FIGHT ? (4 - endGameRank).ToString() : endGameRank.ToString();
            effectiveCount = Convert.ToInt32(effectiveCountSTr);
        }
        return effectiveCount;
    }

    /// <summary>
    /// Lets a winner with no secret in its current grouping switch to a grouping made for secrets,
    /// which lowers its recorded hands value. It is allowed on an empty deck, with a standard deck,
    /// or when both other seats are disqualified from fighting. The new grouping must also find a
    /// secret and beat the other seats' values, with a disqualified seat counting as 888.
    /// </summary>
    static void TrySecretScheme(int player, GameState gameState, int secrets)
    {
        var isSecretable = false;
        if (gameState.Status == GameState.GameStatus.DECK_EMPTY)
        {
            isSecretable = true;
        }
        else if (gameState.GameSetting.IsStandardDeck())
        {
            isSecretable = true;
        }
        else if ((player == (int)GameState.PlayerIds.PLAYER_1 && gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_2) &&
                gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_3)) ||
                (player == (int)GameState.PlayerIds.PLAYER_2 && gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_1) &&
                gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_3)) ||
                (player == (int)GameState.PlayerIds.PLAYER_3 && gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_1) &&
                gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_2)))
        {
            isSecretable = true;
        }

        if (secrets == 0 && isSecretable)
        {
            var secretedCardIndeces = CardLogic.GroupCards(gameState.GetCardIndecesByPlayer(player, true), CardLogic.GroupMethods.SECRETS);
            if (CardLogic.CountSecrets(secretedCardIndeces) > 0)
            {
                var butawValue = CardLogic.CountButawValue(secretedCardIndeces, true);
                var endGameState = GameState.GameStatus.NONE;
                var p2HandsValue = 0;
                var p3HandsValue = 0;
                switch (player)
                {
                    case (int)GameState.PlayerIds.PLAYER_1:
                        endGameState = gameState.P1State.EndGameState.Status;
                        // p2HandsValue and p3HandsValue hold the two other seats in id order,
                        // whatever the winner's id is.
                        p2HandsValue = gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_2) ? 888 : gameState.P2State.EndGameState.HandsValue;
                        p3HandsValue = gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_3) ? 888 : gameState.P3State.EndGameState.HandsValue;
                        break;
                    case (int)GameState.PlayerIds.PLAYER_2:
                        endGameState = gameState.P2State.EndGameState.Status;
                        p2HandsValue = gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_1) ? 888 : gameState.P1State.EndGameState.HandsValue;
                        p3HandsValue = gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_3) ? 888 : gameState.P3State.EndGameState.HandsValue;
                        break;
                    case (int)GameState.PlayerIds.PLAYER_3:
                        endGameState = gameState.P3State.EndGameState.Status;
                        p2HandsValue = gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_1) ? 888 : gameState.P1State.EndGameState.HandsValue;
                        p3HandsValue = gameState.IsPlayerDisqualifiedFromFight((int)GameState.PlayerIds.PLAYER_2) ? 888 : gameState.P2State.EndGameState.HandsValue;
                        break;
                }

                // isFNDESecretable allows a tie with either other seat, while isRDSecretable needs
                // to be strictly below both. A winner whose status is FIGHT needs the strict form
                // unless the deck ran out. Example: a secret value of 8 against 8 and 12 passes
                // only the first.
                bool isFNDESecretable = (butawValue <= p2HandsValue && !(butawValue > p3HandsValue));
                bool isRDSecretable = (butawValue < p2HandsValue && butawValue < p3HandsValue);
                if ((endGameState != GameState.GameStatus.FIGHT && isFNDESecretable) || (endGameState == GameState.GameStatus.FIGHT && isRDSecretable)
                    || (gameState.Status == GameState.GameStatus.DECK_EMPTY && isFNDESecretable))
                {
                    switch (player)
                    {
                        case (int)GameState.PlayerIds.PLAYER_1:
                            gameState.P1State.EndGameState.HandsValue = butawValue;
                            break;
                        case (int)GameState.PlayerIds.PLAYER_2:
                            gameState.P2State.EndGameState.HandsValue = butawValue;
                            break;
                        case (int)GameState.PlayerIds.PLAYER_3:
                            gameState.P3State.EndGameState.HandsValue = butawValue;
                            break;
                    }
                    gameState.UpdateCardGrouping(secretedCardIndeces);
                }
            }
        }
    }

    /// <summary>
    /// Settles the round between the winner and each loser in turn, passing the other loser along
    /// as well. Both calls add to the same winner result, so the winner's totals are sums over the
    /// two losers. The winner's secrets, bonus cards and hands value are computed once and shared.
    /// </summary>
    public static void CalculatePayout(GameState gameState)
    {
        ValidateHitter(gameState);
        var winnerId = gameState.WinnerId;
        var groupedIndeces = CardLogic.MemberSort(gameState.GetCardIndecesByPlayer(winnerId, true, true), true);
        var encodedDroppedMelds = gameState.GetCardIndecesByPlayer(winnerId, false, true);
        var winnerSecrets = CardLogic.CountSecrets(groupedIndeces);
        var winnerBonusCards = CountBonusCards(groupedIndeces, encodedDroppedMelds, gameState);
        var winnerHandsValue = gameState.GetPlayerEndResult(winnerId).HandsValue;
        switch (winnerId)
        {
            case (int)GameState.PlayerIds.PLAYER_1:
                CalculatePlayerPayout(gameState, (int)GameState.PlayerIds.PLAYER_2, (int)GameState.PlayerIds.PLAYER_3, winnerId, winnerSecrets, winnerBonusCards, winnerHandsValue);
                CalculatePlayerPayout(gameState, (int)GameState.PlayerIds.PLAYER_3, (int)GameState.PlayerIds.PLAYER_2, winnerId, winnerSecrets, winnerBonusCards, winnerHandsValue);
                break;
            case (int)GameState.PlayerIds.PLAYER_2:
                CalculatePlayerPayout(gameState, (int)GameState.PlayerIds.PLAYER_1, (int)GameState.PlayerIds.PLAYER_3, winnerId, winnerSecrets, winnerBonusCards, winnerHandsValue);
                CalculatePlayerPayout(gameState, (int)GameState.PlayerIds.PLAYER_3, (int)GameState.PlayerIds.PLAYER_1, winnerId, winnerSecrets, winnerBonusCards, winnerHandsValue);
                break;
            case (int)GameState.PlayerIds.PLAYER_3:
                CalculatePlayerPayout(gameState, (int)GameState.PlayerIds.PLAYER_1, (int)GameState.PlayerIds.PLAYER_2, winnerId, winnerSecrets, winnerBonusCards, winnerHandsValue);
                CalculatePlayerPayout(gameState, (int)GameState.PlayerIds.PLAYER_2, (int)GameState.PlayerIds.PLAYER_1, winnerId, winnerSecrets, winnerBonusCards, winnerHandsValue);
                break;
        }
    }

    /// <summary>
    /// Marks two hits when the winner is also the hitter or the round ended in Bisaklat. In that
    /// case it also marks a grand slam when the winner is the slammer. Neither flag is cleared
    /// here.
    /// </summary>
    static void ValidateHitter(GameState gameState)
    {
        var winnerId = gameState.WinnerId;
        if (gameState.HitterId == winnerId || gameState.Status == GameState.GameStatus.BISAKLAT)
        {
            gameState.IsTwoHits = true;
            if (gameState.SlammerId == winnerId)
            {
                gameState.IsGrandSlam = true;
            }
        }
    }

    /// <summary>
    /// Counts bonus-rank cards in the winner's grouped hand, and adds those in its dropped melds
    /// only when the setting pays for them.
    /// </summary>
    static int CountBonusCards(List<int> groupedIndeces, List<int> encodedDroppedMelds, GameState gameState)
    {
        var bonusCard = gameState.GameSetting.BonusCard;
        int bonusCards = CountBonusCards(groupedIndeces, bonusCard);
        if (gameState.GameSetting.PayDroppedBonusCards)
        {
            bonusCards += CountBonusCards(encodedDroppedMelds, bonusCard);
        }
        return bonusCards;
    }

    /// <summary>
    /// Counts entries of rank 1 under the ACES setting or rank 13 under KINGS; any other setting
    /// gives 0.
    /// </summary>
    static int CountBonusCards(List<int> groupedIndeces, GameSettings.BonusCards bonusCard)
    {
        var bonusCards = 0;
        foreach (var gi in groupedIndeces)
        {
            var turnOverRank = CardLogic.GetRankFromEncodedIndex(gi);
            if ((turnOverRank == 1 && bonusCard == GameSettings.BonusCards.ACES) || (turnOverRank == 13 && bonusCard == GameSettings.BonusCards.KINGS))
            {
                bonusCards++;
            }
        }
        return bonusCards;
    }

    /// <summary>
    /// Moves units from one loser to the winner. Most loser fields are set by plain assignment, so
    /// they hold this loser's amount, while the winner fields add up across both calls. A Tongits
    /// ending takes precedence over fight and challenge, and burning, bonus and secrets add on top.
    /// Example: winner at 7 and a fighting loser at 23 with a non-standard deck give the winner 2
    /// fight units plus 16 delta units from that loser.
    /// </summary>
    static void CalculatePlayerPayout(GameState gameState, int loserId, int otherLoserId, int winnerId, int winnerSecrets, int winnerBonusCards, int winnerHandsValue)
    {
        GameSettings gameSetting = gameState.GameSetting;
        GameState.GameStatus endGameState = gameState.GetEndGame(loserId);
        EndResult result = gameState.GetPlayerEndResult(loserId);
        EndResult otherResult = gameState.GetPlayerEndResult(otherLoserId);
        EndResult winnerResult = gameState.GetPlayerEndResult(winnerId);
        var encodedUnsortedMelds = CardLogic.MemberSort(gameState.GetCardIndecesByPlayer(loserId, true, true), true);
        var loserSecrets = CardLogic.CountSecrets(encodedUnsortedMelds);

        winnerResult.NormalPayoutUnits++;
        winnerResult.NormalScore++;
        result.NormalPayoutUnits = -1;
        if (gameSetting.IsMultiplayerGame())
        {
            result.NormalScore = 1;
        }

        if (gameState.IsEndGameTongits())
        {
            winnerResult.TongitsPayoutUnits++;
            winnerResult.TongitsScore++;
            result.TongitsPayoutUnits = -1;
        }
        else if (endGameState == GameState.GameStatus.CHALLENGED || endGameState == GameState.GameStatus.FIGHT)
        {
            winnerResult.FightPayoutUnits += 2;
            winnerResult.FightScore += 2;
            result.FightPayoutUnits = -2;
            if (!gameSetting.IsStandardDeck())
            {
                var deltaPayoutUnits = Mathf.Abs(result.HandsValue - winnerHandsValue);
                winnerResult.DeltaPayoutUnits += deltaPayoutUnits;
                winnerResult.DeltaScore += deltaPayoutUnits;
                result.DeltaPayoutUnits = -deltaPayoutUnits;
            }
        }

        if (endGameState == GameState.GameStatus.BURNED)
        {
            winnerResult.BurnedPayoutUnits++;
            winnerResult.BurnedScore++;
            result.BurnedPayoutUnits = -1;
        }

        if (winnerBonusCards > 0)
        {
            winnerResult.BonusPayoutUnits += winnerBonusCards;
            winnerResult.BonusScore += winnerBonusCards;
            result.BonusPayoutUnits = -winnerBonusCards;
        }

        if (winnerSecrets > 0)
        {
            winnerResult.SecretsPayoutUnits += winnerSecrets;
            winnerResult.SecretsScore += winnerSecrets;
            result.SecretsPayoutUnits -= winnerSecrets;
        }

        // A loser's own secrets earn it twice their count, paid one each by the winner and the
        // other loser. These fields use += and -=, so a loser's total also carries what the other
        // call charged it. Example: winner P1 with P3 holding one secret; settling P3 gives P3 +2,
        // and P1 and P2 −1 each.
        if (loserSecrets > 0)
        {
            result.SecretsPayoutUnits += loserSecrets * 2;
            if (gameSetting.IsMultiplayerGame())
            {
                result.SecretsScore += loserSecrets * 2;
            }
            winnerResult.SecretsPayoutUnits -= loserSecrets;
            otherResult.SecretsPayoutUnits -= loserSecrets;
        }

        if (gameSetting.IsPracticeGame())
        {
            winnerResult.ClearScores();
        }
    }
}
