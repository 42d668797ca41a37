/*
 * Holds the game's static catalogs (levels, items, store products, bonuses, achievements,
 * membership tiers, prizes, tournaments, jackpots, jackpot winners, bot opponents and
 * leaderboards) in one singleton, each in a key-to-record DataManager store. Initialisation builds
 * every store empty and then fills only the item catalog and the opponent roster in code. The
 * public getters hand out the live store objects, so other code can fill the remaining stores
 * through them. Query helpers scan the stores in ascending key order to derive VIP tiers, progress
 * fractions, price-sorted product lists, unlocked items and jackpot or tournament state. A
 * separately set server date drives the VIP expiry arithmetic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalraNix;
using JalraNix.Utilities;

/// <summary>
/// Singleton registry of game data whose query methods rely on stores being scanned in ascending
/// key order, so key order stands in for tier and price order throughout.
/// </summary>
public class GameDataManager : MonoSingletonBase<GameDataManager>
{
    // sort modes of the descriptor lists (GetDataList): ALL lists every entry by key
    public enum DescriptorListIndex { ALL = CTConstants.BY_KEY_ASC }

    /// <summary>
    /// One DataManager per catalog, keyed by the numeric id of each record; every query below reads
    /// these fields directly or through the matching property.
    /// </summary>
    private DataManager<int, GameLevel> _gameLevels;
    private DataManager<int, GameItem> _gameItems;
    private DataManager<int, GameProduct> _gameProducts;
    private DataManager<int, GameBonus> _gameBonuses;
    private DataManager<int, GameAchievement> _gameAchievements;
    private DataManager<int, GameMembership> _gameMemberships;
    private DataManager<int, GamePrize> _gamePrizes;
    private DataManager<int, GameTournament> _gameTournaments;
    private DataManager<int, GameJackpot> _gameJackpots;
    /// <summary>
    /// Two stores of the same GameWinner type: GetJackpotWinnersByType picks between them by
    /// jackpot type, and GetJackpotWinnerById checks this one before the next.
    /// </summary>
    private DataManager<int, GameWinner> _gameLuckyAces;
    private DataManager<int, GameWinner> _gameGrandTongits;
    private DataManager<int, GameOpponent> _gameOpponents;
    /// <summary>
    /// Nested container of leaderboard stores, created fresh with the other stores on each call to
    /// InitGameData and returned by Leaderboards().
    /// </summary>
    private GameLeaderboards _gameLeaderboards;
    /// <summary>
    /// Stays at default(DateTime), which is DateTime.MinValue, until SetServerDate runs;
    /// InitGameData does not touch it, so a re-initialisation keeps the last server date.
    /// </summary>
    private DateTime _serverDate;
    //========================================================================================//
    //INIT DEFAULT
    //========================================================================================//
    protected override void InitSingleton()
    {
        // Builds the stores when the singleton is set up, so the item and opponent data exist
        // before any other manager asks for them.
        InitGameData();
    }

    //CONNECT OTHER CONTROLLERS
    public override void LinkExternalManagers()
    {
        
    }

    //INIT GAME DATA
    private void InitGameData()
    {
        // Every store is replaced by a new instance here rather than cleared, so a caller that
        // kept a store from an earlier getter call keeps reading the old, unchanged object.
        _gameLevels = new DataManager<int, GameLevel>();
        _gameItems = new DataManager<int, GameItem>();
        _gameProducts = new DataManager<int, GameProduct>();
        _gameBonuses = new DataManager<int, GameBonus>();
        _gameAchievements = new DataManager<int, GameAchievement>();
        _gameMemberships = new DataManager<int, GameMembership>();
        _gamePrizes = new DataManager<int, GamePrize>();
        _gameTournaments = new DataManager<int, GameTournament>();
        _gameJackpots = new DataManager<int, GameJackpot>();
        _gameLuckyAces = new DataManager<int, GameWinner>();
        _gameGrandTongits = new DataManager<int, GameWinner>();
        _gameOpponents = new DataManager<int, GameOpponent>();
        _gameLeaderboards = new GameLeaderboards();
        // Only items and opponents are filled in code; levels, products, bonuses, memberships,
        // tournaments, jackpots and winners stay empty until some caller fills them through the
        // getters.
        PopulateGameItems();
        PopulateGameOpponents();
    }

    //SET OFFLINE GAME DATA
    public void SetOfflineGameData()
    {
        // Going offline rebuilds everything through InitGameData, discarding any records other
        // code had put into the stores and leaving only the built-in items and opponents.
        InitGameData();
    }

    //POPULATE GAME ITEMS
    private void PopulateGameItems()
    {
        // Chip items, keyed by ItemId, with ItemName and Thumbnail matching BonusUnits. The first
        // group needs no membership and unlocks at levels 1, 2, 4, 6, 8 and 10.
        // GetGameItemByExpLevel and GetBetAmountItems depend on RequiredLevel rising along with
        // the key.
        _gameItems.PutData(1, new GameItem() { ItemId = 1, ItemName = "100", Thumbnail = "CHIP100", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 1, RequiredLevel = 1, RequiredMembership = 0, BonusUnits = 100 });
        _gameItems.PutData(2, new GameItem() { ItemId = 2, ItemName = "200", Thumbnail = "CHIP200", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 1, RequiredLevel = 2, RequiredMembership = 0, BonusUnits = 200 });
        _gameItems.PutData(3, new GameItem() { ItemId = 3, ItemName = "300", Thumbnail = "CHIP300", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 1, RequiredLevel = 4, RequiredMembership = 0, BonusUnits = 300 });
        _gameItems.PutData(4, new GameItem() { ItemId = 4, ItemName = "400", Thumbnail = "CHIP400", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 1, RequiredLevel = 6, RequiredMembership = 0, BonusUnits = 400 });
        _gameItems.PutData(5, new GameItem() { ItemId = 5, ItemName = "500", Thumbnail = "CHIP500", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 1, RequiredLevel = 8, RequiredMembership = 0, BonusUnits = 500 });
        _gameItems.PutData(6, new GameItem() { ItemId = 6, ItemName = "1K", Thumbnail = "CHIP1K", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 1, RequiredLevel = 10, RequiredMembership = 0, BonusUnits = 1000 });

        // Group 2 chips need membership 201 or a higher id, because IsMembershipValidForItem
        // compares ids numerically; with membership 0, chips 7 to 9 are refused even once the
        // level is reached.
        _gameItems.PutData(7, new GameItem() { ItemId = 7, ItemName = "2K", Thumbnail = "CHIP2K", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 2, RequiredLevel = 13, RequiredMembership = 201, BonusUnits = 2000 });
        _gameItems.PutData(8, new GameItem() { ItemId = 8, ItemName = "5K", Thumbnail = "CHIP5K", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 2, RequiredLevel = 15, RequiredMembership = 201, BonusUnits = 5000 });
        _gameItems.PutData(9, new GameItem() { ItemId = 9, ItemName = "10K", Thumbnail = "CHIP10K", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 2, RequiredLevel = 18, RequiredMembership = 201, BonusUnits = 10000 });

        // The single group 3 chip needs no membership, unlike the groups on either side of it.
        _gameItems.PutData(10, new GameItem() { ItemId = 10, ItemName = "15K", Thumbnail = "CHIP15K", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 3, RequiredLevel = 22, RequiredMembership = 0, BonusUnits = 15000 });

        // Group 4 chips need membership 201, with levels continuing upward from 26.
        _gameItems.PutData(11, new GameItem() { ItemId = 11, ItemName = "20K", Thumbnail = "CHIP20K", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 4, RequiredLevel = 26, RequiredMembership = 201, BonusUnits = 20000 });
        _gameItems.PutData(12, new GameItem() { ItemId = 12, ItemName = "50K", Thumbnail = "CHIP50K", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 4, RequiredLevel = 30, RequiredMembership = 201, BonusUnits = 50000 });
        _gameItems.PutData(13, new GameItem() { ItemId = 13, ItemName = "100K", Thumbnail = "CHIP100K", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 4, RequiredLevel = 35, RequiredMembership = 201, BonusUnits = 100000 });
        // Keys 114 and 115 sort after the GAME items 14 to 16 in ascending key order, so any
        // key-ordered list puts these two chips last. GetMaxChipIdForExpLevel can return 114 or
        // 115, and a numeric cap against MaxGiftChipId then treats them as larger than chip 13.
        _gameItems.PutData(114, new GameItem() { ItemId = 114, ItemName = "500K", Thumbnail = "CHIP500K", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 4, RequiredLevel = 36, RequiredMembership = 201, BonusUnits = 500000 });
        _gameItems.PutData(115, new GameItem() { ItemId = 115, ItemName = "1M", Thumbnail = "CHIP1M", Category = (int)GameItem.GameItemCategories.CHIP, ItemGroup = 4, RequiredLevel = 37, RequiredMembership = 201, BonusUnits = 1000000 });

        // GAME category entries carry an ItemCode, which GetItemByCode, IsMembershipValidForItem
        // and IsExpLevelValidForItem match case-insensitively; BonusUnits is 0 because they grant
        // no chips.
        _gameItems.PutData(14, new GameItem() { ItemId = 14, ItemName = "Tong Jar", Thumbnail = "TONG_JAR", ItemCode = "tongjar", Category = (int)GameItem.GameItemCategories.GAME, ItemGroup = 1, RequiredLevel = 5, RequiredMembership = 0, BonusUnits = 0 });
        _gameItems.PutData(15, new GameItem() { ItemId = 15, ItemName = "Battle Game", Thumbnail = "BATTLE_GAME", ItemCode = "battlegame", Category = (int)GameItem.GameItemCategories.GAME, ItemGroup = 1, RequiredLevel = 3, RequiredMembership = 0, BonusUnits = 0 });
        _gameItems.PutData(16, new GameItem() { ItemId = 16, ItemName = "Friends Battle", Thumbnail = "FRIENDS_GAME", ItemCode = "friendsgame", Category = (int)GameItem.GameItemCategories.GAME, ItemGroup = 1, RequiredLevel = 3, RequiredMembership = 0, BonusUnits = 0 });
    }

    //POPULATE GAME OPPONENTS
    private void PopulateGameOpponents()
    {
        // Built-in bot opponents keyed 101 to 120. Each key equals the numeric AcctId string,
        // which GetOpponentName relies on when it converts an AcctId back to a key. AvatarKey is
        // the id with an F suffix, ThumbnailKey is the bare id, and ItemId is 0 for every entry.
        _gameOpponents.PutData(101, new GameOpponent() { AcctId = "101", ShortName = "Adolfo", AkaName = "Conde Adolfo", FullName = "Count Adolfo", Location = "Florante at Laura", AvatarKey = "101F", ThumbnailKey = "101", ItemId = 0, Description = "The antagonist and rival of Florante. Once a good friend to Florante during their time in Athens. His jealousy and envy towards Florante sparked his rebellion against the king. He was also responsible for the imprisonment of Florante. He was killed by Flerida as he attempted to rape Laura in his escape against the forces loyal to the king." });
        _gameOpponents.PutData(102, new GameOpponent() { AcctId = "102", ShortName = "Basilio", AkaName = "Basilio", FullName = "Basilio", Location = "Noli Me Tangere", AvatarKey = "102F", ThumbnailKey = "102", ItemId = 0, Description = "He is Sisa's 10-year old son. After his mother's death, he became a vagabond until Captain Tiago took him in out of pity and hired him as a houseboy in exchange for sending him to school. He is a graduating medical student who discovered Simoun's true identity and befriended him. His girlfriend is Juli." });
        _gameOpponents.PutData(103, new GameOpponent() { AcctId = "103", ShortName = "Tiago", AkaName = "Capitan Tiago", FullName = "Don Santiago De Los Santos", Location = "Noli Me Tangere", AvatarKey = "103F", ThumbnailKey = "103", ItemId = 0, Description = "He is the richest man in the region of Binondo and he possessed real properties in Pampanga and Laguna de Bay. He is also said to be a good Catholic, a friend of the Spanish government and thus was considered a Spaniard by the colonial elite. He never attended school, so he became the domestic helper of a Dominican friar who gave him an informal education. He later loses all his properties and becomes addicted to opium, which lead to his death." });
        _gameOpponents.PutData(104, new GameOpponent() { AcctId = "104", ShortName = "Elias", AkaName = "The Pilot", FullName = "Elias", Location = "Noli Me Tangere", AvatarKey = "104F", ThumbnailKey = "104", ItemId = 0, Description = "He is Ibarra's mysterious friend and ally, a master boater and also a fugitive. He wants to revolutionize his country. Ibarra's grandfather condemned his grandfather of burning a warehouse, making Elias the fugitive he is. Elias and Ibarra continued supporting each other until Elias sacrificed himself to help him one last time and died." });
        _gameOpponents.PutData(105, new GameOpponent() { AcctId = "105", ShortName = "Ibarra", AkaName = "Crisostomo/Simoun", FullName = "Juan Crisostomo Ibarra", Location = "Noli Me Tangere", AvatarKey = "105F", ThumbnailKey = "105", ItemId = 0, Description = "He is a half Filipino-Spanish and the only descendant of the wealthy Spaniard Don Rafael Ibarra. He was born and grew up in the Philippines, but spent seven years studying in Europe. When he returned to the Philippines, he found his father had died and the corpse ended up in a river. He heard tales of how helpful and kind his father had been and decided to honor the memory of his father by doing as his father did." });
        _gameOpponents.PutData(106, new GameOpponent() { AcctId = "106", ShortName = "Laura", AkaName = "Laura", FullName = "Princess Laura", Location = "Florante at Laura", AvatarKey = "106F", ThumbnailKey = "106", ItemId = 0, Description = "Daughter of King Linceo of Albania. She is the love interest of Florante and is later married to him." });
        _gameOpponents.PutData(107, new GameOpponent() { AcctId = "107", ShortName = "Guevarra", AkaName = "Teniente Guevarra", FullName = "Lieutenant Guevarra", Location = "Noli Me Tangere", AvatarKey = "107F", ThumbnailKey = "107", ItemId = 0, Description = "Lieutenant of the Guardia Civil and a close friend of Don Rafael Ibarra. He reveals to Crisostomo how Don Rafael Ibarra's death came about." });
        _gameOpponents.PutData(108, new GameOpponent() { AcctId = "108", ShortName = "Sisa", AkaName = "Sisang Baliw", FullName = "Narcisa", Location = "Noli Me Tangere", AvatarKey = "108F", ThumbnailKey = "108", ItemId = 0, Description = "She is the deranged mother of Basilio and Crispin who went insane after losing her sons. She is described as beautiful and young, although she loves her children very much, she cannot protect them from the beatings of her husband, Pedro." });
        _gameOpponents.PutData(109, new GameOpponent() { AcctId = "109", ShortName = "Isabel", AkaName = "Isabel", FullName = "Tia Isabel", Location = "Noli Me Tangere", AvatarKey = "109F", ThumbnailKey = "109", ItemId = 0, Description = "She is Capitan Tiago's cousin, who helped raise Maria Clara and served as a surrogate mother figure." });
        _gameOpponents.PutData(110, new GameOpponent() { AcctId = "110", ShortName = "Victorina", AkaName = "Donia Victorina", FullName = "Donia Victorina De Espadania", Location = "Noli Me Tangere", AvatarKey = "110F", ThumbnailKey = "110", ItemId = 0, Description = "She is an ambitious Filipina who classifies herself as a Spanish and mimics Spanish ladies by putting on heavy make-up. She pretended to be a Meztisa and always dreamed of finding a Spanish husband. She was feared by everyone in the town because of her odd appearance, her ruthless personality, and her fierce rivalry against Donia Consolacion." });
        _gameOpponents.PutData(111, new GameOpponent() { AcctId = "111", ShortName = "Antenor", AkaName = "Antenor", FullName = "Professor Antenor", Location = "Florante at Laura", AvatarKey = "111F", ThumbnailKey = "111", ItemId = 0, Description = "The professor of Florante, Menandro, and Adolfo while they were studying in Athens. He is a good and wise teacher to Florante." });
        _gameOpponents.PutData(112, new GameOpponent() { AcctId = "112", ShortName = "Consolacion", AkaName = "La musa de los Guardias Civiles", FullName = "Donia Consolacion", Location = "Noli Me Tangere", AvatarKey = "112F", ThumbnailKey = "112", ItemId = 0, Description = "She was a former laundrywoman who worked for the town Alferez and passes herself as a peninsular. She became wealthy after marrying a Spanish husband and is best remembered for her abusive treatment of Sisa. Despite that they are rivals with Donia Victorina, they are somewhat common." });
        _gameOpponents.PutData(113, new GameOpponent() { AcctId = "113", ShortName = "Damaso", AkaName = "Padre Damaso", FullName = "Damaso Verdolagas", Location = "Noli Me Tangere", AvatarKey = "113F", ThumbnailKey = "113", ItemId = 0, Description = "He is a Franciscan friar and the former parish curate of San Diego. He is notorious for speaking with harsh words, high-handedness, and his cruelty during his ministry in the town. He is an enemy of Crisostomo's father, Don Rafael Ibarra. Damaso is revealed to be Maria Clara's biological father." });
        _gameOpponents.PutData(114, new GameOpponent() { AcctId = "114", ShortName = "Filipo", AkaName = "Don Filipo", FullName = "Don Filipo Lino", Location = "Noli Me Tangere", AvatarKey = "114F", ThumbnailKey = "114", ItemId = 0, Description = "He is the vice mayor of the town of San Diego and leader of the liberals. He is also a close relative of Ibarra and a Filibuster." });
        _gameOpponents.PutData(115, new GameOpponent() { AcctId = "115", ShortName = "Florante", AkaName = "Defender of Albania", FullName = "Florante", Location = "Florante at Laura", AvatarKey = "115F", ThumbnailKey = "115", ItemId = 0, Description = "The son of Princess Floresca and Duke Briseo, the royal adviser. While studying at Athens, Adolfo attempted to kill him because of Adolfo's jealousy towards his popularity. He defended and protected the kingdom when he returned to Albania but learned of the tragic fate of his father and the king who were beheaded under Adolfo. Florante was then exiled into the forest and tied to a tree." });
        _gameOpponents.PutData(116, new GameOpponent() { AcctId = "116", ShortName = "Isagani", AkaName = "Isagani", FullName = "Isagani Villamor", Location = "El Filibusterismo", AvatarKey = "116F", ThumbnailKey = "116", ItemId = 0, Description = "Basilio's friend and one of the students who planned to set up a new school. He is very idealistic and hopes for a better future for the Philippines. His girlfriend was the rich and beautiful Paulita Gomez, but they broke up when he was arrested. He sabotaged Simoun's plans by removing the lamp that contained explosives and threw it in the waters." });
        _gameOpponents.PutData(117, new GameOpponent() { AcctId = "117", ShortName = "Maria Clara", AkaName = "Maria Clara", FullName = "Maria Clara De Los Santos", Location = "Noli Me Tangere", AvatarKey = "117F", ThumbnailKey = "117", ItemId = 0, Description = "She is Ibarra's girlfriend and the most beautiful and widely celebrated girl in San Diego. She is the daughter of Capitan Tiago and Donia Pia Alba who died while delivering her. The poor child grew under the guidance and supervision of Tia Isabel, Capitan Tiago's cousin, and under the strict guidance of the religious nuns." });
        _gameOpponents.PutData(118, new GameOpponent() { AcctId = "118", ShortName = "Menandro", AkaName = "Menandro", FullName = "Menandro", Location = "Florante at Laura", AvatarKey = "118F", ThumbnailKey = "118", ItemId = 0, Description = "The friend and confidant of Florante. They first met while they were studying in Athens and Menandro saved Florante from a young Adolfo's attempt to murder him. He and Florante shared military expedition. He led the overthrow of Count Adolfo and restored peace in Albania." });
        _gameOpponents.PutData(119, new GameOpponent() { AcctId = "119", ShortName = "Quiroga", AkaName = "Intsik Quiroga", FullName = "Intsik Quiroga", Location = "El Filibusterismo", AvatarKey = "119F", ThumbnailKey = "119", ItemId = 0, Description = "A Chinese businessman who dreamed of being a consul for his country in the Philippines. He is a good friend of Simoun and hid Simoun's weapons inside his own house." });
        _gameOpponents.PutData(120, new GameOpponent() { AcctId = "120", ShortName = "Tasio", AkaName = "Filosofo Tacio", FullName = "Don Anastacio", Location = "Noli Me Tangere", AvatarKey = "120F", ThumbnailKey = "120", ItemId = 0, Description = "He seeks for reforms from the government and expresses his ideals in paper written in a cryptographic alphabet similar from hieroglyphs and Coptic figures hoping that the future generations may be able to decipher it. The educated inhabitants of San Diego labeled him as a pessimist, cyanic and mad while others called him as Lunatic Tacio due to his exceptional talent for reasoning." });
    }

    //========================================================================================//
    //GETTER/SETTER [GAME DATA]
    //========================================================================================//
    //GET GAME LEVELS
    public DataManager<int, GameLevel> GameLevels
    {
        get { return _gameLevels; }
    }

    //GET GAME ITEMS
    public DataManager<int, GameItem> GameItems
    {
        // Returns the live store rather than a copy, so PutData through this property changes what
        // every query in this class sees.
        get { return _gameItems; }
    }

    //GET GAME PRODUCTS
    public DataManager<int, GameProduct> GameProducts
    {
        get { return _gameProducts; }
    }

    //GET GAME BONUSES
    public DataManager<int, GameBonus> GameBonuses
    {
        get { return _gameBonuses; }
    }

    //GET GAME ACHIEVEMENTS
    public DataManager<int, GameAchievement> GameAchievements
    {
        get { return _gameAchievements; }
    }

    //GET GAME MEMBERSHIPS
    public DataManager<int, GameMembership> GameMemberships
    {
        get { return _gameMemberships; }
    }

    //GET GAME PRIZES
    public DataManager<int, GamePrize> GamePrizes
    {
        get { return _gamePrizes; }
    }

    //GET GAME TOURNAMENTS
    public DataManager<int, GameTournament> GameTournaments
    {
        get { return _gameTournaments; }
    }

    //GET GAME JACKPOTS
    public DataManager<int, GameJackpot> GameJackpots
    {
        get { return _gameJackpots; }
    }

    //GET LUCKY ACES WINNERS
    public DataManager<int, GameWinner> GameLuckyAces
    {
        get { return _gameLuckyAces; }
    }

    //GET GRAND TONGITS WINNERS
    public DataManager<int, GameWinner> GameGrandTongits
    {
        get { return _gameGrandTongits; }
    }

    //GET GAME OPPONENTS
    public DataManager<int, GameOpponent> GameOpponents
    {
        get { return _gameOpponents; }
    }

    //GET LEADERBOARDS
    public GameLeaderboards Leaderboards()
    {
        // Exposed as a method rather than a property, but it behaves the same way: it returns the
        // current instance, which InitGameData replaces.
        return _gameLeaderboards;
    }

    //SET AND GET SERVER DATE
    public void SetServerDate(DateTime serverDate)
    {
        // The only writer of _serverDate; GetServerDate and GetVipExpiryTimeSeconds read whatever
        // was last stored here.
        _serverDate = serverDate;
    }

    public DateTime GetServerDate()
    {
        return _serverDate;
    }

    //IS MEMBERSHIP VIP
    public bool IsMembershipVIP(int membership)
    {
        // Unknown membership ids, or an empty membership store, give false because GetData's
        // result is checked for null before its category is read.
        bool IsMembershipVIP = false;

        GameMembership gm = GameMemberships.GetData(membership);
        if (gm != null)
        {
            if (gm.Category == (int)GameMembership.GameMembershipCategories.VIP)
            {
                IsMembershipVIP = true;
            }
        }

        return IsMembershipVIP;
    }

    //IS MEMBERSHIP BASIC VIP
    public bool IsMembershipBasicVIP(int membership)
    {
        bool IsMembershipBasicVIP = false;

        if (IsMembershipVIP(membership))
        {
            // Basic VIP means id 201, which is also the value GetBasicVipId returns, but only when
            // the loaded record for 201 has the VIP category; before memberships are loaded, even
            // 201 gives false.
            IsMembershipBasicVIP = membership == 201;
        }

        return IsMembershipBasicVIP;
    }

    //IS MEMBERSHIP VOD
    public bool IsMembershipVOD(UserProfile userProfile)
    {
        bool IsMembershipVOD = false;

        int membership = userProfile.Membership;
        if (IsMembershipBasicVIP(membership))
        {
            // The expiry date counts as set only when it differs from 1970-01-01 00:00:00 by at
            // least one whole minute, as measured by DateTimeUtils in MINUTES, so only basic VIP
            // users with a real expiry date give true.
            string minExpiryDt = "1970-01-01 00:00:00";
            long expiryDateDiff = DateTimeUtils.GetTimeDiff(userProfile.VipExpiryDate, DateTimeUtils.StrToDate(minExpiryDt), DateTimeUtils.TimeIntervals.MINUTES);
            IsMembershipVOD = expiryDateDiff != 0;
        }

        return IsMembershipVOD;
    }

    //GET MEMBERSHIP TIER
    public int GetMembershipTier(int membershipId)
    {
        // Falls back to tier 0 for any loaded membership whose id is not one of 201 to 204. The
        // switch reads gm.MembershipId, so this expects the id to be present in the membership
        // store.
        int membershipTier = 0;

        GameMembership gm = GameMemberships.GetData(membershipId);
        switch (gm.MembershipId)
        {
            case 201: membershipTier = 1; break;
            case 202: membershipTier = 2; break;
            case 203: membershipTier = 3; break;
            case 204: membershipTier = 4; break;
        }

        return membershipTier;
    }

    //GET MEMBERSHIP TIER
    public GameMembership GetMembershipTier(int membershipId, int vipPoints)
    {
        //Default Tier 
        GameMembership membershipTier = GameMemberships.GetData(membershipId);

        //Loop through membership tiers and check if user vip points have matched a membership rank
        List<GameMembership> membershipTiers = GameMemberships.GetDataList(CTConstants.BY_KEY_ASC);
        // Walks tiers by ascending key, starting from the user's own tier as the default. For
        // example, if the tiers needed 100, 500, 2000 and 5000 points and vipPoints were 700, the
        // first two would each replace the result and the third would end the loop, so the second
        // is returned.
        foreach (GameMembership gameMem in membershipTiers)
        {
            // With zero or negative points no tier is considered, and the caller's own membership
            // record is returned unchanged.
            if (vipPoints > 0)
            {
                // Tiers with RequiredPoints of 0 or less are never chosen by points, so a tier
                // costing nothing is reached only as the default.
                if (vipPoints >= gameMem.RequiredPoints && gameMem.RequiredPoints > 0)
                {
                    membershipTier = gameMem;
                }

                // Stopping at the first tier needing more points assumes that RequiredPoints rises
                // with the key; a cheaper tier placed after it would never be reached.
                if (gameMem.RequiredPoints > vipPoints)
                {
                    break;
                }
            }
        }

        //Return membership info
        return membershipTier;
    }

    //GET NEXT MEMBERSHIP TIER
    public GameMembership GetNextMembershipTier(int membershipId, int vipPoints)
    {
        // Uses the points-derived tier first. If the points already lifted the user above
        // membershipId, that higher tier is returned as-is and the search below is skipped.
        GameMembership membershipTier = GetMembershipTier(membershipId, vipPoints);

        //If the points have not moved the member past the current tier, get the next tier.
        if (membershipTier.MembershipId == membershipId)
        {
            // Returns the first tier whose MembershipId is above the current one in key order, for
            // example 202 after 201. For the highest tier nothing matches, and the current tier
            // comes back unchanged.
            List<GameMembership> membershipTiers = GameMemberships.GetDataList(CTConstants.BY_KEY_ASC);
            foreach (GameMembership gameMem in membershipTiers)
            {
                if (gameMem.MembershipId > membershipTier.MembershipId)
                {
                    membershipTier = gameMem;
                    break;
                }
            }
        }

        return membershipTier;
    }

    //GET MEMBERSHIP TIER PROGRESS
    public float GetVipProgress(int membership, int vipPoints)
    {
        // Both tiers come from the same points, so when the points have already lifted the user
        // past membershipId, nextTier equals userTier and the span below is 0.
        GameMembership userTier = GetMembershipTier(membership, vipPoints);
        GameMembership nextTier = GetNextMembershipTier(membership, vipPoints);
        float tierMoved = vipPoints - userTier.RequiredPoints;
        float tierProgress = nextTier.RequiredPoints - userTier.RequiredPoints;
        // Fraction of the way from the current tier's points to the next tier's. For example, 1250
        // points between 500 and 2000 give 750 / 1500 = 0.5. A span of zero or less, as at the top
        // tier, reports 1, which avoids a division by zero.
        return (tierProgress > 0) ? tierMoved / tierProgress : 1;
    }

    //GET VIP ICON KEY
    public string GetVipIconKey(int membership)
    {
        string vipIconKey = "VIP_BASIC_BIG";
        // Maps ids 201 to 204 to their icon keys; every other id, including non-VIP ids and 0,
        // falls back to the basic icon.
        switch(membership)
        {
            case 201: vipIconKey = "VIP_BRONZE_BIG"; break;
            case 202: vipIconKey = "VIP_SILVER_BIG"; break;
            case 203: vipIconKey = "VIP_GOLD_BIG"; break;
            case 204: vipIconKey = "VIP_PLATINUM_BIG"; break;
            default: vipIconKey = "VIP_BASIC_BIG"; break;
        }

        return vipIconKey;
    }

    //GET BASIC VIP ID
    public int GetBasicVipId()
    {
        // Same id that IsMembershipBasicVIP tests and that the VIP-only chip groups require.
        return 201;
    }

    //GET VIP TIME REMAINING IN SECONDS
    public long GetVipExpiryTimeSeconds(DateTime expiryDate)
    {
        // Measures the seconds between the expiry date and the last server date set; until
        // SetServerDate runs, the server date is DateTime.MinValue.
        long remainingDays = DateTimeUtils.GetTimeDiff(expiryDate, _serverDate, DateTimeUtils.TimeIntervals.SECONDS);
        // Any positive difference is replaced by 0, so the value returned is never above zero.
        if (remainingDays > 0)
        {
            remainingDays = 0;
        }

        return remainingDays;
    }

    //IS PLATINUM VIP
    public bool IsPlatinumVIP(int membership)
    {
        // Plain id test with no store lookup, so it works even before memberships are loaded.
        return membership == 204;
    }

    //GET GAME ITEM BY ITEM CODE
    public GameItem GetItemByCode(string itemCode)
    {
        GameItem returnItem = null;
        List<GameItem> gameItems = _gameItems.GetDataList(CTConstants.BY_KEY_ASC);
        foreach (GameItem gameItem in gameItems)
        {
            // Case-insensitive comparison of codes; the first match in key order wins, and null is
            // returned when nothing matches.
            if (gameItem.ItemCode.ToUpper() == itemCode.ToUpper())
            {
                returnItem = gameItem;
                break;
            }
        }
        return returnItem;
    }

    //GET ITEM LIST BY CATEGORY
    public List<GameItem> GetItemsByCategory(int category)
    {
        // Keeps ascending key order, so chips 114 and 115 come after chip 13 in the result.
        List<GameItem> gameItems = new List<GameItem>();
        foreach (GameItem item in _gameItems.GetDataList(CTConstants.BY_KEY_ASC))
        {
            if (item.Category == category)
            {
                gameItems.Add(item);
            }
        }
        return gameItems;
    }

    //CHECK MEMBERSHIP FOR ITEM REQUIREMENT
    public bool IsMembershipValidForItem(int membership, string itemCode)
    {
        GameItem gameItem = GetItemByCode(itemCode);
        // Membership ids are compared as numbers against RequiredMembership, so any id of 201 or
        // higher passes a 201 requirement. GetItemByCode's result is used without a null check, so
        // itemCode is expected to exist.
        return membership >= gameItem.RequiredMembership;
    }

    //CHECK EXP LEVEL FOR ITEM REQUIREMENT
    public bool IsExpLevelValidForItem(int expLevel, string itemCode)
    {
        GameItem gameItem = GetItemByCode(itemCode);
        // A level equal to RequiredLevel already passes; for example, Tong Jar needs level 5, so
        // level 5 is allowed.
        return expLevel >= gameItem.RequiredLevel;
    }

    //GET EXP PROGRESS
    public float GetExpProgress(int expLevel, int expValue)
    {
        // Expects expLevel to be a key in the level store; GetNextExpLevel supplies the upper
        // bound of the span.
        GameLevel currentLevel = GameLevels.GetData(expLevel);
        GameLevel nextLevel = GetNextExpLevel(expLevel);
        float pointsMoved = expValue - currentLevel.RequiredPoints;
        float pointsProgress = nextLevel.RequiredPoints - currentLevel.RequiredPoints;
        // Same fraction as GetVipProgress: for example, 200 exp between 100 at this level and 300
        // at the next gives 0.5. At the maximum level the next level is the same record, the span
        // is 0 and the result is 1.
        return (pointsProgress > 0) ? pointsMoved / pointsProgress : 1;
    }

    //GET NEXT EXP LEVEL BY CURRENT EXP LEVEL
    public GameLevel GetNextExpLevel(int expLevel)
    {
        int maxLevel = GameLevels.Count();
        // Treats levels as keyed 1 to Count with no gaps and clamps at the top; with 50 levels,
        // level 50 asks for 50 again instead of 51.
        int nextExpLevel = expLevel + 1 > maxLevel ? maxLevel : expLevel + 1;
        return GameLevels.GetData(nextExpLevel);
    }

    //GET UNLOCKED ITEMS BY LEVEL
    public List<GameItem> GetUnlockedItemsForLevel(int levelId)
    {
        List<GameItem> gameItems = new List<GameItem>();
        foreach (GameItem gameItem in GameItems.GetDataList(CTConstants.BY_KEY_ASC))
        {
            // Exact match only, so the result lists what unlocks at that level, not everything
            // available up to it; for level 3 it returns Battle Game and Friends Battle.
            if (gameItem.RequiredLevel == levelId)
            {
                gameItems.Add(gameItem);
            }
        }
        return gameItems;
    }

    //GET GAME ITEMS BY EXP LEVEL
    public GameItem GetGameItemByExpLevel(int expLevel, int category)
    {
        // Starts from a new empty GameItem and returns it unchanged when nothing qualifies, so
        // callers receive an item rather than null.
        GameItem gameItem = new GameItem();
        List<GameItem> gameItems = _gameItems.GetDataList(CTConstants.BY_KEY_ASC);
        foreach (GameItem item in gameItems)
        {
            // A candidate must be reachable at expLevel, and the held pick must still sit below
            // expLevel. With expLevel 10 over chips, item 5 (level 8) is held, item 6 (level 10)
            // replaces it, and item 7 (level 13) fails. Once a pick exactly at expLevel is held,
            // no later entry can replace it.
            if (expLevel >= item.RequiredLevel && expLevel > gameItem.RequiredLevel && item.Category == category)
            {
                gameItem = item;
            }
        }
        return gameItem;
    }

    //GET BET AMOUNT LIST
    public List<BetAmountItem> GetBetAmountItems()
    {
        List<BetAmountItem> betAmountItems = new List<BetAmountItem>();
        // Projects every CHIP item in ascending key order into a BetAmountItem, copying ItemGroup
        // as Tier; no level or membership filtering is applied here.
        foreach (GameItem gameItem in GetItemsByCategory((int)GameItem.GameItemCategories.CHIP))
        {
            betAmountItems.Add(new BetAmountItem()
            {
                ItemId = gameItem.ItemId,
                Label = gameItem.ItemName,
                Tier = gameItem.ItemGroup,
                RequiredLevel = gameItem.RequiredLevel
            });
        }
        return betAmountItems;
    }

    //GET MAX CHIP ID FOR LEVEL
    public int GetMaxChipIdForExpLevel(int expLevel, int membership)
    {
        // Highest chip unlocked by level, capped by the membership's gift limit. For example, at
        // level 37 the pick is item 115; if MaxGiftChipId were 13, 13 would be returned instead.
        int itemId = GetGameItemByExpLevel(expLevel, (int)GameItem.GameItemCategories.CHIP).ItemId;
        // Reads the store through the singleton Instance rather than this object, and uses the
        // membership record without a null check, so the membership id is expected to be loaded.
        int maxChipId = GameDataManager.Instance.GameMemberships.GetData(membership).MaxGiftChipId;
        if(itemId > maxChipId)
        {
            itemId = maxChipId;
        }
        return itemId;
    }

    //GET BONUS BY BONUS TYPE
    public GameBonus GetBonusByType(GameBonus.GameBonusTypes bonusType)
    {
        GameBonus gameBonus = null;
        List<GameBonus> gameBonuses = _gameBonuses.GetDataList(CTConstants.BY_KEY_ASC);
        foreach (GameBonus item in gameBonuses)
        {
            // Matches on BonusId equal to the enum's numeric value cast to byte; the first match
            // in key order is returned, or null when there is none.
            if (item.BonusId == (byte)bonusType)
            {
                gameBonus = item;
                break;
            }
        }

        return gameBonus;
    }


    //GET PRODUCT CODES BY CATEGORY
    public List<string> GetProductCodesByCategory(int category, int storeId)
    {
        List<string> gameProductCodes = new List<string>();
        // Passes neither filter flag, so promo and non-promo products are both collected; the
        // condition inside the loop repeats the filter GetProductsByCategory has already applied.
        foreach (GameProduct gameProduct in GetProductsByCategory(category, storeId, false, false))
        {
            if (gameProduct.Category == category && gameProduct.StoreId == storeId)
            {
                gameProductCodes.Add(gameProduct.ProdCode);
            }
        }
        return gameProductCodes;
    }

    //GET PRODUCT LIST BY CATEGORY
    public List<GameProduct> GetProductsByCategory(int category)
    {
        // Shorthand that always reads the regular store with both promo filters off.
        return GetProductsByCategory(category, (int)GameProduct.GameProductStoreIds.STORE_REGULAR, false, false);
    }
    public List<GameProduct> GetProductsByCategory(int category, int storeId, bool nonPromoOnly = false, bool promoOnly = false)
    {
        List<GameProduct> gameProducts = new List<GameProduct>();
        foreach (GameProduct gameProduct in _gameProducts.GetDataList(CTConstants.BY_KEY_ASC))
        {
            bool needsToAdd = false;
            if(gameProduct.Category == category && gameProduct.StoreId == storeId)
            {
                // nonPromoOnly is checked first, so when both flags are true only non-promo
                // products are returned. A ProdType that is null, empty or exactly "-" counts as
                // non-promo.
                if(nonPromoOnly)
                {
                    if (string.IsNullOrEmpty(gameProduct.ProdType) || gameProduct.ProdType == "-")
                    {
                        needsToAdd = true;
                    }
                }
                else if (promoOnly)
                {
                    // Promo means any other ProdType value, including codes that
                    // GetProductPromoType maps to 0.
                    if (!string.IsNullOrEmpty(gameProduct.ProdType) && gameProduct.ProdType != "-")
                    {
                        needsToAdd = true;
                    }
                }
                else
                {
                    // With neither flag set, every product of the category and store is kept.
                    needsToAdd = true;
                }
                
            }

            if(needsToAdd)
            {
                gameProducts.Add(gameProduct);
            }
        }

        return gameProducts;
    }


    //GET SORTED PRODUCT LIST
    public List<GameProduct> GetProductsByCategorySorted(int category, int storeId)
    {
        List<GameProduct> gameProducts = new List<GameProduct>();
        // Promo products come first and non-promo products after them, each group sorted by price,
        // so a cheap regular product still appears after an expensive promo product.
        gameProducts.AddRange(SortProductsByPrize(GetProductsByCategory(category, storeId, false, true)));
        gameProducts.AddRange(SortProductsByPrize(GetProductsByCategory(category, storeId, true, false)));

        return gameProducts;
    }

    //GET SORTED VIP PRODUCT LIST
    public List<GameProduct> GetVipProductsSorted()
    {
        // Same two-block ordering as GetProductsByCategorySorted, fixed to the VIP category in the
        // regular store.
        List<GameProduct> gameProducts = new List<GameProduct>();
        gameProducts.AddRange(SortProductsByPrize(GetProductsByCategory((int)GameProduct.GameProductCategories.VIP, 
            (int)GameProduct.GameProductStoreIds.STORE_REGULAR, false, true)));
        gameProducts.AddRange(SortProductsByPrize(GetProductsByCategory((int)GameProduct.GameProductCategories.VIP, 
            (int)GameProduct.GameProductStoreIds.STORE_REGULAR, true, false)));

        return gameProducts;
    }

    //SORT PRODUCTS BY PRIZE
    private List<GameProduct> SortProductsByPrize(List<GameProduct> gameProducts)
    {
        // An empty input gives an empty list without building the dictionary.
        List<GameProduct> sortedProducts = new List<GameProduct>();
        if (gameProducts.Count > 0)
        {
            Dictionary<int, GameProduct> productsDictionary = new Dictionary<int, GameProduct>();
            foreach(GameProduct gameProduct in gameProducts)
            {
                // Price is scaled by 1000 and converted with Convert.ToInt32, which rounds to the
                // nearest integer, so prices differing by less than 0.0005 share a key. A price
                // above about 2147483 is too large for Int32, and the conversion throws
                // OverflowException.
                int priceKey = Convert.ToInt32((gameProduct.Price * 1000));
                // Equal keys are bumped by 1 until free, so two products both priced 0.99 get keys
                // 990 and 991 and keep their input order. A bumped key can collide with a product
                // priced 0.001 higher, and that product then moves up as well.
                while (productsDictionary.ContainsKey(priceKey)) { priceKey++; }
                productsDictionary.Add(priceKey, gameProduct);
            }

            //Sort by price value
            sortedProducts = CollectionUtils.SortValuesByKey(productsDictionary, CTConstants.BY_KEY_ASC);
        }

        // Products come back in ascending order of their scaled price key, as CollectionUtils
        // orders the dictionary values.
        return sortedProducts;
    }

    //GET PRODUCT BY CODE
    public GameProduct GetProductByCode(string productCode)
    {
        GameProduct returnProduct = null;
        List<GameProduct> gameProducts = _gameProducts.GetDataList(CTConstants.BY_KEY_ASC);
        foreach (GameProduct gameProduct in gameProducts)
        {
            // Case-insensitive; the first product in key order with a matching ProdCode wins, or
            // null when none matches.
            if (gameProduct.ProdCode.ToUpper() == productCode.ToUpper())
            {
                returnProduct = gameProduct;
                break;
            }
        }
        return returnProduct;
    }

    //GET PRODUCT TOTAL VALUE
    public float GetProductTotalValue(int membership, GameProduct gameProduct)
    {
        // Adds ValueBonus as a percentage, then multiplies in the membership's DiscountFactor. For
        // example, Value 1000 with a 20 percent bonus gives 1200, and a DiscountFactor of 0.1
        // raises that to 1320.
        float productValue = gameProduct.Value + ((gameProduct.Value * (gameProduct.ValueBonus / 100f)));
        // The membership record is used without a null check, so the membership id is expected to
        // be loaded.
        productValue += (productValue * GameMemberships.GetData(membership).DiscountFactor);
        return productValue;
    }

    //GET MEMBER VIP BONUS
    public int GetProductVipBonus(int membership)
    {
        // Shows DiscountFactor as a whole percent; the cast truncates toward zero, so 0.1 becomes
        // 10.
        return (int)(GameMemberships.GetData(membership).DiscountFactor * 100);
    }

    //GET PROMO TYPE
    public int GetProductPromoType(GameProduct gameProduct)
    {
        // Any ProdType outside these three codes, including null, "-" or another non-empty value,
        // gives 0.
        switch (gameProduct.ProdType)
        {
            case "PROMO1": return 1;
            case "PROMO2": return 2;
            case "PROMOX": return 99;
            default: return 0;
        }
    }

    //GET GAME SERVICE PRODUCT ATTACHED TO QUICK BUY ITEM CATEGORY
    public GameProduct GetServiceAttachedToQuickBuyItem(GameProduct quickBuyItem)
    {
        GameProduct attachedService = null;
        // Non-item products return null without scanning the catalog.
        if (quickBuyItem.IsItem())
        {
            // Searches only SERVICE products in the regular store and returns the first, in key
            // order, that shares the quick-buy product's ItemId.
            foreach (GameProduct gameProduct in GetProductsByCategory((int)GameProduct.GameProductCategories.SERVICE))
            {
                if (gameProduct.ItemId == quickBuyItem.ItemId)
                {
                    attachedService = gameProduct;
                    break;
                }
            }
        }

        return attachedService;
    }

    //GET HITTER SPIN CODE FOR BET AMOUNT
    public string GetHitterSpinCodeForBetAmount(int betAmount, bool isSpecial)
    {
        string itemCode = string.Empty;
        // Bands for the item code are: up to 1000, 1001 to 10000, 10001 to 100000, and above. For
        // example, a special bet of 5000 gives specialhitterspin2. Zero and negative bets fall
        // into the first band.
        if(betAmount <= 1000)
        {
            itemCode = (isSpecial) ? "specialhitterspin1" : "normalhitterspin1";
        } 
        else if (betAmount > 1000 && betAmount <= 10000)
        {
            itemCode = (isSpecial) ? "specialhitterspin2" : "normalhitterspin2";
        }
        else if (betAmount > 10000 && betAmount <= 100000)
        {
            itemCode = (isSpecial) ? "specialhitterspin3" : "normalhitterspin3";
        }
        else
        {
            // Bets above 100000 get the code without a numeric suffix.
            itemCode = (isSpecial) ? "specialhitterspin" : "normalhitterspin";
        }

        return itemCode;
    }

    //GET JACKPOT BY CODE
    public GameJackpot GetJackpotByCode(string jackpotCode)
    {
        // Case-insensitive code lookup over jackpots in key order; returns null when no code
        // matches.
        GameJackpot returnJackpot = null;
        List<GameJackpot> gameJackpots = _gameJackpots.GetDataList(CTConstants.BY_KEY_ASC);
        foreach (GameJackpot gameJackpot in gameJackpots)
        {
            if (gameJackpot.JackpotCode.ToUpper() == jackpotCode.ToUpper())
            {
                returnJackpot = gameJackpot;
                break;
            }
        }
        return returnJackpot;
    }

    //GET JACKPOT WINNERS [1 = Lucky Aces, 2 = Grand Tongits]
    public List<GameWinner> GetJackpotWinnersByType(int jackpotType = 1)
    {
        List<GameWinner> gameWinners = null;
        // Type 2 selects the Grand Tongits winners and any other value, including the default 1,
        // selects Lucky Aces. Both lists are requested with sort mode 2 rather than BY_KEY_ASC.
        switch (jackpotType)
        {
            case 2: gameWinners = _gameGrandTongits.GetDataList(2); break;
            default: gameWinners = _gameLuckyAces.GetDataList(2); break;
        }

        return gameWinners;
    }

    //GET JACKPOT WINNER BY ID
    public GameWinner GetJackpotWinnerById(int jackpotId)
    {
        GameWinner gameWinner = null;
        // Lucky Aces is checked first, so an id present in both stores resolves to the Lucky Aces
        // winner; null comes back when neither store has it.
        if(_gameLuckyAces.GetData(jackpotId) != null)
        {
            gameWinner = _gameLuckyAces.GetData(jackpotId);
        }
        else if(_gameGrandTongits.GetData(jackpotId) != null)
        {
            gameWinner = _gameGrandTongits.GetData(jackpotId);
        }

        return gameWinner;
    }


    //========================================================================================//
    //GETTER/SETTER [OPPONENT PROFILES]
    //========================================================================================//
    //GET OPPONENT NAME
    public string GetOpponentName(int opponent, string acctId)
    {
        // The opponent argument is not used. acctId is converted to an int key matching the 101 to
        // 120 roster. Convert.ToInt32 throws FormatException for non-numeric text, and an id not
        // in the roster makes GetData's result null before ShortName is read.
        GameOpponent gameOpponent = GameOpponents.GetData(Convert.ToInt32(acctId));
        return gameOpponent.ShortName;
    }


    //========================================================================================//
    //GETTER/SETTER [TOURNAMENTS]
    //========================================================================================//
    //IS TOURNAMENT ACTIVE
    public bool IsTournamentActive(int tournamentId)
    {
        bool IsTournamentActive = false;
        GameTournament tourney = _gameTournaments.GetData(tournamentId);
        if (tourney != null)
        {
            // Unknown tournament ids give false; a known one needs to be active and not yet ended.
            IsTournamentActive = tourney.IsActive() && !tourney.HasEnded();
        }
        
        return IsTournamentActive;
    }

    //IS TOURNAMENT VALID FOR WEBGL
    public bool IsTournamentOpenForWebGL(int tournamentId)
    {
        bool IsTournamentOpen = false;
        GameTournament tourney = _gameTournaments.GetData(tournamentId);

        if (tourney != null)
        {
            // Looks up the tournament's buy-in as a product by its BuyinId key.
            GameProduct buyin = _gameProducts.GetData(tourney.BuyinId);
            if (buyin != null)
            {
                // Open only when the buy-in is priced in the base currency "GOL" or "TKT"; a
                // missing tournament or buy-in product gives false.
                IsTournamentOpen = buyin.BaseCurrency == "GOL" || buyin.BaseCurrency == "TKT";
            }
        }

        return IsTournamentOpen;
    }


    //HAVE TOURNAMENTS STARTED
    public bool HaveTournamentsStarted()
    {
        bool HaveStarted = false;
        // True as soon as any one tournament has started, is active and has not ended; an empty
        // store gives false.
        List<GameTournament> tournaments = _gameTournaments.GetDataList(CTConstants.BY_KEY_ASC);
        foreach (GameTournament tourney in tournaments)
        {
            if (tourney.HasStarted() && tourney.IsActive() && !tourney.HasEnded())
            {
                HaveStarted = true;
                break;
            }
        }

        return HaveStarted;
    }

    //HAVE TOURNAMENTS ENDED
    public bool HaveTournamentsEnded()
    {
        bool HaveEnded = false;
        List<GameTournament> tournaments = _gameTournaments.GetDataList(CTConstants.BY_KEY_ASC);
        foreach (GameTournament tourney in tournaments)
        {
            // True when at least one tournament has ended or is inactive, not only when all have;
            // an empty store gives false.
            if (tourney.HasEnded() || !tourney.IsActive())
            {
                HaveEnded = true;
                break;
            }
        }
        return HaveEnded;
    }

    //========================================================================================//
    //CLASSES
    //========================================================================================//
    //GAME LEADERBOARDS LISTS
    public class GameLeaderboards
    {
        /// <summary>
        /// Twenty-seven separate stores: records and ranks for world, country and buddies, plus
        /// columns 1 to 7 for each of those three scopes. Each is exposed through a property that
        /// returns the live instance.
        /// </summary>
        private DataManager<int, GameLeaderboard> _lbRecordsWorld;
        private DataManager<int, GameLeaderboard> _lbRecordsCountry;
        private DataManager<int, GameLeaderboard> _lbRecordsBuddies;
        private DataManager<int, GameLeaderboard> _lbRanksWorld;
        private DataManager<int, GameLeaderboard> _lbRanksCountry;
        private DataManager<int, GameLeaderboard> _lbRanksBuddies;
        /// <summary>
        /// Seven column stores per scope, named Col1 to Col7 and repeated for world, country and
        /// buddies.
        /// </summary>
        private DataManager<int, GameLeaderboard> _lbCol1World;
        private DataManager<int, GameLeaderboard> _lbCol2World;
        private DataManager<int, GameLeaderboard> _lbCol3World;
        private DataManager<int, GameLeaderboard> _lbCol4World;
        private DataManager<int, GameLeaderboard> _lbCol5World;
        private DataManager<int, GameLeaderboard> _lbCol6World;
        private DataManager<int, GameLeaderboard> _lbCol7World;
        private DataManager<int, GameLeaderboard> _lbCol1Country;
        private DataManager<int, GameLeaderboard> _lbCol2Country;
        private DataManager<int, GameLeaderboard> _lbCol3Country;
        private DataManager<int, GameLeaderboard> _lbCol4Country;
        private DataManager<int, GameLeaderboard> _lbCol5Country;
        private DataManager<int, GameLeaderboard> _lbCol6Country;
        private DataManager<int, GameLeaderboard> _lbCol7Country;
        private DataManager<int, GameLeaderboard> _lbCol1Buddies;
        private DataManager<int, GameLeaderboard> _lbCol2Buddies;
        private DataManager<int, GameLeaderboard> _lbCol3Buddies;
        private DataManager<int, GameLeaderboard> _lbCol4Buddies;
        private DataManager<int, GameLeaderboard> _lbCol5Buddies;
        private DataManager<int, GameLeaderboard> _lbCol6Buddies;
        private DataManager<int, GameLeaderboard> _lbCol7Buddies;

        //CONSTRUCTOR
        public GameLeaderboards()
        {
            // Default flag key and an empty date until some caller sets them through the
            // properties.
            CountryFlag = "FLAG_PH";
            LeaderboardDate = string.Empty;
            // All stores start empty and are filled by whichever caller obtains them through the
            // properties below.
            _lbRecordsWorld = new DataManager<int, GameLeaderboard>();
            _lbRecordsCountry = new DataManager<int, GameLeaderboard>();
            _lbRecordsBuddies = new DataManager<int, GameLeaderboard>();
            _lbRanksWorld = new DataManager<int, GameLeaderboard>();
            _lbRanksCountry = new DataManager<int, GameLeaderboard>();
            _lbRanksBuddies = new DataManager<int, GameLeaderboard>();
            _lbCol1World = new DataManager<int, GameLeaderboard>();
            _lbCol2World = new DataManager<int, GameLeaderboard>();
            _lbCol3World = new DataManager<int, GameLeaderboard>();
            _lbCol4World = new DataManager<int, GameLeaderboard>();
            _lbCol5World = new DataManager<int, GameLeaderboard>();
            _lbCol6World = new DataManager<int, GameLeaderboard>();
            _lbCol7World = new DataManager<int, GameLeaderboard>();
            _lbCol1Country = new DataManager<int, GameLeaderboard>();
            _lbCol2Country = new DataManager<int, GameLeaderboard>();
            _lbCol3Country = new DataManager<int, GameLeaderboard>();
            _lbCol4Country = new DataManager<int, GameLeaderboard>();
            _lbCol5Country = new DataManager<int, GameLeaderboard>();
            _lbCol6Country = new DataManager<int, GameLeaderboard>();
            _lbCol7Country = new DataManager<int, GameLeaderboard>();
            _lbCol1Buddies = new DataManager<int, GameLeaderboard>();
            _lbCol2Buddies = new DataManager<int, GameLeaderboard>();
            _lbCol3Buddies = new DataManager<int, GameLeaderboard>();
            _lbCol4Buddies = new DataManager<int, GameLeaderboard>();
            _lbCol5Buddies = new DataManager<int, GameLeaderboard>();
            _lbCol6Buddies = new DataManager<int, GameLeaderboard>();
            _lbCol7Buddies = new DataManager<int, GameLeaderboard>();
        }

        //GET COUNTRY FLAG
        public string CountryFlag { get; set; }

        //GET LEADERBOARD DATE
        public string LeaderboardDate { get; set; }

        //GET LEADERBOARD RECORDS LIST
        public DataManager<int, GameLeaderboard> LBRecordsWorld
        {
            get { return _lbRecordsWorld; }
        }

        //GET LEADERBOARD RECORDS LIST
        public DataManager<int, GameLeaderboard> LBRecordsCountry
        {
            get { return _lbRecordsCountry; }
        }

        //GET LEADERBOARD RECORDS LIST
        public DataManager<int, GameLeaderboard> LBRecordsBuddies
        {
            get { return _lbRecordsBuddies; }
        }

        //GET LEADERBOARD RANKS LIST
        public DataManager<int, GameLeaderboard> LBRanksWorld
        {
            get { return _lbRanksWorld; }
        }

        //GET LEADERBOARD RANKS LIST
        public DataManager<int, GameLeaderboard> LBRanksCountry
        {
            get { return _lbRanksCountry; }
        }

        //GET LEADERBOARD RANKS LIST
        public DataManager<int, GameLeaderboard> LBRanksBuddies
        {
            get { return _lbRanksBuddies; }
        }


        //GET LEADERBOARD COL1 LIST
        public DataManager<int, GameLeaderboard> LBCol1World
        {
            get { return _lbCol1World; }
        }

        //GET LEADERBOARD COL2 LIST
        public DataManager<int, GameLeaderboard> LBCol2World
        {
            get { return _lbCol2World; }
        }

        //GET LEADERBOARD COL3 LIST
        public DataManager<int, GameLeaderboard> LBCol3World
        {
            get { return _lbCol3World; }
        }

        //GET LEADERBOARD COL4 LIST
        public DataManager<int, GameLeaderboard> LBCol4World
        {
            get { return _lbCol4World; }
        }

        //GET LEADERBOARD COL5 LIST
        public DataManager<int, GameLeaderboard> LBCol5World
        {
            get { return _lbCol5World; }
        }

        //GET LEADERBOARD COL6 LIST
        public DataManager<int, GameLeaderboard> LBCol6World
        {
            get { return _lbCol6World; }
        }

        //GET LEADERBOARD COL7 LIST
        public DataManager<int, GameLeaderboard> LBCol7World
        {
            get { return _lbCol7World; }
        }


        //GET LEADERBOARD COL1 LIST
        public DataManager<int, GameLeaderboard> LBCol1Country
        {
            get { return _lbCol1Country; }
        }

        //GET LEADERBOARD COL2 LIST
        public DataManager<int, GameLeaderboard> LBCol2Country
        {
            get { return _lbCol2Country; }
        }

        //GET LEADERBOARD COL3 LIST
        public DataManager<int, GameLeaderboard> LBCol3Country
        {
            get { return _lbCol3Country; }
        }

        //GET LEADERBOARD COL4 LIST
        public DataManager<int, GameLeaderboard> LBCol4Country
        {
            get { return _lbCol4Country; }
        }

        //GET LEADERBOARD COL5 LIST
        public DataManager<int, GameLeaderboard> LBCol5Country
        {
            get { return _lbCol5Country; }
        }

        //GET LEADERBOARD COL6 LIST
        public DataManager<int, GameLeaderboard> LBCol6Country
        {
            get { return _lbCol6Country; }
        }

        //GET LEADERBOARD COL7 LIST
        public DataManager<int, GameLeaderboard> LBCol7Country
        {
            get { return _lbCol7Country; }
        }


        //GET LEADERBOARD COL1 LIST
        public DataManager<int, GameLeaderboard> LBCol1Buddies
        {
            get { return _lbCol1Buddies; }
        }

        //GET LEADERBOARD COL2 LIST
        public DataManager<int, GameLeaderboard> LBCol2Buddies
        {
            get { return _lbCol2Buddies; }
        }

        //GET LEADERBOARD COL3 LIST
        public DataManager<int, GameLeaderboard> LBCol3Buddies
        {
            get { return _lbCol3Buddies; }
        }

        //GET LEADERBOARD COL4 LIST
        public DataManager<int, GameLeaderboard> LBCol4Buddies
        {
            get { return _lbCol4Buddies; }
        }

        //GET LEADERBOARD COL5 LIST
        public DataManager<int, GameLeaderboard> LBCol5Buddies
        {
            get { return _lbCol5Buddies; }
        }

        //GET LEADERBOARD COL6 LIST
        public DataManager<int, GameLeaderboard> LBCol6Buddies
        {
            get { return _lbCol6Buddies; }
        }

        //GET LEADERBOARD COL7 LIST
        public DataManager<int, GameLeaderboard> LBCol7Buddies
        {
            get { return _lbCol7Buddies; }
        }
    }

    //BET AMOUNT ITEM MODEL
    public class BetAmountItem
    {
        /// <summary>
        /// Public fields copied from a CHIP GameItem by GetBetAmountItems, with Tier holding the
        /// item's ItemGroup.
        /// </summary>
        public int ItemId;
        public string Label;
        public int Tier;
        public int RequiredLevel;

        /// <summary>
        /// Defaults to tier 1 and level 1 with no item id, matching the lowest chip band.
        /// </summary>
        public BetAmountItem()
        {
            ItemId = 0;
            Label = string.Empty;
            Tier = 1;
            RequiredLevel = 1;
        }
    }
}
