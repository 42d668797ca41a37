/*
 * Shows world, country and buddy leaderboards in tabs. Show fills the title, report date and
 * country flag, clears the tab toggles and turns the first one on; tab changes come in through
 * OnTabSelect, which shows one panel and, the first time a league is opened, builds its rows.
 * Building a league spawns pooled entry objects for nine leaderboard types, keyed by league name
 * plus a type suffix, and fills each from the game data manager's lists. Entry clicks come back
 * through OnLeaderboardAction, which forwards profile requests to the listener given to Show.
 */
using JalraNix;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class LeaderboardScreen : MonoActorBase
{
    [SerializeField]
    private TextMeshProUGUI _Title;
    [SerializeField]
    private TextMeshProUGUI _ReportDate;
    [SerializeField]
    private Image _CountryFlag;

    [SerializeField]
    private Toggle[] _TabButtons;

    [SerializeField]
    private GameObject _WorldPanel;
    [SerializeField]
    private GameObject _CountryPanel;
    [SerializeField]
    private GameObject _BuddyPanel;

    [SerializeField]
    private GameObject _Preloader;

    private int _currentTab;
    /// <summary>
    /// Each league is built only once; these flags are never cleared, so its rows stay in place
    /// across later Show calls.
    /// </summary>
    private bool _isWorldPopulated = false;
    private bool _isCountryPopulated = false;
    private bool _isBuddyPopulated = false;

    // Object Pool Keys
    [SerializeField]
    private string _BestRecordsPoolKey = "_BEST";

    /// <summary>
    /// Each suffix is appended to a league name by GetPoolKey; values set in the Inspector replace
    /// these defaults.
    /// </summary>
    [SerializeField]
    private string _RanksObjectPoolKey = "_RANK";
    [SerializeField]
    private string _Col1ObjectPoolKey = "_CHIPS_WON";
    [SerializeField]
    private string _Col2ObjectPoolKey = "_TWO_HITS";
    [SerializeField]
    private string _Col3ObjectPoolKey = "_GRAND_SLAMS";
    [SerializeField]
    private string _Col4ObjectPoolKey = "_FIGHTS_WON";
    [SerializeField]
    private string _Col5ObjectPoolKey = "_TONGITS_WON";
    [SerializeField]
    private string _Col6ObjectPoolKey = "_BATTLES_WON";
    [SerializeField]
    private string _Col7ObjectPoolKey = "_BASICS_WON";

    /// <summary>
    /// Holds at most the one listener from the latest Show call that passed a non-null callback.
    /// </summary>
    private LeaderboardEvent _onLeaderboardAction = new LeaderboardEvent();
    private SpriteLibrary _spriteLibrary;
    private ObjectPoolManager _objectPoolManager;
    private GameDataManager _gameDataManager;

    // ---------------------------> Mono Framework Methods
    public void Show(string title, UnityAction<ResponseEventData> onLeaderboardAction)
    {
        LinkExternalManagers();

        gameObject.SetActive(true);
        DisableTabButtons();

        if (_Title != null) { _Title.text = title; }

        if (_ReportDate != null)
        {
            // A null or empty date clears the text; otherwise it is wrapped in parentheses, so a
            // value X shows as "(X)".
            if (string.IsNullOrEmpty(_gameDataManager.Leaderboards().LeaderboardDate))
            {
                _ReportDate.text = string.Empty;
            }
            else
            {
                _ReportDate.text = "(" + _gameDataManager.Leaderboards().LeaderboardDate + ")";
            }
        }

        if (_CountryFlag != null)
        {
            Sprite flagSprite = _spriteLibrary.GetSpriteByKey(_gameDataManager.Leaderboards().CountryFlag);
            // Falls back to the FLAG_PH sprite when the country's flag key has no sprite.
            _CountryFlag.sprite = flagSprite != null ? flagSprite : _spriteLibrary.GetSpriteByKey("FLAG_PH");
        }

        // All toggles were turned off above, so setting tab 0 on is always a change of value,
        // which Toggle needs before it raises its value-changed event.
        _currentTab = 0;
        _TabButtons[_currentTab].isOn = true;

        // A null callback keeps whatever listener an earlier Show registered.
        if (onLeaderboardAction != null)
        {
            _onLeaderboardAction.RemoveAllListeners();
            _onLeaderboardAction.AddListener(onLeaderboardAction);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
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
        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }
    }

    private void DisableTabButtons()
    {
        foreach (Toggle toggle in _TabButtons)
        {
            toggle.isOn = false;
        }
    }

    /// <summary>
    /// tabId must be a valid index into _TabButtons.
    /// </summary>
    public void OnTabSelect(int tabId)
    {
        // Only a toggle that is now on selects its tab; a call for a toggle switching off is
        // ignored.
        if (_TabButtons[tabId].isOn)
        {
            SelectTab(tabId);
        }
    }

    private void SelectTab(int tabId)
    {
        _currentTab = tabId;

        // Ids 0, 1 and 2 show the world, country and buddy panels; any other id hides all three
        // but still falls into the world case below.
        _WorldPanel.SetActive(tabId == 0 ? true : false);
        _CountryPanel.SetActive(tabId == 1 ? true : false);
        _BuddyPanel.SetActive(tabId == 2 ? true : false);

        switch (tabId)
        {
            case 1:
                if (!_isCountryPopulated)
                {
                    PopulateLeaderboard(LeaderboardLeagues.COUNTRY);
                    // The flag is set after building, so an exception while building leaves the
                    // league unbuilt and retried on the next visit.
                    _isCountryPopulated = true;
                }
                break;

            case 2:
                if (!_isBuddyPopulated)
                {
                    PopulateLeaderboard(LeaderboardLeagues.BUDDY);
                    _isBuddyPopulated = true;
                }
                break;

            default:
                if (!_isWorldPopulated)
                {
                    PopulateLeaderboard(LeaderboardLeagues.WORLD);
                    _isWorldPopulated = true;
                }
                break;
        }
    }

    private void PopulateLeaderboard(LeaderboardLeagues leaderboardLeague)
    {
        // StartCoroutine runs each coroutine up to its first yield straight away, so all entries
        // are spawned before the preloader is hidden again in this same call.
        _Preloader.SetActive(true);

        CreateLeaderboardEntries(LeaderboardTypes.RECORDS, leaderboardLeague);
        CreateLeaderboardEntries(LeaderboardTypes.RANKS, leaderboardLeague);
        CreateLeaderboardEntries(LeaderboardTypes.CHIPS_WON, leaderboardLeague);
        CreateLeaderboardEntries(LeaderboardTypes.TWO_HITS, leaderboardLeague);
        CreateLeaderboardEntries(LeaderboardTypes.GRAND_SLAMS, leaderboardLeague);
        CreateLeaderboardEntries(LeaderboardTypes.FIGHTS_WON, leaderboardLeague);
        CreateLeaderboardEntries(LeaderboardTypes.TONGITS, leaderboardLeague);
        CreateLeaderboardEntries(LeaderboardTypes.BATTLES_WON, leaderboardLeague);
        CreateLeaderboardEntries(LeaderboardTypes.BASICS_WON, leaderboardLeague);

        _Preloader.SetActive(false);
    }

    private void CreateLeaderboardEntries(LeaderboardTypes leaderboardType, LeaderboardLeagues leaderboardLeague)
    {
        // An empty list spawns nothing; one coroutine is started per row.
        string poolKey = GetPoolKey(leaderboardType, leaderboardLeague);
        List<GameLeaderboard> gameLeaderboards = GetLeaderboards(leaderboardType, leaderboardLeague);

        foreach (GameLeaderboard gameLeaderboard in gameLeaderboards)
        {
            StartCoroutine(CoCreateLeaderboardEntry(gameLeaderboard, poolKey));
        }
    }

    private IEnumerator CoCreateLeaderboardEntry(GameLeaderboard gameLeaderboard, string poolKey)
    {
        // A null spawn, or a spawned object without a LeaderboardEntry, skips the row without any
        // message.
        GameObject goClone = _objectPoolManager.Spawn(poolKey, Vector3.zero, string.Empty, false, null);
        if (goClone != null)
        {
            LeaderboardEntry leaderboardEntry = goClone.GetComponent<LeaderboardEntry>();
            if (leaderboardEntry != null)
            {
                LeaderboardEntry.LeaderboardEntryParams leaderboardEntryParams = new LeaderboardEntry.LeaderboardEntryParams()
                {
                    Rank = gameLeaderboard.Rank,
                    Data = gameLeaderboard.AcctId,
                    Name = gameLeaderboard.Name,
                    Avatar = gameLeaderboard.Avatar,
                    Title = gameLeaderboard.Title,
                    Details = gameLeaderboard.Details,
                };

                // Parameters reach the entry as JSON made by JsonUtility, and the entry reports
                // clicks back to OnLeaderboardAction.
                leaderboardEntry.ShowEntry(JsonUtility.ToJson(leaderboardEntryParams), OnLeaderboardAction);
                // Moving each new entry to the end keeps rows in the same order as the data list,
                // since entries spawn one after another.
                leaderboardEntry.transform.SetAsLastSibling();
            }
        }

        // This single yield only ends the coroutine a frame later; all the work is already done
        // before it.
        yield return null;
    }

    private string GetPoolKey(LeaderboardTypes leaderboardType, LeaderboardLeagues leaderboardLeague)
    {
        // Keys are the league's enum name plus a suffix, e.g. COUNTRY with TWO_HITS gives
        // "COUNTRY_TWO_HITS" and WORLD with RECORDS gives "WORLD_BEST" with the default suffixes.
        string poolKey = string.Empty;
        switch (leaderboardType)
        {
            case LeaderboardTypes.RANKS:
                poolKey = leaderboardLeague.ToString() + _RanksObjectPoolKey;
                break;

            case LeaderboardTypes.CHIPS_WON:
                poolKey = leaderboardLeague.ToString() + _Col1ObjectPoolKey;
                break;
            case LeaderboardTypes.TWO_HITS:
                poolKey = leaderboardLeague.ToString() + _Col2ObjectPoolKey;
                break;
            case LeaderboardTypes.GRAND_SLAMS:
                poolKey = leaderboardLeague.ToString() + _Col3ObjectPoolKey;
                break;
            case LeaderboardTypes.FIGHTS_WON:
                poolKey = leaderboardLeague.ToString() + _Col4ObjectPoolKey;
                break;
            case LeaderboardTypes.TONGITS:
                poolKey = leaderboardLeague.ToString() + _Col5ObjectPoolKey;
                break;
            case LeaderboardTypes.BATTLES_WON:
                poolKey = leaderboardLeague.ToString() + _Col6ObjectPoolKey;
                break;
            case LeaderboardTypes.BASICS_WON:
                poolKey = leaderboardLeague.ToString() + _Col7ObjectPoolKey;
                break;
            // RECORDS and any type not listed use the best-records suffix.
            default:
                poolKey = leaderboardLeague.ToString() + _BestRecordsPoolKey;
                break;
        }

        return poolKey;
    }

    /// <summary>
    /// Returns the list as handed back by GetDataList, without copying or filtering it here.
    /// </summary>
    private List<GameLeaderboard> GetLeaderboards(LeaderboardTypes leaderboardType, LeaderboardLeagues leaderboardLeague)
    {
        // Each case picks the COUNTRY or BUDDY list by league and the WORLD list for anything
        // else, and every list is read with GetDataList(1).
        List<GameLeaderboard> gameLeaderboards;

        switch (leaderboardType)
        {
            // Ranks
            case LeaderboardTypes.RANKS:
                gameLeaderboards = leaderboardLeague == LeaderboardLeagues.COUNTRY
                    ? _gameDataManager.Leaderboards().LBRanksCountry.GetDataList(1)
                    : leaderboardLeague == LeaderboardLeagues.BUDDY
                        ? _gameDataManager.Leaderboards().LBRanksBuddies.GetDataList(1)
                        : _gameDataManager.Leaderboards().LBRanksWorld.GetDataList(1);
                break;

            // Col1, Chips Won
            case LeaderboardTypes.CHIPS_WON:
                gameLeaderboards = leaderboardLeague == LeaderboardLeagues.COUNTRY
                    ? _gameDataManager.Leaderboards().LBCol1Country.GetDataList(1)
                    : leaderboardLeague == LeaderboardLeagues.BUDDY
                        ? _gameDataManager.Leaderboards().LBCol1Buddies.GetDataList(1)
                        : _gameDataManager.Leaderboards().LBCol1World.GetDataList(1);
                break;

            // Col2, 2 Hits
            case LeaderboardTypes.TWO_HITS:
                gameLeaderboards = leaderboardLeague == LeaderboardLeagues.COUNTRY
                    ? _gameDataManager.Leaderboards().LBCol2Country.GetDataList(1)
                    : leaderboardLeague == LeaderboardLeagues.BUDDY
                        ? _gameDataManager.Leaderboards().LBCol2Buddies.GetDataList(1)
                        : _gameDataManager.Leaderboards().LBCol2World.GetDataList(1);
                break;

            // Col3, Grand Slams
            case LeaderboardTypes.GRAND_SLAMS:
                gameLeaderboards = leaderboardLeague == LeaderboardLeagues.COUNTRY
                    ? _gameDataManager.Leaderboards().LBCol3Country.GetDataList(1)
                    : leaderboardLeague == LeaderboardLeagues.BUDDY
                        ? _gameDataManager.Leaderboards().LBCol3Buddies.GetDataList(1)
                        : _gameDataManager.Leaderboards().LBCol3World.GetDataList(1);
                break;

            // Col4, Fights Won
            case LeaderboardTypes.FIGHTS_WON:
                gameLeaderboards = leaderboardLeague == LeaderboardLeagues.COUNTRY
                    ? _gameDataManager.Leaderboards().LBCol4Country.GetDataList(1)
                    : leaderboardLeague == LeaderboardLeagues.BUDDY
                        ? _gameDataManager.Leaderboards().LBCol4Buddies.GetDataList(1)
                        : _gameDataManager.Leaderboards().LBCol4World.GetDataList(1);
                break;

            // Col5, Tongits Won
            case LeaderboardTypes.TONGITS:
                gameLeaderboards = leaderboardLeague == LeaderboardLeagues.COUNTRY
                    ? _gameDataManager.Leaderboards().LBCol5Country.GetDataList(1)
                    : leaderboardLeague == LeaderboardLeagues.BUDDY
                        ? _gameDataManager.Leaderboards().LBCol5Buddies.GetDataList(1)
                        : _gameDataManager.Leaderboards().LBCol5World.GetDataList(1);
                break;

            // Col6, Battles Won
            case LeaderboardTypes.BATTLES_WON:
                gameLeaderboards = leaderboardLeague == LeaderboardLeagues.COUNTRY
                    ? _gameDataManager.Leaderboards().LBCol6Country.GetDataList(1)
                    : leaderboardLeague == LeaderboardLeagues.BUDDY
                        ? _gameDataManager.Leaderboards().LBCol6Buddies.GetDataList(1)
                        : _gameDataManager.Leaderboards().LBCol6World.GetDataList(1);
                break;

            // Col7, Basics Won
            case LeaderboardTypes.BASICS_WON:
                gameLeaderboards = leaderboardLeague == LeaderboardLeagues.COUNTRY
                    ? _gameDataManager.Leaderboards().LBCol7Country.GetDataList(1)
                    : leaderboardLeague == LeaderboardLeagues.BUDDY
                        ? _gameDataManager.Leaderboards().LBCol7Buddies.GetDataList(1)
                        : _gameDataManager.Leaderboards().LBCol7World.GetDataList(1);
                break;

            // Records
            default:
                gameLeaderboards = leaderboardLeague == LeaderboardLeagues.COUNTRY
                    ? _gameDataManager.Leaderboards().LBRecordsCountry.GetDataList(1)
                    : leaderboardLeague == LeaderboardLeagues.BUDDY
                        ? _gameDataManager.Leaderboards().LBRecordsBuddies.GetDataList(1)
                        : _gameDataManager.Leaderboards().LBRecordsWorld.GetDataList(1);
                break;
        }

        return gameLeaderboards;
    }

    private void OnLeaderboardAction(LeaderboardEntry.ResponseEventData responseEvent)
    {
        // Only VIEW_PROFILE is passed on, rewrapped with this screen's own Actions value and the
        // entry's Data; other entry actions are dropped.
        switch (responseEvent.Action)
        {
            case LeaderboardEntry.Actions.VIEW_PROFILE:
                // Invoking with no listener added does nothing, so clicks are ignored if Show
                // never received a callback.
                _onLeaderboardAction.Invoke(new ResponseEventData()
                {
                    Action = Actions.VIEW_PROFILE,
                    Data = responseEvent.Data,
                });
                break;
        }
    }

    // ---------------------------> Event Handlers
    private class LeaderboardEvent : UnityEvent<ResponseEventData> { }

    /// <summary>
    /// Payload sent to Show's callback; Data is inherited from PopupEventBase and carries the Data
    /// the entry reported.
    /// </summary>
    [System.Serializable]
    public class ResponseEventData : JalraNix.UI.PopupEventBase
    {
        public Actions Action;

        public ResponseEventData() : base()
        {
            // Starts as DEFAULT until the sender sets a real action.
            Action = Actions.DEFAULT;
        }
    }

    // ---------------------------> Enums
    public enum Actions
    {
        /// <summary>
        /// OnLeaderboardAction only ever sends VIEW_PROFILE from this list.
        /// </summary>
        DEFAULT,
        VIEW_PROFILE,
        SEND_INVITATION,
        SEND_MESSAGE,
    }

    /// <summary>
    /// The member names become pool key prefixes through ToString, so renaming one changes which
    /// pools are used.
    /// </summary>
    private enum LeaderboardLeagues
    {
        WORLD,
        COUNTRY,
        BUDDY
    }

    private enum LeaderboardTypes
    {
        /// <summary>
        /// RECORDS is the fallback in both GetPoolKey and GetLeaderboards, so a new type added here
        /// without cases there is treated as records.
        /// </summary>
        RECORDS,
        RANKS,
        CHIPS_WON,
        TWO_HITS,
        GRAND_SLAMS,
        FIGHTS_WON,
        TONGITS,
        BATTLES_WON,
        BASICS_WON
    }
}
