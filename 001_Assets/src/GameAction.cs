/*
 * Describes one game action: a sequence number, the acting and target players, cards, option flags
 * and an execution status, with defaults set by Reset. GetSignature builds a dash-joined text of
 * action, players, source cards, target card and status on first request and caches it in
 * _signature. Later field changes do not show until SetSignature runs again or Reset empties the
 * cache.
 */
using JalraNix;
using UnityEngine;

[System.Serializable]
public class GameAction {

	public enum GameActions : byte {

		IDLE = 0, 
		DEDUCT_BETS = 1,
		SET_CARDS = 2,
		DEAL_CARDS = 3,
		SIDE_BET = 4,
		PLAY = 5,
		START = 6,
		SET_TURN = 7,
		END_TURN = 8,
		PICK = 9,
		CHOW = 10,
		DROP = 11,
		SAPAW = 12,
		DUMP = 13,
		BISAKLAT = 14,
		TONGITS = 15,
		FIGHT = 16,
		CHALLENGE = 17,
		FOLD = 18,
		DECK_EMPTY = 19,
		NOCHIPS = 20,
		ABANDON = 21,
		ACKNOWLEDGE = 26,
		ACTION_DELAY = 27,
		TOURNAMENT_ENDED = 28,
		WIFI_LOW = 29
	}


	public enum ExecutionStatus : byte {

		PENDING = 50,
		SUCCESFUL = 51,
		FAILED = 52
	}

	#region Public Fields

	public int ActionSeq;
	public GameActions Action;
	public byte SourcePlayer;
	public byte TargetPlayer;
	public byte TurnTimer;
	public byte[] SourceCards;
	public byte TargetCard;
	public bool FightEnabled;
	public bool DeckEnabled;
	public bool DumpEnabled;
	public bool Penalty;
	public ExecutionStatus Status;

	private string _signature;

	#endregion

	#region Constructors

	public GameAction () {
		Reset();
	}

	#endregion

	#region Public Methods

	public void Reset() {
		ActionSeq = 1;
		Action = GameActions.IDLE;
		SourcePlayer = 0;
		TargetPlayer = 0;
		TurnTimer = 0;
		SourceCards = new byte[0];
		TargetCard = 99;
		FightEnabled = false;
		DeckEnabled = false;
		DumpEnabled = false;
		Penalty = false;
		Status = ExecutionStatus.PENDING;
		_signature = string.Empty;
	}
	public void SetSignature() {
		// Example: action PICK from player 1 to player 2 with source cards 3 and 7, target card 99
		// and status PENDING gives "9-1-2-3-7-99-50".
		_signature = ((byte)Action).ToString() + "-" + SourcePlayer.ToString() + "-" + TargetPlayer.ToString() + "-";
		foreach (byte cardIndex in SourceCards) {
			_signature += cardIndex.ToString() + "-";
		}
		_signature += TargetCard.ToString() + "-" + ((byte)Status).ToString();
	}

	public string GetSignature() {
		if (_signature == string.Empty) {
			SetSignature();
		}
		return _signature;
	}
	#endregion
}
