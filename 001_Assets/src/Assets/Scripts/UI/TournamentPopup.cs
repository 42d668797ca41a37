/*
 * Drives a tournament popup that switches between a join view listing up to two tournaments and a
 * play or results view for the tournament the user has joined. Show reads the parameters.
 * SetFields then stores the user's joined tournament id and the tournament flags in shared fields,
 * and ShowFields uses them to pick a view; RefreshFields makes that choice again after the flags
 * change. A play or results view also requests rankings from the tournament's stats address and
 * fills two object pools with leaderboard rows when the reply arrives. Clicks from league entries
 * and buttons all go through OnPopupAction, which sends the shared event data as JSON to the
 * listener given in Show.
 */
using System.Collections.Generic;
using JalraNix;
using JalraNix.Addons;
using JalraNix.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TournamentPopup : PopupBase
{
    /// <summary>
    /// JsonUtility writes enums as their integer values, so listeners receive INIT through LIKE_US
    /// as 0 to 5 and EXIT as 99. Reordering the first six members changes the numbers they are sent
    /// as.
    /// </summary>
    public enum Actions
	{
        INIT,
        SHOW_PRIZES,
        JOIN,
        PLAY,
        REBUY,
        LIKE_US,
        EXIT = 99
	}

    [System.Serializable]
    public class PopupParams : PopupParamsBase
    {
        /// <summary>
        /// When true, the play view swaps the play button and token count for the rebuy button and
        /// the rebuy price (see ShowForceRebuy).
        /// </summary>
        public bool ForceRebuy;

        public PopupParams() : base()
        {
            ForceRebuy = false;
        }
    }

    [System.Serializable]
	public class PopupEventData : PopupEventBase
	{
        /// <summary>
        /// Sent with the Command and Data copied in Show. Before an action is raised, Data is often
        /// overwritten with a tournament id or with a league entry's data.
        /// </summary>
        public Actions Action;

        public PopupEventData() : base()
		{
            Action = Actions.INIT;
        }
    }

    /// <summary>
    /// One row of the rankings reply. Rank and Value are parsed with Convert.ToInt32 in
    /// OnRankingsResponse, so they must hold integer text.
    /// </summary>
    [System.Serializable]
    public class RankingsData
	{
        public string Rank;
        public string AcctId;
        public string Name;
        public string Avatar;
        public string Value;

        public RankingsData()
		{
            Rank = string.Empty;
            AcctId = string.Empty;
            Name = string.Empty;
            Avatar = string.Empty;
            Value = string.Empty;
        }
	}

    /// <summary>
    /// Shape of the JSON stats reply. Title is used both for the criteria line and for the rank
    /// label.
    /// </summary>
    [System.Serializable]
    public class TournamentResult
	{
        public string TournamentId;
        public string Status;
        public string Title;
        public string PlayerRank;
        public string RankValue;
        public RankingsData[] Rankings;

        public TournamentResult()
		{
            TournamentId = string.Empty;
            Status = string.Empty;
            Title = string.Empty;
            PlayerRank = string.Empty;
            RankValue = string.Empty;
            Rankings = null;
        }
	}

    [Header("Popup Fields")]
    [SerializeField]
    private Image _Icon = null;
    [SerializeField]
    private TextMeshProUGUI _Title = null;
    [SerializeField]
    private TextMeshProUGUI _Content = null;
    [SerializeField]
    private TextMeshProUGUI _ButtonCaption1 = null;
    [SerializeField]
    private TextMeshProUGUI _ButtonCaption2 = null;
    [SerializeField]
    private TextMeshProUGUI _ButtonCaption3 = null;
    [SerializeField]
    private GameObject _ButtonContainer1 = null;
    [SerializeField]
    private GameObject _ButtonContainer2 = null;
    [SerializeField]
    private GameObject _ButtonContainer3 = null;

    [Header("Game Specific")]
    [SerializeField]
    private GameObject _JoinPanel = null;
    [SerializeField]
    private GameObject _PlayPanel = null;
    [SerializeField]
    private GameObject _PlayerStats = null;
    [SerializeField]
    private GameObject _Preloader = null;
    [SerializeField]
    private GameObject _PlayButton = null;
    [SerializeField]
    private GameObject _ResultsButton = null;
    [SerializeField]
    private GameObject _RebuyButton = null;
    [SerializeField]
    private GameObject _TokensPanel = null;
    [SerializeField]
    private GameObject _RebuyinPanel = null;
    [SerializeField]
    private GameObject _LikeUsPanel = null;
    [SerializeField]
    private LeagueEntry _League1 = null;
    [SerializeField]
    private LeagueEntry _League2 = null;
    [SerializeField]
    private TimeRemaining _TimeRemaining = null;
    [SerializeField]
    private TextMeshProUGUI _TimerLabel = null;
    [SerializeField]
    private TextMeshProUGUI _PlayTournamentTitle = null;
    [SerializeField]
    private TextMeshProUGUI _PlayTournamentCriteria = null;
    [SerializeField]
    private TextMeshProUGUI _PlayTournamentRebuyin = null;
    [SerializeField]
    private TextMeshProUGUI _PlayerTokens = null;
    [SerializeField]
    private TextMeshProUGUI _PlayerRank = null;
    [SerializeField]
    private TextMeshProUGUI _RankTitle = null;
    [SerializeField]
    private TextMeshProUGUI _RankValue = null;

    /// <summary>
    /// Singleton managers, filled by LinkExternalManagers. Most display code calls them without
    /// null checks, so linking must happen before Show.
    /// </summary>
    private SpriteLibrary _spriteLibrary;
    private GameDataManager _gameDataManager;
    private UserDataManager _userDataManager;
    private WebAccessManager _webAccessManager;
    private ObjectPoolManager _objectPoolManager;

    /// <summary>
    /// View state shared by SetFields, ShowFields, RefreshFields and the Show methods. _hasStarted
    /// is a local override set by RefreshFields that treats tournaments as started. _hasEnded
    /// mirrors the manager's all-ended check, or is forced true by RefreshFields.
    /// </summary>
    private bool _isJoined;
    private bool _hasStarted;
    private bool _hasEnded;
    private bool _isJoinedTournamentActive;
    private bool _forceRebuy;
    /// <summary>
    /// Comes from the profile's EventId. Only a value above 0 counts as a joined tournament.
    /// </summary>
    private int _joinedTournamentId;

    /// <summary>
    /// Holds the listener passed to Show. It is replaced only when Show receives a non-null
    /// callback, so a null callback keeps the earlier listener.
    /// </summary>
    private SerializedEvent _onPopupAction = new SerializedEvent();
    private PopupEventData _popupEventData = new PopupEventData();
    private PopupParams _popupParams = new PopupParams();

	#region PopupBase Methods
    /// <summary>
    /// Fills each manager reference only while it is still null, so repeated calls keep the
    /// existing links.
    /// </summary>
    public override void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
		{
            _spriteLibrary = SpriteLibrary.Instance;
		}

        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }

        if (_userDataManager == null)
        {
            _userDataManager = UserDataManager.Instance;
        }

        if (_webAccessManager == null)
        {
            _webAccessManager = WebAccessManager.Instance;
        }

        if (_objectPoolManager == null)
        {
            _objectPoolManager = ObjectPoolManager.Instance;
        }
    }

    public override void Hide(string serializedParams)
    {
        if (!string.IsNullOrEmpty(serializedParams))
        {

        }
    }

    public override void Show(string popupKey, string serializedParams, UnityEngine.Events.UnityAction<string, string> onPopupAction)
    {
        _popupKey = popupKey;

        if (!string.IsNullOrEmpty(serializedParams))
        {
            // FromJsonOverwrite keeps the current value of any field the JSON omits, so ForceRebuy
            // or labels from an earlier Show persist unless the new JSON sets them. With null or
            // empty params, the texts and the view stay as they were.
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            if (_Title != null)
            {
                _Title.text = _popupParams.Title;
            }

            if (_Content != null)
            {
                _Content.text = _popupParams.Content;
            }

            if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey))
            {
                _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
            }

            // Copied before SetFields because ShowFields may then replace Data with a tournament
            // id.
            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;

            SetFields();
            SetButtons();
        }

		if (onPopupAction != null)
		{
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        // Moving to the last sibling makes the popup draw above the other children of its parent.
        if (_SetOnTop)
        {
            transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Each caption takes its label, and each container is active only when its label is non-empty.
    /// For example, labels "OK", "", "" show only the first button.
    /// </summary>
    protected override void SetButtons()
    {
        if (_ButtonCaption1 != null)
        {
            _ButtonCaption1.text = _popupParams.ButtonLabel1;
        }

        if (_ButtonCaption2 != null)
        {
            _ButtonCaption2.text = _popupParams.ButtonLabel2;
        }

        if (_ButtonCaption3 != null)
        {
            _ButtonCaption3.text = _popupParams.ButtonLabel3;
        }

        if (_ButtonContainer1 != null)
        {
            _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1));
        }

        if (_ButtonContainer2 != null)
        {
            _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2));
        }

        if (_ButtonContainer3 != null)
        {
            _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
        }
    }

    protected override void SetFields()
    {
        UserProfile userProfile = _userDataManager.GetUserProfile();
        _joinedTournamentId = userProfile.EventId;
        _isJoinedTournamentActive = _gameDataManager.IsTournamentActive(_joinedTournamentId);
        // Example: EventId 7 whose tournament is no longer active gives _isJoined false, so the
        // join view is shown even though an id is stored.
        _isJoined = (_joinedTournamentId > 0 && _isJoinedTournamentActive);
        // Reset on every Show, so a RefreshFields override from an earlier showing does not carry
        // over.
        _hasStarted = false;
        _hasEnded = _gameDataManager.HaveTournamentsEnded();
        _forceRebuy = _popupParams.ForceRebuy;

        ShowFields();

        // Refresh Player Data
        _PlayerTokens.text = userProfile.GetUserStats().GameTokens.ToString("N0");
    }

    private void ShowFields()
	{
        // Stats, preloader and like-us are hidden first, so each view turns on only what it needs.
        _PlayerStats.SetActive(false);
        _Preloader.SetActive(false);
        _LikeUsPanel.SetActive(false);

        // When the user is not joined, or the override is set, the join list is shown while
        // tournaments run. Otherwise the results are shown for the joined tournament, or for the
        // first tournament when there is no id.
        if (!_isJoined || _hasStarted)
        {
            if (!_hasEnded)
            {
                ShowJoinTournament();
            }
            else
            {
				GameTournament gameTournament = _joinedTournamentId > 0 ? _gameDataManager.GameTournaments.GetData(_joinedTournamentId) : null;
				ShowResults(gameTournament);
            }
        }
        else
        {
            // Data carries the joined id, so PLAY, REBUY or SHOW_PRIZES raised from the buttons
            // refer to it.
            _popupEventData.Data = _joinedTournamentId.ToString();
            GameTournament gameTournament = _gameDataManager.GameTournaments.GetData(_joinedTournamentId);

            // The play view needs the joined tournament active and neither it nor all tournaments
            // ended. Anything else shows its results.
            if (_isJoinedTournamentActive && !gameTournament.HasEnded() && !_hasEnded)
            {
                ShowPlayTournament(gameTournament);
            }
            else
            {
                ShowResults(gameTournament);
            }
        }
    }

    /// <summary>
    /// If the user is not joined, setting _hasStarted makes ShowFields pick the join list (unless
    /// all tournaments have ended), with entries joinable and the timer counting to the end. If
    /// joined, everything is marked ended and the results are shown, which also clears the timer
    /// text.
    /// </summary>
    public void RefreshFields()
	{
        if (!_isJoined)
		{
            _hasStarted = true;
            ShowFields();
        }
		else
		{
            _hasEnded = true;
            GameTournament gameTournament = _gameDataManager.GameTournaments.GetData(_joinedTournamentId);
            ShowResults(gameTournament);
        }
	}

    /// <summary>
    /// A null tournament falls back to the first entry of the manager's list. Results use the
    /// non-playable panel, so the results button replaces the play button, and Data becomes the
    /// shown tournament's id.
    /// </summary>
    private void ShowResults(GameTournament gameTournament)
	{
        if (gameTournament == null)
		{
            foreach (GameTournament gt in _gameDataManager.GameTournaments.GetDataList())
            {
                gameTournament = gt;
                break;
            }
        }

        _LikeUsPanel.SetActive(true);
        ShowPlayLeaguePanel(gameTournament, false);
        _popupEventData.Data = gameTournament.TournamentId.ToString();
    }

    /// <summary>
    /// Only the first two tournaments in list order fill _League1 and _League2. Later ones are
    /// looped over but not shown. The first one also drives the shared timer.
    /// </summary>
    private void ShowJoinTournament()
    {
        _JoinPanel.SetActive(true);
        _PlayPanel.SetActive(false);

        int leagueIdx = 0;

        foreach (GameTournament gameTournament in _gameDataManager.GameTournaments.GetDataList())
        {
			GameProduct buyin = _gameDataManager.GameProducts.GetData(gameTournament.BuyinId);
			GameProduct rebuyin = _gameDataManager.GameProducts.GetData(gameTournament.RebuyinId);
			// Joined users see the rebuy product's price and everyone else the buy-in price, both
			// formatted with "N0".
			string buyinLabel = (_isJoined) ? rebuyin.Price.ToString("N0") : buyin.Price.ToString("N0");
            // Sent to the entry as JSON. IsJoinable is true once the tournament itself has started
            // or RefreshFields has set _hasStarted.
            LeagueEntry.LeagueEntryParams parameters = new LeagueEntry.LeagueEntryParams()
            {
                TournamentId = gameTournament.TournamentId.ToString(),
                Title = gameTournament.Title,
                Buyin = buyinLabel,
                IsJoined = _isJoined,
                IsJoinable = (gameTournament.HasStarted() || _hasStarted)
            };

            if (leagueIdx == 0)
			{
                _League1.ShowEntry(JsonUtility.ToJson(parameters), OnLeagueEntryAction);
                ShowTimeRemaining(gameTournament);
            }
            else if (leagueIdx == 1)
			{
                _League2.ShowEntry(JsonUtility.ToJson(parameters), OnLeagueEntryAction);
            }

            leagueIdx++;
        }
    }

    private void ShowPlayTournament(GameTournament gameTournament)
	{
        ShowPlayLeaguePanel(gameTournament, true);

        // Must run after ShowPlayLeaguePanel, because that method resets the rebuy button, the
        // rebuy panel and the token panel that ShowForceRebuy overrides.
        if (_forceRebuy)
		{
            ShowForceRebuy(gameTournament);
        }
    }

    /// <summary>
    /// The rankings request goes out before the title and buttons are set, but its reply is handled
    /// later in OnRankingsResponse. Rebuy controls are always hidden here and the token panel is
    /// always shown.
    /// </summary>
    private void ShowPlayLeaguePanel(GameTournament gameTournament, bool isPlayable)
	{
        _JoinPanel.SetActive(false);
        _PlayPanel.SetActive(true);

        ShowTimeRemaining(gameTournament);
        ShowRankings(gameTournament);

        _PlayTournamentTitle.text = gameTournament.Title;
        _PlayButton.SetActive(isPlayable);
        _ResultsButton.SetActive(!isPlayable);
        _RebuyButton.SetActive(false);
        _RebuyinPanel.SetActive(false);
        _TokensPanel.SetActive(true);
    }

    private void ShowForceRebuy(GameTournament gameTournament)
	{
        _PlayButton.SetActive(false);
        _RebuyButton.SetActive(true);
        _RebuyinPanel.SetActive(true);
        _TokensPanel.SetActive(false);
        _PlayTournamentRebuyin.text = _gameDataManager.GameProducts.GetData(gameTournament.RebuyinId).Price.ToString("N0");
    }

    /// <summary>
    /// There are three states. If the popup or this tournament has ended, both texts are cleared.
    /// If it has started or is forced started, the timer counts to the end time. Otherwise it
    /// counts to the start time.
    /// </summary>
    private void ShowTimeRemaining(GameTournament gameTournament)
	{
        if (_hasEnded || gameTournament.HasEnded())
		{
            _TimerLabel.text = string.Empty;
            _TimeRemaining.SetTimerText(string.Empty);
        }
        else if (gameTournament.HasStarted() || _hasStarted)
		{
            _TimerLabel.text = "Ends in:";
            _TimeRemaining.SetTimer(gameTournament.GetEndTimeSeconds(), true);
        }
        else
        {
            _TimerLabel.text = "Starts in:";
            _TimeRemaining.SetTimer(gameTournament.GetStartTimeSeconds(), true);
        }
    }

    /// <summary>
    /// Clears the old rank texts and shows the preloader until the reply arrives. The request sends
    /// the tournament id as "tid" and the account id as "aid".
    /// </summary>
    private void ShowRankings(GameTournament gameTournament)
	{
        _PlayerRank.text = string.Empty;
        _RankTitle.text = string.Empty;
        _RankValue.text = string.Empty;
        _PlayTournamentCriteria.text = "Loading stats...";
        _Preloader.SetActive(true);

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("tid", gameTournament.TournamentId.ToString());
        parameters.Add("aid", _userDataManager.GetUserProfile().AcctId);
        _webAccessManager.SendWebRequest(gameTournament.StatsUrl, parameters, OnRankingsResponse, OnRankingsError);
    }

    private void OnRankingsResponse(string response)
	{
        TournamentResult tournamentResult = new TournamentResult();
        JsonUtility.FromJsonOverwrite(response, tournamentResult);

        _PlayerStats.SetActive(true);
        _PlayTournamentCriteria.text = tournamentResult.Title;
        _PlayerRank.text = "#" + tournamentResult.PlayerRank;
        _RankTitle.text = tournamentResult.Title + " :";
        // An empty RankValue shows "0". Otherwise it is parsed and grouped, so "2500" becomes
        // "2,500". Non-integer text makes Convert.ToInt32 throw FormatException.
        _RankValue.text = string.IsNullOrEmpty(tournamentResult.RankValue) ? "0" : System.Convert.ToInt32(tournamentResult.RankValue).ToString("N0");
        // Clearing both pools first removes the rows of an earlier reply, so repeated requests do
        // not stack rows.
        _objectPoolManager.ClearObjectPool("TOURNAMENT_RANK");
        _objectPoolManager.ClearObjectPool("RANK_DETAILS");

        // Each ranking makes two rows with the same rank. One goes in the rank pool with Rank as
        // its title, the other in the details pool with account, name, avatar and the formatted
        // Value.
        foreach (RankingsData rankingsData in tournamentResult.Rankings)
		{
            int rank = System.Convert.ToInt32(rankingsData.Rank);
            StartCoroutine(CoCreateRankingsEntry("TOURNAMENT_RANK", rank, string.Empty, string.Empty, string.Empty, rankingsData.Rank, string.Empty));
            StartCoroutine(CoCreateRankingsEntry("RANK_DETAILS", rank, rankingsData.AcctId, rankingsData.Name, rankingsData.Avatar, string.Empty, System.Convert.ToInt32(rankingsData.Value).ToString("N0")));
        }

        _Preloader.SetActive(false);
    }

    /// <summary>
    /// The spawn and setup run before the first yield, so they happen inside the StartCoroutine
    /// call itself. Rows are therefore created in reply order, and SetAsLastSibling places each new
    /// row after the earlier ones.
    /// </summary>
    private System.Collections.IEnumerator CoCreateRankingsEntry(string poolKey, int rank, string acctId, string name, string avatar, string title, string details)
	{
        GameObject goClone = _objectPoolManager.Spawn(poolKey, Vector3.zero, string.Empty, false);

        // A null spawn result, or a clone without a LeaderboardEntry, skips the row silently.
        if (goClone != null)
		{
            LeaderboardEntry leaderboardEntry = goClone.GetComponent<LeaderboardEntry>();

            if (leaderboardEntry != null)
			{
                LeaderboardEntry.LeaderboardEntryParams parameter = new LeaderboardEntry.LeaderboardEntryParams()
                {
                    Rank = rank,
                    Data = acctId,
                    Name = name,
                    Avatar = avatar,
                    Title = title,
                    Details = details
                };

                leaderboardEntry.ShowEntry(JsonUtility.ToJson(parameter), OnLeaderboardAction);
                leaderboardEntry.transform.SetAsLastSibling();
            }
        }

        yield return null;
	}

    private void OnLeaderboardAction(LeaderboardEntry.ResponseEventData responseEvent)
	{

	}

    private void OnRankingsError(string response)
	{
        // Only logs the reply text through TraceLog.
        TraceLog("RANKINGS ERROR: " + response);
	}

    /// <summary>
    /// Copies the entry's Data into the event before raising the matching popup action, so the
    /// listener receives it. Any other entry action is ignored.
    /// </summary>
    private void OnLeagueEntryAction(LeagueEntry.ResponseEventData responseData)
    {
        switch (responseData.Action)
        {
            case LeagueEntry.Actions.SHOW_PRIZE:
                _popupEventData.Data = responseData.Data;
                OnPopupAction(Actions.SHOW_PRIZES.ToString());
                break;
            case LeagueEntry.Actions.JOIN:
                _popupEventData.Data = responseData.Data;
                OnPopupAction(Actions.JOIN.ToString());
                break;
            case LeagueEntry.Actions.PLAY:
                _popupEventData.Data = responseData.Data;
                OnPopupAction(Actions.PLAY.ToString());
                break;
            default:
                break;
        }
    }
	#endregion

	#region Event Methods
    public override void OnPopupAction(string popupAction)
	{
        // Turns the action name into the enum value. SHOW_PRIZES and LIKE_US are the only actions
        // that never auto-hide the popup.
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        bool isNonAutoHideAction = false;

        switch (_popupEventData.Action)
        {
            case Actions.SHOW_PRIZES:
            case Actions.LIKE_US:
                isNonAutoHideAction = true;
                break;
            default:
                break;
        }

        // The listener is invoked before AutoHide, so it gets the event before the popup hides.
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

        if (_AutoHideOnButtonClick && !isNonAutoHideAction)
        {
            AutoHide();
        }
    }
	#endregion

	#region Custom Functionalities
	/// <summary>
	/// Raises the action with the Data last stored, such as the joined id set by ShowFields or the
	/// id set by ShowResults.
	/// </summary>
	public void ShowPrize()
	{
        OnPopupAction(Actions.SHOW_PRIZES.ToString());
    }

    /// <summary>
    /// Raises PLAY with the Data last stored in the event.
    /// </summary>
    public void PlayLeague()
	{
        OnPopupAction(Actions.PLAY.ToString());
    }

    /// <summary>
    /// Raises REBUY with the Data last stored, which is the joined tournament id when the play view
    /// was chosen.
    /// </summary>
    public void RebuyLeague()
	{
        OnPopupAction(Actions.REBUY.ToString());
    }
	#endregion
}
