/*
 * Sorts a hand of card indices into melds and leftover cards, and defines the integer encoding
 * those groupings use. Cards are indices 0 to 51 with value index + 1, suit ceil(value / 13) and
 * rank value mod 13 (0 read as 13); values of 53 and up are handled as jokers. GroupCards is the
 * entry point: ValueSort or SuitSort order the cards, GroupRanks or GroupSuits tag adjacent runs
 * with a group id, and DetachGroups splits kept melds from default-group cards. ArrangeButaws,
 * GroupCombo and SelectBreakScheme then regroup those leftovers and compare schemes by
 * CountButawValue. Each grouped card is a decimal integer made of a two-digit cyphered group id, a
 * two-digit card index and, when built by EncodeCard, two skip digits; the Decode methods read
 * these back.
 */
using System.Collections.Generic;
using JalraNix.Utilities;
using UnityEngine;

public class CardLogic
{
    /// <summary>
    /// GroupCards gives BEST, RANK, SUIT and SECRETS their own strategies and sends every other
    /// value to GroupDefault, including MANUAL and EXCLUDE (which equals GROUP_DEFAULT, 99).
    /// ArrangeButaws treats anything but RANK and SUIT as a comparison of both groupings.
    /// </summary>
    public enum GroupMethods { DEFAULT=60, RANK=61, SUIT=62, BEST=63, SECRETS=64, MANUAL=65, EXCLUDE=GROUP_DEFAULT };
    /// <summary>
    /// Zero-based suit numbers, matching GetValueFromRankAndSuit, where suit multiplies 13;
    /// GetSuitFromValue instead returns 1 to 4, one above these.
    /// </summary>
    public enum Suits { SPADE = 0, HEART = 1, CLUB = 2, DIAMOND = 3 };

    /// <summary>
    /// Byte ids of table areas. GetCardAreaByPlayer and IsDropArea map players 1 to 3 onto the hand
    /// and drop ids, and AREA_DEFAULT is returned for any other player number.
    /// </summary>
    public const byte AREA_DEFAULT = 80;
    public const byte AREA_P1HAND = 81;
    public const byte AREA_P2HAND = 82;
    public const byte AREA_P3HAND = 83;
    public const byte AREA_P4HAND = 84;
    public const byte AREA_P1DROP = 85;
    public const byte AREA_P2DROP = 86;
    public const byte AREA_P3DROP = 87;
    public const byte AREA_P4DROP = 88;
    public const byte AREA_DECKPILE = 89;
    public const byte AREA_DUMPPILE = 90;

    /// <summary>
    /// VIEW_DUMP has no explicit value, so it takes the one after DUMP_PILE, which is 91.
    /// </summary>
    public enum CardAreas : byte
    {
        P1_HAND = AREA_P1HAND,
        P2_HAND = AREA_P2HAND,
        P3_HAND = AREA_P3HAND,
        P1_DROP = AREA_P1DROP,
        P2_DROP = AREA_P2DROP,
        P3_DROP = AREA_P3DROP,
        DECK_PILE = AREA_DECKPILE,
        DUMP_PILE = AREA_DUMPPILE,
        VIEW_DUMP
    }

    public const byte GROUP_MARKER = 96;
    public const byte GROUP_SKIPS1 = 97;
    public const byte GROUP_SKIPS2 = 98;
    /// <summary>
    /// Id of ungrouped cards. CypherGroupId leaves it unchanged, so it reads 99 whether cyphered or
    /// not, which lets callers pass CypherGroupId(GROUP_DEFAULT) to both cyphered and decyphered
    /// comparisons.
    /// </summary>
    public const byte GROUP_DEFAULT= 99;
    /// <summary>
    /// Added to every other group id so the id always has two digits: group 0 becomes 10 and group
    /// 51 becomes 61. This lets the Decode methods read the id as the first two digits.
    /// </summary>
    public const byte GROUP_CYPHER = 10;

    /// <summary>
    /// Sort directions for ValueSort, SuitSort, MemberSort and the id listers; ORDER_NONE keeps the
    /// order of first appearance.
    /// </summary>
    public const byte ORDER_NONE = 50;
    public const byte ORDER_DESC = 51;
    public const byte ORDER_ASC = 52;

    /// <summary>
    /// Added to joker entries in ValueSort. The largest regular entry is rank 13, suit 4, which
    /// gives 1304, so 1400 plus a value of 53 or 54 always sorts after every regular card.
    /// </summary>
    private const int JOKER_CYPHER = 1400;
    /// <summary>
    /// Sentinel appended to lists so the last run is flushed inside the loop. As an encoded card it
    /// reads group 98, decyphered 88, which matches no card-index group id and is not 99, so it
    /// always ends the current run.
    /// </summary>
    private const int DUMMY_CARD = 9800;

    /// <summary>
    /// Modes for DetachGroups. REMOVE_BUTAW keeps non-default groups of more than two cards;
    /// RETAIN_BUTAW keeps default-group runs, plus two-card groups when includeDuos is set.
    /// </summary>
    public const int REMOVE_BUTAW = 70;
    public const int RETAIN_BUTAW = 71;

    public CardLogic()
    {
    }

