using System.Collections.Generic;
using UnityEngine;
using JalraNix;

/// <summary>
/// The offline game server: seats the practice table, deals, keeps the GameState and referees the end of a round.
/// The AI's turns stay GameLogic.PlayAI's; GameScreen executes the actions returned here.
/// </summary>
public class LocalServer : MonoSingletonBase<LocalServer>
{
    #region Constants

    private const string PRACTICE_TABLE_NAME = "Practice Table";
    private const int HAND_SIZE = 12;
    private const int DEALER_HAND_SIZE = 13;

    #endregion

    #region Inspector Variables

    // One multiplier per chest, read with the bonus status (1-based) as the chest number
    [SerializeField] private byte[] _MegaBonusMultipliers = new byte[] { 2, 3, 2, 4, 2, 3, 5, 2, 3, 4, 2, 10 };

    // One multiplier per slice of the hitter spin wheels, read with the bonus status (1-based) as the slice number
    [SerializeField] private byte[] _NormalHitterSpinMultipliers = new byte[] { 1, 2, 1, 3, 1, 2, 1, 5, 1, 2, 1, 10 };
    [SerializeField] private byte[] _SpecialHitterSpinMultipliers = new byte[] { 2, 3, 2, 5, 2, 3, 2, 10, 2, 3, 2, 20 };

    // P1's hand when AppFramework's override-cards setting is on (three melds and a pair: a pick and a dump from Tongits)
    [SerializeField] private byte[] _OverrideHand = new byte[] { 0, 1, 2, 16, 29, 42, 47, 48, 49, 12, 25, 37 };

    #endregion

    #region Class Variables

    private UserDataManager _userDataManager;
    private GameDataManager _gameDataManager;

    // the table whose cards OverrideCards has already dealt for its next round
    private GameState _overriddenGameState;

    #endregion

    #region MonoSingletonBase Implementations

    protected override void InitSingleton()
    {
        _overriddenGameState = null;
    }

