/*
 * Holds the whole table state for a three-seat card game: the settings, the three player states,
 * the side-bet result, status flags, pots, and a 54-entry list of card states. Query methods turn
 * a seat id into a PlayerState or EndResult through GetPlayerState and GetPlayerEndResult, and
 * both fall back to P1 for any id they do not recognise. The card methods move a card by resetting
 * its CardState and then setting its area, group id, order or skips. A meld's group id is the
 * lowest card index in it. SerializeCardsToByteArray and DeserializeCardsFromByteArray convert the
 * pile to and from a compact byte stream of area markers, group markers and card indices.
 */
using System.Collections.Generic;

using JalraNix.Utilities;

using UnityEngine;

[System.Serializable]
public class GameState
{
    /// <summary>
    /// Used both for the table-wide Status and for each player's EndResult.Status, so one value can
    /// describe the round and a single seat.
    /// </summary>
    public enum GameStatus
    {
        NONE = 50,
        CREATED = 51,
        JOINED = 52,
        STARTED = 53,
        BISAKLAT = 60,
        TONGITS = 61,
        FIGHT = 62,
        CHALLENGED = 63,
        FOLDED = 64,
        BURNED = 65,
        DECK_EMPTY = 66,
        ENDED = 70,
        GAMEOVER = 71,
        CANCELED = 72,
        ABANDONED = 73,
        RESTARTED = 74,
        TOURNAMENT_ENDED = 75
    }

    public enum PlayerIds
    {
        PLAYER_1 = ConsCtx.P1,
        PLAYER_2 = ConsCtx.P2,
        PLAYER_3 = ConsCtx.P3
    }

    /// <summary>
    /// Byte-backed so that its values compare directly with the byte areas the card methods store
    /// in CardState.Area.
    /// </summary>
    public enum CardAreas : byte
    {
        DECK = CardLogic.AREA_DECKPILE,
        DUMP = CardLogic.AREA_DUMPPILE
    }

    /// <summary>
    /// These are card indices just past the standard 0 to 51 range, and InitCardPile creates 54
    /// entries so that both exist.
    /// </summary>
    public enum JokerIds
    {
        PLAIN1 = 52,
        PLAIN2 = 53
    }

    public GameSettings GameSetting;
    public PlayerState P1State;
    public PlayerState P2State;
    public PlayerState P3State;

    public SideBetResult SideBet;

    public string TableName;
    public string BattleMessage;

    public GameStatus Status;
    public int ServerActionPtr;
    /// <summary>
    /// Entry i holds the card whose Value is i + 1, so the card methods index it directly by card
    /// index, and also by group id, because a group id is a card index.
    /// </summary>
    public List<CardState> CardPileState;

    /// <summary>
    /// Seat id whose turn it is, read by GetNextPlayerFromCurrent.
    /// </summary>
    public int PlayerTurn;
    public int RoundsPlayed;
    public int CreatorId;
    /// <summary>
    /// Zero means no winner; GetPayoutForPlayer adds pots only for the seat that matches it.
    /// </summary>
    public int WinnerId;
    public int HitterId;
    public int SlammerId;

    /// <summary>
    /// Added to the winner's payout only when IsTwoHits is set and the caller asks for pots;
    /// ResetTwoHits clears it.
    /// </summary>
    public int HitterPot;
    public int KillerPot;
    public int BattleTimer;

    public bool IsBisaklatPhase;
    public bool IsTwoHits;
    public bool IsKillerHits;
    public bool IsGrandSlam;

    public int LockStepTick;

    /// <summary>
    /// Calling Init here means a new instance already has three player states and a full 54-card
    /// pile.
    /// </summary>
    public GameState()
    {
        Init();
    }

    /// <summary>
    /// Builds new settings, player and side-bet objects instead of resetting the existing ones, so
    /// any references held elsewhere keep pointing at the old objects. BattleMessage, BattleTimer
    /// and LockStepTick are not assigned here.
    /// </summary>
    public void Init()
    {
        GameSetting = new GameSettings();
        P1State = new PlayerState();
        P2State = new PlayerState();
        P3State = new PlayerState();

        SideBet = new SideBetResult();

        TableName = string.Empty;
        Status = GameStatus.NONE;
        ServerActionPtr = 0;
        PlayerTurn = 1;
        RoundsPlayed = 0;
        CreatorId = 1;
        WinnerId = 0;
        HitterId = 0;
        SlammerId = 0;

        HitterPot = 0;
        KillerPot = 0;

        IsBisaklatPhase = false;
        IsTwoHits = false;
        IsKillerHits = false;
        IsGrandSlam = false;

        InitCardPile();
    }