    /// <summary>
    /// Returns the hand as encoded cards, with the kept melds first. RANK, SUIT and SECRETS each
    /// settle on one grouping and then send the leftovers through ArrangeButaws. BEST builds two
    /// complete GroupCombo schemes and keeps the one with the lower leftover value. When
    /// forceRegroup is set and the whole result is not one meld, ForceRegroup collapses it into a
    /// single group.
    /// </summary>
    public static List<int> GroupCards(List<int> cardIndeces, GroupMethods groupMethod = GroupMethods.BEST, bool forceRegroup = false)
    {
        List<int> currentIndeces = new List<int>();
        List<int> r_indecesByRanks, r_indecesBySuits;
        bool doBFarrangeButaws = false;

        switch (groupMethod)
        {
            case GroupMethods.RANK:
                currentIndeces = GroupRanks(ValueSort(cardIndeces, ORDER_ASC));
                doBFarrangeButaws = true;
                break;

            case GroupMethods.SUIT:
                currentIndeces = GroupSuits(SuitSort(cardIndeces, ORDER_ASC));
                doBFarrangeButaws = true;
                break;

            case GroupMethods.SECRETS:
                r_indecesByRanks = GroupRanks(ValueSort(cardIndeces, ORDER_ASC));
                r_indecesBySuits = GroupSuits(SuitSort(cardIndeces, ORDER_ASC));
                // Secret counts decide first; butaw value is compared only when both groupings
                // contain secret melds.
                int r_secretsByRank = CountSecrets(r_indecesByRanks);
                int r_secretsBySuit = CountSecrets(r_indecesBySuits);
                if (r_secretsByRank == 0 && r_secretsBySuit == 0)
                {
                    currentIndeces = r_indecesByRanks;
                }
                else if (r_secretsByRank == 0)
                {
                    currentIndeces = r_indecesBySuits;
                }
                else if (r_secretsBySuit == 0)
                {
                    currentIndeces = r_indecesByRanks;
                }
                else
                {
                    int r_butawValueByRank = CountButawValue(r_indecesByRanks);
                    int r_butawValueBySuit = CountButawValue(r_indecesBySuits);
                    // Suits win when they have at least as many secrets and no higher value, or
                    // fewer secrets and a strictly lower value. Example: ranks with 2 secrets at
                    // 20 against suits with 1 at 15 gives suits; ranks with 2 at 20 against suits
                    // with 1 at 20 gives ranks.
                    if ((r_secretsBySuit >= r_secretsByRank && r_butawValueBySuit <= r_butawValueByRank) || 
                        (r_secretsBySuit <  r_secretsByRank && r_butawValueBySuit <  r_butawValueByRank))
                        currentIndeces = r_indecesBySuits;
                    else
                        currentIndeces = r_indecesByRanks;
                }
                doBFarrangeButaws = true;
                break;

            case GroupMethods.BEST:
                List<int> r_indecesByRanksByButaw;
                List<int> r_indecesBySuitsByButaw;
                // Each GroupCombo result already ends with arranged butaws, so BEST leaves
                // doBFarrangeButaws false.
                r_indecesByRanksByButaw = SelectBreakScheme(GroupCombo(cardIndeces, true));
                r_indecesBySuitsByButaw = SelectBreakScheme(GroupCombo(cardIndeces, false));
                int r_butawValueByRankByButaw = CountButawValue(r_indecesByRanksByButaw);
                int r_butawValueBySuitByButaw = CountButawValue(r_indecesBySuitsByButaw);
                if (r_butawValueByRankByButaw < r_butawValueBySuitByButaw)
                {
                    currentIndeces = r_indecesByRanksByButaw;
                }
                else if (r_butawValueBySuitByButaw < r_butawValueByRankByButaw)
                {
                    currentIndeces = r_indecesBySuitsByButaw;
                }
                else if (r_butawValueByRankByButaw == r_butawValueBySuitByButaw)
                {
                    // On equal leftover value the scheme with fewer default-group cards wins, and
                    // a full tie goes to ranks.
                    if ( CountGroupMembersById(r_indecesByRanksByButaw, CypherGroupId(GROUP_DEFAULT)) <= 
                         CountGroupMembersById(r_indecesBySuitsByButaw, CypherGroupId(GROUP_DEFAULT)) )
                     {
                        currentIndeces = r_indecesByRanksByButaw;
                     }
                     else
                     {
                        currentIndeces = r_indecesBySuitsByButaw;
                     }
                }
                break;

            default:
                // Every card goes to group 99 and no melds are formed.
                currentIndeces = GroupDefault(cardIndeces);
                break;
        }

        if (doBFarrangeButaws)
        {
            // The leftovers (default cards and two-card groups, as plain indices) are regrouped,
            // removed from the list and appended after the melds of three or more, so those melds
            // always come first.
            List<int> r_butaws = ArrangeButaws(DetachGroups(currentIndeces, RETAIN_BUTAW, true, true), groupMethod);
            currentIndeces = DetachGroups(currentIndeces, REMOVE_BUTAW);
            currentIndeces.AddRange(r_butaws);
        }

        // IsMeld tests the whole list as one group, not group by group.
        if (forceRegroup && !IsMeld(currentIndeces))
        {
            currentIndeces = ForceRegroup(currentIndeces);
        }

        return currentIndeces;
    }

    /// <summary>
    /// Puts every card into one group whose id is the first card's index: [4, 5, 6] becomes 140400,
    /// 140500, 140600. An empty list stays empty.
    /// </summary>
    private static List<int> ForceRegroup(List<int> groupedIndeces)
    {
        List<int> r_groupedIndeces = new List<int>();
        if (groupedIndeces.Count > 0)
        {
            List<int> r_cardIndeces = DecodeCardIndeces(groupedIndeces);
            int r_groupId = r_cardIndeces[0]; // first index is now grouped by its own value
            foreach (int i in r_cardIndeces)
            {
                r_groupedIndeces.Add(EncodeCard(r_groupId, i));
            }
        }
        return r_groupedIndeces;
    }

