/*
 * Holds a player's lifetime statistics on top of UserStatsBase, which receives experience and
 * currency values through the full constructor. The default constructor zeroes every property
 * declared here, and the full one copies its arguments. Each constructor allocates its own 16-byte
 * BestComboHand. FormatStats and FormatRecords build rich-text strings with color and size tags
 * for display. FormatRecords ends with DecodeBestCombo, which reads fixed slots of BestComboHand
 * and joins the labelled bonus items with plus signs.
 */
using System.Collections.Generic;
using JalraNix.Entities;

public class UserStats : UserStatsBase {

    #region Constructors
    public UserStats() {
        GameTokens = 0;
        Winnings = 0;
        VipPoints = 0;
        TongJar = 0;
        LastBattleId = 0;

        GamesPlayed = 0;
        GamesWon = 0;

        BasicsPlayed = 0;
        BasicsWon = 0;

        HeroesPlayed = 0;
        HeroesWon = 0;

        DreamsPlayed = 0;
        DreamsWon = 0;

        CharitiesPlayed = 0;
        CharitiesWon = 0;

        BattlesPlayed = 0;
        BattlesWon = 0;

        FriendsPlayed = 0;
        FriendsWon = 0;

        KillersPlayed = 0;
        KillersWon = 0;

        SideBets = 0;
        Fights = 0;
        Tongits = 0;

        TwoHits = 0;
        KillerHits = 0;
        GrandSlams = 0;
        GrandTongits = 0;
        LuckyAces = 0;
        StraightWins = 0;
        LongestHits = 0;
        BiggestPot = 0;
        // Sixteen slots are kept, though DecodeBestCombo reads only indices 0 through 10.
        BestComboHand = new byte[16];

        TotalReferrals = 0;
    }

    /// <summary>
    /// The parameter order is not the property order: grandTongits comes before twoHits, and
    /// gameTokens is last. Callers must match this positional order exactly.
    /// </summary>
    public UserStats(int expLevel, int expValue, long gameUnits, long gameCurrency, long winnings, int vipPoints, int tongJar, int lastBattleId, int gamesPlayed, int gamesWon, int basicsPlayed, int basicsWon, int heroesPlayed, int heroesWon, int dreamsPlayed, int dreamsWon, int charitiesPlayed, int charitiesWon, int battlesPlayed, int battlesWon, int friendsPlayed, int friendsWon, int killersPlayed, int killersWon, int sideBets, int fights, int tongits, int grandTongits, int twoHits, int killerHits, int grandSlams, int luckyAces, int straightWins, int longestHits, int biggestPot, int totalReferrals, List<byte> bestComboHand, long gameTokens) : base(expLevel, expValue, gameUnits, gameCurrency) {
        GameTokens = gameTokens;
        Winnings = winnings;
        VipPoints = vipPoints;
        TongJar = tongJar;
        LastBattleId = lastBattleId;

        GamesPlayed = gamesPlayed;
        GamesWon = gamesWon;

        BasicsPlayed = basicsPlayed;
        BasicsWon = basicsWon;

        HeroesPlayed = heroesPlayed;
        HeroesWon = heroesWon;

        DreamsPlayed = dreamsPlayed;
        DreamsWon = dreamsWon;

        CharitiesPlayed = charitiesPlayed;
        CharitiesWon = charitiesWon;

        BattlesPlayed = battlesPlayed;
        BattlesWon = battlesWon;

        FriendsPlayed = friendsPlayed;
        FriendsWon = friendsWon;

        KillersPlayed = killersPlayed;
        KillersWon = killersWon;

        SideBets = sideBets;
        Fights = fights;
        Tongits = tongits;

        TwoHits = twoHits;
        KillerHits = killerHits;
        GrandSlams = grandSlams;
        GrandTongits = grandTongits;
        LuckyAces = luckyAces;
        StraightWins = straightWins;
        LongestHits = longestHits;
        BiggestPot = biggestPot;
        // The array is always 16 bytes, and at most 16 list entries are copied into it. A list of
        // 10 fills slots 0 to 9 and leaves 10 to 15 at zero. A longer list is cut at 16, and a
        // null list leaves every slot zero.
        BestComboHand = new byte[16];
        if (bestComboHand != null) {
            bestComboHand.CopyTo(0, BestComboHand, 0, bestComboHand.Count < 16 ? bestComboHand.Count : 16);
        }

        TotalReferrals = totalReferrals;
    }
    #endregion

