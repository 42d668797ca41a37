/*
 * Two static classes hold compile-time constants: string names for commands, payload keys and
 * events, plus server error codes and short request codes. Matching code compares the string
 * values, not the field names, and several values are abbreviated or differ from their names, so
 * read the value before using it in data or logs. These are const fields, so C# copies each value
 * into the code that uses it at compile time, and changing one means recompiling every assembly
 * that reads it.
 */
namespace com.mirifen.fw.entities.data.statics {
/// <summary>
/// Game-wide commands, payload keys and input or tween events; the field prefix (CMD, KEY, EVT)
/// marks the role, but only the string value is matched at runtime.
/// </summary>
public static class CommonDefs {
	
	// Common command constants
	
	public const string CMD_OBJ_EXECUTE 				= "OBJ_EXECUTE";
	public const string CMD_OBJ_RELAY 					= "OBJ_RELAY";
	public const string CMD_OBJ_TRACE 					= "OBJ_TRACE";
	
	/// <summary>
	/// The object lifecycle and visibility commands drop the CMD_ prefix in their values, so
	/// CMD_OBJ_START holds "OBJ_START".
	/// </summary>
	public const string CMD_OBJ_INIT 					= "OBJ_INIT";
	public const string CMD_OBJ_START 					= "OBJ_START";
	public const string CMD_OBJ_STOP 					= "OBJ_STOP";
	public const string CMD_OBJ_PAUSE 					= "OBJ_PAUSE";
	public const string CMD_OBJ_SET 					= "OBJ_SET";
	public const string CMD_OBJ_RESET 					= "OBJ_RESET";
	public const string CMD_OBJ_UPDATE 					= "OBJ_UPDATE";
	public const string CMD_OBJ_SHOW 					= "OBJ_SHOW";
	public const string CMD_OBJ_HIDE 					= "OBJ_HIDE";
	public const string CMD_OBJ_ENABLE 					= "OBJ_ENABLE";
	public const string CMD_OBJ_DISABLE 				= "OBJ_DISABLE";
	public const string CMD_OBJ_ONTOP 					= "OBJ_ONTOP";
	public const string CMD_OBJ_RESTORE 				= "OBJ_RESTORE";
	
	/// <summary>
	/// The first three action commands shorten ACTION to ACT in their values, for example
	/// CMD_ACTION_SELECT holds "CMD_ACT_SELECT", while confirm, cancel and error keep the full
	/// word, so both spellings exist in one group.
	/// </summary>
	public const string CMD_ACTION_VALID 				= "CMD_ACT_VALID";
	public const string CMD_ACTION_INVALID 				= "CMD_ACT_INVALID";
	public const string CMD_ACTION_SELECT 				= "CMD_ACT_SELECT";
	public const string CMD_ACTION_CONFIRM 				= "CMD_ACTION_CONFIRM";
	public const string CMD_ACTION_CANCEL 				= "CMD_ACTION_CANCEL";
	public const string CMD_ACTION_ERROR 				= "CMD_ACTION_ERROR";
	
	/// <summary>
	/// Game screen and session commands use the field name unchanged as the value, so
	/// CMD_GAME_LOGIN holds "CMD_GAME_LOGIN".
	/// </summary>
	public const string CMD_GAME_LOGIN 					= "CMD_GAME_LOGIN";
	public const string CMD_GAME_LOGOUT 				= "CMD_GAME_LOGOUT";
	public const string CMD_GAME_HOME 					= "CMD_GAME_HOME";
	public const string CMD_GAME_PLAY 					= "CMD_GAME_PLAY";
	public const string CMD_GAME_MENU 					= "CMD_GAME_MENU";
	public const string CMD_GAME_SHOP 					= "CMD_GAME_SHOP";
	public const string CMD_GAME_ORDERS 				= "CMD_GAME_ORDERS";
	public const string CMD_GAME_SCOREBOARD 			= "CMD_GAME_SCOREBOARD";
	public const string CMD_GAME_TERMS 					= "CMD_GAME_TERMS";
	public const string CMD_GAME_QUIT 					= "CMD_GAME_QUIT";
	public const string CMD_GAME_QUESTS 				= "CMD_GAME_QUESTS";
	public const string CMD_GAME_REPORTS 				= "CMD_GAME_REPORTS";
	public const string CMD_GAME_CHAT 					= "CMD_GAME_CHAT";
	public const string CMD_GAME_SETTINGS 				= "CMD_GAME_SETTINGS";
	public const string CMD_GAME_BUDDIES 				= "CMD_GAME_BUDDIES";
	public const string CMD_GAME_INIT 					= "CMD_GAME_INIT";
	public const string CMD_GAME_START 					= "CMD_GAME_START";
	public const string CMD_GAME_STOP 					= "CMD_GAME_STOP";
	public const string CMD_GAME_PAUSE 					= "CMD_GAME_PAUSE";
	public const string CMD_GAME_RESUME 				= "CMD_GAME_RESUME";
	public const string CMD_GAME_RETRY 					= "CMD_GAME_RETRY";
	
