/*
 * Fills one buddy row with chips, an experience bar, an avatar and online glows, and reports the
 * row's buttons to a listener that the caller supplies. ShowEntry accepts a JSON string or a
 * params object. OnBuddyAction turns an action name into an Actions value and sends it with the
 * buddy's account id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;

public class BuddyEntry : JalraNix.MonoActorBase
{
	[SerializeField] TextMeshProUGUI	_Chips;
	[SerializeField] ExpBar	 			_ExpBar;
	[SerializeField] PlayerAvatar 		_BuddyAvatar;

	[SerializeField] GameObject 		_AvatarGlow;
	[SerializeField] GameObject 		_BorderGlow;

	private SpriteLibrary				_spriteLibrary;
	private GameDataManager				_gameDataManager;
	private BuddyEntryEvent 			_onBuddyAction = new BuddyEntryEvent();
	private ResponseEventData 			_responseEventData = new ResponseEventData();

	private void LinkExternalManagers()
	{
		if (_spriteLibrary == null)
		{
			_spriteLibrary = SpriteLibrary.Instance;
		}
		if (_gameDataManager == null)
		{
			_gameDataManager = GameDataManager.Instance;
		}
	}

	// Entry point for initializing this class
	public void ShowEntry(string serializedParams, UnityAction<ResponseEventData> onBuddyAction)
	{
		// An empty string leaves the row unchanged; other text is parsed by JsonUtility into
		// BuddyEntryParams, whose field names serve as the JSON keys.
		if(serializedParams != string.Empty)
		{
			// Expects the following parameters packed in a JSON string
			// Fetching parameters via JSON
			BuddyEntryParams buddyEntryParams = JsonUtility.FromJson<BuddyEntryParams>(serializedParams);
			ShowEntry(buddyEntryParams, onBuddyAction);
		}
	}

	// Populates the UI for this row
	public void ShowEntry(BuddyEntryParams buddyEntryParams, UnityAction<BuddyEntry.ResponseEventData> onBuddyAction)
	{
		LinkExternalManagers();

		GameLevel nextGameLevel = _gameDataManager.GetNextExpLevel(buddyEntryParams.ExpLevel);

		// N0 gives grouped digits with no decimals, so 1234567 shows as 1,234,567 under an English
		// culture.
		_Chips.text = buddyEntryParams.Chips.ToString("N0");
		// The bar runs from the buddy's level to the next level found in game data, with progress
		// computed from the level and the points.
		_ExpBar.UpdateExp(
			buddyEntryParams.ExpLevel, nextGameLevel.LevelId,
			buddyEntryParams.ExpValue, nextGameLevel.RequiredPoints, 
			_gameDataManager.GetExpProgress(buddyEntryParams.ExpLevel, buddyEntryParams.ExpValue), 
			true
		);

		_BuddyAvatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), buddyEntryParams.Name, buddyEntryParams.Avatar);
		_AvatarGlow.SetActive(buddyEntryParams.IsOnline);
		_BorderGlow.SetActive(buddyEntryParams.IsOnline);

		// Reset event listeners
		_onBuddyAction.RemoveAllListeners();
		// Earlier listeners are removed just above, so a reused row notifies only the latest
		// caller; a null callback leaves the row with no listener.
		if (onBuddyAction != null)
		{
			_onBuddyAction.AddListener(onBuddyAction);
		}
		// The account id travels as the command, so the listener knows which buddy the action is
		// for.
		_responseEventData.Command = buddyEntryParams.AcctId;
	}

	public void OnBuddyAction(string action)
	{
		// The same response object is reused and changed on every click.
		_responseEventData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
		_onBuddyAction.Invoke(_responseEventData);
	}

	[System.Serializable]
	public class ResponseEventData : ActorEventBase
	{
		public Actions Action;

		public ResponseEventData()
		{
			Action = Actions.DEFAULT;
		}
	}

    private class BuddyEntryEvent : UnityEvent<ResponseEventData> {}

	public enum Actions
	{
		DEFAULT,
		VIEW_PROFILE,
		SEND_MESSAGE,
		SEND_GIFT
	}

	public class BuddyEntryParams
	{
		public string AcctId;
		public string Name;
		public string Avatar;
		public int ExpLevel;
		public int ExpValue;
		public long Chips;
		public bool IsOnline;

		public BuddyEntryParams()
		{
			AcctId 		= string.Empty;
			Name 		= string.Empty;
			Avatar 		= string.Empty;
			ExpLevel 	= 0;
			ExpValue 	= 0;
			Chips 		= 0;
			IsOnline 	= false;
		}
	}
}