    #region Public Fields
    public long GameTokens { get; set; }
    public long Winnings { get; set; }
    public int VipPoints { get; set; }
    public int TongJar { get; set; }
    public int LastBattleId { get; set; }

    public int GamesPlayed { get; set; }
    public int GamesWon { get; set; }

    public int BasicsPlayed { get; set; }
    public int BasicsWon { get; set; }

    public int HeroesPlayed { get; set; }
    public int HeroesWon { get; set; }

    public int DreamsPlayed { get; set; }
    public int DreamsWon { get; set; }

    public int CharitiesPlayed { get; set; }
    public int CharitiesWon { get; set; }

    public int BattlesPlayed { get; set; }
    public int BattlesWon { get; set; }

    public int FriendsPlayed { get; set; }
    public int FriendsWon { get; set; }

    public int KillersPlayed { get; set; }
    public int KillersWon { get; set; }

    public int SideBets { get; set; }
    public int Fights { get; set; }
    public int Tongits { get; set; }

    public int TwoHits { get; set; }
    public int KillerHits { get; set; }
    public int GrandSlams { get; set; }
    public int GrandTongits { get; set; }
    public int LuckyAces { get; set; }
    public int StraightWins { get; set; }
    public int LongestHits { get; set; }
    public int BiggestPot { get; set; }
    public byte[] BestComboHand { get; set; }

    public int TotalReferrals { get; set; }
    #endregion

    #region Public Methods
    public string FormatStats() {
        // This is computed before the zero check. With GamesPlayed at 0, float division gives NaN
        // or infinity, but the conditional in the output prints "0.0" instead. Example: 3 won of 8
        // gives 37.5, shown as "37.5" with N1.
        var winPct = (float)GamesWon / (float)GamesPlayed * 100f;
        // Each label opens this color tag and closes it with </color> right after the label text,
        // so only labels are tinted and values keep the default color.
        var styleKey = "<color=#9EA7BF>";
        // N0 formats counts with the current culture's group separator and no decimals. The
        // details section is headed by a label enlarged with a size tag.
        var statString = styleKey + "Games Won: </color>" + GamesWon.ToString("N0") + " of " + GamesPlayed.ToString("N0") + "\n" + styleKey + "Win Percentage: </color>" + (GamesPlayed > 0 ? winPct.ToString("N1") : "0.0") + "%\n" + styleKey + "Side Bets: </color>" + SideBets.ToString("N0") + "\n" + styleKey + "Fights: </color>" + Fights.ToString("N0") + "\n" + styleKey + "Tongits: </color>" + Tongits.ToString("N0") + "\n" + styleKey + "Two Hits: </color>" + TwoHits.ToString("N0") + "\n" + styleKey + "Killer Hits: </color>" + KillerHits.ToString("N0") + "\n" + styleKey + "Grand Slams: </color>" + GrandSlams.ToString("N0") + "\n" + styleKey + "Lucky Aces: </color>" + LuckyAces.ToString("N0") + "\n" + styleKey + "Grand Tongits: </color>" + GrandTongits.ToString("N0") + "\n\n" +
            styleKey + "<size=125%>Games Won Details:</size></color>\n" + styleKey + "Basic Games: </color>" + BasicsWon.ToString("N0") + " of " + BasicsPlayed.ToString("N0") + "\n" + styleKey + "Battle Games: </color>" + BattlesWon.ToString("N0") + " of " + BattlesPlayed.ToString("N0") + "\n" + styleKey + "Friend Games: </color>" + FriendsWon.ToString("N0") + " of " + FriendsPlayed.ToString("N0") + "\n" + styleKey + "Heroes Saga: </color>" + HeroesWon.ToString("N0") + " of " + HeroesPlayed.ToString("N0") + "\n" + styleKey + "Killer Games: </color>" + KillersWon.ToString("N0") + " of " + KillersPlayed.ToString("N0") + "\n" + styleKey + "Dream Matches: </color>" + DreamsWon.ToString("N0") + " of " + DreamsPlayed.ToString("N0") + "\n" + styleKey + "Charity Games: </color>" + CharitiesWon.ToString("N0") + " of " + CharitiesPlayed.ToString("N0") + "\n";

        return statString;
    }

