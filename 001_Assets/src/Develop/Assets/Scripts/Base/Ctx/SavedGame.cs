/*
 * Snapshot of a table's status, mode, deck type, opponent account ids, bet units id, pots and
 * rounds played. The full constructor copies each argument into its field, and FormatSummary
 * renders the deck and hitter pot as a short rich-text summary.
 */
using UnityEngine;

[System.Serializable]
public class SavedGame
{
    public GameState.GameStatus Status;
    public GameSettings.GameModes GameMode;
    public GameSettings.DeckTypes DeckType;
    public System.DateTime LastUpdate;

    public string TableName;
    public string P2AcctId;
    public string P3AcctId;

    public int BetUnitsId;
    public int HitterId;
    public int HitterPot;
    public int KillerPot;
    public int RoundsPlayed;

    /// <summary>
    /// The defaults are an offline standard-deck table with the default DateTime and zero pots.
    /// </summary>
    public SavedGame()
    {
        Status = GameState.GameStatus.NONE;
        GameMode = GameSettings.GameModes.OFFLINE;
        DeckType = GameSettings.DeckTypes.STANDARD;
        LastUpdate = default(System.DateTime);
        TableName = string.Empty;
        P2AcctId = string.Empty;
        P3AcctId = string.Empty;
        BetUnitsId = 0;
        HitterId = 0;
        HitterPot = 0;
        KillerPot = 0;
        RoundsPlayed = 0;
    }

    public SavedGame(GameState.GameStatus status, GameSettings.GameModes gameMode, GameSettings.DeckTypes deckType, System.DateTime lastUpdate, string tableName, string p2AcctId, string p3AcctId, int betUnitsId, int hitterId, int hitterPot, int killerPot, int roundsPlayed)
    {
        Status = status;
        GameMode = gameMode;
        LastUpdate = lastUpdate;
        TableName = tableName;
        P2AcctId = p2AcctId;
        P3AcctId = p3AcctId;
        DeckType = deckType;
        BetUnitsId = betUnitsId;
        HitterId = hitterId;
        HitterPot = hitterPot;
        KillerPot = killerPot;
        RoundsPlayed = roundsPlayed;
    }

    public string FormatSummary()
    {
        // Every deck type other than STANDARD is shown as the jokers deck. The "N0" format adds
        // group separators for the current culture and drops decimals.
        var deckName = (DeckType == GameSettings.DeckTypes.STANDARD) ? "Standard Deck (52 cards)" : "Jokers Deck (54 cards)";
        var summary = "<color=#9EA7BF>Deck: </color>" + deckName +
            "\n<color=#9EA7BF>Hitter Pot: </color>" + HitterPot.ToString("N0") + " chips";

        return summary;
    }
}
