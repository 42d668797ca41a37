/*
 * Turns error and information codes into a titled rich-text message and hands it to a dialog
 * panel. One persistent instance is kept: Awake registers the first component and keeps it across
 * scene loads, later copies destroy themselves, and the Instance property searches the scene when
 * nothing is cached. RaiseErrorEvent picks a title and caption for an ErrorCodes value, appends
 * optional details in white, logs the caption, and opens an alert only when asked to.
 * RaiseInfoEvent does the same for InfoCodes without logging and always opens an info dialog. Both
 * depend on the dialog panel reference being assigned before a dialog is shown.
 */
using UnityEngine;
using UnityEngine.Events;
using com.mirifen.fw.core;

/// <summary>
/// Meant to exist once per running game; the static cache plus the Awake check keep one live
/// component, so scenes that each contain a copy still end up with a single instance.
/// </summary>
public class GameErrorManager : MonoBehaviour {

	/// <summary>
	/// Holds the surviving singleton. It is set either by Awake or lazily by the Instance getter,
	/// whichever runs first.
	/// </summary>
	private static GameErrorManager _instance = null;
	/// <summary>
	/// Callers may reach this before Awake has run. The cached field is then still empty, so the
	/// getter finds the component in the scene, and Awake later sees the same object and keeps it.
	/// </summary>
	public static GameErrorManager Instance
	{
		get
		{
			// Unity's overloaded equality treats a destroyed component as null, so a cached
			// instance that was destroyed triggers a fresh search here instead of being returned.
			if(_instance == null) {
				// FindObjectOfType returns null when no active object carries this component, so
				// callers get null rather than an exception in that case.
				_instance = FindObjectOfType<GameErrorManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Dialog panel used to display every message from this class. It is dereferenced without a
	/// check in both raise methods, so it must be set (normally in the Inspector) before any dialog
	/// is requested.
	/// </summary>
	public DialogPanelManager _DialogPanelManager;

	/// <summary>
	/// Every member has an explicit value, so reordering the members changes nothing. A new member
	/// needs an unused number: two members sharing a value would produce duplicate case labels in
	/// RaiseErrorEvent's switch, which C# rejects at compile time.
	/// </summary>
	public enum ErrorCodes
	{
		/// <summary>
		/// The values are grouped into numeric bands: hundreds for in-game rule errors, thousands
		/// for connection, server-action, social, shop and offline cases, and the five-thousand
		/// range for operation, game-creation, unlock and purchase results.
		/// </summary>
		P1_VIEW_UNAVAILABLE = 100,
		SAPAW_MANDATORY = 101,
		FIGHT_NOT_ALLOWED = 102,
		FIGHT_UNAVAILABLE = 103,
		MUST_DRAW_PHASE = 104,
		TONGITS_UNAVAILABLE = 105,
		CHOW_NOT_ALLOWED = 106,
		DUMP_NOT_ALLOWED = 107,

		CONNECTION_LOST = 1000,

		INVALID_ACTION = 1100,
		INVALID_GAME_ACTION = 1101,
		INVALID_GAME_STATE = 1102,
		INVALID_CARD_STATE = 1103,
		INVALID_PLAYER_STATE = 1104,
		INVALID_TONGITS = 1105,
		UNKNOWN_GAME_ACTION = 1106,
		FREE_CHIPS_UNAVAILABLE = 1107,
		FREE_CHIPS_WAIT = 1108,
		SEND_MESSAGE_WAIT = 1109,
		FREE_GOLD_UNAVAILABLE = 1110,

		FB_PUBLISH_NOT_GRANTED = 1200,

		SHOP_NOT_READY = 1210,
		OFFLINE_LOBBY = 1211,
		OFFLINE_MODE_ONLY = 1212,

		AVAILABLE_NEXT_RELEASE = 1213,

		/// <summary>
		/// OPERATION_SUCCESS, OPERATION_FAILURE, INSUFFICIENT_ITEMS_TO_PURCHASE and
		/// QUICK_BUY_SUCCESS have no case in RaiseErrorEvent, so raising them produces the default
		/// unknown-code message.
		/// </summary>
		OPERATION_SUCCESS = 5000,
		OPERATION_FAILURE = 5001,

		GAME_CREATE_FAILURE = 5100,
		GAME_START_FAILURE = 5101,
		GAME_CONTINUE_FAILURE = 5102,
		GAME_PLAY_FAILURE = 5103,
		GAME_JOIN_FAILURE = 5104,
		GAME_AUTOJOIN_FAILURE = 5105,
		GAME_AUTOJOIN_CHIPS_ERROR = 5106,
		GAME_CREATE_CHIPS_ERROR = 5107,
		GAME_CREATE_BATTLE_CHIPS_ERROR = 5108,
		GAME_BATTLE_GAME_UNAVAILABLE = 5109,

		INSUFFICIENT_EXP_LEVEL_TO_PLAY = 5200,
		SETTINGS_VIP_ONLY = 5201,
		CHIP_LOCKED = 5202,
		CHIP_MULTI_ONLY = 5203,
		CHIP_VIP_ONLY = 5204,

		COMING_SOON_ON_R1 = 5205,
		COMING_SOON_ON_R2 = 5206,
		COMING_SOON_ON_R3 = 5207,
		TONG_JAR_LOCKED = 5208,
		TONG_JAR_EMPTY = 5209,
		BATTLE_VIP_ONLY = 5210,
		FRIENDS_VIP_ONLY = 5211,
		FREESPIN_VIP_ONLY = 5212,
		FREESPIN_NOT_READY = 5213,

		INSUFFICIENT_GOLD_TO_PURCHASE = 5300,
		INSUFFICIENT_CHIPS_TO_PURCHASE = 5301,
		INSUFFICIENT_ITEMS_TO_PURCHASE = 5302,
		ORDER_CREATION_ERROR = 5303,
		ORDER_PROCESSING_ERROR = 5304,
		INVALID_VOUCHER_CODE = 5305,
		USER_BARRED = 5306,
		INVALID_MAIL = 5307,
		NOT_FB_LOGGED_IN = 5308,
		INVALID_GIFT = 5309,
		GIFT_ALREADY_SENT = 5310,
		GIFT_LIMIT_REACHED = 5311,
		QUICK_BUY_SUCCESS = 5312
	}

	/// <summary>
	/// Awake runs once per component instance, so this is where duplicates brought in by later
	/// scene loads are detected and removed.
	/// </summary>
	void Awake()
	{
		// The implicit bool conversion on a Unity object is false both for null and for a
		// destroyed object, so a stale reference does not block a new component from registering.
		if(_instance && _instance != this) {
			// destroy immediate so that the Awake() of instance won't get called and we can
			// avoid obliterating the variables of the existing singleton with the new instance
			DestroyImmediate(gameObject);
		} else {
			// Registering here also covers the case where Instance already found this same object,
			// since the comparison above is false for it.
			_instance = this;
			// Keeps the whole GameObject, not just this component, alive across scene changes.
			// Anything else attached to that object survives with it.
			DontDestroyOnLoad(gameObject);
		}
	}

	/// <summary>
	/// Only the code is required. With the defaults the message is logged but no dialog appears;
	/// passing bubbleEvent true shows an alert whose button uses buttonCaption and calls
	/// onAcknowledge when the player acknowledges it.
	/// </summary>
	public void RaiseErrorEvent(ErrorCodes errorCode, bool bubbleEvent = false, 
		                        string details = "", UnityAction onAcknowledge = null, string buttonCaption = "OK")
	{
		// Both strings start empty and every switch branch assigns them, so the later steps always
		// receive a title and a caption.
		string errorTitle = string.Empty;
		string errorCaption = string.Empty;

		// Each case fixes the text for one code. Captions use Unity rich-text colour tags, so the
		// dialog's text component must have rich text enabled for them to render as styling
		// instead of literal tags.
		switch (errorCode) {
		case ErrorCodes.OFFLINE_LOBBY:
			errorTitle = "Offline Mode";
			errorCaption = "You are currently on <color=#FFFFFF>Offline Mode</color> because the game " +
				"failed to connect to the server. You can still play the game even without an internet " +
				"connection, however, the features are very limited.";
			break;
		case ErrorCodes.P1_VIEW_UNAVAILABLE:
			errorTitle = "Profile Offline";
			errorCaption = "Sorry, your profile is currently unavailable for viewing because you are " +
				"on <color=#FFFFFF>Offline Mode</color>. Saving of profile statistics is also unavailable while on this mode.";
			break;
		case ErrorCodes.FIGHT_NOT_ALLOWED:
			errorTitle = "Invalid Action";
			errorCaption = "You can only raise a <color=#FFFFFF>Fight</color> if it is the beginning of your turn, " +
				"you do not have a <color=#FFFFFF>Sapaw</color> on any of your Dropped Melds, and you have the required number " +
				"of Dropped Melds to raise a <color=#FFFFFF>Fight</color>";
			break;
		case ErrorCodes.DUMP_NOT_ALLOWED:
			errorTitle = "Invalid Action";
			errorCaption = "To Dump a card, tap a single or ungrouped card from your hand and then tap the <color=#FFFFFF>Dump Pile</color>";
			break;
		case ErrorCodes.CHOW_NOT_ALLOWED:
			errorTitle = "Invalid Action";
			errorCaption = "You need to select a valid card group first before you can Chow:" + "\n\n" +
				"- Group your cards" + "\n" + 
				"- Tap the card group to select it" + "\n" + 
				"- Tap the <color=#FFFFFF>Chow Card</color> from the <color=#FFFFFF>Dump</color>";
			break;
		case ErrorCodes.FIGHT_UNAVAILABLE:
			errorTitle = "Invalid Action";
			errorCaption = "You can only raise a <color=#FFFFFF>Fight</color> at the beginning of your turn";
			break;
		case ErrorCodes.TONGITS_UNAVAILABLE:
			errorTitle = "Invalid Action";
			errorCaption = "You can only raise a <color=#FFFFFF>Tongits</color> during your turn and your <color=#FFFFFF>Hands Value</color> must be zero";
			break;
		case ErrorCodes.MUST_DRAW_PHASE:
			errorTitle = "Invalid Action";
			errorCaption = "Please <color=#FFFFFF>Pick</color> or <color=#FFFFFF>Chow</color> first before doing other actions";
			break;
		case ErrorCodes.SAPAW_MANDATORY:
			errorTitle = "Invalid Action";
			errorCaption = "You cannot dump a <color=#FFFFFF>Sapaw</color> card because <color=#FFFFFF>Sapaw Mode</color> is set to <color=#FFFFFF>Mandatory</color> " +
				"on the game settings. Please Sapaw that card instead.";
			break;
		case ErrorCodes.CONNECTION_LOST:
			errorTitle = "Connection Lost";
			errorCaption = "You have lost connection with the Game Server. Either you have a problem with your " +
				"internet connection or you have been idle for a while.";
			break;
		case ErrorCodes.FREE_CHIPS_UNAVAILABLE:
			errorTitle = "No Free Chips";
			errorCaption ="Sorry, there is no available Free Chips offer at the moment. Please try again later.";
			break;
		case ErrorCodes.FREE_CHIPS_WAIT:
			errorTitle = "Free Chips Offer";
			// This caption ends without a value, so the caller is expected to pass the remaining
			// wait time in details, which is appended after a space.
			errorCaption = "We have more Free Chips offer available soon. Please try again in";
			break;
		case ErrorCodes.FREE_GOLD_UNAVAILABLE:
			errorTitle = "No Free Gold Coins";
			errorCaption ="Sorry, there are no available Free Gold offers at the moment. Please try again later.";
			break;
		case ErrorCodes.SEND_MESSAGE_WAIT:
			errorTitle = "Warning";
			errorCaption = "You are sending messages too soon. Please wait a bit before sending another message " +
				"to avoid getting banned for message flooding.";
			break;
		case ErrorCodes.OFFLINE_MODE_ONLY:
			errorTitle = "Game Unavailable";
			errorCaption = "Sorry, this game is only available if you are on <color=#FFFFFF>Offline Mode</color> " +
				"or no internet connection available.";
			break;
		case ErrorCodes.FB_PUBLISH_NOT_GRANTED:
			errorTitle = "FB Share Failed";
			errorCaption = "You have not granted Tongits Wars a permission to post on your Facebook Timeline. " +
				"Check your Facebook App Settings or re-login the game with Publish permission.";
			break;
		case ErrorCodes.SHOP_NOT_READY:
			errorTitle = "Shop Not Ready";
			errorCaption = "Sorry, the Shop is currently closed. Please try again later.";
			break;
		case ErrorCodes.INVALID_VOUCHER_CODE:
			errorTitle = "Invalid Code";
			errorCaption = "Sorry, the code that you have entered is either invalid or expired. Entering excessive " +
				"invalid codes will bar your account from accessing this service.";
			break;
		case ErrorCodes.USER_BARRED:
			errorTitle = "User Barred";
			errorCaption = "Sorry, you are currently barred from using this service due to a number of invalid attempts. " + 
			"Please contact our <color=#FFFFFF>Support Team</color> to unbar your account.";
			break;
		case ErrorCodes.INVALID_MAIL:
			errorTitle = "Mail Not Sent";
			errorCaption = "Sorry, we are unable to deliver your in-game mail. Either it is empty or the recipient is invalid. " +
				"Please try again.";
			break;
		case ErrorCodes.NOT_FB_LOGGED_IN:
			errorTitle = "Invitation Failed";
			errorCaption = "Sorry, you need to login to Facebook before you can send a TW Buddy invitation. " +
				"Please try again.";
			break;
		case ErrorCodes.INVALID_GIFT:
			errorTitle = "Gift Not Sent";
			errorCaption ="Sorry, the gift item that you are trying to send is currently unavailable. Please try again.";
			break;
		case ErrorCodes.GIFT_ALREADY_SENT:
			errorTitle = "Already Sent";
			errorCaption ="Sorry, you have already sent a gift to that TW Buddy today. Please try again tomorrow.";
			break;
		case ErrorCodes.GIFT_LIMIT_REACHED:
			errorTitle = "Gift Limit Reached";
			// The gift limit is looked up at the moment the error is raised: the user profile's
			// Membership value selects an entry from the game memberships data, and that entry's
			// MaxGifts is printed. Both singletons must already hold data when this code is
			// raised.
			errorCaption ="Sorry, you have reached your daily limit for sending gifts. You can only send " +
				"a maximum of " + GameDataManager.Instance.GameMemberships.GetData(UserDataManager.Instance.GetUserProfile().Membership).MaxGifts.ToString() + " gifts per day.";
			// Only non-VIP users get the extra sentence, so the same code yields two different
			// captions depending on membership at call time.
			if(!UserDataManager.Instance.IsUserVIP()) {
				errorCaption += " Joining the <color=#FFFFFF>VIP Club</color> will increase your limit.";
			}
			break;
		case ErrorCodes.INSUFFICIENT_GOLD_TO_PURCHASE:
			errorTitle = "Insufficient Gold";
			errorCaption ="Sorry, you do not have enough gold coins to buy this item. Please purchase more gold coins.";
			break;
		case ErrorCodes.INSUFFICIENT_CHIPS_TO_PURCHASE:
			errorTitle = "Insufficient Chips";
			errorCaption ="Sorry, you do not have enough chips to buy this item. Please purchase more chips.";
			break;
		case ErrorCodes.ORDER_CREATION_ERROR:
			errorTitle = "Processing Error";
			errorCaption ="Sorry, we are unable to process your order. " +
				"Server might be very busy or experiencing technical difficulties. " + 
				"Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case ErrorCodes.ORDER_PROCESSING_ERROR:
			errorTitle = "Purchase Failed";
			errorCaption ="Sorry, we are unable to complete your order. " +
				"Server might be very busy or experiencing technical difficulties. " +
				"Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		// The bracketed captions in this group repeat the code name and carry no user-facing
		// explanation; the title and caption are still displayed if bubbleEvent is true.
		case ErrorCodes.INVALID_ACTION:
			errorTitle = "INVALID ACTION";
			errorCaption = "[INVALID ACTION]";
			break;
		case ErrorCodes.INVALID_GAME_ACTION:
			errorTitle = "Invalid Action";
			errorCaption = "Sorry, that action is not allowed";
			break;
		case ErrorCodes.INVALID_GAME_STATE:
			errorTitle = "Game Not In Sync";
			errorCaption = "Your game is not in sync with the server and should be reloaded.";
			break;
		case ErrorCodes.INVALID_CARD_STATE:
			errorTitle = "INVALID CARD STATE";
			errorCaption = "[INVALID CARD STATE]";
			break;
		case ErrorCodes.INVALID_PLAYER_STATE:
			errorTitle = "INVALID PLAYER STATE";
			errorCaption = "[INVALID PLAYER STATE]";
			break;
		case ErrorCodes.UNKNOWN_GAME_ACTION:
			errorTitle = "UNKNOWN GAME ACTION";
			errorCaption = "[UNKNOWN GAME ACTION]";
			break;
		case ErrorCodes.INVALID_TONGITS:
			errorTitle = "INVALID TONGITS";
			errorCaption = "[INVALID TONGITS]";
			break;
		case ErrorCodes.COMING_SOON_ON_R1:
			errorTitle = "Coming Very Soon";
			errorCaption = "Oopsie! This will be available only on " +
				"the mobile version which will be released by the end of December 2015 (earliest)";
			break;
		case ErrorCodes.COMING_SOON_ON_R2:
			errorTitle = "Available Soon";
			errorCaption = "This feature will be available on our next release version " +
				"<color=#FFFFFF>(v2.101.0)</color>. Please check our Facebook Fan Page for updates.";
			break;
		case ErrorCodes.COMING_SOON_ON_R3:
			errorTitle = "Available Soon";
			errorCaption = "This will be available on <color=#FFFFFF>Episode III: Rise of Heroes</color>. " +
				"Please check our Facebook Fan Page for updates.";
			break;
		case ErrorCodes.AVAILABLE_NEXT_RELEASE:
			errorTitle = "Available on Next Update";
			errorCaption = "We are still polishing the <color=#FFFFFF>Friends Battle</color> for smooth game play. " +
				"This feature will be available on our next release version " +
				"<color=#FFFFFF>(v2.100.0)</color>. Please check our Facebook Fan Page for updates.";
			break;
		// Like the other captions ending in "Level" or "Level:", this one relies on details for
		// the number. For example, details "5" becomes "...unlock at Level
		// <color=#FFFFFF>5</color>".
		case ErrorCodes.INSUFFICIENT_EXP_LEVEL_TO_PLAY:
			errorTitle = "Level Up More";
			errorCaption = "Sorry, you are not qualified to play this type of game yet. Please level " +
				"up more by playing <color=#FFFFFF>Basic Games</color>. This game will unlock at Level";
			break;
		case ErrorCodes.TONG_JAR_LOCKED:
			errorTitle = "Tong Jar Locked";
			// With details "5" the final caption reads "...unlocks at Level:
			// <color=#FFFFFF>5</color>" because the details step adds a leading space and white
			// colour tags.
			errorCaption = "Sorry, you are not ready for this yet. The Tong Jar unlocks at Level:";
			break;
		case ErrorCodes.TONG_JAR_EMPTY:
			errorTitle = "Tong Jar Empty";
			errorCaption = "Sorry, your Tong Jar is currently empty. Accumulate chips by playing games with " +
				"at least a 500-chip Bet Amount.";
			break;
		case ErrorCodes.CHIP_LOCKED:
			errorTitle = "Chip Is Locked";
			errorCaption = "Sorry, you are not ready for this yet. This chip unlocks at Level:";
			break;
		case ErrorCodes.CHIP_MULTI_ONLY:
			errorTitle = "Multi-player Only";
			errorCaption = "Sorry, this chip can only be used on <color=#FFFFFF>Multi-player</color> games";
			break;
		case ErrorCodes.CHIP_VIP_ONLY:
			errorTitle = "VIP Only";
			errorCaption = "Sorry, this chip requires a VIP membership. Please upgrade now to unlock it.";
			break;
		case ErrorCodes.FREESPIN_VIP_ONLY:
			errorTitle = "VIP Only";
			errorCaption = "Sorry, the daily <color=#FFFFFF>Free Spin</color> requires a VIP membership. " +
				"Please upgrade now to unlock it.";
			break;
		case ErrorCodes.FREESPIN_NOT_READY:
			errorTitle = "Free Spin Not Ready";
			// The trailing space here plus the space the details step adds puts two spaces before
			// the appended time.
			errorCaption = "Sorry, your daily <color=#FFFFFF>Free Spin</color> is not yet ready. Please try again after ";
			break;
		case ErrorCodes.SETTINGS_VIP_ONLY:
			errorTitle = "VIP Only";
			errorCaption = "Game Settings can only be modified by VIP members. Please try the <color=#FFFFFF>Practice Game</color> " +
				"instead if you want a customized game.";
			break;
		case ErrorCodes.BATTLE_VIP_ONLY:
			errorTitle = "VIP Only";
			errorCaption = "Sorry, a customized <color=#FFFFFF>Battle Game</color> can only be created by VIP members. Please " +
				"select <color=#FFFFFF>Join Battle</color> instead to join a public Battle Game.";
			break;
		case ErrorCodes.FRIENDS_VIP_ONLY:
			errorTitle = "VIP Only";
			errorCaption = "Sorry, a private <color=#FFFFFF>Friends Battle Game</color> can only be created by VIP members. " +
				"But you can still join a private game if you are invited by your Tongits Buddies.";
			break;
		case ErrorCodes.GAME_CREATE_FAILURE:
			errorTitle = "Game Creation Failure";
			errorCaption = "Sorry, we are unable to create your game at the moment. " +
				"Server might be very busy or experiencing technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case ErrorCodes.GAME_JOIN_FAILURE:
			errorTitle = "Battle Join Failure";
			errorCaption = "Unable to join your previous battle game because it is no longer available. Please try " +
				"joining or creating a new <color=#FFFFFF>Battle Game</color>.";
			break;
		case ErrorCodes.GAME_AUTOJOIN_FAILURE:
			errorTitle = "Battle Join Failure";
			errorCaption = "Sorry, we are unable to join you on any Battle Game at the moment. " +
				"Server might be very busy or experiencing technical difficulties. Please try again or " +
				"contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case ErrorCodes.GAME_AUTOJOIN_CHIPS_ERROR:
			errorTitle = "Battle Join Failure";
			errorCaption = "Sorry, we are unable to join you on any Battle Game because you have insufficient " +
				"chips in your account. You need to have at least 20x the chosen Bet Amount. Please try again with a lower Bet Range.";
			break;
		case ErrorCodes.GAME_BATTLE_GAME_UNAVAILABLE:
			errorTitle = "Battle Join Failure";
			errorCaption = "Sorry, the private Battle Game you are trying to join is no longer available. Please try " +
				"a different game.";
			break;
		case ErrorCodes.GAME_CREATE_CHIPS_ERROR:
			errorTitle = "Game Creation Failure";
			errorCaption = "Sorry, we are unable to create your game because you have insufficient " +
				"chips in your account. You need to have at least 5x the chosen Bet. Please try again with a lower Bet Amount.";
			break;
		case ErrorCodes.GAME_CREATE_BATTLE_CHIPS_ERROR:
			errorTitle = "Game Creation Failure";
			errorCaption = "Sorry, we are unable to create a Battle Game because you have insufficient chips in your account. " + 
				"You need to have at least 20x the chosen Bet. Please try again with a lower Bet Amount.";
			break;
		case ErrorCodes.GAME_START_FAILURE:
			errorTitle = "Game Start Failure";
			errorCaption = "Sorry, we are unable to start your game at the moment. Server might be very busy or " +
				"experiencing technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case ErrorCodes.GAME_CONTINUE_FAILURE:
			errorTitle = "Game Continue Failure";
			errorCaption = "Sorry, we are unable to continue your game at the moment. Server might be very busy or" +
				" experiencing technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case ErrorCodes.GAME_PLAY_FAILURE:
			errorTitle = "Game Play Failure";
			errorCaption = "Sorry, we are unable to serve your game at the moment. Server might be very busy or experiencing " +
				"technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		// Reached for any code without its own case, including values cast from integers that
		// match no member.
		default:
			errorTitle = "UNKNOWN ERROR";
			// Concatenating an enum with a string uses its name when one exists and its number
			// otherwise. For example, OPERATION_SUCCESS gives "Code:OPERATION_SUCCESS", while
			// (ErrorCodes)42 gives "Code:42".
			errorCaption = "[UNKNOWN ERROR CODE] Code:" + errorCode;
			break;
		}

		// Only an exact empty string skips this step. A null details value is not equal to
		// string.Empty, so it is appended as nothing, leaving a space and an empty pair of colour
		// tags at the end.
		if(details != string.Empty) {
			// Details are always wrapped in white and separated by one space. This is why captions
			// ending in "Level:" or "try again in" read naturally once a value is supplied.
			errorCaption += " <color=#FFFFFF>" + details + "</color>";
		}

		// Logging happens before the bubble check, so every raised error is recorded with this
		// class's name as the tag, whether or not the player sees it.
		AppDebug.Log(errorCaption, "GameErrorManager");

		// When bubbleEvent is false, the onAcknowledge callback is never invoked, because nothing
		// is shown to acknowledge.
		if(bubbleEvent) {
			// The title, finished caption, callback and button text are passed through unchanged.
			// The two arguments in between are fixed to null and an empty string for every error.
			_DialogPanelManager.ShowAlertDialog(errorTitle, errorCaption, null, string.Empty, onAcknowledge, buttonCaption);
		}
	}

	/// <summary>
	/// Member values are explicit and not in declaration order. SYSTEM_MAINTENANCE_WARN,
	/// OFFLINE_GAME and BATTLE_RULES sit below GAME_MECHANICS numerically, so a new value must be
	/// checked against all members, not only the last one.
	/// </summary>
	public enum InfoCodes
	{
		DEBUG_TRACE = 0,
		GAME_MECHANICS = 100,
		DECK_TYPE = 110,
		FIGHT_MODE = 111,
		CHALLENGE_MODE = 112,
		BONUS_CARDS = 113,
		SAPAW_MODE = 114,
		TONG_JAR = 115,
		BENEFITS_CHIPS_UNLOCKED = 150,
		BENEFITS_ADS_DISABLED = 151,
		BENEFITS_CUSTOMIZE_SETTINGS = 152,
		BENEFITS_MEGA_JACKPOTS = 153,
		BENEFITS_AUTO_MUCK = 154,
		BENEFITS_DAILY_BONUS = 155,
		BENEFITS_FREE_CHIPS = 156,
		BENEFITS_EXP_BONUS = 157,
		BENEFITS_MAX_REFERRALS = 158,
		BENEFITS_CHIPS_PURCHASE = 159,
		BENEFITS_GOLD_PURCHASE = 160,
		BENEFITS_TONG_JAR = 161,
		SYSTEM_MAINTENANCE_WARN = 50,
		OFFLINE_GAME = 52,
		BATTLE_RULES = 53,
	}

	/// <summary>
	/// Unlike RaiseErrorEvent, there is no bubble flag and no logging. Every call opens an info
	/// dialog, so it must be called only when a popup is wanted.
	/// </summary>
	public void RaiseInfoEvent(InfoCodes infoCode, string details = "", UnityAction onAcknowledge = null, string buttonCaption = "OK")
	{
		string infoTitle = string.Empty;
		string infoCaption = string.Empty;

		// Every named InfoCodes member has its own case, so the default branch here is reached
		// only by integer values cast to the enum.
		switch(infoCode) {
		// Only the title is set for DEBUG_TRACE, so the caption comes entirely from details.
		// Because the details step adds a space first, details "x" shows as " x".
		case InfoCodes.DEBUG_TRACE:
			infoTitle = "Debug Trace";
			break;
		case InfoCodes.DECK_TYPE:
			infoTitle = "Deck Type";
			// The size tags enlarge each heading. The newline inside the first heading's size tag
			// is rendered at that larger size, before the heading text.
			infoCaption = "<color=#FFFFFF><size=32>\nStandard Deck</size></color> (52-card)" +
				"\n" + 
				"For normal games that follows the basic rules of Tongits." +
				"\n\n" +
				"<color=#FFFFFF><size=32>Jokers Deck</size></color> (54-card)" + 
				"\n" + 
				"Adds the two Jokers to the standard deck and enables the <color=#FFFFFF>Zero Count Fight</color> mode and the " +
				"<color=#FFFFFF>Variable Payout</color>. Check the game rules for more info.";
			break;
		case InfoCodes.FIGHT_MODE:
			infoTitle = "Fight Requirement";
			// The leading newlines are part of the caption and add blank lines above the sentence,
			// as in several benefit and mode captions below. Removing them changes where the text
			// sits in the dialog.
			infoCaption = "\n\n\n\n" +
				"The number of <color=#FFFFFF>Dropped Melds</color> required before a player can raise a <color=#FFFFFF>Fight</color>.";
			break;
		case InfoCodes.CHALLENGE_MODE:
			infoTitle = "Challenge Mode";
			infoCaption = "<color=#FFFFFF><size=32>Secret Melds Can Challenge</size></color> (Default)" + 
				"\n" + 
				"Players without a <color=#FFFFFF>Dropped Meld</color> can still challenge a " +
				"Fight if they have a <color=#FFFFFF>Secret Meld</color>" + "\n\n" + 
				"<color=#FFFFFF><size=32>No Drop, No Challenge</size></color>" + 
				"\n" + 
				"Players must have a <color=#FFFFFF>Dropped Meld</color> before they can challenge a Fight" + 
				"\n\n" + 
				"<color=#FFFFFF><size=32>Anyone Can Challenge</size></color>" + 
				"\n" + 
				"Players can challenge a Fight even without a <color=#FFFFFF>Dropped Meld</color>";
			break;
		case InfoCodes.BONUS_CARDS:
			infoTitle = "Bonus Cards";
			infoCaption = "\n\n" +
				"The winner will get extra payout for each Bonus Card in possession. The Bonus Card " +
				"can be set to Aces, Kings or None." +
				"\n\n" + 
				"<color=#FFFFFF><size=32>Include Dropped Melds</size></color>" + "\n" +
				"Bonus cards on the winner's <color=#FFFFFF>Dropped Melds</color> will be also be included in " +
				"the payout.";
			break;
		case InfoCodes.SAPAW_MODE:
			infoTitle = "Sapaw Mode";
			infoCaption = "\n\n\n\n" +
				"By default, Sapaw is <color=#FFFFFF>Mandatory</color>. If <color=#FFFFFF>Optional</color> is ticked, " +
				"players can choose to Dump or discard a Sapaw card.";
			break;
		// This caption is built by repeated appends. Each section is a white enlarged heading, one
		// newline, then its body, with a blank line between sections, so new sections should
		// follow the same pattern to keep spacing consistent.
		case InfoCodes.GAME_MECHANICS:
			infoTitle = "Game Mechanics";
			infoCaption = "To win the game, you need to connect your cards and have a <color=#FFFFFF>Hand's Value</color> " + 
				"of zero. This is done by grouping your cards to form <color=#FFFFFF>Melds or Poker Hands</color>. " + 
				"An ungrouped card must be Dumped or discarded to end your turn and decrease your " + 
				"Hand's Value.";
			infoCaption += "\n\n";
			infoCaption += "<color=#FFFFFF><size=32>Group Cards</size></color>";
			infoCaption += "\n";
			infoCaption += "To group cards, drag and drop one or more cards to another card or group " +
				"in an open space in your hand's area.";
			infoCaption += "\n\n";
			infoCaption += "<i><color=#FFFFFF>Tip:</color> You can utilize the Sort buttons to group your cards automatically.</i>";
			infoCaption += "\n\n";
			infoCaption += "<color=#FFFFFF><size=32>Ungroup Cards</size></color>";
			infoCaption += "\n";
			infoCaption += "To ungroup cards, just double tap or click the card group twice.";
			infoCaption += "\n\n";
			infoCaption += "<color=#FFFFFF><size=32>Pick</size></color>";
			infoCaption += "\n";
			infoCaption += "To Pick a card, tap the <color=#FFFFFF>Deck Pile</color> at the beginning of your turn.";
			infoCaption += "\n\n";
			infoCaption += "<color=#FFFFFF><size=32>Dump</size></color>";
			infoCaption += "\n";
			infoCaption += "To Dump a card, tap a single or ungrouped card from your hand and then tap the <color=#FFFFFF>Dump Pile</color>.";
			infoCaption += "\n\n";
			infoCaption += "<color=#FFFFFF><size=32>Chow</size></color>";
			infoCaption += "\n";
			infoCaption += "To Chow a card, group your cards first. Tap the card group to select it, " +
				"then tap the <color=#FFFFFF>Chow Card</color> from the <color=#FFFFFF>Dump Pile</color>. " +
				"You can only do this at the beginning of your turn.";
			infoCaption += "\n\n";
			infoCaption += "<color=#FFFFFF><size=32>Drop Meld</size></color>";
			infoCaption += "\n";
			infoCaption += "To Drop a meld, tap the target meld or card group then tap your <color=#FFFFFF>Drop Area</color>.";
			infoCaption += "\n\n";
			infoCaption += "<color=#FFFFFF><size=32>Sapaw</size></color>";
			infoCaption += "\n";
			infoCaption += "To Sapaw, tap the card or card group that you want to Sapaw then tap the " +
				"target <color=#FFFFFF>Dropped Meld</color>.";
			infoCaption += "\n\n";
			infoCaption += "<color=#FFFFFF><size=32>Fight</size></color>";
			infoCaption += "\n";
			infoCaption += "To raise a Fight, tap the <color=#FFFFFF>Fight</color> button. You can only do this at the beginning of your turn " +
				"and if you are qualified to do so. That is if you don't have a Sapaw on any of your Dropped Melds and you have the " +
				"required number of Dropped Melds to raise a Fight.";
			infoCaption += "\n\n";
			infoCaption += "<i><color=#FFFFFF>Tip:</color> Smart Action hinting is activated every time you select a card or card group. " +
				"It will highlight possible actions for you.</i>";
			break;
		// This text is fixed; it carries no scheduled time. Any extra detail must come through the
		// details argument.
		case InfoCodes.SYSTEM_MAINTENANCE_WARN:
			infoTitle = "System Maintenance";
			infoCaption = "\n\n\n\nThe game server will undergo a scheduled System Maintenance in less than 5 minutes " +
				"and you will be automatically disconnected from the system.";
			break;
		case InfoCodes.OFFLINE_GAME:
			infoTitle = "Offline Game";
			infoCaption = "\n\n\nAny chips won or lost on an Offline Game won't be saved on our " +
				"server or your profile. Offline Game chips are unlimited but will reset if you uninstall the game.";
			break;
		case InfoCodes.BATTLE_RULES:
			infoTitle = "Battle Game Rules";
			infoCaption = "Things to know before going to battle:" +
				"\n\n" +
				"- <color=#FFFFFF>Buyin Chips</color> will be deducted from your account upon joining. It will be used " +
				"as bet for a minimum of 10 rounds. It is non-refundable." +
				"\n\n" +
				"- You have 30 seconds to finish your turn, otherwise, the server will end it by force " +
				"(<color=#FFFFFF>AutoPick/AutoDump</color>)." +
				"\n\n" +
				"- If you get disconnected while playing, you have 2 minutes to come back and then the game will resume." +
				"\n\n" +
				"- If you <color=#FFFFFF>Quit</color> or don't come back in 2 minutes, the <color=#FFFFFF>Buyin Chips</color> " +
				"and <color=#FFFFFF>Pot</color> will not be refunded and you will still pay the winner of that round.";
			break;
		// The level and minimum bet in this caption are literal text, not read from game data, so
		// they do not follow changes made elsewhere.
		case InfoCodes.TONG_JAR:
			infoTitle = "Tong Jar";
			infoCaption = "\n\n" +
				"It unlocks at Level 5 or once you upgraded to VIP." + "\n\n" + 
				"The jar will start accumulating chips every time you play a game with a minimum bet of 500 chips. It will " +
				"accumulate faster if you use a higher bet amount. You can break the jar anytime you want to collect " +
				"the accumulated free chips.";
			break;
		case InfoCodes.BENEFITS_CHIPS_UNLOCKED:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>Chips Level Unlocked</size></color>" + "\n\n" + 
				"When you create a new game, the <color=#FFFFFF>Bet Amount</color> is no longer limited to your " +
				"current chips level.";
			break;
		case InfoCodes.BENEFITS_ADS_DISABLED:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>In-game Ads Removed</size></color>" + "\n\n" +
				"Remove any in-game video advertisements so that you can concentrate more on playing.";
			break;
		case InfoCodes.BENEFITS_CUSTOMIZE_SETTINGS:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>Customize Game Settings</size></color>" + "\n\n" +
				"You will be able to change the rules of the game to your liking. This also allows you to customize a " +
				"multi-player Battle Game with additional settings.";
			break;
		case InfoCodes.BENEFITS_MEGA_JACKPOTS:
			infoTitle = "VIP Benefits";
			infoCaption = "\n" +
				"<color=#FFFFFF><size=32>Mega Jackpot</size></color>" + "\n\n" + 
				"You will be automatically joined on the Mega Jackpot contest at the start of each game or after " +
				"the cards are dealt. If you have four Aces, you will win the <color=#FFFFFF>Lucky Aces Jackpot</color>. " +
				"If you win by <color=#FFFFFF>Tongits</color> upon game start, you will get the " +
				"<color=#FFFFFF>Grand Tongits Jackpot</color>. ";
			break;
		case InfoCodes.BENEFITS_AUTO_MUCK:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>Auto-Muck Cards On Fight</size></color>" + "\n\n" + 
				"When you <color=#FFFFFF>Fight</color> or <color=#FFFFFF>Challenge</color> a Fight, the opponent " +
				"who <color=#FFFFFF>Folded</color> won't be able to see your cards and " +
				"<color=#FFFFFF>Total Hand's Value</color> on the game results.";
			break;
		case InfoCodes.BENEFITS_DAILY_BONUS:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>Daily Bonus Multiplier</size></color>" + "\n\n" +
				"Your current chips level will be multiplied to this value to calculate your <color=#FFFFFF>Daily Bonus</color> chips.";
			break;
		case InfoCodes.BENEFITS_FREE_CHIPS:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>Free Chips Offer Multiplier</size></color>" + "\n\n" +
				"Your current chips level will be multiplied to this value to calculate your <color=#FFFFFF>Free Chips Bonus</color>";
			break;
		case InfoCodes.BENEFITS_EXP_BONUS:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>EXP Multiplier</size></color>" + "\n\n" +
				"At the end of each round, your score will be multiplied to this value to get extra points so that you can level up faster.";
			break;
		case InfoCodes.BENEFITS_MAX_REFERRALS:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>Maximum Referrals</size></color>" + "\n\n" +
				"The maximum number of Facebook Friends that you can refer to play the game to get your daily <color=#FFFFFF>Referral Bonus</color> chips.";
			break;
		case InfoCodes.BENEFITS_CHIPS_PURCHASE:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>Chips Purchases Bonus</size></color>" + "\n\n" +
				"Every time you purchase any <color=#FFFFFF>Chips Package</color> from <color=#FFFFFF>The Shop</color>, you will get " +
				"an extra bonus in addition to the normal bonus chips.";
			break;
		case InfoCodes.BENEFITS_GOLD_PURCHASE:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>Gold Purchases Bonus</size></color>" + "\n\n" +
				"Every time you purchase any <color=#FFFFFF>Gold Coins Package</color> from <color=#FFFFFF>The Shop</color>, you will get " +
				"an extra bonus in addition to the normal bonus gold coins.";
			break;
		case InfoCodes.BENEFITS_TONG_JAR:
			infoTitle = "VIP Benefits";
			infoCaption = "\n\n\n<color=#FFFFFF><size=32>Tong Jar Limit</size></color>" + "\n\n" +
				"The maximum amount of accumulated chips that your Tong Jar can hold.";
			break;
		// For an unnamed value such as (InfoCodes)7, the caption becomes "[UNKNOWN INFO CODE]
		// Code:7", since the enum has no name for it.
		default:
			infoTitle = "UNKNOWN INFO";
			infoCaption = "[UNKNOWN INFO CODE] Code:" + infoCode;
			break;
		}

		// Add Custom detail
		if(details != string.Empty) {
			// Unlike the error path, info details are appended as plain text, with one space and
			// no colour tags. As with errors, a null value passes the check and adds only the
			// space.
			infoCaption += " " + details;
		}

		 // The two middle arguments are fixed to null and an empty string here as well.
		 // onAcknowledge and buttonCaption are forwarded exactly as the caller gave them.
		 _DialogPanelManager.ShowInfoDialog(infoTitle, infoCaption, null, string.Empty, onAcknowledge, buttonCaption);
	}
}