    // default grouping - every card goes to the default group
    private static List<int> GroupDefault(List<int> cardIndeces)
    {
        List<int> r_encodedIndeces = new List<int>();

        foreach (int i in cardIndeces)
        {
            // Index 7 encodes as 990700.
            r_encodedIndeces.Add(EncodeCard(GROUP_DEFAULT, i));
        }

        return r_encodedIndeces;
    }

    /// <summary>
    /// Expects rank-sorted input and tags each run of equal rank. Runs of two or more take the
    /// cyphered index of their first card as group id, and single cards take 99. Codes are the
    /// group id followed by the two-digit index, with no skip digits. Example [0, 13, 26, 1]: the
    /// three aces give 1000, 1013, 1026 and the two gives 9901. The sentinel is appended to the
    /// passed list, which here is always a fresh list from ValueSort.
    /// </summary>
    private static List<int> GroupRanks(List<int> sortedIndeces)
    {
        sortedIndeces.Add(DUMMY_CARD); // dummy card - loop ends programmatically after dummy card

        List<int> r_groupedIndeces = new List<int>();
        int r_indecesSize = sortedIndeces.Count;

        int r_groupId = GROUP_DEFAULT;
        int r_rankPrev = 0;
        int r_rank = 0;
        int r_numOf = 0;
        for (int i = 0; i < r_indecesSize; i++)
        {
            if (sortedIndeces[i] != DUMMY_CARD)
            { 
                // Rank is (index + 1) mod 13 with 0 read as 13, the same rule GetRankFromValue
                // uses for values below 53.
                r_rank = sortedIndeces[i] + 1; 
                r_rank = r_rank % 13; 
                if (r_rank == 0) r_rank = 13;
            }

            // A run is flushed when the rank changes or the sentinel arrives. The i != 0 test
            // stops the first card from flushing an empty run, so it falls to the else branch and
            // starts the count at 1.
            if (sortedIndeces[i] == DUMMY_CARD || (i != 0 && r_rank != r_rankPrev) )
            {
                if (r_numOf > 1) r_groupId = CypherGroupId(sortedIndeces[i-r_numOf]); else r_groupId = GROUP_DEFAULT;
                // Emits the r_numOf cards just before position i, in their original order.
                for (int j = r_numOf; j >= 1; j--)
                {
                    string val = r_groupId.ToString() + StringUtils.NormalizeDigits(sortedIndeces[i-j], 2);
                    r_groupedIndeces.Add(System.Convert.ToInt32(val));
                }
                // The card at i starts the next run.
                r_numOf = 1;
            }
            else
            {
                r_numOf++;
            }
                
            r_rankPrev = r_rank;
        }

        return r_groupedIndeces;
    }

    /// <summary>
    /// Expects index-sorted input and tags runs of same-suit cards whose indices step by exactly
    /// one, so each run is a sequence in one suit; ids follow the GroupRanks rule. Example [3, 4,
    /// 5, 9] gives 1303, 1304, 1305, then 9909. A repeated index breaks a run because its
    /// difference is 0.
    /// </summary>
    private static List<int> GroupSuits(List<int> sortedIndeces)
    {
        sortedIndeces.Add(DUMMY_CARD);

        List<int> r_groupedIndeces = new List<int>();
        int r_indecesSize = sortedIndeces.Count;

        int r_groupId = GROUP_DEFAULT;
        int r_val = 0;
        int r_numOf = 0;
        int r_suit = 0;
        for (int i = 0; i < r_indecesSize; i++)
        {
            if (sortedIndeces[i] != DUMMY_CARD)
            { 
                r_suit = GetSuitFromValue(sortedIndeces[i] + 1); 
            }

            // r_val holds the previous card's suit. When the sentinel arrives r_suit keeps the
            // last real suit, and the sentinel test alone forces the flush.
            if (sortedIndeces[i] == DUMMY_CARD || (i != 0 && (r_suit != r_val || UnityEngine.Mathf.Abs(sortedIndeces[i] - sortedIndeces[i-1]) != 1)) )
            {
                if (r_numOf > 1) r_groupId = CypherGroupId(sortedIndeces[i-r_numOf]); else r_groupId = GROUP_DEFAULT;
                for (int j = r_numOf; j >= 1; j--)
                {
                    string val = r_groupId.ToString() + StringUtils.NormalizeDigits(sortedIndeces[i-j], 2);
                    r_groupedIndeces.Add(System.Convert.ToInt32(val));
                }
                r_numOf = 1;
            }
            else
            {
                r_numOf++;
            }
                
            r_val = r_suit;
        }

        return r_groupedIndeces;
    }

    /// <summary>
    /// Builds one complete scheme in three parts. First come the melds of three or more from the
    /// priority grouping, then the melds of three or more that the other grouping finds among the
    /// leftovers, then the remaining cards arranged by ArrangeButaws. A card kept by the first pass
    /// is never offered to the second.
    /// </summary>
    private static List<int> GroupCombo(List<int> cardIndeces, bool ranksPriority = true)
    {
        List<int> r_groupedIndeces = new List<int>();

        List<int> r_meldsPriority = ranksPriority ? GroupRanks(ValueSort(cardIndeces, ORDER_ASC)) : GroupSuits(SuitSort(cardIndeces, ORDER_ASC));

        r_groupedIndeces.AddRange(DetachGroups(r_meldsPriority, REMOVE_BUTAW));

        // Two-card groups from the first pass are broken up here and offered to the second
        // grouping along with the default cards.
        List<int> r_meldsSecond = ranksPriority ? 
                                                    GroupSuits(SuitSort( DetachGroups(r_meldsPriority, RETAIN_BUTAW, true, true), ORDER_ASC)) : 
                                                    GroupRanks(ValueSort(DetachGroups(r_meldsPriority, RETAIN_BUTAW, true, true), ORDER_ASC));

        r_groupedIndeces.AddRange(DetachGroups(r_meldsSecond, REMOVE_BUTAW));

        List<int> r_butaws2 = ArrangeButaws(DetachGroups(r_meldsSecond, RETAIN_BUTAW, true, true), GroupMethods.BEST);
        r_groupedIndeces.AddRange(r_butaws2);

        return r_groupedIndeces;
    }