    public string FormatRecords() {
        var styleKey = "<color=#9EA7BF>";
        // Each value carries a unit word. The combo text goes on its own line and is empty when no
        // slot read by DecodeBestCombo is positive.
        var statString = styleKey + "Biggest Pot Won: </color>" + BiggestPot.ToString("N0") + " chips\n" + styleKey + "Winning Streak: </color>" + StraightWins.ToString("N0") + " rounds\n" + styleKey + "Longest Hits: </color>" + LongestHits.ToString("N0") + " rounds\n" + styleKey + "Best Winning Combo: </color>\n" + DecodeBestCombo();

        return statString;
    }

    /// <summary>
    /// With forceNewLine, every item after the first starts on a new line after a trailing " +".
    /// </summary>
    public string DecodeBestCombo(bool forceNewLine = false) {
        string combo = string.Empty;
        var bonusItems = new List<string>();
        int count = 0;

        // The order of these checks sets the display order, which is not index order: slot 7, 9,
        // 8, 10, 6, 5, then 0 with 1, 4, 2 and 3.
        if (BestComboHand[7] > 0) {
            bonusItems.Add("Grand Tongits");
        }
        if (BestComboHand[9] > 0) {
            bonusItems.Add("Grand Slam");
        }
        if (BestComboHand[8] > 0) {
            bonusItems.Add("Two Hits");
        }
        if (BestComboHand[10] > 0) {
            bonusItems.Add("Killer Hits");
        }
        if (BestComboHand[6] > 0) {
            bonusItems.Add("Tongits");
        }
        if (BestComboHand[5] > 0) {
            // Slot 5 is halved with integer division, so 4 gives "2 Secret Melds" and 5 also gives
            // 2.
            count = BestComboHand[5] / 2;
            bonusItems.Add(count.ToString() + (count > 1 ? " Secret Melds" : " Secret Meld"));
        }
        if ((BestComboHand[0] > 0) || (BestComboHand[1] > 0)) {
            // Slots 0 and 1 are added before halving, so values 2 and 2 give "2 Bonus Cards".
            count = (BestComboHand[0] + BestComboHand[1]) / 2;
            bonusItems.Add(count.ToString() + (count > 1 ? " Bonus Cards" : " Bonus Card"));
        }
        if (BestComboHand[4] > 0) {
            count = BestComboHand[4];
            bonusItems.Add(count.ToString() + (count > 1 ? " Burned Players" : " Burned Player"));
        }
        if (BestComboHand[2] > 0) {
            count = BestComboHand[2];
            bonusItems.Add(count.ToString() + (count > 1 ? " Challengers" : " Challenger"));
        }
        if (BestComboHand[3] > 0) {
            // Slot 3 is printed as its raw number, with no singular or plural choice.
            bonusItems.Add(BestComboHand[3].ToString() + " Total Variable Pay");
        }

        // Items A, B and C become "A + B + C", or "A +\nB +\nC" when forceNewLine is set. An empty
        // list returns an empty string.
        for (int i = 0, iLen = bonusItems.Count; i < iLen; i++) {
            if (i > 0) {
                combo += forceNewLine ? " +\n" : " + ";
            }
            combo += bonusItems[i];
        }
        return combo;
    }
    #endregion
}
