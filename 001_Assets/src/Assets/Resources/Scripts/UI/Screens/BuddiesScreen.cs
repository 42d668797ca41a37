/*
 * Drives a three-tab social panel for buddies, gifts and referrals. Show turns every tab toggle
 * off and then turns on the requested one. OnTabSelect then switches panels and fills the matching
 * list from UserDataManager, with one pooled entry and one coroutine per item. The buddy and
 * referral lists are built once per component, while gifts are rebuilt on each visit. Clicks on
 * entries arrive as entry-specific actions, are mapped onto this screen's Actions, and go to the
 * listener registered in Show.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using UnityEngine.UI;

public class BuddiesScreen : MonoActorBase
{
	#region COMPONENT VARIABLES
	/// <summary>
	/// Indexed by tab id: 0 buddies, 1 gifts, 2 referrals, matching the panel switch in
	/// OnTabSelect.
	/// </summary>
	[SerializeField] private Toggle[] _TabButtons;

	[SerializeField] private GameObject _BuddiesPanel;
	[SerializeField] private GameObject _GiftsPanel;
	[SerializeField] private GameObject _ReferralsPanel;

	[SerializeField] private GameObject _EmptyBuddies;
	[SerializeField] private GameObject _NotLoggedIn;

	[SerializeField] private InboxCounter _GiftsCounter;
	[SerializeField] private InboxCounter _RequestsCounter;

	[SerializeField] TextMeshProUGUI _TotalReferrals;
	[SerializeField] TextMeshProUGUI _DailyReferralBonus;

	// Object Pooling Object Keys
	[SerializeField] string _BuddyPoolKey;
	[SerializeField] string _GiftPoolKey;
	[SerializeField] string _ReferralPoolKey;
	#endregion

	#region CLASS VARIABLES
	public enum Actions
	{
		DEFAULT,
		VIEW_PROFILE,
		SEND_MESSAGE,
		SEND_GIFT,
		COLLECT_GIFT,
		GIFT_BACK,
		FB_LOGIN,
		ADD_BUDDY,
		INVITE_BUDDY
	};

	// Event triggers
	private class BuddyEvent : UnityEvent<ResponseEventData> { }
	/// <summary>
	/// Holds the caller's callback. Show replaces it only when a non-null callback is passed.
	/// </summary>
	private BuddyEvent _onBuddyAction = new BuddyEvent();

	/// <summary>
	/// One instance is reused for every event, so a listener that keeps the reference sees it
	/// overwritten by the next action.
	/// </summary>
	private ResponseEventData _responseEventData = new ResponseEventData();

	private bool _IsFacebookConnected;
	/// <summary>
	/// Set once a list is built and never cleared here, so later visits to the buddies or referrals
	/// tab do not rebuild them.
	/// </summary>
	private bool _IsBuddyPopulated;
	private bool _IsReferralPopulated;
   
	private SpriteLibrary _spriteLibrary;
	private ObjectPoolManager _objectPoolManager;
   private UserDataManager _userDataManager;
   private GameDataManager _gameDataManager;
   #endregion

   #region MANAGER METHODS
   /// <summary>
   /// Caches the singletons on first need. Show and UpdateInboxCounters call it, while the populate
   /// methods rely on an earlier call having filled the fields.
   /// </summary>
   private void LinkExternalManagers()
   {
      if (_objectPoolManager == null)
      {
         _objectPoolManager = ObjectPoolManager.Instance;
      }

      if (_spriteLibrary == null)
      {
         _spriteLibrary = SpriteLibrary.Instance;
      }

      if (_userDataManager == null)
      {
         _userDataManager = UserDataManager.Instance;
      }

      if (_gameDataManager == null)
      {
         _gameDataManager = GameDataManager.Instance;
      }

   }

   public void Show(int tabPage, bool isFacebookConnected, UnityAction<ResponseEventData> onBuddyAction)
	{
		LinkExternalManagers();

		gameObject.SetActive(true);
		_IsFacebookConnected = isFacebookConnected;
		// All toggles go off first, so setting the requested one on is a real change and its
		// value-changed event fires even when that tab was already open.
		DisableTabButtons();
		// A null callback keeps whatever listener an earlier Show registered.
		if (onBuddyAction != null)
		{
			_onBuddyAction.RemoveAllListeners();
			_onBuddyAction.AddListener(onBuddyAction);
		}

		// tabPage must be a valid index into _TabButtons, or this throws IndexOutOfRangeException.
		_TabButtons[tabPage].isOn = true;
		UpdateInboxCounters();
	}

	public void UpdateInboxCounters()
	{
		LinkExternalManagers();
		_GiftsCounter.UpdateCounter(_userDataManager.GetTotalUnreadMessages(UserMessage.MessageTypes.GIFT));
		_RequestsCounter.UpdateCounter(0);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
	#endregion

	#region BUDDIES METHODS
	private void DisableTabButtons()
	{
		foreach (Toggle myObj in _TabButtons)
		{
			myObj.isOn = false;
		}
	}

	public void OnTabSelect(string tabId)
	{
		// Convert.ToInt32 throws FormatException on non-numeric text, and a null string gives 0.
		int objId = System.Convert.ToInt32(tabId);

		// Toggle events also fire when a tab turns off. Only the tab being turned on does any
		// work.
		if (_TabButtons[objId].isOn)
		{
			_BuddiesPanel.SetActive(objId == 0 ? true : false);
			_GiftsPanel.SetActive(objId == 1 ? true : false);
			_ReferralsPanel.SetActive(objId == 2 ? true : false);

			switch (objId)
			{
				case 0:
					// Without a Facebook connection the buddy list is never built, and the
					// not-logged-in panel is shown instead of the empty-list panel.
					if (_IsFacebookConnected)
                    {
						if (!_IsBuddyPopulated)
						{
							PopulateBuddies();
							_IsBuddyPopulated = true;
						}
					}
					else
					{
						_NotLoggedIn.SetActive(true);
						_EmptyBuddies.SetActive(false);
					}
					break;
				case 1:
					// Gifts have no populated flag, so their list is rebuilt every time the tab
					// opens.
					PopulateGifts();
					break;
				case 2:
					if (!_IsReferralPopulated)
					{
						PopulateReferrals();
						_IsReferralPopulated = true;
					}
					break;
			}
		}
	}
#endregion

#region POPULATE METHODS
	public void PopulateBuddies()
	{
		_objectPoolManager.ClearObjectPool(_BuddyPoolKey);
		_NotLoggedIn.SetActive(false);
		_EmptyBuddies.SetActive(_userDataManager.UserBuddies.Count() == 0);
		// The list is sorted by Name. StartCoroutine runs each coroutine up to its first yield at
		// once, so entries are spawned and moved to the end in this sorted order.
		UserBuddy[] arrBuddies = _userDataManager.UserBuddies.GetDataList().OrderBy(buddy => buddy.Name).ToArray();
		foreach (UserBuddy myObj in arrBuddies)
		{
			StartCoroutine(CoPopulateBuddies(myObj));
		}
	}

	private IEnumerator CoPopulateBuddies(UserBuddy userBuddy)
	{
		// A null spawn, or a clone without a BuddyEntry, is skipped without creating an entry.
		GameObject goClone = _objectPoolManager.Spawn(_BuddyPoolKey, Vector3.zero, string.Empty);
		if (goClone != null)
		{
			BuddyEntry buddyEntry = goClone.GetComponent<BuddyEntry>();
			if (buddyEntry != null)
			{
				BuddyEntry.BuddyEntryParams paramsEntry = new BuddyEntry.BuddyEntryParams()
				{
					AcctId = userBuddy.BuddyId.ToString(),
					Name = userBuddy.Name,
					Avatar = userBuddy.Avatar,
					Chips = userBuddy.GameUnits,
					ExpLevel = userBuddy.ExpLevel,
					ExpValue = userBuddy.ExpValue,
					IsOnline = userBuddy.IsOnline
				};

				buddyEntry.ShowEntry(paramsEntry, OnBuddyAction);
				buddyEntry.transform.SetAsLastSibling();
			}
		}
		yield return null;
	}

	public void PopulateGifts()
	{
		_objectPoolManager.ClearObjectPool(_GiftPoolKey);
		UserMessage[] arrMessages = _userDataManager.GetMessagesByType(UserMessage.MessageTypes.GIFT, true).ToArray();
		foreach (UserMessage myObj in arrMessages)
		{
			StartCoroutine(CoPopulateGifts(myObj));
		}
	}

	private IEnumerator CoPopulateGifts(UserMessage userMessage)
	{
		GameObject goClone = _objectPoolManager.Spawn(_GiftPoolKey, Vector3.zero, string.Empty);
		if (goClone != null)
		{
			GiftEntry giftEntry = goClone.GetComponent<GiftEntry>();
			if (giftEntry != null)
			{
				// Name and avatar are looked up by sender id. Online state is fixed to false for
				// gift rows.
				int itemSenderId = userMessage.SenderId;
				GiftEntry.GiftEntryParams paramsEntry = new GiftEntry.GiftEntryParams()
				{
					DataId = userMessage.Id.ToString(),
					ItemId = userMessage.ReferenceId.ToString(),
					AcctId = itemSenderId.ToString(),
					Name = _userDataManager.GetSenderName(itemSenderId),
					Avatar = _userDataManager.GetSenderAvatar(itemSenderId),
					IsOnline = false
				};

				giftEntry.ShowEntry(paramsEntry, OnGiftAction);
				giftEntry.transform.SetAsLastSibling();
			}
		}
		yield return null;
	}
   #region CO-POPULATE REFERRALS METHOD
   private void PopulateReferrals()
   {
      _objectPoolManager.ClearObjectPool(_ReferralPoolKey);
      int totalReferrals = _userDataManager.GetUserProfile().GetUserStats().TotalReferrals;
      _TotalReferrals.text = totalReferrals.ToString("N0");
      // The daily bonus is referrals times the referral bonus units. For example, 4 referrals at
      // 500 units gives 2000, shown by N0 with the culture's group separator, such as "2,000".
      _DailyReferralBonus.text = (totalReferrals * _gameDataManager.GetBonusByType(GameBonus.GameBonusTypes.REFERRAL).BonusUnits).ToString("N0");


      string[] inviteeFbIds = _userDataManager.UserInvites.ToArray();
      foreach (string inviteeFbId in inviteeFbIds)
      {
         StartCoroutine(CoPopulateReferrals(inviteeFbId));
      }
   }

   private IEnumerator CoPopulateReferrals(string inviteeFbId)
   {
		GameObject goClone = _objectPoolManager.Spawn(_ReferralPoolKey, Vector3.zero, string.Empty);
		if (goClone != null)
		{
			InboxEntry inboxEntry = goClone.GetComponent<InboxEntry>();
			if (inboxEntry != null)
			{
				// Only the invitee id is passed, and it goes in the Avatar field.
				InboxEntry.InboxEntryParams paramsEntry = new InboxEntry.InboxEntryParams()
				{
               Avatar = inviteeFbId
				};

            inboxEntry.ShowEntry(paramsEntry, OnReferralAction);
				inboxEntry.transform.SetAsLastSibling();
			}
		}
      yield return null;
   } 
	#endregion
#endregion

   #region HANDLE Event Actions
   private void OnBuddyAction(BuddyEntry.ResponseEventData responseData)
	{
		// Entry actions with no case here stay DEFAULT, and RaiseBuddyEvent drops those.
		Actions objAction = Actions.DEFAULT;
		switch (responseData.Action)
		{
			case BuddyEntry.Actions.VIEW_PROFILE:
				objAction = Actions.VIEW_PROFILE;
				break;
			case BuddyEntry.Actions.SEND_MESSAGE:
				objAction = Actions.SEND_MESSAGE;
				break;
			case BuddyEntry.Actions.SEND_GIFT:
				objAction = Actions.SEND_GIFT;
				break;
		}

		RaiseBuddyEvent(objAction, responseData.Command, responseData.Data);
	}

	private void OnGiftAction(GiftEntry.ResponseEventData responseData)
	{
		Actions objAction = Actions.DEFAULT;
		switch (responseData.Action)
		{
			case GiftEntry.Actions.COLLECT_GIFT:
				objAction = Actions.COLLECT_GIFT;
				break;
			case GiftEntry.Actions.GIFT_BACK:
				objAction = Actions.GIFT_BACK;
				break;
		}

		RaiseBuddyEvent(objAction, responseData.Command, responseData.Data);
	}

   private void OnReferralAction(InboxEntry.ResponseEventData responseData)
   {
      // Only VIEW_PROFILE maps through; any other referral action ends as DEFAULT and is not
      // raised.
      Actions objAction = Actions.DEFAULT;
      switch (responseData.Action)
      {
         case InboxEntry.Actions.VIEW_PROFILE:
            objAction = Actions.VIEW_PROFILE;
            break;
      }

      RaiseBuddyEvent(objAction, responseData.Command, responseData.Data);
   }

   private void OnRequestAction(string serializedParams)
	{
	}

	/// <summary>
	/// String overload for UI events. The text is converted by SerializedEvent.GetSerializedAction
	/// and raised with command "0" and empty data.
	/// </summary>
	public void OnBuddyAction(string action)
	{
		RaiseBuddyEvent(SerializedEvent.GetSerializedAction<Actions>(action));
	}

	private void RaiseBuddyEvent(Actions action, string command = "0", string data = "")
	{
		// DEFAULT is the no-op value and never reaches the listener.
		if (action != Actions.DEFAULT)
		{
			_responseEventData.Action = action;
			_responseEventData.Command = command;
			_responseEventData.Data = data;
			_onBuddyAction.Invoke(_responseEventData);
		}
	}
   #endregion
	#region CLASS DEFINITION
	[System.Serializable]
	public class ResponseEventData : ActorEventBase
	{
		/// <summary>
		/// Command and Data are inherited from ActorEventBase. Action starts as DEFAULT until
		/// RaiseBuddyEvent sets it.
		/// </summary>
		public Actions Action;

		public ResponseEventData()
		{
			Action = Actions.DEFAULT;
		}
	}
	#endregion
}