    /// <summary>
    /// Creates 54 entries so that index i has Value i + 1 (index 0 has value 1, index 53 has value
    /// 54), then calls Reset on each entry.
    /// </summary>
    private void InitCardPile()
    {
        int cardPileSize = 54;
        CardPileState = new List<CardState>();

        for (int i = 0; i < cardPileSize; i++)
        {
            CardPileState.Add(new CardState());
            CardPileState[i].Value = i + 1;
        }

        ResetCardPile();
    }

    private void ResetCardPile()
    {
        foreach (CardState state in CardPileState)
            state.Reset();
    }

    /// <summary>
    /// Prepares a new round without rebuilding anything. It turns on IsBisaklatPhase, which Init
    /// leaves off, enables both draw and discard for every seat, clears each end result and zeroes
    /// LockStepTick. Cards, pots and hit flags are left alone; they have their own reset methods.
    /// </summary>
    public void ResetGame()
    {
        Status = GameStatus.NONE;

        IsBisaklatPhase = true;

        WinnerId = 0;

        P1State.SetPlayerPhase(true);
        P2State.SetPlayerPhase(true);
        P3State.SetPlayerPhase(true);

        P1State.EndGameState.Reset();
        P2State.EndGameState.Reset();
        P3State.EndGameState.Reset();

        LockStepTick = 0;
    }

    public void ResetTwoHits()
    {
        IsTwoHits = false;

        HitterId = 0;
        HitterPot = 0;
    }

    /// <summary>
    /// Besides clearing the killer pot, this restores every seat's Health to its HealthMax.
    /// </summary>
    public void ResetKillerHits()
    {
        IsKillerHits = false;

        KillerPot = 0;

        P1State.SetFullHealth();
        P2State.SetFullHealth();
        P3State.SetFullHealth();
    }

    public void ResetGrandSlam()
    {
        IsGrandSlam = false;

        SlammerId = 0;
    }

    public void ResetPlayerAggressiveness()
    {
        P1State.Aggressiveness = PlayerState.AggressivenessLevels.LOW;
        P2State.Aggressiveness = PlayerState.AggressivenessLevels.LOW;
        P3State.Aggressiveness = PlayerState.AggressivenessLevels.LOW;
    }

    public bool IsPlayerDrawPhase(int player)
    {
        return GetPlayerState(player).DrawPhaseEnabled;
    }

    /// <summary>
    /// True only once draw has been turned off while discard is still on. SetPlayerPhase(true) at
    /// the start of a round therefore gives the draw phase, not this one.
    /// </summary>
    public bool IsPlayerDropPhase(int player)
    {
        var playerState = GetPlayerState(player);
        return !playerState.DrawPhaseEnabled && playerState.DiscardPhaseEnabled;
    }

    /// <summary>
    /// The discard phase uses exactly the drop-phase condition.
    /// </summary>
    public bool IsPlayerDiscardPhase(int player)
    {
        return IsPlayerDropPhase(player);
    }

    public bool IsPlayerDisqualifiedFromFight(int player)
    {
        var endResult = GetPlayerEndResult(player);
        return endResult.Status == GameStatus.BURNED || endResult.Status == GameStatus.FOLDED;
    }

    /// <summary>
    /// Compare the bank amount against the game arena minimum for the game type.
    /// Bank (chips+buyin) greater than min arena):
    /// - Killers: tableBetUnits * 5 * 2
    /// - Standard: tableBetUnits * 5
    /// </summary>
    /// <param name="player">Player index.</param>
    /// <param name="minBetFactor">How many units to multiply the betAmount by.</param>
    /// <returns>If true, player has insufficient funds.</returns>
    public bool IsPlayerBankrupt(int player, int minBetFactor = 5)
    {
        // Example: with BetAmount 100 and the default factor 5 the minimum is 500, or 1000 in a
        // killers game. A player with 600 chips and 300 buy-in chips has 900, which is below 1000,
        // so they count as bankrupt.
        var playerState = GetPlayerState(player);
        float minBateAmount = GameSetting.BetAmount * minBetFactor;

        if (GameSetting.IsKillersGame())
            minBateAmount *= 2f;

        return playerState.Chips + playerState.BuyinChips < minBateAmount;
    }

    public bool IsPlayerBurned(int player)
    {
        return GetPlayerEndResult(player).HasBurned();
    }

    public bool IsPlayerFolded(int player)
    {
        return GetPlayerEndResult(player).Status == GameStatus.FOLDED;
    }

