/// <summary>
/// Holds one seat's identity, chip balances, battle stats, turn-phase flags and end-of-round
/// result. GameState keeps three of these and maps seat ids onto them. Init gives every field a
/// default, starting health at 0 out of 100 and the score factor at 1.
/// </summary>
[System.Serializable]
public class PlayerState
{
    public enum Behaviors
    {
        NORMAL = 1,
        QUITTER = 2,
        BAD_NET = 3,
        STUBBORN = 4
    }

    public enum AggressivenessLevels
    {
        LOW = 1,
        MED = 2,
        HIGH = 3,
        INSANE = 4
    }

    public string AcctId;
    public string Name;
    public string Avatar;
    public string CountryCode;
    public int SeatId;
    public long Chips;
    public int BuyinChips;
    public int ChipsWon;
    public int RoundsWon;
    public int StraightWins;

    public int Health;
    public int HealthMax;
    public int BonusHP;
    public int BonusOffense;
    public int BonusDefense;
    public int BoosterId;
    public int ScoreFactor;

    public int TurnTimer;

    /// <summary>
    /// Both flags on means draw phase. Draw off with discard on is what GameState treats as the
    /// drop or discard phase.
    /// </summary>
    public bool DrawPhaseEnabled;
    public bool DiscardPhaseEnabled;

    public bool IsNpc;
    public bool IsSeated;
    public bool IsConnected;
    public bool IsReserved;

    /// <summary>
    /// Replaced with a new EndResult by Init and reset between rounds by GameState.ResetGame.
    /// </summary>
    public EndResult EndGameState;

    public Behaviors Behavior;
    public AggressivenessLevels Aggressiveness;

    public PlayerState()
    {
        Init();
    }

    public void Init()
    {
        AcctId = string.Empty;
        Name = string.Empty;
        Avatar = string.Empty;
        CountryCode = string.Empty;
        Chips = 0;
        BuyinChips = 0;
        ChipsWon = 0;
        RoundsWon = 0;
        StraightWins = 0;
        SeatId = 0;
        Health = 0;
        HealthMax = 100;
        BonusHP = 0;
        BonusOffense = 0;
        BonusDefense = 0;
        BoosterId = 0;
        ScoreFactor = 1;

        DrawPhaseEnabled = false;
        DiscardPhaseEnabled = true;
        IsNpc = false;
        IsSeated = false;
        IsConnected = false;
        IsReserved = false;

        Behavior = Behaviors.NORMAL;
        Aggressiveness = AggressivenessLevels.LOW;
        EndGameState = new EndResult();
    }

    /// <summary>
    /// Passing true starts a turn in draw phase, because both flags must be on for that.
    /// </summary>
    public void SetPlayerPhase(bool enable)
    {
        DrawPhaseEnabled = enable;
        DiscardPhaseEnabled = enable;
    }

    /// <summary>
    /// Adds the delta and clamps the result to the range 0 to HealthMax. Example: 90 + 25 with a
    /// max of 100 gives 100, and 10 - 30 gives 0.
    /// </summary>
    public void SetHealth(int deltaValue)
    {
        Health += deltaValue;
        if (Health > HealthMax)
            Health = HealthMax;
        else if (Health < 0)
            Health = 0;
    }

    public void SetFullHealth()
    {
        Health = HealthMax;
    }

    public bool IsTongitsState()
    {
        return EndGameState.Status == GameState.GameStatus.TONGITS || EndGameState.Status == GameState.GameStatus.BISAKLAT;
    }

    public bool IsAggressive()
    {
        return Aggressiveness != AggressivenessLevels.LOW;
    }

    public string GetCountryFlagKey()
    {
        return "FLAG_" + CountryCode;
    }
}