    /// <summary>
    /// Orders plain indices by rank, then suit, by mapping each to rank * 100 + suit and back.
    /// Example: index 14 (value 15, suit 2, rank 2) maps to 202 and returns as 2 + 13 * (2 - 1) =
    /// 15, index 14. Values of 53 and up skip the mapping and sort last under JOKER_CYPHER, or
    /// first with ORDER_DESC. The input list is left unchanged.
    /// </summary>
    public static List<int> ValueSort(List<int> cardIndeces, int sortMethod = ORDER_ASC)
    {
        List<int> r_sortedIndeces = new List<int>();
        List<int> r_entryList = new List<int>();

        int r_val = 0;
        int r_suit = 0;
        int r_rank = 0;

        foreach (int i in cardIndeces)
        {
            r_val = i + 1;
            if (r_val < 53)
            {
                r_suit = GetSuitFromValue(r_val);
                r_rank = GetRankFromValue(r_val);
                r_val = r_rank * 100 + r_suit;
            }
            else
            {
                r_val += JOKER_CYPHER;
            }
            r_entryList.Add(r_val);
        }

        r_entryList.Sort();
        if (sortMethod == ORDER_DESC) r_entryList.Reverse();

        foreach (int i in r_entryList)
        {
            int val = i;
            if (val > JOKER_CYPHER)
            {
                val -= JOKER_CYPHER;
            }
            else
            {
                // Undoes the mapping: the hundreds give the rank, the remainder the suit, and
                // value = rank + 13 * (suit - 1).
                r_rank = (int)UnityEngine.Mathf.Floor(val / 100);
                r_suit = val - r_rank * 100;
                val = r_rank + 13 * (r_suit - 1);
            }
            r_sortedIndeces.Add(val - 1);
        }

        return r_sortedIndeces;
    }

    /// <summary>
    /// Plain numeric sort of a copy. Since index = 13 * (suit - 1) + rank - 1, ascending order goes
    /// suit by suit, ace to king, which is the order GroupSuits needs to see runs.
    /// </summary>
    private static List<int> SuitSort(List<int> cardIndeces, int sortMethod = ORDER_ASC)
    {
        List<int> r_sortedIndeces = new List<int>(cardIndeces);
        
        r_sortedIndeces.Sort();
        if (sortMethod == ORDER_DESC) r_sortedIndeces.Reverse();

        return r_sortedIndeces;
    }

    /// <summary>
    /// Reorders encoded cards group by group. Each non-default group gets a key of cyphered member
    /// count, cyphered rank of its first card and cyphered group id, two digits each, so the
    /// numeric sort orders by count, then rank, then id. Example: a three-card group with id 24
    /// (first index 14, rank 2) keys as 131224. With memberCountPriority off every count is 0,
    /// cyphered to 10.
    /// </summary>
    public static List<int> MemberSort(List<int> encodedIndeces, bool memberCountPriority = true, int sortMethod = ORDER_DESC)
    {
        List<int> r_sortedIndeces = new List<int>();
        List<int> r_groupIds = DecodeCypheredGroupIds(encodedIndeces);

        List<int> r_entryList = new List<int>();
        foreach (int cypheredGroupId in r_groupIds)
        {
            if (cypheredGroupId == CypherGroupId(GROUP_DEFAULT))
            {
                continue;
            }

            int r_groupCount = 0;
            if (memberCountPriority)
            {
                r_groupCount = CountGroupMembersById(encodedIndeces, DecypherGroupId(cypheredGroupId));
            }
            // The decyphered id is the first card's index, so adding 1 gives its value and this
            // gives its rank.
            int r_groupRank = cypheredGroupId == 99 ? 99 : GetRankFromValue(DecypherGroupId(cypheredGroupId) + 1);

            r_entryList.Add(System.Convert.ToInt32(CypherGroupId(r_groupCount).ToString() + CypherGroupId(r_groupRank).ToString() + cypheredGroupId.ToString()));
        }

        r_entryList.Sort();
        if (sortMethod == ORDER_DESC) r_entryList.Reverse();

        foreach (int i in r_entryList)
        {
            int groupId = DecodeCardSkips(i); // group id is encoded in the last 2 digits of the sort entry
            // DetachGroupById collects every member of the group wherever it sits, so each group
            // comes out contiguous.
            r_sortedIndeces.AddRange(DetachGroupById(encodedIndeces, groupId, true));
        }

        r_sortedIndeces.AddRange(DetachGroups(encodedIndeces, RETAIN_BUTAW, false, false)); // mop up rest

        return r_sortedIndeces;
    }

