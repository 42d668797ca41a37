/*
 * Builds and sends game invitations to online buddies. Show links the singleton managers, records
 * the battle, bet and excluded players, clears the pooled rows and spawns one InviteEntry per
 * online buddy. OnInviteClick gathers the selected rows, sends them through the chat manager and
 * hides the panel. Between calls the panel remembers who was invited and when, which throttles
 * repeat invites.
 */
using UnityEngine;
using UnityEngine.UI;
using JalraNix;
using JalraNix.Utilities;
using System;
using System.Collections.Generic;

public class InviteToPlay : JalraNix.MonoActorBase
{
	/// <summary>
	/// Seconds that must pass after the last send before an already-invited buddy can be sent
	/// again.
	/// </summary>
	[SerializeField] int	_ReinviteIntervalSecs = 3;
	[SerializeField] int	_AutoClearInviteeListSecs = 15;	// Used to UN-select Players that have left
	[SerializeField] GameObject _EmptyBuddies;
	[SerializeField] Toggle _SelectAll;
	[SerializeField] string	_BuddyPoolKey;

	private List<InviteEntry> 	_inviteList;
	private List<string> 		_invitedBuddyList = new List<string>();

	private int		_battleId;
	private int		_betId;
	private string 	_excludeP2;
	private string 	_excludeP3;
	/// <summary>
	/// Starts at the default DateTime, so the first elapsed-time checks come out far above both
	/// thresholds.
	/// </summary>
	private DateTime _lastSentDate = new DateTime();

	private ObjectPoolManager 	_objectPoolManager;
	private SpriteLibrary 		_spriteLibrary;
	private ChatManager 		_chatManager;
	private UserDataManager 	_userDataManager;

	private void OnDestroy()
	{
		if (_chatManager != null)
		{
			_chatManager.UnlinkInviteToPlay();
		}
	}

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
		if (_chatManager == null)
		{
			_chatManager = ChatManager.Instance;
		}
		if (_userDataManager == null)
		{
			_userDataManager = UserDataManager.Instance;
		}
	}

	public void Show(int battleId, int betId, int betAmount, int minimumRounds, string excludeP1, string excludeP2, string excludeP3)
	{
		LinkExternalManagers();

		_battleId = battleId;
		_betId = betId;
		_excludeP2 = excludeP2;
		_excludeP3 = excludeP3;

		gameObject.SetActive(true);
		// ClearPanels needs the pool manager, which is why LinkExternalManagers runs first.
		ClearPanels();

		_inviteList = new List<InviteEntry>(); 
		PopulateBuddies(betAmount, minimumRounds);
	}

	private void PopulateBuddies(int betAmount, int minimumRounds, bool forceClear = false)
	{
		// One params object is reused for every buddy and serialized to JSON for each row.
		InviteEntry.InviteEntryParams inviteEntryParams = new InviteEntry.InviteEntryParams();

		if (forceClear)
		{
			ClearPanels();
		}

		// If more than _AutoClearInviteeListSecs (15 by default) passed since the last send, the
		// invited list is forgotten and every selected buddy can be sent again.
		if (DateTimeUtils.GetTimeDiff(_lastSentDate, DateTime.Now, DateTimeUtils.TimeIntervals.SECONDS) > _AutoClearInviteeListSecs) 
		{
			_invitedBuddyList.Clear();
		}

		// Reset UI displays!
		bool noBuddies = _userDataManager.UserBuddies.Count() == 0;
		_EmptyBuddies.SetActive(noBuddies);
		_SelectAll.isOn = false;
		_SelectAll.interactable = !noBuddies;

		var buddies = _userDataManager.UserBuddies.GetDataList((int)GameDataManager.DescriptorListIndex.ALL);
		foreach (UserBuddy buddy in buddies)
		{
			string buddyId = buddy.BuddyId.ToString();
			if (buddy.IsOnline)
			{
				// Add User
				var poolObj = _objectPoolManager.Spawn(_BuddyPoolKey, Vector3.zero);
				if (poolObj != null)
				{
					// Check to exclude already invited people and players having sufficient chips!
					InviteEntry entry = poolObj.GetComponent<InviteEntry>();
					if (entry != null)
					{
						bool isEnabled = true;

						// Initialize params
						inviteEntryParams.DataId = buddy.BuddyId.ToString();
						inviteEntryParams.Name = buddy.Name;
						inviteEntryParams.Avatar = buddy.Avatar;

						// Check conditions!
						if (buddy.GameUnits < (betAmount * minimumRounds))
						{
							// A buddy needs chips for the whole minimum run: bet 500 with 3 rounds
							// needs 1500. The chip check is tested before the already-joined
							// check.
							isEnabled = false;
							inviteEntryParams.ErrorMessage = "Not enough chips!";
						}
						else if (buddyId == _excludeP2 || buddyId == _excludeP3)
						{
							isEnabled = false;
							inviteEntryParams.ErrorMessage = "Already joined!";
						}

						inviteEntryParams.IsEnabled = isEnabled;

						// Update UI with invite data!
						entry.ShowEntry(JsonUtility.ToJson(inviteEntryParams));

						// Move to top to avoid clutter!
						entry.transform.SetAsLastSibling();

						// Add entry to Invitee list
						_inviteList.Add(entry);
					}
				}
			}
		}
	}

	public void OnInviteClick()
	{
		List<string> invitedList = new List<string>();
		long secsElapsed = DateTimeUtils.GetTimeDiff(_lastSentDate, DateTime.Now, DateTimeUtils.TimeIntervals.SECONDS);
		foreach (InviteEntry entry in _inviteList)
		{
			InviteEntry.InviteEntryAction action = entry.GetData();
			if (action.IsSelected)
			{
				string buddyId = action.DataId;
				// A selected buddy is sent if never invited, or if more than _ReinviteIntervalSecs
				// passed since the last send: with 3, a repeat 2 seconds later is dropped and one
				// 4 seconds later goes out.
				int ptr = _invitedBuddyList.IndexOf(buddyId);
				bool isFound = (ptr != -1);
				if (!isFound || (isFound && secsElapsed > _ReinviteIntervalSecs))
				{
					invitedList.Add(buddyId);
				}
			}
		}

		// Do not send empty list!
		if(invitedList.Count > 0)
		{
			// The send time and ids are recorded only when something is sent, so closing with
			// nothing new selected leaves the throttle untouched.
			_chatManager.SendGameInvitation(invitedList, _battleId, _betId);
			_invitedBuddyList.AddRange(invitedList);
			_lastSentDate = DateTime.Now;
		}

		// Close panel!
		Hide();
	}

	/// <summary>
	/// Copies the select-all toggle onto every row spawned by the latest populate.
	/// </summary>
	public void OnSelectAll()
	{
		foreach (InviteEntry entry in _inviteList)
		{
			if (_SelectAll.isOn)
			{
				entry.Select();
			}
			else
			{
				entry.Unselect();
			}
		}
	}

	public void Hide()
	{
		ClearPanels();
		gameObject.SetActive(false);
	}

	private void ClearPanels()
	{
		// Releases every pooled row under _BuddyPoolKey; Show must already have linked the pool
		// manager.
		_objectPoolManager.ClearObjectPool(_BuddyPoolKey);
	}
}