    public bool IsPlayerSeated(string acctId)
    {
        // Checks all three seats. A seat with a matching AcctId does not count if it is an NPC.
        return IsPlayerSeated(ConsCtx.P1, acctId) || IsPlayerSeated(ConsCtx.P2, acctId) || IsPlayerSeated(ConsCtx.P3, acctId);
    }

    private bool IsPlayerSeated(int player, string acctId)
    {
        PlayerState playerState = GetPlayerState(player);
        return playerState.AcctId == acctId && !playerState.IsNpc;
    }

    public bool IsWinnerTongits()
    {
        // When WinnerId is 0, GetPlayerEndResult falls back to P1's result, so this reads P1's
        // status.
        var endGameState = GetEndGame(WinnerId);
        return endGameState == GameStatus.TONGITS || endGameState == GameStatus.BISAKLAT;
    }

    /// <summary>
    /// Determine if the game has ended because a player has tongits or bisaklat.
    /// </summary>
    /// <returns>True if tonigts or bisaklat.</returns>
    public bool IsEndGameTongits()
    {
        return Status == GameStatus.TONGITS || Status == GameStatus.BISAKLAT;
    }

    public bool CanPlayerFightThisTurn(int player)
    {
        // Fighting this turn also requires the draw phase, meaning the player has not drawn yet.
        return CanPlayerFightOnNextTurn(player) && IsPlayerDrawPhase(player);
    }

    /// <summary>
    /// Requires that no dropped meld still has skips (the highest Skips value across the groups
    /// must be 0) and that the settings accept this many melds.
    /// </summary>
    public bool CanPlayerFightOnNextTurn(int player)
    {
        List<int> melds = GetDroppedMeldIds(player);
        int meldCount = melds.Count;
        int skipCount = GetSkipsCount(melds);

        return skipCount == 0 && GameSetting.IsMeldCountValidForFight(meldCount);
    }

    /// <summary>
    /// Allowed if the player has dropped any meld or the mode is ANYONE. Otherwise the hand is
    /// grouped with BEST and its secrets are counted; if there are none, it is regrouped with
    /// SECRETS and counted again. A challenge is then allowed only when the mode is SECRETS and at
    /// least one secret was found.
    /// </summary>
    public bool CanPlayerChallengeThisTurn(int player)
    {
        bool canChallenge = false;

        if (GetDroppedMeldCount(player) > 0 || GameSetting.ChallengeMode == GameSettings.ChallengeModes.ANYONE)
        {
            canChallenge = true;
        }
        else
        {
            List<int> meldIndeces = GetCardIndecesByPlayer(player);
            List<int> bestGroups = CardLogic.GroupCards(meldIndeces, CardLogic.GroupMethods.BEST, false);

            int secretCount = CardLogic.CountSecrets(bestGroups);
            if (secretCount == 0)
            {
                bestGroups = CardLogic.GroupCards(meldIndeces, CardLogic.GroupMethods.SECRETS, false);
                secretCount = CardLogic.CountSecrets(bestGroups);
            }

            if (secretCount > 0 && GameSetting.ChallengeMode == GameSettings.ChallengeModes.SECRETS)
                canChallenge = true;
        }

        return canChallenge;
    }

    /// <summary>
    /// Returns the highest Skips value among the group ids, ignoring the 99 ungrouped marker.
    /// Because a group id is the lowest card index in its meld, it indexes CardPileState directly.
    /// Example: groups 4 (skips 1) and 17 (skips 2) give 2, and an empty list gives 0.
    /// </summary>
    private int GetSkipsCount(List<int> meldGroupIds)
    {
        const int ungroupedId = 99;

        int skipCount = 0;
        foreach (int groupId in meldGroupIds)
            if (groupId != ungroupedId && CardPileState[groupId].Skips > skipCount)
                skipCount = CardPileState[groupId].Skips;

        return skipCount;
    }

    /// <summary>
    /// Any id other than P2 or P3, including 0, returns P1State.
    /// </summary>
    public PlayerState GetPlayerState(int player)
    {
        PlayerState playerState = P1State;

        switch (player)
        {
            case ConsCtx.P2:
                playerState = P2State;
                break;
            case ConsCtx.P3:
                playerState = P3State;
                break;
        }
        return playerState;
    }

    public int GetNextPlayerFromCurrent()
    {
        return GetNextPlayer(PlayerTurn);
    }

