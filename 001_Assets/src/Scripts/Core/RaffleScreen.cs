/*
 * Displays two raffles, ids 1 and 2, in a tabbed panel and lets the user earn tickets by watching
 * a video. Show links the managers, replaces the listener and resets the toggles, then turns on
 * the tab for the requested raffle type. OnTabSelect reads both raffles from SimpleRaffle, fills
 * the shared prize, ticket, description and timer fields for the selected tab, and fills each
 * winners list once. OnGetTicket checks the account, platform and raffle validation before the
 * video and PlayRaffle calls, and maps error codes to notifications. The caller hears
 * TIMER_COMPLETE and VIEW_PROFILE through _onRaffleAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;
using JalraNix.Addons.SimpleRaffle;

public class RaffleScreen : MonoActorBase
{
	/// <summary>
	/// Index 0 is raffle 1 and index 1 is raffle 2. Show and OnTabSelect index this array directly,
	/// so it needs at least two toggles.
	/// </summary>
	[SerializeField] private Toggle[] _TabButtons;
	[SerializeField] private GameObject _WinnersPanel1;
	[SerializeField] private GameObject _WinnersPanel2;
	[SerializeField] private TextMeshProUGUI _RaffleTitle1;
	[SerializeField] private TextMeshProUGUI _RaffleTitle2;
	[SerializeField] private TextMeshProUGUI _Prize;
	[SerializeField] private TextMeshProUGUI _Tickets;
	[SerializeField] private TextMeshProUGUI _Description;
	[SerializeField] private ChipStack _PrizeIcon1;
	[SerializeField] private GoldStack _PrizeIcon2;
	[SerializeField] private BonusTimer _RaffleTimer;
	[SerializeField] private GameObject _PrizeCurrencyIcon1;
	[SerializeField] private GameObject _PrizeCurrencyIcon2;
	[SerializeField] private GameObject _VipOnly;
	[SerializeField] private GameObject _Preloader;
	[SerializeField] private GameObject _CollectTicket;
	[SerializeField] private TextMeshProUGUI _CollectTicketMultiplier;
	[SerializeField] private string _PrizePoolKey1;
	[SerializeField] private string _PrizePoolKey2;

	/// <summary>
	/// These flags are never reset in Show, so each winners list is spawned at most once for the
	/// life of this component, even across reopenings.
	/// </summary>
	private bool _isRaffle1Populated = false;
	private bool _isRaffle2Populated = false;
	/// <summary>
	/// Set by OnTabSelect and read by OnGetTicket. It stays 0 until a tab whose raffle exists has
	/// been shown.
	/// </summary>
	private int _selectedRaffleId;

	private SpriteLibrary _spriteLibrary;
	private ObjectPoolManager _objectPoolManager;
	private GameDataManager _gameDataManager;
	private UserDataManager _userDataManager;
	private NotificationManager _notificationManager;
	private SimpleRaffle _simpleRaffle;

	#region RESPONSE EVENT DATA
	[System.Serializable]
	public class ResponseEventData : PopupEventBase
	{
		public Actions Action;

		public ResponseEventData()
		{
			Action = Actions.DEFAULT;
		}
	}
	#endregion

	#region ENUMERATIONS

	public enum Actions
	{
		DEFAULT,
		JOIN,
		VIEW_PROFILE,
		TIMER_COMPLETE,
		EXIT = 99
	}
	#endregion

	#region EVENTS / DELEGATES

	private class RaffleEvent : UnityEvent<ResponseEventData> {	}

	private RaffleEvent _onRaffleAction = new RaffleEvent();

	#endregion

	#region INTERNAL METHODS

	private void LinkExternalManagers()
	{
		if (_spriteLibrary == null)
            _spriteLibrary = SpriteLibrary.Instance;

		if (_objectPoolManager == null)
            _objectPoolManager = ObjectPoolManager.Instance;

		if (_gameDataManager == null)
            _gameDataManager = GameDataManager.Instance;

		if (_userDataManager == null)
            _userDataManager = UserDataManager.Instance;
			
		if (_notificationManager == null)
            _notificationManager = NotificationManager.Instance;
			
		if (_simpleRaffle == null)
            _simpleRaffle = SimpleRaffle.Instance;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Show(int raffleType, UnityAction<ResponseEventData> onRaffleAction)
	{
		LinkExternalManagers();
		gameObject.SetActive(true);

		// Passing null keeps the listener from a previous Show.
		if (onRaffleAction != null) {
			_onRaffleAction.RemoveAllListeners();
			_onRaffleAction.AddListener(onRaffleAction);
		}

        // The VIP-only element is active for users who are not VIP.
        if (_VipOnly != null) 
			_VipOnly.SetActive(!_userDataManager.IsUserVIP());

		// All toggles are cleared first so that the one set below changes state. Unity's Toggle
		// raises onValueChanged only when isOn actually changes.
		DisableTabButtons();
		HidePreloader();
		_CollectTicket.SetActive(false);

		// A raffleType other than 1 or 2 leaves every tab off.
		switch (raffleType) 
		{
			case 1:
				_TabButtons[0].isOn = true;
				break;
			case 2:
				_TabButtons[1].isOn = true;
				break;
		}
	}

	private void DisableTabButtons()
	{
		foreach (Toggle button in _TabButtons) {
			button.isOn = false;
		}
	}

	private void ShowPreloader()
	{
		_Preloader.SetActive(true);
	}

	private void HidePreloader()
	{
		_Preloader.SetActive(false);
	}

	#endregion

	#region PUBLIC METHODS

	public void OnTabSelect(int tabId)
	{
		bool isVIP = _userDataManager.IsUserVIP();
		RaffleGame raffleGame1 = _simpleRaffle.GetRaffleGameById(1);
		RaffleGame raffleGame2 = _simpleRaffle.GetRaffleGameById(2);
		// tabId is used both as the array index and as the panel selector, so only 0 and 1 are
		// meaningful.
		int index = Convert.ToInt32(tabId);
		int vipMultiplier = 0;

		// Panel and currency visibility follows tabId even when that tab's toggle is off. The
		// details below are filled only while it is on.
		_WinnersPanel1.SetActive(tabId == 0);
		_WinnersPanel2.SetActive(tabId == 1);

		if (_PrizeCurrencyIcon1 != null)
			_PrizeCurrencyIcon1.SetActive(tabId == 0);

		if (_PrizeCurrencyIcon2 != null)
			_PrizeCurrencyIcon2.SetActive(tabId == 1);

		// Hide Prize Icons
		_PrizeIcon1.Hide();
		_PrizeIcon2.Hide();

		// Raffle Name
		_RaffleTitle1.text = (raffleGame1 != null) ? raffleGame1.Name : "Daily Raffle";
		_RaffleTitle2.text = (raffleGame2 != null) ? raffleGame2.Name : "Weekly Raffle";

		// Show the selected tab
		if (_TabButtons[index].isOn) 
		{
			switch (index) 
			{
				case 0:
                    // When the raffle is missing, the shared fields keep their earlier values and
                    // _selectedRaffleId is unchanged.
                    if (raffleGame1 == null) break;
                    // The multiplier is 1 for non-VIP users and the raffle's VIP multiplier
                    // otherwise. For example, 4 stored tickets with a multiplier of 3 are
                    // displayed as 12.
                    vipMultiplier = isVIP ? raffleGame1.VipMultiplier : 1;
					// Thumbnail is converted to an int for the chip stack display, so it must hold
					// numeric text.
					_PrizeIcon1.Show(Convert.ToInt32(raffleGame1.Thumbnail));
					_Prize.text = raffleGame1.Prize.ToString("N0");
					_Description.text = isVIP ? string.Empty : "Be a VIP and get " + raffleGame1.VipMultiplier.ToString() + "X raffle tickets!";
					_Tickets.text = (_simpleRaffle.GetUserRaffleTickets(raffleGame1.RaffleId) * vipMultiplier).ToString("N0");
					_RaffleTimer.SetWaitTime(raffleGame1.RemainingSecs);

                    if (!_isRaffle1Populated) {
                        PopulateWinners(1);
                        _isRaffle1Populated = true;
                    }

                    _selectedRaffleId = raffleGame1.RaffleId;
					break;

				case 1:
                    if (raffleGame2 == null) break;
                    vipMultiplier = isVIP ? raffleGame2.VipMultiplier : 1;
					_PrizeIcon2.Show(Convert.ToInt32(raffleGame2.Thumbnail));
					_Prize.text = raffleGame2.Prize.ToString("N0");
					_Description.text = isVIP ? string.Empty : "Be a VIP and get " + raffleGame2.VipMultiplier.ToString() + "X raffle tickets!";
					_Tickets.text = (_simpleRaffle.GetUserRaffleTickets(raffleGame2.RaffleId) * vipMultiplier).ToString("N0");
					_RaffleTimer.SetWaitTime(raffleGame2.RemainingSecs);

                    if (!_isRaffle2Populated) {
                        PopulateWinners(2);
                        _isRaffle2Populated = true;
                    }

                    _selectedRaffleId = raffleGame2.RaffleId;
                    break;
			}
		}
	}

	public void OnGetTicket()
	{
		// The checks run in order: guest accounts, then the WebGL build, then server-side
		// validation. Each failure shows its own notice and stops.
		if (_userDataManager.GetUserProfile().IsGuest()) 
		{
			_notificationManager.ShowAlert("Sign In Required", "Oops! Guest Login is not allowed. Please Sign In using any of our authentication methods to join the raffle.", "Ok", null, false);
			return;
		}

		if (Application.platform == RuntimePlatform.WebGLPlayer) 
		{
			_notificationManager.ShowError(NotificationManager.ErrorCodes.MOBILE_ONLY);
			return;
		}

		RaffleGame raffleGame = _simpleRaffle.GetRaffleGameById(_selectedRaffleId);
		bool isVIP = _userDataManager.IsUserVIP();
		// The number of tickets one play earns: 1, or the VIP multiplier for VIP users. It scales
		// both the refreshed count and the collect caption.
		int tickets = isVIP ? raffleGame.VipMultiplier : 1;
		string validation = _simpleRaffle.ValidateRaffle(raffleGame);

		// "200" means the raffle can be played. Any other result goes straight to the error
		// mapping without showing the video.
		if (validation == "200") 
		{
			_notificationManager.ShowVideoForRaffle(
				() =>
				{
					// The preloader covers the PlayRaffle request, and both its success and error
					// paths hide it again.
					ShowPreloader();
					_simpleRaffle.PlayRaffle(_selectedRaffleId, isVIP, () =>
						{
							_Tickets.text = (_simpleRaffle.GetUserRaffleTickets(raffleGame.RaffleId) * tickets).ToString("N0");
							_CollectTicket.SetActive(true);
							// The plural form is used when tickets is above 1. For example, 1
							// gives "1 Raffle Ticket".
							_CollectTicketMultiplier.text = tickets.ToString() + " Raffle " + (tickets > 1 ? " Tickets" : "Ticket");
							HidePreloader();
						},
						(string errorCode) => {
							OnPlayRaffleError(errorCode);
						});
				},
				tickets);
		}
		else
		{
			OnPlayRaffleError(validation);
		}
	}

	private void OnPlayRaffleError(string errorCode) 
	{
		// Codes 501, 502 and 503 have their own messages, and any other code falls back to the
		// generic ticket error.
		switch (errorCode) 
		{
			case "503" :
				_notificationManager.ShowError(NotificationManager.ErrorCodes.RAFFLE_NO_TICKETS);
				break;
			case "501":
				_notificationManager.ShowError(NotificationManager.ErrorCodes.RAFFLE_DAILY_MAX_REACHED);
				break;
			case "502":
				_notificationManager.ShowError(NotificationManager.ErrorCodes.RAFFLE_TOTAL_MAX_REACHED);
				break;
			default : 
				_notificationManager.ShowError(NotificationManager.ErrorCodes.RAFFLE_TICKET_ERROR);
				break;
		}

		// Every branch reaches this call, so a failed validation or play never leaves the
		// preloader showing.
		HidePreloader();
	}


    public void OnTimerComplete()
	{
	    // The listener is notified before the screen hides.
	    _onRaffleAction.Invoke(
	        new ResponseEventData() 
	        { 
	            Action = Actions.TIMER_COMPLETE 
	        });

	    Hide();
	}


	#endregion

	#region POPULATE WINNERS

	private void PopulateWinners(int raffleId)
	{
        // Raffle id 2 uses the second pool, and any other id uses the first.
        string prizePool = (raffleId == 2) ? _PrizePoolKey2 : _PrizePoolKey1;
        List<RaffleWinner> raffleWinners = _simpleRaffle.GetRaffleWinnersById(raffleId);

        foreach (RaffleWinner winner in raffleWinners)
        {
            GameObject item = _objectPoolManager.Spawn(prizePool, Vector3.zero);

            if (item != null) {
                PrizeWinnerEntry prizeWinner = item.GetComponent<PrizeWinnerEntry>();

                if (prizeWinner != null) {
                    string dateId = winner.DateId.ToString();
                    // Built from the left four, a middle two and the right two characters of
                    // DateId, joined with dashes, with a midnight UTC time appended.
                    string logDate = StringUtils.Left(dateId, 4) + "-" + StringUtils.Mid(dateId, 4, 2) + "-" + StringUtils.Right(dateId, 2) + " 00:00:00 UTC";
                    
                    prizeWinner.Show(
                        _spriteLibrary.GetSpriteByKey("DEFAULT"),
                        winner.AcctId,
                        winner.Avatar,
                        winner.Name,
                        winner.Prize.ToString("N0"),
                        logDate,
                        (_simpleRaffle.GetRaffleGameById(raffleId).Units == "GOL") ? true : false,
                        OnPrizeWinnerAction
                    );

                    // Moving each entry to the end keeps the display in the order the winners list
                    // returns.
                    prizeWinner.transform.SetAsLastSibling();
                }
            } 
        }
	}

    private void OnPrizeWinnerAction(PrizeWinnerEntry.ResponseEventData responseEvent)
    {
        // Only VIEW_PROFILE is forwarded. Its Data is passed on unchanged to this screen's
        // listener.
        switch (responseEvent.Action) 
        {
            case PrizeWinnerEntry.Actions.VIEW_PROFILE :
                _onRaffleAction.Invoke(
                    new ResponseEventData() 
                    { 
                        Action = Actions.VIEW_PROFILE,
                        Data = responseEvent.Data
                    });
                break;
        }
    }

    #endregion
}