    /// <summary>
    /// Tries to lower the leftover value by breaking up one secret meld. Each meld passing
    /// IsSecretMeld with includeBreakGroup, so four-card sequences count, is tried in turn: its
    /// cards plus the leftovers are regrouped both ways by GroupCombo. The first regrouping that
    /// beats the original CountButawValue ends the search, and ranks is used whenever ranks
    /// improves. Otherwise a copy of the input is returned.
    /// </summary>
    private static List<int> SelectBreakScheme(List<int> groupedIndeces)
    {
        List<int> r_groupedIndeces = new List<int>(groupedIndeces);

        List<int> r_indeces = DetachGroups(groupedIndeces, CardLogic.REMOVE_BUTAW);
        List<int> r_groupIds;
        
        r_groupIds = DecodeCypheredGroupIds(r_indeces);

        foreach (int cypheredGroupId in r_groupIds)
        {
            if (IsSecretMeld(DetachGroupById(r_indeces, cypheredGroupId, true), true))
            {
                List<int> r_indecesTry = DetachGroupById(r_indeces, cypheredGroupId, true, true);
                // The try list holds only plain indices, so GroupCombo can encode them afresh.
                r_indecesTry.AddRange(DetachGroups(groupedIndeces, RETAIN_BUTAW, true, true)); // detach buttaws            
                List<int> r_groupedByRanks = GroupCombo(r_indecesTry, true);
                List<int> r_groupedBySuits = GroupCombo(r_indecesTry, false);

                int r_butawValueOrig = CountButawValue(groupedIndeces);
                int r_butawValueByRank = CountButawValue(r_groupedByRanks);
                int r_butawValueBySuit = CountButawValue(r_groupedBySuits);

                if (r_butawValueByRank < r_butawValueOrig || r_butawValueBySuit < r_butawValueOrig)
                {
                    // r_indeces holds melds only; the old leftovers still appear because they are
                    // inside the regrouping appended next.
                    r_groupedIndeces = DetachGroupById(r_indeces, cypheredGroupId, false);
                    r_groupedIndeces.AddRange(r_butawValueByRank < r_butawValueOrig ? r_groupedByRanks : r_groupedBySuits);
                    break;
                }
            }
        }
        return r_groupedIndeces;
    }

    /// <summary>
    /// Values 1 to 52 map to ranks 1 to 13, with 13, 26, 39 and 52 giving 0, read as 13. The value
    /// 99 and values of 53 or more come back unchanged, so jokers rank as 53 and 54.
    /// </summary>
    public static int GetRankFromValue(int value)
    {
        int r_val = value;
        if (value != 99 && value < 53)
        {
            r_val = value % 13;
            if (r_val == 0) r_val = 13;
        }
        return r_val;
    }

    public static int GetRankFromEncodedIndex(int encodedIndex)
    {
        return GetRankFromValue(DecodeCardIndex(encodedIndex) + 1);
    }

    /// <summary>
    /// Values 1 to 13 give 1, 14 to 26 give 2, and so on up to 4 for 40 to 52; 53 and 54 give 5.
    /// </summary>
    public static int GetSuitFromValue(int value)
    {
        return (int)UnityEngine.Mathf.Ceil(value / 13f);
    }

    /// <summary>
    /// Suit is zero-based here: rank 2 with suit 1 gives value 15, index 14.
    /// </summary>
    public static int GetIndexFromRankAndSuit(int rank, int suit)
    {
        return GetValueFromRankAndSuit(rank, suit) - 1;
    }

    private static int GetValueFromRankAndSuit(int rank, int suit)
    {
        return (suit * 13 + rank);
    }
    
    /// <summary>
    /// Filters by cyphered group id, because the id is read without decyphering. detachCards true
    /// keeps the members and false keeps everything else. Order is preserved, and indecesOnly
    /// returns bare card indices.
    /// </summary>
    public static List<int> DetachGroupById(List<int> groupedIndeces, int cypheredGroupId, bool detachCards = true, bool indecesOnly = false)
    {
        List<int> r_groupedIndeces = new List<int>();
        
        int r_groupId;
        foreach (int i in groupedIndeces)
        {
            r_groupId = DecodeCardGroupId(i, false);
            if (   (r_groupId == cypheredGroupId && detachCards) || 
                   (r_groupId != cypheredGroupId && !detachCards) )
            {
                if (indecesOnly)
                    r_groupedIndeces.Add(DecodeCardIndex(i));
                else
                    r_groupedIndeces.Add(i);
            }
        }

        return r_groupedIndeces;
    }

    /// <summary>
    /// Walks the list as runs of consecutive cards that share a decyphered group id, so a group
    /// split across the list is judged as separate runs; output from GroupRanks and GroupSuits
    /// keeps each group contiguous. A run is kept if it is the default group in RETAIN_BUTAW, a
    /// non-default group of more than two in REMOVE_BUTAW, or exactly two cards with includeDuos in
    /// either mode.
    /// </summary>
    public static List<int> DetachGroups(List<int> groupedIndeces, int mode = REMOVE_BUTAW, bool includeDuos = false, bool indecesOnly = false)
    {
        List<int> r_cardIndeces = new List<int>(groupedIndeces);
        List<int> r_groupedIndeces = new List<int>();
        List<int> r_trialList = new List<int>();

        int r_groupIdPrev = -1;

        r_cardIndeces.Add(DUMMY_CARD); // dummy card - loop ends programmatically after dummy card

        int r_groupId;
        foreach (int i in r_cardIndeces)
        {
            r_groupId = DecodeCardGroupId(i);
            // r_groupIdPrev starts at -1, so the first card starts a run instead of flushing an
            // empty one. The sentinel itself enters the trial list but is never flushed.
            if (r_groupId != r_groupIdPrev && r_groupIdPrev != -1)
            {
                int r_numOf = r_trialList.Count;
                if ((r_groupIdPrev == GROUP_DEFAULT && mode == RETAIN_BUTAW) ||
                    ((r_groupIdPrev != GROUP_DEFAULT && mode == REMOVE_BUTAW && r_numOf > 2) ||
                    (includeDuos && r_numOf == 2)) )
                {
                    r_groupedIndeces.AddRange(r_trialList);
                }
                r_trialList = new List<int>();
            }
            
            if (indecesOnly)
                r_trialList.Add(DecodeCardIndex(i));
            else
                r_trialList.Add(i);
            r_groupIdPrev = r_groupId;
        }

        return r_groupedIndeces;
    }