    /// <summary>
    /// With PlayRight the order is P1, P2, P3, then back to P1; without it the order is reversed.
    /// An unknown id gives 0.
    /// </summary>
    public int GetNextPlayer(int player)
    {
        int nextPlayer = 0;
        bool rightPlay = GameSetting.PlayRight;

        switch (player)
        {
            case ConsCtx.P1:
                nextPlayer = rightPlay ? ConsCtx.P2 : ConsCtx.P3;
                break;
            case ConsCtx.P2:
                nextPlayer = rightPlay ? ConsCtx.P3 : ConsCtx.P1;
                break;
            case ConsCtx.P3:
                nextPlayer = rightPlay ? ConsCtx.P1 : ConsCtx.P2;
                break;
        }

        return nextPlayer;
    }

    /// <summary>
    /// Gives the seat that plays just before the given seat, the opposite of GetNextPlayer. With
    /// PlayRight, P1 maps to P3, whose next player is P1. An unknown id gives 0.
    /// </summary>
    public int GetChowPlayer(int player)
    {
        int chowPlayer = 0;
        bool rightPlay = GameSetting.PlayRight;

        switch (player)
        {
            case ConsCtx.P1:
                chowPlayer = rightPlay ? ConsCtx.P3 : ConsCtx.P2;
                break;
            case ConsCtx.P2:
                chowPlayer = rightPlay ? ConsCtx.P1 : ConsCtx.P3;
                break;
            case ConsCtx.P3:
                chowPlayer = rightPlay ? ConsCtx.P2 : ConsCtx.P1;
                break;
        }

        return chowPlayer;
    }

    /// <summary>
    /// Uses the same mapping as GetNextPlayer.
    /// </summary>
    public int GetDumpPlayer(int player)
    {
        int dumpPeer = 0;
        bool rightPlay = GameSetting.PlayRight;

        switch (player)
        {
            case ConsCtx.P1:
                dumpPeer = rightPlay ? ConsCtx.P2 : ConsCtx.P3;
                break;
            case ConsCtx.P2:
                dumpPeer = rightPlay ? ConsCtx.P3 : ConsCtx.P1;
                break;
            case ConsCtx.P3:
                dumpPeer = rightPlay ? ConsCtx.P1 : ConsCtx.P2;
                break;
        }

        return dumpPeer;
    }

    /// <summary>
    /// Fixed mapping that ignores PlayRight: P1 maps to P3, P2 to P1 and P3 to P2. An unknown id
    /// gives 0.
    /// </summary>
    public int GetLeftOpponent(int player)
    {
        int rightPeer = 0;

        switch (player)
        {
            case ConsCtx.P1:
                rightPeer = ConsCtx.P3;
                break;
            case ConsCtx.P2:
                rightPeer = ConsCtx.P1;
                break;
            case ConsCtx.P3:
                rightPeer = ConsCtx.P2;
                break;
        }

        return rightPeer;
    }

    /// <summary>
    /// Fixed mapping that ignores PlayRight: P1 maps to P2, P2 to P3 and P3 to P1. An unknown id
    /// gives 0.
    /// </summary>
    public int GetRightOpponent(int player)
    {
        int leftPlayer = 0;

        switch (player)
        {
            case ConsCtx.P1:
                leftPlayer = ConsCtx.P2;
                break;
            case ConsCtx.P2:
                leftPlayer = ConsCtx.P3;
                break;
            case ConsCtx.P3:
                leftPlayer = ConsCtx.P1;
                break;
        }

        return leftPlayer;
    }

    public int GetFightingPlayer()
    {
        // Seats are checked in P1, P2, P3 order and the first with FIGHT wins the check. If no
        // seat has FIGHT, the result stays P1.
        int loser = ConsCtx.P1;
        if (GetPlayerEndResult(ConsCtx.P1).Status == GameStatus.FIGHT)
        {
            loser = ConsCtx.P1;
        }
        else if (GetPlayerEndResult(ConsCtx.P2).Status == GameStatus.FIGHT)
        {
            loser = ConsCtx.P2;
        }
        else if (GetPlayerEndResult(ConsCtx.P3).Status == GameStatus.FIGHT)
        {
            loser = ConsCtx.P3;
        }

        return loser;
    }

    public int GetPlayerScoreFactor(int player)
    {
        // Example: a ScoreFactor of 3 gives 6 in a multiplayer game and 3 otherwise.
        int factor = GameSetting.IsMultiplayerGame() ? 2 : 1;
        return factor * GetPlayerState(player).ScoreFactor;
    }

    public int GetPlayerHandsValue(int player)
    {
        return GetPlayerEndResult(player).HandsValue;
    }