	/// <summary>
	/// Item, world and quest commands abbreviate the middle word in their values: ITEM becomes ITM,
	/// WORLD becomes WRD and QUEST becomes QST.
	/// </summary>
	public const string CMD_ITEM_USE 					= "CMD_ITM_USE";
	public const string CMD_ITEM_ADD 					= "CMD_ITM_ADD";
	
	public const string CMD_WORLD_SELECT		 		= "CMD_WRD_SELECT";
	public const string CMD_WORLD_START 				= "CMD_WRD_START";
	public const string CMD_WORLD_END 					= "CMD_WRD_END";
	
	public const string CMD_QUEST_CREATE 				= "CMD_QST_CREATE";
	public const string CMD_QUEST_SELECT				= "CMD_QST_SELECT";
	public const string CMD_QUEST_INVALID				= "CMD_QST_INVALID";
	public const string CMD_QUEST_LOAD 					= "CMD_QST_LOAD";
	public const string CMD_QUEST_DONE 					= "CMD_QST_DONE";
	
	public const string CMD_ORDER_NEW 					= "CMD_ORDER_NEW";
	public const string CMD_ORDER_VIEW 					= "CMD_ORDER_VIEW";
	public const string CMD_ORDER_UPDATE 				= "CMD_ORDER_UPDATE";
	public const string CMD_ORDER_SUBMIT 				= "CMD_ORDER_SUBMIT";
	public const string CMD_ORDER_CLEAR 				= "CMD_ORDER_CLEAR";
	
	public const string CMD_SCORE_UPDATE 				= "CMD_SCORE_UPDATE";
	public const string CMD_SCORE_POST 					= "CMD_SCORE_POST";
	public const string CMD_HIGH_SCORE					= "CMD_HIGH_SCORE";
	public const string CMD_COMBO_HIT 					= "CMD_COMBO_HIT";

	// Common variables and keys

	public const string KEY_VALUE_SELECTED 				= "KEY_VAL_SELECTED";
	/// <summary>
	/// Of the value keys, only KEY_VALUE_CONFIRMED keeps VALUE in full; the others use VAL, so
	/// KEY_VALUE_NUM holds "KEY_VAL_NUM".
	/// </summary>
	public const string KEY_VALUE_CONFIRMED 			= "KEY_VALUE_CONFIRMED";
	public const string KEY_VALUE_NUM 					= "KEY_VAL_NUM";
	public const string KEY_VALUE_FROM 					= "KEY_VAL_FROM";
	public const string KEY_VALUE_TO 					= "KEY_VAL_TO";
	public const string KEY_VALUE_DELTA 				= "KEY_VAL_DELTA";
	
	public const string KEY_WORLD_ID 					= "KEY_WRD_ID";
	
	public const string KEY_QUEST_ID 					= "KEY_QST_ID";
	public const string KEY_QUEST_LOCKED 				= "KEY_QST_LOCKED";
	public const string KEY_QUEST_LEVEL 				= "KEY_QST_LEVEL";
	public const string KEY_QUEST_SCORE 				= "KEY_QST_SCORE";
	public const string KEY_QUEST_GOAL 					= "KEY_QST_GOAL";
	/// <summary>
	/// The tier goal keys drop TIER from their values, so KEY_QUEST_GOAL_TIER1 holds
	/// "KEY_QST_GOAL1", which differs from KEY_QUEST_GOAL's "KEY_QST_GOAL" only by the trailing
	/// digit.
	/// </summary>
	public const string KEY_QUEST_GOAL_TIER1 			= "KEY_QST_GOAL1";
	public const string KEY_QUEST_GOAL_TIER2 			= "KEY_QST_GOAL2";
	public const string KEY_QUEST_RATING 				= "KEY_QST_RATING";
	