    /// <summary>
    /// Regroups leftover plain indices by the requested method; for any other method it groups both
    /// ways and keeps the result with fewer default-group cards, with ties going to ranks. Cards
    /// still ungrouped are rank-sorted and re-encoded as 99, index, 00. They come after the grouped
    /// cards, which include pairs and any new runs.
    /// </summary>
    private static List<int> ArrangeButaws(List<int> cardIndeces, GroupMethods groupMethod = GroupMethods.BEST)
    {
        List<int> r_encodedIndeces = new List<int>();
        List<int> r_encodedIndeces1 = new List<int>();
        List<int> r_indeces;
        List<int> r_groupedIndeces = new List<int>();

        switch (groupMethod) // re-group the butaws ONLY
        {
            case GroupMethods.RANK:
                r_groupedIndeces = GroupRanks(ValueSort(cardIndeces, ORDER_ASC));
                break;

            case GroupMethods.SUIT:
                r_groupedIndeces = GroupSuits(SuitSort(cardIndeces, ORDER_ASC));
                break;

            default:
                r_encodedIndeces = GroupRanks(ValueSort(cardIndeces, ORDER_ASC));
                r_encodedIndeces1 = GroupSuits(SuitSort(cardIndeces, ORDER_ASC));

                if (CountGroupMembersById(r_encodedIndeces, CypherGroupId(GROUP_DEFAULT)) <= 
                    CountGroupMembersById(r_encodedIndeces1, CypherGroupId(GROUP_DEFAULT)))
                {
                    r_groupedIndeces = r_encodedIndeces;
                }
                else
                {
                    r_groupedIndeces = r_encodedIndeces1;
                }
                break;
        }

        r_indeces = ValueSort(DetachGroupById(r_groupedIndeces, CypherGroupId(GROUP_DEFAULT), true, true), ORDER_ASC); // fetch all the butaws and sort them by value

        int r_count = r_indeces.Count;
        for (int i = 0; i < r_count; i++)
        {
            r_indeces[i] = EncodeCard(GROUP_DEFAULT, r_indeces[i], 0);
        }

        r_encodedIndeces1 = DetachGroupById(r_groupedIndeces, CypherGroupId(GROUP_DEFAULT), false);
        r_encodedIndeces1.AddRange(r_indeces);
        return r_encodedIndeces1;
    }

    /// <summary>
    /// Example: group 14 with index 5 gives "24" + "05" + "00" = 240500, while GROUP_DEFAULT stays
    /// 99, so index 7 gives 990700. Because cyphering keeps the id at two digits, each part sits at
    /// a fixed position.
    /// </summary>
    public static int EncodeCard(int cardGroup, int cardIndex, int cardSkips = 0)
    {
        // CONVENTION: first 2 digits represent the group ID, next 2 digits the card index, last 2 digits the card skips
        return System.Convert.ToInt32(CypherGroupId(cardGroup).ToString() + StringUtils.NormalizeDigits(cardIndex, 2) + StringUtils.NormalizeDigits(cardSkips, 2));
    }

    public static List<int> EncodeCards(List<int> cardIndeces, int groupId, int cardSkips = 0)
    {
        List<int> r_encodedIndeces = new List<int>();

        foreach (int i in cardIndeces)
        {
            r_encodedIndeces.Add(EncodeCard(groupId, i, cardSkips));
        }

        return r_encodedIndeces;
    }

    /// <summary>
    /// Reads the first two digits and decyphers them unless told not to: 241400 gives 14, or 24
    /// when decypherGroupId is false.
    /// </summary>
    public static int DecodeCardGroupId(int groupedIndex, bool decypherGroupId = true)
    {
        int r_groupId = StringUtils.LeftParseInt(groupedIndex.ToString(), 2);
        return decypherGroupId ? DecypherGroupId(r_groupId) : r_groupId;
    }

    /// <summary>
    /// Reads the two digits after the group id. This is the card index both in six-digit EncodeCard
    /// codes and in the four-digit codes from GroupRanks and GroupSuits.
    /// </summary>
    public static int DecodeCardIndex(int groupedIndex)
    {
        return StringUtils.MidParseInt(groupedIndex.ToString(), 2, 2);
    }

    public static List<int> DecodeCardIndeces(List<int> groupedIndeces)
    {
        List<int> r_groupedIndeces = new List<int>();

        foreach (int i in groupedIndeces)
        {
            r_groupedIndeces.Add(DecodeCardIndex(i));
        }

        return r_groupedIndeces;
    }

    /// <summary>
    /// Reads the last two digits; MemberSort uses this to pull the group id out of its sort keys.
    /// </summary>
    public static int DecodeCardSkips(int groupedIndex)
    {
        return StringUtils.RightParseInt(groupedIndex.ToString(), 2);
    }

    /// <summary>
    /// Only the default id is left as is; every other id gains 10, so 5 becomes 15.
    /// </summary>
    public static int CypherGroupId(int groupId)
    {
        // rank/suit pairs are sometimes cyphered within group ids to fit within expected character fields
        return groupId != GROUP_DEFAULT  ? groupId + GROUP_CYPHER : groupId;
    }

    public static int DecypherGroupId(int cypheredGroupId)
    {
        // rank/suit pairs are sometimes cyphered within group ids to fit within expected character fields
        return cypheredGroupId != GROUP_DEFAULT ? cypheredGroupId - GROUP_CYPHER : cypheredGroupId;
    }

