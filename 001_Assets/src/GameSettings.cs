/*
 * Holds the configuration of one game: byte enums for type, mode, deck, quest, bonus cards, side
 * bet, fight, challenge and rotation, plus bet, round, turn and rule fields. The constructor calls
 * Init to set the defaults. The helper methods answer yes/no questions from these fields, and
 * GameModeToString maps a mode to its display label.
 */
using JalraNix;
using UnityEngine;

[System.Serializable]	
public class GameSettings {
	public enum GameTypes : byte {

		SINGLE_PLAYER = 10,
		MULTI_PLAYER
	}

	public enum GameModes : byte {

		TUTORIAL = 20,
		OFFLINE,
		BASIC,
		SAGA,
		DREAM,
		CHARITY,
		BATTLE,
        FRIENDS,
        KILLERS,
        VERSUS
	}
		
	public enum DeckTypes : byte {

		STANDARD = 52,
		JOKERS = 54
	}

	public enum QuestTypes : byte {

		NORMAL = 30,
		FIGHT,
		TONGITS,
		TWO_HITS
	}

	public enum BonusCards : byte {

		NONE = 40,
		ACES,
		KINGS
	}

	public enum SideBetTypes : byte {

		NONE = 60,
		RED_PAIR,
		BLACK_PAIR
	}

	public enum FightModes : byte {

		/// <summary>
		/// These two values are used as numbers by IsMeldCountValidForFight as the minimum count of
		/// dropped melds.
		/// </summary>
		ONE_DOWN = 1,
		TWO_DOWN = 2
	}

	public enum ChallengeModes : byte { 

		SECRETS = 70,
		NDNC,
		ANYONE
	} 

	public enum RotationModes : byte {

		PLAY_RIGHT = 80,
		PLAY_LEFT,
		AUTO_SHIFT
	} 

	#region Public Fields 

	public GameTypes GameType;
	public GameModes GameMode;
	public DeckTypes DeckType;
	public QuestTypes QuestType;
	public BonusCards BonusCard;
	public SideBetTypes SideBetType;
	public FightModes FightMode;
	public ChallengeModes ChallengeMode;
	public RotationModes RotationMode;
	public int BetAmount;
    public int BetUnitsId;
	public int QuestId;
	public int TournamentId;
	public int MinimumRounds;
	public int TurnDuration;
	public bool SapawMandatory;
	public bool PayDroppedBonusCards;
	public bool InvitationOnly;
	public bool ContinuousHits;
	public bool PlayRight;

	#endregion

    #region Constructors
    public GameSettings() { 
		Init();
	} 
	#endregion 

	#region Public Methods   
	public void Init() {
		GameType = GameTypes.SINGLE_PLAYER;
		GameMode = GameModes.BASIC;
		DeckType = DeckTypes.STANDARD;
		QuestType = QuestTypes.NORMAL;
		BonusCard = BonusCards.NONE;
		SideBetType = SideBetTypes.NONE;
		FightMode = FightModes.ONE_DOWN;
		ChallengeMode = ChallengeModes.SECRETS;
		RotationMode = RotationModes.PLAY_RIGHT;

		BetAmount = 1;
        BetUnitsId = 0;
		QuestId = 0;
		TournamentId = 0;
		MinimumRounds = 10;
		TurnDuration = 30;
		SapawMandatory = true;
		PayDroppedBonusCards = false;
		InvitationOnly = false;
		ContinuousHits = false;
		PlayRight = true;
	}

	public bool IsKillersGame() {
		// SAGA also counts as a killers game, not just KILLERS.
		return (GameMode == GameModes.KILLERS || GameMode == GameModes.SAGA);
	}

	public bool IsPracticeGame() {
		return (GameMode == GameModes.OFFLINE);
	}
	public bool IsMultiplayerGame() {
		return (GameType == GameTypes.MULTI_PLAYER);
	}

    public bool IsVersusGame() {
        return (GameMode == GameModes.VERSUS);
    }

	public bool IsTournamentGame() {
		// Only a positive id marks a tournament, so the default 0 and any negative id mean a
		// normal game.
		return (TournamentId > 0);
	}

	public bool IsMeldCountValidForFight(int droppedMeldCount) {
		// Example: ONE_DOWN (1) accepts 1 or more melds, and TWO_DOWN (2) rejects 1 but accepts 2.
		// The second test keeps zero melds from qualifying whatever the mode value is.
		return (droppedMeldCount >= (byte)FightMode && droppedMeldCount >= 1);
	}

	public bool IsStandardDeck() {
		return DeckType == DeckTypes.STANDARD;
	}

	public string GetGameMode() {
		return GameModeToString(GameMode);
	}
	#endregion 

	#region Static Methods
	public static string GameModeToString(GameModes gameMode) {
		// "BASIC" is returned only for a value that matches no case, such as a byte cast outside
		// the enum. GameModes.BASIC itself yields "BASIC GAME".
		string theMode = "BASIC";
		switch(gameMode) {
			case GameModes.TUTORIAL: theMode = "TUTORIAL GAME"; break;
			case GameModes.OFFLINE: theMode = "PRACTICE GAME"; break;
			case GameModes.BASIC: theMode = "BASIC GAME"; break;
			case GameModes.SAGA: theMode = "HEROES SAGA"; break;
			case GameModes.DREAM: theMode = "DREAM MATCH"; break;
			case GameModes.CHARITY: theMode = "CHARITY GAME"; break;
            // BATTLE and VERSUS fall through to the same label, so the text cannot tell these two
            // modes apart.
            case GameModes.BATTLE:
            case GameModes.VERSUS:theMode = "BATTLE GAME"; break;
            case GameModes.FRIENDS: theMode = "FRIENDS BATTLE"; break;
            case GameModes.KILLERS: theMode = "KILLERS BATTLE"; break;
        }
		return theMode;
	}
	#endregion
}