    public override void LinkExternalManagers()
    {
        if (_userDataManager == null)
        {
            _userDataManager = UserDataManager.Instance;
        }

        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }
    }

    #endregion

    #region Local Game

    /// <summary>
    /// A practice table: P1 with the user's profile and chips (the offline profile when offline) and two computer
    /// opponents from GameDataManager, seated and ready, with the settings' bet and rules.
    /// </summary>
    public GameState CreateLocalGame(GameSettings gameSettings)
    {
        LinkExternalManagers();

        GameState gameState = new GameState();
        if (gameSettings != null)
        {
            gameState.GameSetting = JsonUtility.FromJson<GameSettings>(JsonUtility.ToJson(gameSettings));
        }
        else
        {
            gameState.GameSetting.GameMode = GameSettings.GameModes.OFFLINE;
        }

        UserProfile userProfile = _userDataManager.GetUserProfile();
        PlayerState p1State = gameState.P1State;
        p1State.AcctId = userProfile.AcctId;
        p1State.Name = userProfile.FirstName;
        p1State.CountryCode = userProfile.ConnectionType;
        p1State.Chips = userProfile.GetUserStats().GameUnits;
        SeatPlayer(p1State, ConsCtx.P1, false);

        List<GameOpponent> opponents = _gameDataManager.GameOpponents.GetDataList();
        GameOpponent opponent2 = opponents[UnityEngine.Random.Range(0, opponents.Count)];
        opponents.Remove(opponent2);
        GameOpponent opponent3 = opponents[UnityEngine.Random.Range(0, opponents.Count)];
        // the computer players match P1's chips, and always cover the table so a short P1 is told so alone
        long opponentChips = System.Math.Max(p1State.Chips, gameState.GameSetting.BetAmount * 10L);
        SeatOpponent(gameState.P2State, ConsCtx.P2, opponent2, opponentChips);
        SeatOpponent(gameState.P3State, ConsCtx.P3, opponent3, opponentChips);

        gameState.TableName = PRACTICE_TABLE_NAME;
        gameState.Status = GameState.GameStatus.CREATED;
        gameState.CreatorId = ConsCtx.P1;
        gameState.PlayerTurn = ConsCtx.P1;
        gameState.RoundsPlayed = 1;

        TraceLog("CreateLocalGame: P2=" + opponent2.ShortName + " P3=" + opponent3.ShortName + " Bet=" + gameState.GameSetting.BetAmount);
        return gameState;
    }

    /// <summary>
    /// Deals a shuffled deck for the round (the dealer, whose turn it is, holds one card more; the rest is the deck) and
    /// returns what GameScreen executes: deduct bets, set cards, deal, start (the first turn goes to the dealer).
    /// Chips and pots move when GameScreen executes DEDUCT_BETS.
    /// </summary>
    public List<GameAction> StartLocalGame(GameState gameState)
    {
        gameState.ResetGame();
        gameState.PlayerTurn = GetDealer(gameState);
        if (gameState != _overriddenGameState)
        {
            DealCards(gameState, new List<int>());
        }
        _overriddenGameState = null;

        List<GameAction> gameActions = GameLogic.DeductBets(gameState);
        if (gameActions.Count > 0 && gameActions[0].Action == GameAction.GameActions.DEDUCT_BETS)
        {
            gameActions.Insert(1, new GameAction { Action = GameAction.GameActions.SET_CARDS });
        }

        TraceLog("StartLocalGame: Round=" + gameState.RoundsPlayed + " Dealer=P" + gameState.PlayerTurn + " Deck=" + gameState.GetPileIndeces((byte)GameState.CardAreas.DECK).Count);
        return gameActions;
    }

    /// <summary>
    /// Picks up a saved round where it stopped: its cards are set and laid out without dealing, and the play goes on
    /// from the saved turn. A saved table with no cards dealt starts its round.
    /// </summary>
    public List<GameAction> ResumeLocalGame(GameState gameState)
    {
        if (!HasDealtCards(gameState))
        {
            return StartLocalGame(gameState);
        }

        List<GameAction> gameActions = new List<GameAction>();
        gameActions.Add(new GameAction { Action = GameAction.GameActions.SET_CARDS });
        gameActions.Add(new GameAction { Action = GameAction.GameActions.DEAL_CARDS, DeckEnabled = false });
        gameActions.Add(new GameAction { Action = GameAction.GameActions.START });

        TraceLog("ResumeLocalGame: Round=" + gameState.RoundsPlayed + " Status=" + gameState.Status + " Turn=P" + gameState.PlayerTurn);
        return gameActions;
    }

    /// <summary>
    /// Readies the same table for its next round: the hitter becomes the last winner (after two hits the pot was paid
    /// and the hits start over), the winner deals, the round count goes up and the round state is cleared.
    /// </summary>
    public void ContinueLocalGame(GameState gameState)
    {
        int winnerId = gameState.WinnerId;
        if (gameState.IsTwoHits)
        {
            gameState.ResetTwoHits();
            if (gameState.GameSetting.ContinuousHits)
            {
                gameState.HitterId = winnerId;
            }
        }
        else
        {
            gameState.HitterId = winnerId;
        }

        if (IsValidPlayer(winnerId))
        {
            gameState.PlayerTurn = winnerId;
        }

        gameState.RoundsPlayed++;
        gameState.ResetGame();

        TraceLog("ContinueLocalGame: Round=" + gameState.RoundsPlayed + " Hitter=P" + gameState.HitterId + " Pot=" + gameState.HitterPot);
    }

    /// <summary>
    /// Referees the end of the round through GameLogic: each seat's end state, the winner and each seat's payout.
    /// The hitter's pot goes to a two-hits winner; the payouts reach the chips when GameScreen shows them.
    /// </summary>
    public void ProcessGameResult(GameState gameState)
    {
        GameLogic.AssessPlayersForEndGame(gameState);
        GameLogic.ValidateWinner(gameState);
        GameLogic.CalculatePayout(gameState);

        if (gameState.IsTwoHits && IsValidPlayer(gameState.WinnerId))
        {
            PlayerState winnerState = gameState.GetPlayerState(gameState.WinnerId);
            winnerState.Chips += gameState.HitterPot;
            winnerState.ChipsWon += gameState.HitterPot;
        }

        TraceLog("ProcessGameResult: " + gameState.Status + " Winner=P" + gameState.WinnerId + " TwoHits=" + gameState.IsTwoHits +
            " P1=" + gameState.GetPayoutForPlayer(ConsCtx.P1) + " P2=" + gameState.GetPayoutForPlayer(ConsCtx.P2) + " P3=" + gameState.GetPayoutForPlayer(ConsCtx.P3));
        gameState.Status = GameState.GameStatus.ENDED;
    }

    #endregion

    #region Fixed Deals

    /// <summary>
    /// AppFramework's override-cards setting (a testing aid): deals the next round with P1 holding the inspector's hand,
    /// the other cards shuffled; StartLocalGame keeps this deal.
    /// </summary>
    public void OverrideCards(GameState gameState)
    {
        gameState.PlayerTurn = GetDealer(gameState);
        List<int> presetCards = new List<int>();
        foreach (byte cardIdx in _OverrideHand)
        {
            presetCards.Add(cardIdx);
        }
        DealCards(gameState, presetCards);
        _overriddenGameState = gameState;

        TraceLog("OverrideCards: P1=" + string.Join(",", gameState.GetCardIndecesByPlayer(ConsCtx.P1)));
    }

    /// <summary>
    /// The fixed table for a step of GameScreen's tutorial: the cards each step asks P1 to group, sort, pick, dump,
    /// drop, sapaw or chow.
    /// </summary>
    public void OverrideCardsForTutorial(GameState gameState, int step)
    {
        CardLogic.Suits S = CardLogic.Suits.SPADE;
        CardLogic.Suits H = CardLogic.Suits.HEART;
        CardLogic.Suits C = CardLogic.Suits.CLUB;
        CardLogic.Suits D = CardLogic.Suits.DIAMOND;

        switch (step)
        {
            case 3: // group: three kings make a set (hand's value 0)
                SetTutorialCards(gameState,
                    new int[] { Card(13, S), Card(13, H), Card(13, C) },
                    null, null, null, -1);
                break;

            case 4: // more melds: a quadro and a straight flush leave the ace (1); ungrouped the hand counts 59
                SetTutorialCards(gameState,
                    new int[] { Card(7, S), Card(7, H), Card(7, C), Card(7, D), Card(10, H), Card(11, H), Card(12, H), Card(1, D) },
                    null, null, null, -1);
                break;

            case 10: // pick: no meld in hand yet, the deck's top nine makes a set; then dump any card
                SetTutorialCards(gameState,
                    new int[] { Card(2, H), Card(3, H), Card(6, C), Card(6, H), Card(8, S), Card(9, S), Card(9, H), Card(11, D), Card(12, C), Card(13, D), Card(4, S), Card(1, C) },
                    null, null, null, Card(9, D));
                break;

            case 12: // drop: the spade run is the one meld in hand
                SetTutorialCards(gameState,
                    new int[] { Card(8, S), Card(9, S), Card(10, S), Card(2, H), Card(3, H), Card(6, C), Card(6, H), Card(9, H), Card(11, D), Card(12, C), Card(13, D), Card(1, C) },
                    null, null,
                    new int[] { Card(13, C) }, -1);
                break;

            case 13: // sapaw: the seven of diamonds is the one card that lays off, on P2's dropped run
                SetTutorialCards(gameState,
                    new int[] { Card(7, D), Card(2, H), Card(3, H), Card(6, C), Card(6, H), Card(9, H), Card(12, C), Card(13, D), Card(1, C) },
                    new int[] { Card(8, S), Card(9, S), Card(10, S) },
                    new int[] { Card(4, D), Card(5, D), Card(6, D) },
                    new int[] { Card(13, C), Card(5, S) }, -1);
                break;

            case 14: // chow: the two queens in hand take the queen on top of the dump
                SetTutorialCards(gameState,
                    new int[] { Card(12, S), Card(12, H), Card(2, H), Card(3, H), Card(6, C), Card(6, H), Card(9, H), Card(1, C) },
                    new int[] { Card(8, S), Card(9, S), Card(10, S) },
                    new int[] { Card(4, D), Card(5, D), Card(6, D), Card(7, D) },
                    new int[] { Card(13, C), Card(5, S), Card(12, C) }, -1);
                break;

            default: // sort: a full hand with three melds among loose cards
                SetTutorialCards(gameState,
                    new int[] { Card(1, S), Card(2, S), Card(3, S), Card(5, H), Card(5, C), Card(5, D), Card(9, C), Card(10, C), Card(11, C), Card(4, H), Card(8, D), Card(12, S) },
                    null, null, null, -1);
                break;
        }

        TraceLog("OverrideCardsForTutorial: Step=" + step + " P1=" + string.Join(",", gameState.GetCardIndecesByPlayer(ConsCtx.P1)));
    }

    #endregion

    #region Bonus Multipliers

    public byte[] GetMegaBonusMultipliers()
    {
        return _MegaBonusMultipliers;
    }

    public int GetMegaBonusMultiplier(int status)
    {
        return GetMultiplier(_MegaBonusMultipliers, status);
    }

    public int GetMegaBonusUnits(UserBonus userBonus)
    {
        return userBonus.BonusUnits * GetMegaBonusMultiplier(userBonus.Status);
    }

    public byte[] GetHitterSpinMultipliers(bool isSpecial)
    {
        return isSpecial ? _SpecialHitterSpinMultipliers : _NormalHitterSpinMultipliers;
    }

    public int GetHitterSpinMultiplier(int status, bool isSpecial)
    {
        return GetMultiplier(GetHitterSpinMultipliers(isSpecial), status);
    }

    #endregion

    #region Helpers

    private void SeatOpponent(PlayerState playerState, int seatId, GameOpponent opponent, long chips)
    {
        playerState.AcctId = opponent.AcctId;
        playerState.Name = opponent.ShortName;
        playerState.Chips = chips;
        SeatPlayer(playerState, seatId, true);
    }

    private void SeatPlayer(PlayerState playerState, int seatId, bool isNpc)
    {
        playerState.SeatId = seatId;
        playerState.IsNpc = isNpc;
        playerState.IsSeated = true;
        playerState.IsConnected = true;
        playerState.SetFullHealth();
    }

    private bool IsValidPlayer(int player)
    {
        return player >= ConsCtx.P1 && player <= ConsCtx.P3;
    }

    // the player whose turn it is deals: P1 at a new table, the last winner after ContinueLocalGame
    private int GetDealer(GameState gameState)
    {
        return IsValidPlayer(gameState.PlayerTurn) ? gameState.PlayerTurn : ConsCtx.P1;
    }

    private bool HasDealtCards(GameState gameState)
    {
        foreach (CardState cardState in gameState.CardPileState)
        {
            if (cardState.Area != CardLogic.AREA_DEFAULT)
            {
                return true;
            }
        }
        return false;
    }

    // the 1-based status picks the table's entry; a status outside the table multiplies by 1
    private int GetMultiplier(byte[] multipliers, int status)
    {
        int multiplier = 1;
        if (multipliers != null && status >= 1 && status <= multipliers.Length)
        {
            multiplier = multipliers[status - 1];
        }
        return multiplier;
    }

    private static int Card(int rank, CardLogic.Suits suit)
    {
        return CardLogic.GetIndexFromRankAndSuit(rank, (int)suit);
    }

    // shuffled on the engine's Random, so that a run can be repeated
    private List<int> ShuffleCards(List<int> cardIndeces)
    {
        List<int> shuffled = new List<int>(cardIndeces);
        for (int i = shuffled.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            int temp = shuffled[i];
            shuffled[i] = shuffled[j];
            shuffled[j] = temp;
        }
        return shuffled;
    }

    // every card back to no area and no group; a card's state sits at its index
    private void ClearCardPile(GameState gameState)
    {
        for (int i = 0; i < gameState.CardPileState.Count; i++)
        {
            CardState cardState = gameState.CardPileState[i];
            cardState.Reset();
            cardState.Value = i + 1;
        }
    }

    // the settings' deck: 52 cards, or 54 with the two jokers
    private List<int> GetDeckCards(GameSettings gameSettings)
    {
        int deckSize = gameSettings.IsStandardDeck() ? (int)GameSettings.DeckTypes.STANDARD : (int)GameSettings.DeckTypes.JOKERS;
        List<int> deckCards = new List<int>();
        for (int i = 0; i < deckSize; i++)
        {
            deckCards.Add(i);
        }
        return deckCards;
    }

    /// <summary>
    /// Deals the settings' deck shuffled: the dealer (PlayerTurn) 13 cards, the others 12, the rest to the deck
    /// (its top has the highest order). P1 is given the preset cards (up to 12) first.
    /// </summary>
    private void DealCards(GameState gameState, List<int> presetCards)
    {
        List<int> deckCards = GetDeckCards(gameState.GameSetting);
        List<int> p1Cards = new List<int>();
        foreach (int cardIdx in presetCards)
        {
            if (p1Cards.Count < HAND_SIZE && deckCards.Remove(cardIdx))
            {
                p1Cards.Add(cardIdx);
            }
        }

        List<int> shuffled = ShuffleCards(deckCards);
        ClearCardPile(gameState);

        int dealer = gameState.PlayerTurn;
        int player = dealer;
        for (int seat = 0; seat < 3; seat++)
        {
            int handSize = player == dealer ? DEALER_HAND_SIZE : HAND_SIZE;
            List<int> handCards = player == ConsCtx.P1 ? p1Cards : new List<int>();
            while (handCards.Count < handSize)
            {
                handCards.Add(shuffled[0]);
                shuffled.RemoveAt(0);
            }

            byte handArea = CardLogic.GetCardAreaByPlayer(player, true);
            foreach (int cardIdx in handCards)
            {
                gameState.CardPileState[cardIdx].Area = handArea;
            }
            player = gameState.GetNextPlayer(player);
        }

        PutInPile(gameState, shuffled, (byte)GameState.CardAreas.DECK);
    }

    private void PutInPile(GameState gameState, List<int> cardIndeces, byte pileArea)
    {
        int order = 0;
        foreach (int cardIdx in cardIndeces)
        {
            CardState cardState = gameState.CardPileState[cardIdx];
            cardState.Area = pileArea;
            cardState.Order = ++order;
        }
    }

    private void PutInDropArea(GameState gameState, int[] meldCards, int player, List<int> freeCards)
    {
        List<int> sortedCards = new List<int>(meldCards);
        sortedCards.Sort();
        int groupId = sortedCards[0];
        byte dropArea = CardLogic.GetCardAreaByPlayer(player, false);
        foreach (int cardIdx in meldCards)
        {
            CardState cardState = gameState.CardPileState[cardIdx];
            cardState.Area = dropArea;
            cardState.GroupId = groupId;
            freeCards.Remove(cardIdx);
        }
    }

    /// <summary>
    /// Lays out a tutorial table on the standard deck: P1's hand, P1's and P2's dropped melds, the dump pile (last card
    /// on top) and the deck's top card; the other cards go shuffled to P2 and P3 (12 cards in hand and drop area each)
    /// and to the deck.
    /// </summary>
    private void SetTutorialCards(GameState gameState, int[] p1Hand, int[] p1Drop, int[] p2Drop, int[] dumpPile, int deckTop)
    {
        ClearCardPile(gameState);
        List<int> freeCards = new List<int>();
        for (int i = 0; i < (int)GameSettings.DeckTypes.STANDARD; i++)
        {
            freeCards.Add(i);
        }

        foreach (int cardIdx in p1Hand)
        {
            gameState.CardPileState[cardIdx].Area = CardLogic.AREA_P1HAND;
            freeCards.Remove(cardIdx);
        }

        int p2DropCount = 0;
        if (p1Drop != null)
        {
            PutInDropArea(gameState, p1Drop, ConsCtx.P1, freeCards);
        }
        if (p2Drop != null)
        {
            PutInDropArea(gameState, p2Drop, ConsCtx.P2, freeCards);
            p2DropCount = p2Drop.Length;
        }

        List<int> dumpCards = new List<int>();
        if (dumpPile != null)
        {
            dumpCards.AddRange(dumpPile);
            foreach (int cardIdx in dumpPile)
            {
                freeCards.Remove(cardIdx);
            }
        }
        freeCards.Remove(deckTop);

        List<int> shuffled = ShuffleCards(freeCards);
        DealToHand(gameState, shuffled, ConsCtx.P2, HAND_SIZE - p2DropCount);
        DealToHand(gameState, shuffled, ConsCtx.P3, HAND_SIZE);
        if (deckTop >= 0)
        {
            shuffled.Add(deckTop);
        }

        PutInPile(gameState, dumpCards, (byte)GameState.CardAreas.DUMP);
        PutInPile(gameState, shuffled, (byte)GameState.CardAreas.DECK);
    }

    private void DealToHand(GameState gameState, List<int> shuffled, int player, int count)
    {
        byte handArea = CardLogic.GetCardAreaByPlayer(player, true);
        for (int i = 0; i < count && shuffled.Count > 0; i++)
        {
            gameState.CardPileState[shuffled[0]].Area = handArea;
            shuffled.RemoveAt(0);
        }
    }

    #endregion
}
