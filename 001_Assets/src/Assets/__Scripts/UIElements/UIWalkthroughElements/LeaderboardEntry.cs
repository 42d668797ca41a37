/*
 * Fills one leaderboard row: rank, title, details, player avatar and highlight. The row can be
 * filled from a JSON string, which is parsed and passed to the overload that takes a params
 * object. That overload links the sprite library, sets the widgets and replaces the listener. It
 * also stores the entry's Data, which OnLeaderboardAction sends with each action.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;

public class LeaderboardEntry : JalraNix.MonoActorBase
{
	[SerializeField] TextMeshProUGUI	_Rank;
	[SerializeField] TextMeshProUGUI	_Title;
	[SerializeField] TextMeshProUGUI	_Details;
	[SerializeField] PlayerAvatar 		_PlayerAvatar;
	[SerializeField] GameObject 		_Highlight;

	private SpriteLibrary				_spriteLibrary;
	private LeaderboardEntryEvent 		_onLeaderboardAction = new LeaderboardEntryEvent();
	private ResponseEventData 			_responseEventData = new ResponseEventData();

	private void LinkExternalManagers()
	{
		if (_spriteLibrary == null)
		{
			_spriteLibrary = SpriteLibrary.Instance;
		}
	}

	// Entry point for initializing this class
	public void ShowEntry(string serializedParams, UnityAction<ResponseEventData> onLeaderboardAction)
	{
		// Only the empty string is skipped; the row, listener and Data then keep their values from
		// the previous call. A null string is not caught by this test.
		if (serializedParams != string.Empty)
		{
			// Expects the following parameters packed in a JSON string
			LeaderboardEntryParams entryParams = JsonUtility.FromJson<LeaderboardEntryParams>(serializedParams);
			// The parsed object goes through the same path as a caller-built one, so both
			// overloads fill the row identically.
			ShowEntry(entryParams, onLeaderboardAction);
		}
	}

	// Populates the UI for this row
	public void ShowEntry(LeaderboardEntryParams entryParams, UnityAction<ResponseEventData> onLeaderboardAction)
	{
		LinkExternalManagers();

		// Rank is shown as plain digits, e.g. 3 becomes "3", and the default 0 shows as "0".
		_Rank.text = entryParams.Rank.ToString();
		_Title.text = entryParams.Title;
		_Details.text = entryParams.Details;
		_PlayerAvatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), entryParams.Name, entryParams.Avatar);
		// The highlight is set on every call, so a reused row is unmarked unless the new entry
		// asks for it.
		_Highlight.SetActive(entryParams.SetHighlight);

		// Reset event listeners
		_onLeaderboardAction.RemoveAllListeners();
		if (onLeaderboardAction != null)
		{
			_onLeaderboardAction.AddListener(onLeaderboardAction);
		}
		// Data is the only entry value the listener receives with VIEW_PROFILE or DEFAULT.
		_responseEventData.Data = entryParams.Data;
	}

	public void OnLeaderboardAction(string action)
	{
		_responseEventData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
		_onLeaderboardAction.Invoke(_responseEventData);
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

	private class LeaderboardEntryEvent : UnityEvent<ResponseEventData> {}

	public enum Actions
	{
		DEFAULT,
		VIEW_PROFILE
	}

	[System.Serializable]
	public class LeaderboardEntryParams
	{
		/// <summary>
		/// The public field names are the keys JsonUtility reads, e.g.
		/// {"Rank":3,"Name":"...","SetHighlight":true}.
		/// </summary>
		public int Rank;
		public string Data;
		public string Name;
		public string Avatar;
		public string Title;
		public string Details;
		public bool SetHighlight;

		public LeaderboardEntryParams()
		{
			Rank 			= 0;
			Data 			= string.Empty;
			Name 			= string.Empty;
			Avatar 			= string.Empty;
			Title 			= string.Empty;
			Details 		= string.Empty;
			SetHighlight 	= false;
		}
	}
}