    /// <summary>
    /// Returns distinct cyphered group ids in order of first appearance, including 99 when default
    /// cards are present. Any sort method other than ORDER_NONE sorts them numerically.
    /// </summary>
    public static List<int> DecodeCypheredGroupIds(List<int> groupedIndeces, int sortMethod = ORDER_NONE)
    {
        List<int> r_cypheredGroupIds = new List<int>();

        foreach (int i in groupedIndeces)
        {
            if (r_cypheredGroupIds.IndexOf(DecodeCardGroupId(i, false)) == -1)
            {
                r_cypheredGroupIds.Add(DecodeCardGroupId(i, false));
            }
        }

        if (sortMethod != ORDER_NONE)
        {
            r_cypheredGroupIds.Sort();
            if (sortMethod == ORDER_DESC)
            {
                r_cypheredGroupIds.Reverse();
            }
        }

        return r_cypheredGroupIds;
    }

    /// <summary>
    /// Works like DecodeCypheredGroupIds, but returns decyphered ids and leaves out the default
    /// group.
    /// </summary>
    public static List<int> GetDistinctGroupIds(List<int> encodedIndeces, int sortMethod = ORDER_NONE)
    {
        List<int> r_groupIds = new List<int>();

        foreach (int i in encodedIndeces)
        {
            int groupId = DecodeCardGroupId(i, true);
            if (r_groupIds.IndexOf(groupId) == -1 && groupId != GROUP_DEFAULT)
            {
                r_groupIds.Add(groupId);
            }
        }

        if (sortMethod != ORDER_NONE)
        {
            r_groupIds.Sort();
            if (sortMethod == ORDER_DESC)
            {
                r_groupIds.Reverse();
            }
        }

        return r_groupIds;
    }

    /// <summary>
    /// Only players 1 to 3 are mapped; handsArea picks the hand id over the drop id.
    /// </summary>
    public static byte GetCardAreaByPlayer(int player, bool handsArea = true)
    {
        byte r_areaId = AREA_DEFAULT;
        switch (player)
        {
            case 1:
                r_areaId = handsArea ? AREA_P1HAND : AREA_P1DROP;
                break;
            case 2:
                r_areaId = handsArea ? AREA_P2HAND : AREA_P2DROP;
                break;
            case 3:
                r_areaId = handsArea ? AREA_P3HAND : AREA_P3DROP;
                break;
        }
        return r_areaId;
    }

    public static bool IsDropArea(byte area)
    {
        return (area == AREA_P1DROP || area == AREA_P2DROP || area == AREA_P3DROP);
    }

    /// <summary>
    /// Both tests read the cards in list order, so a sequence must be listed in order to pass.
    /// </summary>
    public static bool IsMeld(List<int> groupedIndeces)
    {
        return (IsXofaKind(groupedIndeces) || IsStraightFlush(groupedIndeces));
    }

    /// <summary>
    /// A secret meld has at least four cards. Any four of a kind qualifies, while a straight flush
    /// needs five unless includeBreakGroup lets four pass. Fewer than four cards always gives
    /// false.
    /// </summary>
    public static bool IsSecretMeld(List<int> groupedIndeces, bool includeBreakGroup = false)
    {
        bool r_isMeld = false;
        int indecesSize = groupedIndeces.Count;

        if (indecesSize >= 4)
        {
            r_isMeld = IsXofaKind(groupedIndeces);
            if (!r_isMeld)
            {
                if (indecesSize > 4 || includeBreakGroup)
                {
                    r_isMeld = IsStraightFlush(groupedIndeces);
                }
            }
        }
        return r_isMeld;
    }

    /// <summary>
    /// True for three or more cards that all match the first card's rank, with ranks 53 and 54
    /// (joker values) accepted in place of any rank. Example: indices 0, 13, 26 are all rank 1, so
    /// true.
    /// </summary>
    public static bool IsXofaKind(List<int> groupedIndeces)
    {
        bool r_isMeld = false;

        if (groupedIndeces.Count >= 3)
        { 
            int rank = GetRankFromValue(DecodeCardIndex(groupedIndeces[0]) + 1);
            foreach (int i in groupedIndeces)
            {
                r_isMeld = true;
                int r_rank1 = GetRankFromValue(DecodeCardIndex(i) + 1); 
                if (r_rank1 != rank && r_rank1 != 53 && r_rank1 != 54)
                {
                    r_isMeld = false;
                    break;
                }
            }
        }
        return r_isMeld;
    }

    /// <summary>
    /// True for three or more cards in the first card's suit where each neighbour differs by
    /// exactly one value. Example: indices 3, 4, 5 (values 4, 5, 6, suit 1) give true. King (13)
    /// and ace (1) are not adjacent, and jokers fall in suit 5.
    /// </summary>
    public static bool IsStraightFlush(List<int> groupedIndeces)
    {
        bool r_isMeld = false;

        if (groupedIndeces.Count >= 3)
        {
            int r_indecesSize = groupedIndeces.Count;
            int r_val = DecodeCardIndex(groupedIndeces[0]) + 1;
            int r_suit = GetSuitFromValue(r_val);
            int r_val1;

            for (int i = 1; i < r_indecesSize; i++)
            {
                r_isMeld = true;
                r_val1 = DecodeCardIndex(groupedIndeces[i]) + 1;
                if (GetSuitFromValue(r_val1) != r_suit || UnityEngine.Mathf.Abs(r_val1 - r_val) != 1)
                {
                    r_isMeld = false;
                    break;
                }
                r_val = r_val1;
            }
        }
        return r_isMeld;
    }

