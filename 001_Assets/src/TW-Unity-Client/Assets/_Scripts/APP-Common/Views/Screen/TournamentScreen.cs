/*
 * Drives the tournament screen, from loading the league list to claiming a prize. Show links the
 * manager singletons, keeps one listener, hides the subscreens, reads the status flags and
 * requests the tournament list. When the list arrives, it fills the dropdown and preselects a
 * league. Choosing a league, Refresh or the timer ending requests the details, and SetFields then
 * fills in the season, the prize bands, the timer and either the buy-in panel or the rankings.
 * Button presses go through OnScreenAction to the listener. Claim handlers fill _claimablePrize
 * first and later read it, and ProcessClaimPrize sends the claim request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;
using JalraNix.Addons.TongitsWarsApi;
using TMPro;
using Facebook.Unity;

/// <summary>
/// Screens are a collection of views that usually covers the entire screen of the UI.
/// </summary>
public class TournamentScreen : MonoActorBase
{
	#region PUBLIC ATTRIBUTES
	/// <summary>
	/// The UI passes these as strings that OnScreenAction parses back. Values count up from INIT =
	/// 0, so SHOW_INFO is 1 and CLAIM is 6, while EXIT is pinned at 99; reordering members changes
	/// the numbers.
	/// </summary>
	public enum Actions
	{
		INIT = 0,
		SHOW_INFO,
		JOIN,
		PLAY,
		REBUY,
		LIKE_US,
		CLAIM,
		EXIT = 99,
	}

	/// <summary>
	/// Payload raised to the screen's listener: the parsed Action plus the Data string inherited
	/// from PopupEventBase, which OnScreenAction fills.
	/// </summary>
	[System.Serializable]
	public class ResponseEventData : PopupEventBase
	{
		public Actions Action;

		public ResponseEventData() : base() {
			Action = Actions.INIT;
		}
	}

	/// <summary>
	/// One band of consecutive ranks that share the same prize text; EndRank stays 0 when the band
	/// holds a single rank.
	/// </summary>
	[System.Serializable]
	private class PrizeDetail
	{
		public int StartRank;
		public int EndRank;
		public string Detail;

		public PrizeDetail() {
			StartRank = 0;
			EndRank = 0;
			Detail = string.Empty;
		}
	}
	#endregion

	#region UNITY SEIALIZED VARIABLES
	/* INSPECTOR FIELDS */
	// NOTE: These are private variables that we want to show in the inspector for easier debugging.
	// You can put these in the Unity Inspector but make sure the variables are defined
	// at the top of the class.
	// -----------------------------------------------

	[Header("COMPONENT OBJECTS")]
	[SerializeField] Image _Icon = null;
	[SerializeField] TextMeshProUGUI _Title = null;
	[SerializeField] TextMeshProUGUI _Content = null;
	[SerializeField] GameObject _JoinButton = null;
	[SerializeField] GameObject _PlayButton = null;
	[SerializeField] GameObject _ClaimButton = null;
	[SerializeField] GameObject _InfoButton = null;
	[SerializeField] GameObject _Preloader = null;
	[SerializeField] TMP_Dropdown _DropSelectedLeague = null;
	/// <summary>
	/// Visible countdown; its seconds are copied from _BaseTimeRemaining in ShowTimeRemaining.
	/// </summary>
	[SerializeField] TimeRemaining _TimeRemaining = null;
	[SerializeField] TimeRemaining _BaseTimeRemaining = null;
	[SerializeField] TextMeshProUGUI _TimerLabel = null;
	[SerializeField] TextMeshProUGUI _RankingsWinType = null;
	[SerializeField] ScrollRect _RankingsScroll = null;

	[Header("INFO PANEL")]
	[SerializeField] GameObject _InfoPanel = null;
	[SerializeField] TextMeshProUGUI _StartDate = null;
	[SerializeField] TextMeshProUGUI _EndDate = null;
	[SerializeField] TextMeshProUGUI _WinType = null;
	[SerializeField] CurrencyWidget _Buyin = null;
	/// <summary>
	/// Divisor in DelayedRefreshFields that turns the player's rank into a page number for the
	/// scroll table.
	/// </summary>
	[SerializeField] int _ItemsPerPage = 5;
	
	[Header("CLAIM Prize SUBSCREEN")]
	[SerializeField] ClaimPrize _ClaimPrize = null;

	[Header("MOBILE INPUT")]
	[SerializeField] GameObject _MobileInput = null;
	[SerializeField] InputField _MobileNumber = null;
	[SerializeField] TextMeshProUGUI _MobileTitle = null;
	[SerializeField] TextMeshProUGUI _MobilePrompt = null;
	[SerializeField] TextMeshProUGUI _MobileDetails = null;
	#endregion

	#region PRIVATE VARIABLES
	// --- REFERENCES ---
	private GameDataManager _gameDataManager = null;
	private UserDataManager _userDataManager = null;
	private ObjectPoolManager _objectPoolManager = null;
	private NotificationManager _notificationManager = null;
	private TongitsWarsApiManager _tongitsWarsApi = null;

	// OTHERS
	private ScreenResponseEvent _onScreenAction = new ScreenResponseEvent();

	private UserProfile _userProfile = null;
	/// <summary>
	/// Copied from the profile's EventId in SetFlags; PreSelectLeague only matches it when it is
	/// above zero.
	/// </summary>
	private int _joinedLeagueId = 0;
	/// <summary>
	/// Reset to 0 by SetFields and set by ShowRankings, capped at _maxRank; it picks the scroll
	/// position.
	/// </summary>
	private int _playerRank = 0;
	/// <summary>
	/// Count of prize entries, set in ShowPrizes before ShowRankings runs; ranks above it show as
	/// "N+".
	/// </summary>
	private int _maxRank = 0;
	/// <summary>
	/// Refreshed in OnClaimPrize; the click, convert, load and pending-notice handlers all read
	/// this copy rather than asking the API again.
	/// </summary>
	private TongitsWarsApiManager.LeaguePrizeData _claimablePrize = new TongitsWarsApiManager.LeaguePrizeData();

	/// <summary>
	/// Snapshot taken in SetFlags and read by ShowTimeRemaining.
	/// </summary>
	private bool _hasStarted = false;
	private bool _hasEnded = false;
	private bool _isJoined = false;

	// NEW Variables
	private TongitsWarsApiManager.LeagueListData _selectedLeague = new TongitsWarsApiManager.LeagueListData();
	#endregion

	#region UNITY FUNCTIONS
	#endregion

	#region PRIVATE INTERNAL METHODS
	void LinkExternalManagers()
	{
		// NOTE: This is called every time from Show to make sure 
		// the Instance is updated and not point to null
		// DO NOT OPTIMIZE this method with a boolean flag

		// Link to manager if still null
		if(_gameDataManager == null) { _gameDataManager = GameDataManager.Instance; }
		// Each field is only filled while null, so once a manager is linked it is kept.
		if(_userDataManager == null) { _userDataManager = UserDataManager.Instance; }
		if(_objectPoolManager == null) { _objectPoolManager = ObjectPoolManager.Instance; }
		if(_notificationManager == null) { _notificationManager = NotificationManager.Instance; }
		if(_tongitsWarsApi == null) { _tongitsWarsApi = TongitsWarsApiManager.Instance; }
	}

	#endregion

	#region PUBLIC INTERFACE METHODS
	/* PUBLIC INTERFACE */
	// NOTE: Control related variables, properties and functions as you see fit.
	// -------------------------------------------------

	public void Hide() 
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A null callback keeps the listener from an earlier Show. SetFlags must run before
	/// FetchTournamentList, because the list callback's PreSelectLeague reads _joinedLeagueId and
	/// _isJoined.
	/// </summary>
	public void Show(UnityAction<ResponseEventData> onTournamentAction)
	{
		LinkExternalManagers();

		if(onTournamentAction != null)
		{
			_onScreenAction.RemoveAllListeners();
			_onScreenAction.AddListener(onTournamentAction);
		}

		//Hide all subscreens first
		HideSubscreens();

		gameObject.SetActive(true);
		SetFlags();
		FetchTournamentList();
	}

	/// <summary>
	/// Does not relink managers, so it needs an earlier Show; it rereads the flags and refetches
	/// the details of the current _selectedLeague.
	/// </summary>
	public void Refresh()
	{
		SetFlags();
		FetchTournamentDetails();
	}

	/// <summary>
	/// SetFlags reads the managers; after it, the joined, started and ended state match the profile
	/// and game data at this moment.
	/// </summary>
	private void SetFlags() 
	{
		_hasStarted = _gameDataManager.HaveTournamentsStarted();
		_hasEnded = _gameDataManager.HaveTournamentsEnded();
		_userProfile = _userDataManager.GetUserProfile();
		_joinedLeagueId = _userProfile.EventId;
		_isJoined = _userDataManager.IsUserJoinedInTournament();
	}

	/// <summary>
	/// Reloads when the countdown finishes, so the timer label and the buttons reflect the new
	/// start or end state.
	/// </summary>
	public void OnTimerComplete()
	{
		Refresh();
	}

	public void OnSelectLeague()
	{
		// The dropdown index matches the league list index because PopulateLeagues adds options in
		// list order; an index past the list is ignored and the previous league stays selected.
		if(_DropSelectedLeague.value < _tongitsWarsApi.GetTournamentLeagues().Count)
		{
			_selectedLeague = _tongitsWarsApi.GetTournamentLeagues()[_DropSelectedLeague.value];
			if(_selectedLeague != null)
			{
				FetchTournamentDetails();
			}
		}
	}

	/// <summary>
	/// Parses the action string and checks it before bubbling it up. JOIN passes only when the
	/// league is joinable and the user has not joined, and shows an error when already joined. PLAY
	/// sends the tournament id and SHOW_INFO the prize URL. Every other action passes with no data.
	/// </summary>
	public void OnScreenAction(string screenAction)
	{
		Actions screenActionevent = SerializedEvent.GetSerializedAction<Actions>(screenAction);

		int eventId = 0;
		string eventData = string.Empty;
		bool isValid = false;

		switch(screenActionevent)
		{
			case Actions.JOIN:
				// When the league is not joinable, JOIN is dropped without any message.
				if(IsSelectedLeagueJoinable())
				{
					if(!_isJoined)
					{
						isValid = true;
						eventId = Convert.ToInt32(_selectedLeague.TournamentId);
					}
					else
					{
						_notificationManager.ShowError(NotificationManager.ErrorCodes.ALREADY_JOINED_TOURNAMENT);
					}
				}
				break;
			case Actions.PLAY:
				isValid = true;
				eventData = _selectedLeague.TournamentId;
				break;
			case Actions.SHOW_INFO:
				isValid = true;
				eventData = _selectedLeague.PrizeUrl;
				break;
			default:
				isValid = true;
				break;
		}

		// Data falls back to eventId when eventData is empty: JOIN on TournamentId "15" sends
		// "15", while EXIT, REBUY and the others send "0".
		if(isValid)
		{
			// NOTE: Bubble up the event to the parent manager
			_onScreenAction.Invoke(new ResponseEventData(){
				Action = SerializedEvent.GetSerializedAction<Actions>(screenAction),
				Data = !string.IsNullOrEmpty(eventData) ? eventData : eventId.ToString()
			});
		}
	}

	/// <summary>
	/// Does nothing when there is no PrizeId. A pending prize only shows the pending notice;
	/// otherwise the claim panel is built from the prize's kind and value.
	/// </summary>
	public void OnClaimPrize()
	{
		_claimablePrize = _tongitsWarsApi.GetClaimablePrize();
		
		if(!string.IsNullOrEmpty(_claimablePrize.PrizeId))
		{
			if(_claimablePrize.IsPending())
			{
				ShowPendingPrize();
			}
			else
			{
				bool isMajor = _claimablePrize.IsMajorPrize();
				bool isGold = _claimablePrize.IsGoldPrize();
				string _displayValue = _claimablePrize.Value;
				string _conversionValue = string.Empty;
				// Cash and load prizes get a currency prefix; gold and other prizes show the bare
				// number.
				string _currencySymbol = (_claimablePrize.IsCashPrize() || _claimablePrize.IsLoadPrize()) ? "Php " : string.Empty;
				// For a major prize, GoldConversion is a GamePrize id; its BonusCurrency becomes
				// the offered conversion amount.
				if(isMajor && !string.IsNullOrEmpty(_claimablePrize.GoldConversion))
				{
					GamePrize gamePrize = _gameDataManager.GamePrizes.GetData(Convert.ToInt32(_claimablePrize.GoldConversion));
					_conversionValue = gamePrize.BonusCurrency.ToString("N0");
				}

				// For a non-major prize, Value is a GamePrize id, and the amount shown is its
				// BonusCurrency for gold or its BonusUnits otherwise.
				if(!isMajor)
				{
					if(isGold)
					{
						_displayValue = _gameDataManager.GamePrizes.GetData(Convert.ToInt32(_displayValue)).BonusCurrency.ToString("N0");
					}
					else
					{
						_displayValue = _gameDataManager.GamePrizes.GetData(Convert.ToInt32(_displayValue)).BonusUnits.ToString("N0");
					}
				}
				// The rank is shown as "RANK #" plus the raw Rank text, so a rank of "3" shows
				// "RANK #3".
				_ClaimPrize.Show("Claim Prize", _selectedLeague.Title, "RANK #" + _claimablePrize.Rank, _currencySymbol + _displayValue + " " + _claimablePrize.Description, _conversionValue, isMajor, isGold);
			}
		}
	}

	/// <summary>
	/// Load prizes first ask for a mobile number, and OnConfirmLoad continues the claim. Cash
	/// claims show the pending notice on success. Any other kind passes no callback, so
	/// ProcessClaimPrize raises CLAIM instead.
	/// </summary>
	public void OnClaimPrizeClick()
	{
		if(_claimablePrize.IsLoadPrize())
		{
			ShowMobileInput("Claim Prize", "Please enter your PH mobile (09xxxxxxxxx) :", "Note: If you don't have a PH mobile number, you can choose to convert your prize to Gold Coins instead.");
		}
		else if(_claimablePrize.IsCashPrize())
		{
			ProcessClaimPrize("CLAIM", string.Empty, () => {

				ShowPendingPrize();

			});
		}
		else
		{
			ProcessClaimPrize("CLAIM", string.Empty, null);
		}
	}

	/// <summary>
	/// Only major prizes can be converted; the confirmation shows the gold amount looked up from
	/// GoldConversion, and Cancel does nothing.
	/// </summary>
	public void OnConvertPrizeClick()
	{
		//Tournament winner converted the prize
		if(_claimablePrize.IsMajorPrize())
		{
			GamePrize gamePrize = _gameDataManager.GamePrizes.GetData(Convert.ToInt32(_claimablePrize.GoldConversion));
			_notificationManager.ShowConfirm("Confirmation", "Do you want to convert your tournament prize to " + gamePrize.BonusCurrency.ToString("N0") + " Gold Coins?", "Convert", "Cancel", () => {

				ProcessClaimPrize("CONVERT", string.Empty, null);

			}, null);
		}
	}

	/// <summary>
	/// Empty input is ignored without a message. Only the prefix and the length are checked: eleven
	/// characters starting "09" or ten starting "9". The text is sent as typed.
	/// </summary>
	public void OnConfirmLoad()
	{
		string mobileNum = _MobileNumber.text;
		if(!string.IsNullOrEmpty(mobileNum))
		{
			if((StringUtils.Left(mobileNum, 2) == "09" && mobileNum.Length == 11) || (StringUtils.Left(mobileNum, 1) == "9" && mobileNum.Length == 10))
			{
				_MobileInput.SetActive(false);

				ProcessClaimPrize("CLAIM", mobileNum, () => {

					ShowPendingPrize();

				});
			}
			else
			{
				_notificationManager.ShowAlert("Invalid Input", "Please enter a valid PH number.");
			}
		}
	}

	/// <summary>
	/// Shows the preloader and hides the claim panel before the request. On success it refetches
	/// the details, and that path later hides the preloader, then runs onSuccess or bubbles CLAIM.
	/// On failure it hides the preloader and routes the code to OnTournamentError.
	/// </summary>
	private void ProcessClaimPrize(string claimAction, string mobileNum = "", UnityAction onSuccess = null)
	{
		ShowPreloader();
		_ClaimPrize.Hide();
		_tongitsWarsApi.SetTournamentPrize(_selectedLeague.TournamentId, _claimablePrize.PrizeId, claimAction, mobileNum
		, () => {

			FetchTournamentDetails();
			if(onSuccess != null)
			{
				onSuccess();
			}
			else
			{
				OnScreenAction(Actions.CLAIM.ToString());
			}
		}
		, (string errorCode) => {
			
			HidePreloader();
			OnTournamentError(errorCode, "Claim Error", "Sorry, we are unable to process your prize at the moment.");

		});
	}

	/// <summary>
	/// Code "203" alerts only when both the title and the details are given; "601" and "602" offer
	/// to open the account-link screen with wording chosen by code; any other code is only logged.
	/// </summary>
	private void OnTournamentError(string errorCode, string errorTitle = "", string errorDetails = "")
	{
		switch(errorCode)
		{
			case "203":
				if(!string.IsNullOrEmpty(errorTitle) && !string.IsNullOrEmpty(errorDetails))
				{
					_notificationManager.ShowAlert(errorTitle, errorDetails);
				}
				break;

			case "601":
			case "602":
				
				string titleText = (errorCode == "601") ? "Coins.ph Required" : "Link Required";
				string linkText = (errorCode == "601") ? "COINS.PH" : "COINS.PH or PAYPAL";
				_notificationManager.ShowConfirm(titleText, "Sorry, we are unable to process your prize at the moment. You need to link your TW account first to a verified " + linkText + " account so we can send your prize using their system. If you don't want to link, you can choose to convert your prize to Gold Coins instead.", "Link", "Cancel", () => {
					_notificationManager.ShowLinkApp();
				}, null);
				break;

			default:
				TraceLog("TOURNAMENT ERROR: " + errorCode);
				break;
		}
	}

	private void ShowPendingPrize()
	{
		// The reference is the tournament id, the rank and the account id joined by dashes, for
		// example "12-3-" followed by the account id.
		string refId = _selectedLeague.TournamentId + "-" + _claimablePrize.Rank + "-" + _userProfile.AcctId;
		_notificationManager.ShowConfirm("Congratulations!", "We are currently processing your request and your prize will be sent within the next 24 hours. You can contact us directly on our official Fan Page to follow up. Here is your Reference ID:\n" + refId, "Contact Us", "Not Now", () => {
			
			// Contact Us bubbles LIKE_US to the listener; Not Now closes the dialog.
			OnScreenAction(Actions.LIKE_US.ToString());
		
		}, null);
	}

	private void ShowMobileInput(string title, string prompt, string message)
	{
		_MobileTitle.text = title;
		// Clears any number from an earlier attempt so the field starts empty.
		_MobileNumber.text = string.Empty;
		_MobilePrompt.text = prompt;
		_MobileDetails.text = message;
		_MobileInput.SetActive(true);
	}

	/// <summary>
	/// Called before the screen is shown so no claim or mobile panel is left open from a previous
	/// visit.
	/// </summary>
	private void HideSubscreens()
	{
		_ClaimPrize.Hide();
		_MobileInput.SetActive(false);
	}

	/// <summary>
	/// Joinable needs a tournament id, an active tournament and a profile EventId that differs from
	/// it. The id goes through Convert.ToInt32, so it must be numeric text.
	/// </summary>
	private bool IsSelectedLeagueJoinable()
	{
		bool isJoinable = false;
		if(!string.IsNullOrEmpty(_selectedLeague.TournamentId))
		{
			int selectedEventId = Convert.ToInt32(_selectedLeague.TournamentId);
			if(_gameDataManager.IsTournamentActive(selectedEventId))
			{
				if(_userProfile.EventId != selectedEventId)
				{
					isJoinable = true;
				}
			}
		}

		return isJoinable;
	}

	/// <summary>
	/// Playable is the mirror of joinable: the joined flag, an active tournament and a profile
	/// EventId equal to the selected id.
	/// </summary>
	private bool IsSelectedLeaguePlayable()
	{
		bool isPlayable = false;
		if(!string.IsNullOrEmpty(_selectedLeague.TournamentId))
		{
			int selectedEventId = Convert.ToInt32(_selectedLeague.TournamentId);
			if(_isJoined && _gameDataManager.IsTournamentActive(selectedEventId))
			{
				if(_userProfile.EventId == selectedEventId)
				{
					isPlayable = true;
				}
			}
		}

		return isPlayable;
	}

	/// <summary>
	/// Checks the API's claimable prize without regard to which league is selected.
	/// </summary>
	private bool IsSelectedLeagueClaimable()
	{
		return !string.IsNullOrEmpty(_tongitsWarsApi.GetClaimablePrize().PrizeId);
	}

	/// <summary>
	/// Clears and hides the fields and shows the preloader before the request. On error only the
	/// buttons are rebuilt, from whatever _selectedLeague still holds.
	/// </summary>
	private void FetchTournamentList()
	{
		ClearFields();
		HideFields();
		_tongitsWarsApi.GetTournamentList(()=> {
			
			PopulateLeagues();
			PreSelectLeague();
			ShowFields();

		}, (string error) => {

			ShowFields();

		});
	}

	/// <summary>
	/// On success, SetFields decides when the preloader hides: at once on the buy-in panel path, or
	/// after the one-second delay on the rankings path.
	/// </summary>
	private void FetchTournamentDetails()
	{
		HideFields();
		_tongitsWarsApi.GetTournamentDetails(_selectedLeague.TournamentId.ToString(), ()=> {
			
			SetFields();

		}, (string error) => {

			ShowFields();

		});
	}
	
	private void ShowPreloader()
	{
		_Preloader.SetActive(true);
	}

	private void HidePreloader()
	{
		_Preloader.SetActive(false);
	}

	private void HideButtons()
	{
		_JoinButton.SetActive(false);
		_PlayButton.SetActive(false);
		_ClaimButton.SetActive(false);
		_InfoButton.SetActive(false);
	}

	/// <summary>
	/// Exactly one button is switched on, by priority join, play, claim, then info; this method
	/// only switches buttons on, and HideButtons is what switches them off.
	/// </summary>
	private void SetButtons()
	{
		if (IsSelectedLeagueJoinable())
		{
			_JoinButton.SetActive(true);
		}
		else if (IsSelectedLeaguePlayable())
		{
			_PlayButton.SetActive(true);
		}
		else if (IsSelectedLeagueClaimable())
		{
			_ClaimButton.SetActive(true);
		}
		else
		{
			_InfoButton.SetActive(true);
		}
	}
	
	private void HideFields()
	{
		ShowPreloader();
		HideButtons();
		_InfoPanel.SetActive(false);
	}

	private void ShowFields()
	{
		SetButtons();
		HidePreloader();
	}

	/// <summary>
	/// Each label is "S", the season through StringUtils.NormalizeDigits with 3, a dash and the
	/// title; options keep the list order that OnSelectLeague and PreSelectLeague index by.
	/// </summary>
	private void PopulateLeagues()
	{
		_DropSelectedLeague.options.Clear();
		foreach(TongitsWarsApiManager.LeagueListData tournament in _tongitsWarsApi.GetTournamentLeagues())
		{
			_DropSelectedLeague.options.Add(new TMP_Dropdown.OptionData()
			{
				text = "S" + StringUtils.NormalizeDigits(tournament.Season, 3) + " - " + tournament.Title
			});
		}
	}

	/// <summary>
	/// Picks the index of the league the user joined, or otherwise the last option. For example,
	/// joined id 42 found as the third league gives index 2. An empty list gives -1.
	/// </summary>
	private void PreSelectLeague()
	{
		int leagueCount = 0;
		int selectedLeague = -1;
		foreach(TongitsWarsApiManager.LeagueListData tournament in _tongitsWarsApi.GetTournamentLeagues())
		{
			leagueCount++;
			if(_joinedLeagueId > 0 && _isJoined && _joinedLeagueId.ToString() == tournament.TournamentId)
			{
				selectedLeague = (leagueCount - 1);
				break;
			}
		}
		_DropSelectedLeague.value = (selectedLeague >= 0) ? selectedLeague : _DropSelectedLeague.options.Count - 1;
	}

	private void ClearFields()
	{
		_Content.text = string.Empty;
		_StartDate.text = string.Empty;
		_EndDate.text = string.Empty;
		_WinType.text = string.Empty;	
		_Buyin.Hide();
	}

	/// <summary>
	/// Maps the win type code to a label, and an unknown code gives an empty label. An active
	/// tournament the user has not joined shows the buy-in panel and restores the fields at once;
	/// every other case, including a missing GameTournament, shows the rankings.
	/// </summary>
	private void SetFields()
	{
		int tournamentId = Convert.ToInt32(_selectedLeague.TournamentId);
		string _winType = string.Empty;

		_playerRank = 0;

		GameTournament gameTournament = _gameDataManager.GameTournaments.GetData(tournamentId);

		switch (_selectedLeague.WinType)
		{
			case "TOKENS_WON":
				_winType = "TOKENS WON";
				break;

			case "TOTAL_TOKENS":
				_winType = "TOTAL TOKENS";
				break;

			case "TOTAL_SCORE":
				_winType = "TOTAL SCORE";
				break;

			default:
				break;
		}

		_Content.text = "Season " + _selectedLeague.Season;
		_RankingsWinType.text = _winType;

		ShowPrizes();

		if(gameTournament != null)
		{
			if(_gameDataManager.IsTournamentActive(tournamentId) && !_isJoined)
			{
				_InfoPanel.SetActive(true);
				// Dates are parsed and reformatted with the same pattern for start and end,
				// seconds included.
				_StartDate.text = DateTimeUtils.DateToStr(DateTimeUtils.StrToDate(_selectedLeague.StartDate), "dd-MMM-yyyy HH:mm:ss");
				_EndDate.text = DateTimeUtils.DateToStr(DateTimeUtils.StrToDate(_selectedLeague.EndDate), "dd-MMM-yyyy HH:mm:ss");
				GameProduct gameProduct = _gameDataManager.GameProducts.GetData(gameTournament.BuyinId);
				string _buyinValue = gameProduct.Price.ToString("N0");
				// "GOL" maps to gold, "TKT" to tickets, and any other currency code to chips.
				switch(gameProduct.BaseCurrency)
				{
					case "GOL":
						_Buyin.Show(CurrencyWidget.CurrencyTypes.GOLD, _buyinValue);
						break;
					case "TKT":
						_Buyin.Show(CurrencyWidget.CurrencyTypes.TICKET, _buyinValue);
						break;
					default:
						_Buyin.Show(CurrencyWidget.CurrencyTypes.CHIP, _buyinValue);
						break;
				}
				_WinType.text = _winType;
				ShowFields();
			}
			else
			{
				ShowRankings();
			}
		}
		else
		{
			ShowRankings();
		}

		ShowTimeRemaining(gameTournament);
	}

	/// <summary>
	/// Starts by assuming the tournament has ended, so a null GameTournament goes straight to
	/// "Ended on:" with the end date. Started and not started both copy the base countdown's
	/// seconds; only the label differs.
	/// </summary>
	private void ShowTimeRemaining(GameTournament gameTournament)
	{
		bool hasEnded = true;

		if(gameTournament != null)
		{
			if(_hasEnded || gameTournament.HasEnded())
			{
				hasEnded = true;
			}
			else
			{
				hasEnded = false;

				if(gameTournament.HasStarted() || _hasStarted)
				{
					TraceLog("HasStarte=" + gameTournament.HasStarted().ToString() + " _hasStarted=" + _hasStarted.ToString());
					_TimerLabel.text = "Ends in:";
					_TimeRemaining.SetTimer(_BaseTimeRemaining.GetRemainingSecs(), true);
				}
				else
				{
					_TimerLabel.text = "Starts in:";
					_TimeRemaining.SetTimer(_BaseTimeRemaining.GetRemainingSecs(), true);
				}
			}
		}

		if(hasEnded)
		{
			_TimerLabel.text = "Ended on:";
			_TimeRemaining.StopTimer();
			_TimeRemaining.SetTimerText(DateTimeUtils.DateToStr(DateTimeUtils.StrToDate(_selectedLeague.EndDate), "dd-MMM-yyyy"));
		}
	}
	
	/// <summary>
	/// Builds prize bands by merging a rank into the previous band when its text matches. For
	/// example, 1 "A", 2 "B", 3 "B" gives "#1" and "#2 - 3". Only the previous entry is compared,
	/// so A, B, A gives three bands.
	/// </summary>
	private void ShowPrizes()
	{
		_objectPoolManager.ClearObjectPool("PRIZE_LABEL");
		_objectPoolManager.ClearObjectPool("PRIZE_DETAIL");

		_maxRank = _tongitsWarsApi.GetTournamentPrizes().Count;

		string prizeDetail = string.Empty;
		string prizeDetailTemp = string.Empty;
		List<PrizeDetail> prizeDetails = new List<PrizeDetail>();

		foreach(TongitsWarsApiManager.LeaguePrizeData prizeData in _tongitsWarsApi.GetTournamentPrizes())
		{
			int rank = Convert.ToInt32(prizeData.Rank);
			prizeDetail = prizeData.Value + " " + prizeData.Description;
			switch(prizeData.PrizeUnit)
			{
				case "CASH":
				case "LOAD":
					// Cash and load values are parsed as integers and shown with thousands
					// separators.
					prizeDetail = "Php " + Convert.ToInt32(prizeData.Value).ToString("N0") + " " + prizeData.Description;
					break;
				case "GOLD":
					// Gold and chip values are GamePrize ids; when the lookup finds nothing, the
					// raw value and description text are kept.
					GamePrize gamePrizeGold = _gameDataManager.GamePrizes.GetData(Convert.ToInt32(prizeData.Value));
					if(gamePrizeGold != null)
					{
						prizeDetail = gamePrizeGold.BonusCurrency.ToString("N0") + " " + prizeData.Description;
					}
					break;
				case "CHIP":
					GamePrize gamePrizeChips = _gameDataManager.GamePrizes.GetData(Convert.ToInt32(prizeData.Value));
					if(gamePrizeChips != null)
					{
						prizeDetail = gamePrizeChips.BonusUnits.ToString("N0") + " " + prizeData.Description;
					}
					break;
				default:
					prizeDetail = prizeData.Description;
					break;
			}

			if(prizeDetail != prizeDetailTemp)
			{
				prizeDetailTemp = prizeDetail;
				prizeDetails.Add(new PrizeDetail(){StartRank = rank, Detail = prizeDetail});
			}
			else
			{
				int lastIndex = prizeDetails.Count;
				if(lastIndex > 0)
				{
					prizeDetails[lastIndex - 1].EndRank = rank;
				}
			}
		}

		foreach(PrizeDetail prizeDetailData in prizeDetails)
		{
			string rankTextRaw = prizeDetailData.StartRank.ToString();
			// Both the label and the detail entry use StartRank as their rank, so each band's pair
			// shares the same rank.
			StartCoroutine(CoCreateEntry("PRIZE_LABEL", prizeDetailData.StartRank, string.Empty, string.Empty, string.Empty, "#" + ((prizeDetailData.EndRank == 0) ? rankTextRaw : rankTextRaw + " - " + prizeDetailData.EndRank), string.Empty, false));
			StartCoroutine(CoCreateEntry("PRIZE_DETAIL", prizeDetailData.StartRank, string.Empty, string.Empty, string.Empty, string.Empty, prizeDetailData.Detail, false));
		}
	}

	/// <summary>
	/// Lists the rankings and tracks the player's row. A player beyond the prize ranks in another
	/// league with value 0 is shown as "&lt;" plus one less than the preceding row's value. In the
	/// player's own league, the live GameTokens replace the listed value.
	/// </summary>
	private void ShowRankings() 
	{
		_objectPoolManager.ClearObjectPool("LEAGUE_RANK_LABEL");
		_objectPoolManager.ClearObjectPool("LEAGUE_RANK_INFO");

		int userTokens = 0;
		bool isOwnLeague = _isJoined && Convert.ToInt32(_selectedLeague.TournamentId) == _joinedLeagueId;

		foreach(TongitsWarsApiManager.LeagueRankingsData entry in _tongitsWarsApi.GetTournamentRankings())
		{
			int rank = Convert.ToInt32(entry.Rank);
			string value = Convert.ToInt32(entry.Value).ToString("N0");
			bool isPlayer = _userProfile.AcctId == entry.AcctId;

			if(isPlayer)
			{
				// With _maxRank 10 and a player rank of 14, _playerRank becomes 10 and the label
				// reads "10+".
				_playerRank = (rank > _maxRank) ? _maxRank : rank;
				if(rank > _maxRank && !isOwnLeague)
				{
					if(Convert.ToInt32(entry.Value) == 0)
					{
						value = "<" + (userTokens - 1).ToString("N0");
					}
				}
				else if(isOwnLeague)
				{
					value = _userProfile.GetUserStats().GameTokens.ToString("N0");
				}
			}
			else
			{
				// Remembers the last non-player value so a later player row can show "below" it.
				userTokens = Convert.ToInt32(entry.Value);
			}

			StartCoroutine(CoCreateEntry("LEAGUE_RANK_LABEL", rank, string.Empty, string.Empty, string.Empty, (rank <= _maxRank) ? entry.Rank : _maxRank.ToString() + "+", string.Empty, isPlayer));
			StartCoroutine(CoCreateEntry("LEAGUE_RANK_INFO", rank, isPlayer ? _userProfile.AcctId : entry.AcctId, isPlayer ? _userProfile.FirstName : entry.Name, isPlayer ? _userProfile.UserName : entry.Avatar, string.Empty, value, isPlayer));
		}

		// Runs the scroll and ShowFields one second later by method name, so the string must match
		// DelayedRefreshFields; the preloader stays up until then.
		Invoke("DelayedRefreshFields", 1.0f);
	}

	/// <summary>
	/// Spawns a pooled entry, fills it through its LeaderboardEntry as JSON and moves it last. All
	/// the work runs before the single yield, so it happens inside StartCoroutine and the spawn
	/// order matches the display order. Objects without a LeaderboardEntry are left unfilled.
	/// </summary>
	IEnumerator CoCreateEntry(string poolKey, int rank, string acctId, string name, string avatar, string title, string details, bool highlightItem) 
	{
		GameObject goClone = _objectPoolManager.Spawn(poolKey, Vector3.zero);

		if(goClone != null)
		{
			LeaderboardEntry entry = goClone.GetComponent<LeaderboardEntry>();
			if(entry != null)
			{
				LeaderboardEntry.LeaderboardEntryParams entryParams = new LeaderboardEntry.LeaderboardEntryParams()
				{
					Rank = rank,
					Data = acctId,
					Name = name,
					Avatar = avatar,
					Title = title,
					Details = details,
					SetHighlight = highlightItem
				};

				entry.ShowEntry(JsonUtility.ToJson(entryParams), OnRankingsAction);
				entry.transform.SetAsLastSibling();
			}
		}

		yield return null;
	}
	#endregion

	#region STATIC METHODS
	#endregion

	#region COROUTINE METHODS
	#endregion

	#region DELEGATE AND EVENT METHODS
	/// <summary>
	/// UnityEvent subtype used to hold the screen's single listener.
	/// </summary>
	private class ScreenResponseEvent : UnityEvent<ResponseEventData> {
	}

	/// <summary>
	/// Page = floor(rank / _ItemsPerPage): rank 12 with 5 per page gives page 2, scroll 0.8915324.
	/// Rank 0, page 0 or pages above 20 leave the list at the top (1). The buttons are then
	/// rebuilt.
	/// </summary>
	private void DelayedRefreshFields()
	{
		int pageNum = Mathf.FloorToInt((float)_playerRank / (float)_ItemsPerPage);
		float normalizedPos = 1f;
		switch(pageNum)
		{
			case 1:
				normalizedPos = 0.9437016f;
				break;
			case 2:
				normalizedPos = 0.8915324f;
				break;
			case 3:
				normalizedPos = 0.8395021f;
				break;
			case 4:
				normalizedPos = 0.7873773f;
				break;
			case 5:
				normalizedPos = 0.7351933f;
				break;
			case 6:
				normalizedPos = 0.683134f;
				break;
			case 7:
				normalizedPos = 0.6309754f;
				break;
			case 8:
				normalizedPos = 0.5788802f;
				break;
			case 9:
				normalizedPos = 0.5267459f;
				break;
			case 10:
				normalizedPos = 0.4746984f;
				break;
			case 11:
				normalizedPos = 0.422525f;
				break;
			case 12:
				normalizedPos = 0.3704192f;
				break;
			case 13:
				normalizedPos = 0.3183514f;
				break;
			case 14:
				normalizedPos = 0.2662338f;
				break;
			case 15:
				normalizedPos = 0.2141383f;
				break;
			case 16:
				normalizedPos = 0.1620371f;
				break;
			case 17:
				normalizedPos = 0.1099232f;
				break;
			case 18:
				normalizedPos = 0.0577862f;
				break;
			case 19:
				normalizedPos = 0.005737138f;
				break;
			case 20:
				normalizedPos = 0.0f;
				break;
			default:
				normalizedPos = 1f;
				break;
		}
		_RankingsScroll.verticalNormalizedPosition = normalizedPos;
		ShowFields();
	}

	/// <summary>
	/// Passed to every entry but empty, so tapping a ranking row does nothing.
	/// </summary>
	private void OnRankingsAction(LeaderboardEntry.ResponseEventData responseEvent) {
	}
	#endregion

}