    public string GetPlayerConnectionStatus(int player)
    {
        var playerState = GetPlayerState(player);

        string status = "Not Seated";
        // A reserved seat reports Reserved whether or not it is connected.
        if (playerState.IsSeated)
        {
            if (playerState.IsReserved)
                status = "Reserved";
            else
                status = playerState.IsConnected ? "Seated" : "Offline";
        }

        return status;
    }

    public void EnablePlayerPhase(int player)
    {
        GetPlayerState(player).SetPlayerPhase(true);
    }

    public GameStatus GetEndGame(int player)
    {
        return GetPlayerEndResult(player).Status;
    }

    /// <summary>
    /// Merges ENDED into DECK_EMPTY and CHALLENGED into FIGHT; every other status is returned as it
    /// is.
    /// </summary>
    public GameStatus GetEndGameFromWinner()
    {
        var endGameState = GetEndGame(WinnerId);

        switch (endGameState)
        {
            case GameStatus.DECK_EMPTY:
            case GameStatus.ENDED:
                endGameState = GameStatus.DECK_EMPTY;
                break;
            case GameStatus.CHALLENGED:
            case GameStatus.FIGHT:
                endGameState = GameStatus.FIGHT;
                break;
        }

        return endGameState;
    }

    public int GetPayoutForPlayer(int player, bool includePot = false)
    {
        // Example: 3 payout units at BetAmount 50 give 150. If this seat is the winner, IsTwoHits
        // is set, HitterPot is 400 and includePot is true, the result is 550.
        var hasWon = player == WinnerId;

        var hitterPot = (includePot && IsTwoHits && hasWon) ? HitterPot : 0;
        var killerPot = (includePot && IsKillerHits && hasWon) ? KillerPot : 0;

        return (GetPlayerEndResult(player).GetTotalPayoutUnits() * GameSetting.BetAmount) + hitterPot + killerPot;
    }

    public int GetScoreForPlayer(int player)
    {
        return GetPlayerEndResult(player).GetTotalScore();
    }

    /// <summary>
    /// Sets the table status and the given seat's end status to the same value.
    /// </summary>
    public void SetEndGame(GameStatus endGameState, int player)
    {
        Status = endGameState;
        SetPlayerEndGame(player, endGameState);
    }

    public EndResult GetPlayerEndResult(int player)
    {
        EndResult endGameState = P1State.EndGameState;
        switch (player)
        {
            case ConsCtx.P2:
                endGameState = P2State.EndGameState;
                break;
            case ConsCtx.P3:
                endGameState = P3State.EndGameState;
                break;
        }
        return endGameState;
    }

    public void SetPlayerEndGame(int player, GameStatus endGameState)
    {
        GetPlayerEndResult(player).Status = endGameState;
    }

    #region Card

    /// <summary>
    /// Walks the pile in entry order and returns card indices (Value minus one). excludeIndeces is
    /// compared against those indices. With encode, each card's group id, index and skips are
    /// packed together through CardLogic.EncodeCard.
    /// </summary>
    public List<int> GetCardIndecesFromArea(byte area, bool encode = false, List<int> excludeIndeces = null)
    {
        var indeces = new List<int>();

        foreach (CardState cardState in CardPileState)
        {
            var isValid = false;

            if (cardState.Area == area)
            {
                isValid = true;

                if (excludeIndeces != null)
                {
                    isValid = excludeIndeces.IndexOf(cardState.Value - 1) == -1;
                }
            }

            if (isValid)
            {
                if (encode)
                {
                    indeces.Add(CardLogic.EncodeCard(cardState.GroupId, cardState.Value - 1, cardState.Skips));
                }
                else
                {
                    indeces.Add(cardState.Value - 1);
                }
            }
        }

        return indeces;
    }

    /// <summary>
    /// Matches on group id alone, so cards from any area are returned.
    /// </summary>
    public List<int> GetCardIndecesByGroupId(int groupId)
    {
        List<int> cardIndeces = new List<int>();
        foreach (CardState cardState in CardPileState)
        {
            if (cardState.GroupId == groupId)
            {
                cardIndeces.Add(cardState.Value - 1);
            }
        }

        return cardIndeces;
    }