    // Adds cardIndeces to targetIndeces and checks if meld is possible
    public static bool IsMergeable(List<int> cardIndeces, List<int> targetIndeces)
    {
        List<int> r_cardIndeces = new List<int>(cardIndeces);
        r_cardIndeces.AddRange(targetIndeces);
        // GroupCards runs with its BEST default, and the combined encoded list is then tested as a
        // single meld.
        return (IsMeld(GroupCards(r_cardIndeces)));
    }

    /// <summary>
    /// True when the index is present and either ignoreGrouping is set, the card is in the default
    /// group, or its group has fewer than three members, so it is not held in a meld of three or
    /// more. If a match fails that test the search continues, so a duplicate elsewhere can still
    /// match.
    /// </summary>
    public static bool IndecesContainsIndex(int cardIdx, List<int> groupedIndeces, bool ignoreGrouping)
    {
        bool r_containsIndex = false;
        foreach (int i in groupedIndeces)
        {
            if (cardIdx == DecodeCardIndex(i))
            {
                int r_groupId = DecodeCardGroupId(i, false);
                if ( ignoreGrouping || r_groupId == GROUP_DEFAULT ||  DetachGroupById(groupedIndeces, r_groupId).Count < 3)
                {
                    r_containsIndex = true;
                    break;
                }
            }
        }
        return r_containsIndex;
    }

    public static bool IndecesContainsIndex(int cardIdx, List<int> cardIndeces)
    {
        return cardIndeces.IndexOf(cardIdx) != -1;
    }

    /// <summary>
    /// The default group counts as one group when default cards are present.
    /// </summary>
    public static int CountTotalGroups(List<int> groupedIndeces)
    {
        return DecodeCypheredGroupIds(groupedIndeces).Count;
    }

    /// <summary>
    /// Counts non-default groups that pass IsSecretMeld without includeBreakGroup, that is four of
    /// a kind or a straight flush of five or more.
    /// </summary>
    public static int CountSecrets(List<int> groupedIndeces)
    {
        int r_count = 0;

        List<int> r_cypheredGroupIds = DecodeCypheredGroupIds(groupedIndeces);
        foreach (int cypheredGroupId in r_cypheredGroupIds)
        {
            if (cypheredGroupId != CypherGroupId(GROUP_DEFAULT) && 
                IsSecretMeld(DetachGroupById(groupedIndeces, cypheredGroupId, true)))
            {
                r_count++;
            }
        }
        return r_count;
    }

    /// <summary>
    /// Compares against decyphered group ids, and decypherGroupId decyphers the argument first.
    /// Passing CypherGroupId(GROUP_DEFAULT) works because 99 is the same either way.
    /// </summary>
    public static int CountGroupMembersById(List<int> groupedIndeces, int groupId, bool decypherGroupId = false)
    {
        int r_count = 0;

        if (decypherGroupId)
        {
            groupId = DecypherGroupId(groupId);
        }
        foreach (int i in groupedIndeces)
        {
            if (DecodeCardGroupId(i) == groupId)
            {
                r_count++;
            }
        }
        return r_count;
    }

    /// <summary>
    /// Sums points for cards outside melds: ranks 1 to 9 count face value, 10 to king count 10, and
    /// jokers (rank 53, 54) count nothing. Example: ace, seven and king score 1 + 7 + 10 = 18. With
    /// excludeMelds set, any group, the default group included, is skipped when it passes IsMeld as
    /// a whole.
    /// </summary>
    public static int CountButawValue(List<int> groupedIndeces, bool excludeMelds = true)
    {
        int r_butawValue = 0;

        List<int> r_cardIndeces = new List<int>();

        if (excludeMelds)
        {
            // Use the secret meld extraction method to weed out cards belonging to melds
            List<int> r_cypheredGroupIds = DecodeCypheredGroupIds(groupedIndeces);
            foreach (int cypheredGroupId in r_cypheredGroupIds)
            {
                List<int> r_meldIndices = DetachGroupById(groupedIndeces, cypheredGroupId, true);
                if (!IsMeld(r_meldIndices))
                {
                    r_cardIndeces.AddRange(DecodeCardIndeces(r_meldIndices));
                }
            }
        }
        else // the caller can just filter out the butaws portion of the group before calling this method
        {
            r_cardIndeces.AddRange(DecodeCardIndeces(groupedIndeces));
        }

        int r_value = 0;
        
        foreach (int i in r_cardIndeces)
        {
            r_value = GetRankFromValue(i + 1);
            switch(r_value)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    r_butawValue += r_value;
                    break;
                    
                case 10:
                case 11:
                case 12:
                case 13:
                    r_butawValue += 10;
                    break;
            }
        }
        
        return r_butawValue;
    }

    /// <summary>
    /// Widens each byte to an int index, sorting ascending by default.
    /// </summary>
    public static List<int> CardBytesToIndeces(byte[] cardBytes, bool sort = true)
    {
        List<int> r_cardIndeces = new List<int>();
        foreach (byte b in cardBytes)
        {
            r_cardIndeces.Add((int)b);
        }

        if (sort)
            r_cardIndeces.Sort();

        return r_cardIndeces;
    }

    /// <summary>
    /// With sort set, the passed list itself is sorted before conversion, so the caller sees the
    /// new order; each index is then cast to a byte.
    /// </summary>
    public static byte[] CardIndecesToBytes(List<int> cardIndeces, bool sort = true)
    {
        List<byte> r_cardBytes = new List<byte>();
        if (sort)
            cardIndeces.Sort();

        foreach (int i in cardIndeces)
        {
            r_cardBytes.Add((byte)i);
        }

        return r_cardBytes.ToArray();
    }
}