	public const string KEY_ITEM_ID 					= "KEY_ITM_ID";
	public const string KEY_ITEM_CODE 					= "KEY_ITM_CODE";
	public const string KEY_ITEM_COUNT 					= "KEY_ITM_COUNT";
	public const string KEY_ITEM_COUNT_MAX 				= "KEY_ITM_COUNT_MAX";
	public const string KEY_ITEM_USAGE_MAX 				= "KEY_ITM_USAGE_MAX";
	
	/// <summary>
	/// Order and product keys use the field name unchanged as the value.
	/// </summary>
	public const string KEY_ORDER_ID 					= "KEY_ORDER_ID";
	public const string KEY_ORDER_NUM 					= "KEY_ORDER_NUM";
	public const string KEY_ORDER_CSV 					= "KEY_ORDER_CSV";
	public const string KEY_ORDER_DATE 					= "KEY_ORDER_DATE";
	public const string KEY_ORDER_AMOUNT 				= "KEY_ORDER_AMOUNT";
	public const string KEY_ORDER_STATUS 				= "KEY_ORDER_STATUS";
	
	public const string KEY_PROD_ID 					= "KEY_PROD_ID";
	public const string KEY_PROD_QTY 					= "KEY_PROD_QTY";
	public const string KEY_PROD_CSV 					= "KEY_PROD_CSV";
	public const string KEY_PROD_PRICE 					= "KEY_PROD_PRICE";
	public const string KEY_PROD_SUBTOTAL 				= "KEY_PROD_SUBTOTAL";
	
	/// <summary>
	/// Touch and tween event values also match their field names.
	/// </summary>
	public const string EVT_TOUCH_BEGAN					= "EVT_TOUCH_BEGAN";
	public const string EVT_TOUCH_STAYED				= "EVT_TOUCH_STAYED";
	public const string EVT_TOUCH_MOVED					= "EVT_TOUCH_MOVED";
	public const string EVT_TOUCH_ENDED					= "EVT_TOUCH_ENDED";
	public const string EVT_TOUCH_RELEASED				= "EVT_TOUCH_RELEASED";
	
	public const string EVT_TWEEN_START					= "EVT_TWEEN_START";
	public const string EVT_TWEEN_UPDATE				= "EVT_TWEEN_UPDATE";
	public const string EVT_TWEEN_COMPLETE				= "EVT_TWEEN_COMPLETE";
	 
} // END of CommonDefs static class

/// <summary>
/// Server commands sent, server events received, integer error codes and request codes.
/// </summary>
public static class ServerDefs {
	//  COMMAND SERVER
	public const string CMD_SERVER_CONNECT				= "CMD_SERVER_CONNECT";
	public const string CMD_SERVER_LOGIN				= "CMD_SERVER_LOGIN";
	public const string CMD_SERVER_DISCONNECT			= "CMD_SERVER_DISCONNECT";
	public const string CMD_SERVER_ERROR				= "CMD_SERVER_ERROR";

	// EVENT FROM SERVER
	public const string EVT_CONNECTED					= "EVT_CONNECTED";
	public const string EVT_DISCONNECTED				= "EVT_DISCONNECTED";
	/// <summary>
	/// EVT_LOGGED_IN is the one server event whose value differs from its name: it holds
	/// "EVT_SERVER_LOGIN", not "EVT_LOGGED_IN".
	/// </summary>
	public const string EVT_LOGGED_IN					= "EVT_SERVER_LOGIN";
	public const string EVT_LOBBY_JOINED				= "EVT_LOBBY_JOINED";

	// common error codes
	public const int ERR_CONNECTION_FAILED				= 5000;
	public const int ERR_LOGIN_FAILED					= 5001;

	// Requests
	public const string REQ_COMMAND						= "REC";
	public const string REQ_RESULT						= "RER";
	public const string REQ_CLIENT_VER					= "RCV";
	public const string REQ_CLIENT_URL					= "RCU";
	public const string REQ_CODE_INPUT					= "RCI";
	public const string REQ_CODE_TYPE					= "RCT";
}
	
} // END of entities.data.statics package