    public List<int> GetCardIndecesByPlayer(int player, bool handsArea = true, bool encode = false)
    {
        return GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer(player, handsArea), encode);
    }

    public List<int> GetGroupedIndecesFromArea(int player, bool handsArea = true)
    {
        return CardLogic.GroupCards(GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer(player, handsArea)), CardLogic.GroupMethods.BEST, false);
    }

    public List<int> GetDroppedMeldIds(int player)
    {
        // Reads the player's dropped area in encoded form so that CardLogic can pull out the
        // distinct group ids.
        List<int> dropped = GetCardIndecesFromArea(CardLogic.GetCardAreaByPlayer(player, false), true);
        return CardLogic.GetDistinctGroupIds(dropped, 50);
    }

    public int GetDroppedMeldCount(int player)
    {
        return GetDroppedMeldIds(player).Count;
    }

    /// <summary>
    /// Each sort key is (10 + Order) followed by the card index padded to two digits, which equals
    /// (10 + Order) * 100 + index. Order therefore sorts first and the index breaks ties. Example:
    /// Order 3 with index 7 gives 1307 and Order 12 with index 45 gives 2245, which sort to the
    /// indices 7 then 45; the last two digits of each key recover the index.
    /// </summary>
    public List<int> GetPileIndeces(byte area)
    {
        var orderPrefixStrings = new List<int>();
        var indeces = new List<int>();

        foreach (CardState state in CardPileState)
        {
            if (state.Area == area)
            {
                orderPrefixStrings.Add(int.Parse((10 + state.Order).ToString() + StringUtils.NormalizeDigits(state.Value - 1, 2)));
            }
        }

        orderPrefixStrings.Sort();

        foreach (int op in orderPrefixStrings)
        {
            indeces.Add(StringUtils.RightParseInt(op.ToString(), 2));
        }

        return indeces;
    }

    /// <summary>
    /// Only the group-leading entry of each dropped meld is decremented, and that is the entry
    /// GetSkipsCount reads.
    /// </summary>
    public void DecrementDrawSkips(int player)
    {
        List<int> meldGroupIds = GetDroppedMeldIds(player);
        foreach (int groupId in meldGroupIds)
            CardPileState[groupId].DecrementSkips();
    }

    public void PickCard(int deckTopIdx, byte area)
    {
        // Reset clears the card's earlier placement before the new area is set.
        CardState state = CardPileState[deckTopIdx];
        state.Reset();
        state.Area = area;
    }

    /// <summary>
    /// Places the card on top of area 90. Example: if four cards are already there, this card gets
    /// Order 5.
    /// </summary>
    public void DumpCard(int cardIdx)
    {
        const byte pileArea = 90;

        var orderIndeces = GetPileIndeces(pileArea);

        CardState state = CardPileState[cardIdx];
        state.Reset();
        state.Order = orderIndeces.Count + 1;
        state.Area = pileArea;
    }

    public void ChowCard(List<int> chowIndeces, byte area)
    {
        DropMeld(chowIndeces, area);
    }

    /// <summary>
    /// Copies the list so that adding the taken card does not change the caller's list; DropMeld
    /// then sorts the copy.
    /// </summary>
    public void ChowCardByPlayer(List<int> chowIndeces, int chowIdx, int player)
    {
        var meldIndeces = new List<int>(chowIndeces);
        meldIndeces.Add(chowIdx);
        DropMeld(meldIndeces, CardLogic.GetCardAreaByPlayer(player, false));
    }

    /// <summary>
    /// Sorts the caller's list in place and uses its smallest index as the group id. Example: [12,
    /// 3, 25] becomes [3, 12, 25] with group 3. An empty list throws at the index read.
    /// </summary>
    public void DropMeld(List<int> meldIndeces, byte area)
    {
        meldIndeces.Sort();

        int groupId = meldIndeces[0];
        foreach (int idx in meldIndeces)
        {
            CardState state = CardPileState[idx];
            state.Reset();
            state.Area = area;
            state.GroupId = groupId;
        }
    }

    /// <summary>
    /// Appends targetIndeces to the caller's sapawIndeces list, then moves the combined cards into
    /// one group in the target player's dropped area, led by the lowest index. Only the leading
    /// card gets Skips: 2 when players extend their own meld, 1 when they extend someone else's.
    /// Example: adding 30 onto [5, 6, 7] owned by another seat gives group 5, and card 5 gets skips
    /// 1.
    /// </summary>
    public void SapawCard(List<int> sapawIndeces, List<int> targetIndeces, int playerTurn, int targetPlayer)
    {
        byte droppedCardArea = CardLogic.GetCardAreaByPlayer(targetPlayer, false);
        sapawIndeces.AddRange(targetIndeces);
        sapawIndeces.Sort();

        int groupId = sapawIndeces[0];
        foreach (int idx in sapawIndeces)
        {
            CardState state = CardPileState[idx];
            state.Reset();
            state.Area = droppedCardArea;
            state.GroupId = groupId;

            if (idx == groupId)
            {
                state.Skips = playerTurn == targetPlayer ? 2 : 1;
            };
        }
    }

    /// <summary>
    /// Decodes each packed value and rewrites only the group id; area, order and skips are kept.
    /// </summary>
    public void UpdateCardGrouping(List<int> groupedIndeces)
    {
        foreach (int cardValue in groupedIndeces)
        {
            int cardIdx = CardLogic.DecodeCardIndex(cardValue);
            int groupId = CardLogic.DecodeCardGroupId(cardValue, true);

            CardState state = CardPileState[cardIdx];
            state.GroupId = groupId;
        }
    }

    /// <summary>
    /// Stream rules: bytes 89 and 90 switch to the deck or pile, restart the order count and clear
    /// the group. Bytes 81 to 83 and 85 to 87 switch area but keep the group. Byte 99 clears the
    /// group. Bytes 96, 97 and 98 set skips to 0, 1 or 2 and mark the next card byte as the new
    /// group id. Every other byte is a card index, and card indices never reach the marker values.
    /// </summary>
    public void DeserializeCardsFromByteArray(byte[] cardBytes)
    {
        const byte DECK_AREA = 89;
        const byte PILE_AREA = 90;
        const byte HANDS_AREA1 = 81;
        const byte HANDS_AREA2 = 82;
        const byte HANDS_AREA3 = 83;
        const byte DROPPED_AREA1 = 85;
        const byte DROPPED_AREA2 = 86;
        const byte DROPPED_AREA3 = 87;
        const byte NO_GROUP = 99;
        const byte GROUP_NO_SKIP = 96;
        const byte GROUP_SKIP = 97;
        const byte GROUP_FULL_SKIP = 98;

        byte skip = 0;
        byte orderCounter = 0;
        byte groupId = NO_GROUP;
        byte areaId = DECK_AREA;
        bool hasSkips = false;

        // Cards that do not appear in the stream keep the state Reset gives them.
        ResetCardPile();

        foreach (byte b in cardBytes)
        {
            switch (b)
            {
                case DECK_AREA:
                case PILE_AREA:
                    areaId = b;
                    orderCounter = 0;
                    groupId = NO_GROUP;
                    continue;
                case HANDS_AREA1:
                case HANDS_AREA2:
                case HANDS_AREA3:
                case DROPPED_AREA1:
                case DROPPED_AREA2:
                case DROPPED_AREA3:
                    areaId = b;
                    continue;
                case NO_GROUP:
                    groupId = NO_GROUP;
                    continue;
                case GROUP_NO_SKIP:
                    skip = 0;
                    hasSkips = true;
                    continue;
                case GROUP_SKIP:
                    skip = 1;
                    hasSkips = true;
                    continue;
                case GROUP_FULL_SKIP:
                    skip = 2;
                    hasSkips = true;
                    continue;
                default:
                    // Only the first card after a group marker takes the marker's skip value and
                    // becomes the group id; the cards after it get skip 0. Example: 81, 97, 5, 6,
                    // 7, 99, 20 puts 5, 6 and 7 in area 81 as group 5 with card 5 at skips 1, then
                    // places card 20 with no group.
                    if (hasSkips)
                    {
                        hasSkips = false;
                        groupId = b;
                    }
                    else
                    {
                        skip = 0;
                    }

                    // Deck and pile cards are numbered 1, 2, 3 and so on in stream order, and that
                    // number becomes their Order.
                    if (areaId == DECK_AREA || areaId == PILE_AREA)
                    {
                        orderCounter++;
                    }

                    CardState state = CardPileState[b];
                    state.Value = b + 1;
                    state.Area = areaId;
                    state.GroupId = groupId;
                    state.Order = orderCounter;
                    state.Skips = skip;
                    break;
            }
        }
    }

    /// <summary>
    /// Writes the stream that DeserializeCardsFromByteArray reads. It writes CardPileState unless
    /// another list is passed in.
    /// </summary>
    public byte[] SerializeCardsToByteArray(List<CardState> cardPileState = null)
    {
        const byte UNKNOWN_AREA = 80;
        const byte DECK_AREA = 89;
        const byte PILE_AREA = 90;
        const byte NO_GROUP = 99;
        const byte GROUP_NO_SKIP = 96;
        const byte GROUP_SKIP = 97;
        const byte GROUP_FULL_SKIP = 98;

        var orderPrefixStrings = new List<int>();

        if (null == cardPileState)
            cardPileState = CardPileState;

        int pileSize = cardPileState.Count;
        for (int i = 0; i < pileSize; i++)
        {
            CardState state = cardPileState[i];
            // Deck and pile cards put their Order in the group slot so that they sort by stacking
            // order, not by group.
            int groupId = (state.Area == PILE_AREA || state.Area == DECK_AREA) ? state.Order : state.GroupId;
            // Each key is the area's two digits followed by the encoded card. Sorting the keys
            // groups cards by area, then by group or order.
            orderPrefixStrings.Add(System.Convert.ToInt32(state.Area.ToString() + CardLogic.EncodeCard(groupId, state.GetIndex(), state.Skips)));
        }

        // Sort by order + card idx
        orderPrefixStrings.Sort();

        var cardList = new List<byte>();
        // 100 is neither a real area nor a group id, so the first card always writes an area byte
        // and the first group in each area always writes a group marker.
        byte lastArea = 100;
        byte lastGroupId = 100;

        foreach (int op in orderPrefixStrings)
        {
            // The last six digits are decoded as the card and the first two as its area.
            int indexLength6 = StringUtils.RightParseInt(op.ToString(), 6);

            byte area = (byte)StringUtils.LeftParseInt(op.ToString(), 2);
            byte groupId = (byte)CardLogic.DecodeCardGroupId(indexLength6, true);
            byte index = (byte)CardLogic.DecodeCardIndex(indexLength6);
            byte skip = (byte)CardLogic.DecodeCardSkips(indexLength6);
            var isPileOrDropped = area == PILE_AREA || area == DECK_AREA;

            // Unknown
            if (area == UNKNOWN_AREA)
                continue;

            // An area byte is written only when the area changes, and the group tracking restarts
            // for the new area.
            if (area != lastArea)
            {
                cardList.Add(area);
                lastArea = area;
                lastGroupId = 100;
            }

            // Deck and pile never get group markers. In other areas a marker is written when the
            // group changes, carrying the skips of the group's first card in sort order, which
            // Deserialize then gives back to that same card.
            if (!isPileOrDropped && groupId != lastGroupId)
            {
                lastGroupId = groupId;
                if (groupId != NO_GROUP)
                {
                    if (skip == 2)
                        cardList.Add(GROUP_FULL_SKIP);
                    else if (skip == 1)
                        cardList.Add(GROUP_SKIP);
                    else
                        cardList.Add(GROUP_NO_SKIP);
                }
                else
                {
                    cardList.Add(groupId);
                }
            }

            cardList.Add(index);
        }

        return cardList.ToArray();
    }

    /// <summary>
    /// We need to rotate the card areas so we can consolidate the displaying
    /// code for the player areas because each seat displays in a different
    /// direction.
    /// This converts the other areas by making them easier to read.
    /// The seat areas by default are area 1 but for players 2 and 3 we need
    /// to convert this to position them properly.
    /// </summary>
    /// <param name="seatId">The seat id or player id.</param>
    public void RotatePlayerCards(int seatId)
    {
        // First we want to reset all to P1
        byte HANDS_AREA1 = 81;
        byte HANDS_AREA2 = 82;
        byte HANDS_AREA3 = 83;
        byte DROPPED_AREA1 = 85;
        byte DROPPED_AREA2 = 86;
        byte DROPPED_AREA3 = 87;

        // Then set the array to check
        if (seatId == ConsCtx.P2)
        {
            HANDS_AREA1 = 82;
            HANDS_AREA2 = 83;
            HANDS_AREA3 = 81;
            DROPPED_AREA1 = 86;
            DROPPED_AREA2 = 87;
            DROPPED_AREA3 = 85;
        }
        else if (seatId == ConsCtx.P3)
        {
            HANDS_AREA1 = 83;
            HANDS_AREA2 = 81;
            HANDS_AREA3 = 82;
            DROPPED_AREA1 = 87;
            DROPPED_AREA2 = 85;
            DROPPED_AREA3 = 86;
        }

        // Set the areas only if P2 or P3
        if (seatId > ConsCtx.P1)
        {
            foreach (CardState cardState in CardPileState)
            {
                if (cardState.Area == HANDS_AREA1)
                {
                    cardState.Area = 81;
                }
                else if (cardState.Area == HANDS_AREA2)
                {
                    cardState.Area = 82;
                }
                else if (cardState.Area == HANDS_AREA3)
                {
                    cardState.Area = 83;
                }
                else if (cardState.Area == DROPPED_AREA1)
                {
                    cardState.Area = 85;
                }
                else if (cardState.Area == DROPPED_AREA2)
                {
                    cardState.Area = 86;
                }
                else if (cardState.Area == DROPPED_AREA3)
                {
                    cardState.Area = 87;
                }
            }
        }
    }

    #endregion Card
}
