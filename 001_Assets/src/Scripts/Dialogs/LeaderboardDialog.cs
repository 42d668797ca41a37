/*
 * Shows a leaderboard modal with nine panels (best records, ranks and seven stat columns), each
 * filled from its own object pool. Three scope tabs switch every panel between world, country and
 * buddies data. SetParams registers and clears the pools, sets the title, flag and date, and
 * switches tab 0 on. OnTabSelect then rebuilds all nine panels for the chosen scope through
 * PopulateLeaderboard, which picks a prefab and pool per type and starts a coroutine that creates
 * one entry per row. Picking an entry stores its account id and calls the inherited completion
 * callback, and GetParams returns that id once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.mirifen.fw.core;

using TMPro;

using ModalDialogParams = com.mirifen.fw.core.ModalDialogParams;
using ButtonActionParams = com.mirifen.fw.core.ButtonActionParams;

public class LeaderboardDialog : BaseModalDialog
{
    #region Fields

    [SerializeField]
    private ObjectPool _BestRecordsObjectPool;

    [SerializeField]
    private ObjectPool _RanksObjectPool;

    [SerializeField]
    private ObjectPool _Col1ObjectPool;
    [SerializeField]
    private ObjectPool _Col2ObjectPool;
    [SerializeField]
    private ObjectPool _Col3ObjectPool;
    [SerializeField]
    private ObjectPool _Col4ObjectPool;
    [SerializeField]
    private ObjectPool _Col5ObjectPool;
    [SerializeField]
    private ObjectPool _Col6ObjectPool;
    [SerializeField]
    private ObjectPool _Col7ObjectPool;

    [SerializeField]
    private Toggle[] _TabButtons;

    [SerializeField]
    private GameObject _Preloader;

    /// <summary>
    /// Account id of the last chosen entry; empty means none, and GetParams resets it after
    /// reading.
    /// </summary>
    private string _selectedAcctId;
    /// <summary>
    /// Scope index read by GetLeaderboards: 1 selects country lists, 2 buddies lists, and any other
    /// value world lists.
    /// </summary>
    private int _currentTab;

    /// <summary>
    /// Prefabs cached from the pools on the first InitObjectPools call and passed to CreateObject
    /// for each row.
    /// </summary>
    private GameObject _bestRecordsPrefab;
    private GameObject _ranksPrefab;
    private GameObject _col1Prefab;
    private GameObject _col2Prefab;
    private GameObject _col3Prefab;
    private GameObject _col4Prefab;
    private GameObject _col5Prefab;
    private GameObject _col6Prefab;
    private GameObject _col7Prefab;

    private ModalDialogParams _modalDialogParams = new ModalDialogParams();
    /// <summary>
    /// Reused for every row action; each action payload is merged into it before DataId is read.
    /// </summary>
    private LeaderboardEntry.LeaderboardEntryAction _leaderboardAction = new LeaderboardEntry.LeaderboardEntryAction();

    #endregion

    /// <summary>
    /// Selects the panel to fill. RECORDS has no case of its own in PopulateLeaderboard or
    /// GetLeaderboards and is handled by their default branches.
    /// </summary>
    enum LeaderboardTypes
    {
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

    #region Commands

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
    }

    public override void SetParams(string serializedParams)
    {
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _modalDialogParams);

            // Pools are registered and emptied before any tab is switched on, so rows from a
            // previous opening are gone before new ones are built.
            InitObjectPools();
            ClearPanels();
            DisableTabButtons();

            if (_TextTitle)
            {
                _TextTitle.text = _modalDialogParams.Title;
            }

            // Uses the sprite keyed by the leaderboard's country flag code, and falls back to the
            // FLAG_PH sprite when that lookup returns null.
            if (_ImageIcon != null)
            {
                Sprite sprite = _SpriteLibrary.GetSpriteByKey(GameDataManager.Instance.Leaderboards().CountryFlag);
                _ImageIcon.sprite = (sprite != null) ? sprite : _SpriteLibrary.GetSpriteByKey("FLAG_PH");
            }

            if (_TextMessage != null)
            {
                _TextMessage.text = GameDataManager.Instance.Leaderboards().LeaderboardDate;
            }

            // Tab 0 is recorded and switched on, and the selection is cleared so GetParams doesn't
            // return an id from an earlier opening.
            _currentTab = 0;
            _TabButtons[_currentTab].isOn = true;
            _selectedAcctId = string.Empty;
        }
    }

    /// <summary>
    /// Read-once: returns the stored account id and clears it, so a second call before another row
    /// action returns an empty string.
    /// </summary>
    public override string GetParams()
    {
        string payload = _selectedAcctId;
        _selectedAcctId = string.Empty;
        return payload;
    }

    #endregion

    /// <summary>
    /// Registers all nine pools with ObjectPoolManager on every call. Each prefab field is filled
    /// only while null, so later calls keep the first prefab.
    /// </summary>
    private void InitObjectPools()
    {
        ObjectPoolManager.Instance.AddObjectPool(_BestRecordsObjectPool);
        if (_bestRecordsPrefab == null)
        {
            _bestRecordsPrefab = _BestRecordsObjectPool.prefab.gameObject;
        }

        ObjectPoolManager.Instance.AddObjectPool(_RanksObjectPool);
        if (_ranksPrefab == null)
        {
            _ranksPrefab = _RanksObjectPool.prefab.gameObject;
        }

        ObjectPoolManager.Instance.AddObjectPool(_Col1ObjectPool);
        if (_col1Prefab == null)
        {
            _col1Prefab = _Col1ObjectPool.prefab.gameObject;
        }
        ObjectPoolManager.Instance.AddObjectPool(_Col2ObjectPool);
        if (_col2Prefab == null)
        {
            _col2Prefab = _Col2ObjectPool.prefab.gameObject;
        }
        ObjectPoolManager.Instance.AddObjectPool(_Col3ObjectPool);
        if (_col3Prefab == null)
        {
            _col3Prefab = _Col3ObjectPool.prefab.gameObject;
        }
        ObjectPoolManager.Instance.AddObjectPool(_Col4ObjectPool);
        if (_col4Prefab == null)
        {
            _col4Prefab = _Col4ObjectPool.prefab.gameObject;
        }
        ObjectPoolManager.Instance.AddObjectPool(_Col5ObjectPool);
        if (_col5Prefab == null)
        {
            _col5Prefab = _Col5ObjectPool.prefab.gameObject;
        }
        ObjectPoolManager.Instance.AddObjectPool(_Col6ObjectPool);
        if (_col6Prefab == null)
        {
            _col6Prefab = _Col6ObjectPool.prefab.gameObject;
        }
        ObjectPoolManager.Instance.AddObjectPool(_Col7ObjectPool);
        if (_col7Prefab == null)
        {
            _col7Prefab = _Col7ObjectPool.prefab.gameObject;
        }
    }

    /// <summary>
    /// Empties each pool that is assigned; unassigned pools are skipped.
    /// </summary>
    private void ClearPanels()
    {
        if (_BestRecordsObjectPool != null)
        {
            _BestRecordsObjectPool.ClearObjects();
        }

        if (_RanksObjectPool != null)
        {
            _RanksObjectPool.ClearObjects();
        }

        if (_Col1ObjectPool != null)
        {
            _Col1ObjectPool.ClearObjects();
        }
        if (_Col2ObjectPool != null)
        {
            _Col2ObjectPool.ClearObjects();
        }
        if (_Col3ObjectPool != null)
        {
            _Col3ObjectPool.ClearObjects();
        }
        if (_Col4ObjectPool != null)
        {
            _Col4ObjectPool.ClearObjects();
        }
        if (_Col5ObjectPool != null)
        {
            _Col5ObjectPool.ClearObjects();
        }
        if (_Col6ObjectPool != null)
        {
            _Col6ObjectPool.ClearObjects();
        }
        if (_Col7ObjectPool != null)
        {
            _Col7ObjectPool.ClearObjects();
        }
    }

    private void DisableTabButtons()
    {
        foreach (Toggle btn in _TabButtons)
        {
            btn.isOn = false;
        }
    }

    #region On Events

    /// <summary>
    /// Acts only when the toggle turned on, so the off event of the previously selected tab doesn't
    /// trigger a rebuild.
    /// </summary>
    public void OnTabSelect(int tabId)
    {
        if (_TabButtons[tabId].isOn)
            SelectTab(tabId);
    }

    private void SelectTab(int tabId)
    {
        // Must be set before populating, since GetLeaderboards picks country, buddies or world
        // lists from it.
        _currentTab = tabId;

        // Every panel is rebuilt for the new scope, each cleared first so rows from the previous
        // tab don't remain.
        PopulateLeaderboard(LeaderboardTypes.RECORDS, forceClear: true);
        PopulateLeaderboard(LeaderboardTypes.RANKS, forceClear: true);

        PopulateLeaderboard(LeaderboardTypes.CHIPS_WON, forceClear: true);
        PopulateLeaderboard(LeaderboardTypes.TWO_HITS, forceClear: true);
        PopulateLeaderboard(LeaderboardTypes.GRAND_SLAMS, forceClear: true);
        PopulateLeaderboard(LeaderboardTypes.FIGHTS_WON, forceClear: true);
        PopulateLeaderboard(LeaderboardTypes.TONGITS, forceClear: true);
        PopulateLeaderboard(LeaderboardTypes.BATTLES_WON, forceClear: true);
        PopulateLeaderboard(LeaderboardTypes.BASICS_WON, forceClear: true);
    }

    /// <summary>
    /// Maps the type to its prefab and pool, with RECORDS and any unlisted value going to the
    /// best-records pair. It optionally empties the pool, shows the preloader and starts the
    /// coroutine that builds the rows.
    /// </summary>
    private void PopulateLeaderboard(LeaderboardTypes leaderboardType, bool forceClear = false)
    {
        GameObject leaderboardPrefab;
        ObjectPool objectPool;
        switch (leaderboardType)
        {
            case LeaderboardTypes.RANKS:
                leaderboardPrefab = _ranksPrefab;
                objectPool = _RanksObjectPool;
                break;
            case LeaderboardTypes.CHIPS_WON:
                leaderboardPrefab = _col1Prefab;
                objectPool = _Col1ObjectPool;
                break;
            case LeaderboardTypes.TWO_HITS:
                leaderboardPrefab = _col2Prefab;
                objectPool = _Col2ObjectPool;
                break;
            case LeaderboardTypes.GRAND_SLAMS:
                leaderboardPrefab = _col3Prefab;
                objectPool = _Col3ObjectPool;
                break;
            case LeaderboardTypes.FIGHTS_WON:
                leaderboardPrefab = _col4Prefab;
                objectPool = _Col4ObjectPool;
                break;
            case LeaderboardTypes.TONGITS:
                leaderboardPrefab = _col5Prefab;
                objectPool = _Col5ObjectPool;
                break;
            case LeaderboardTypes.BATTLES_WON:
                leaderboardPrefab = _col6Prefab;
                objectPool = _Col6ObjectPool;
                break;
            case LeaderboardTypes.BASICS_WON:
                leaderboardPrefab = _col7Prefab;
                objectPool = _Col7ObjectPool;
                break;
            default:
                leaderboardPrefab = _bestRecordsPrefab;
                objectPool = _BestRecordsObjectPool;
                break;
        }

        if (forceClear && objectPool != null)
            objectPool.ClearObjects();

        // The preloader is turned on for each call, and the coroutine turns it off after its rows
        // are created.
        _Preloader.SetActive(true);

        StartCoroutine(CreateLeaderboardEntry(leaderboardType, leaderboardPrefab, objectPool));
    }

    #endregion

    /// <summary>
    /// All rows are created before the first yield, so the loop runs inside the StartCoroutine call
    /// and the panel is complete when PopulateLeaderboard returns. The preloader is therefore off
    /// after the last of the nine calls from SelectTab.
    /// </summary>
    private IEnumerator CreateLeaderboardEntry(LeaderboardTypes leaderboardType, GameObject leaderboardPrefab, ObjectPool objectPool)
    {
        // One data object is reused: each row overwrites it with SetData and is converted with
        // ToString before the next row, so every created object gets its own string.
        LeaderboardEntry.LeaderboardEntryData data = new LeaderboardEntry.LeaderboardEntryData();
        foreach (GameLeaderboard entry in GetLeaderboards(leaderboardType))
        {
            data.SetData(entry);
            // Each row is given OnLeaderboardAction as its callback, which routes row actions back
            // into this dialog's selection.
            objectPool.CreateObject(leaderboardPrefab, data.ToString(), OnLeaderboardAction);
        }

        _Preloader.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Chooses the list for the type and current scope: _currentTab 1 gives the Country list, 2 the
    /// Buddies list, and anything else the World list. Example: TONGITS with _currentTab 2 returns
    /// LBCol5Buddies.GetDataList(1); RECORDS with _currentTab 0 returns
    /// LBRecordsWorld.GetDataList(1).
    /// </summary>
    private List<GameLeaderboard> GetLeaderboards(LeaderboardTypes leaderboardType)
    {
        GameDataManager gameDataManager = GameDataManager.Instance;
        List<GameLeaderboard> gameLeaderboards;
        switch (leaderboardType)
        {
            case LeaderboardTypes.RANKS:
                gameLeaderboards = (_currentTab == 1) ? gameDataManager.Leaderboards().LBRanksCountry.GetDataList(1) : (_currentTab == 2) ? gameDataManager.Leaderboards().LBRanksBuddies.GetDataList(1) : gameDataManager.Leaderboards().LBRanksWorld.GetDataList(1);
                break;
            case LeaderboardTypes.CHIPS_WON:
                gameLeaderboards = (_currentTab == 1) ? gameDataManager.Leaderboards().LBCol1Country.GetDataList(1) : (_currentTab == 2) ? gameDataManager.Leaderboards().LBCol1Buddies.GetDataList(1) : gameDataManager.Leaderboards().LBCol1World.GetDataList(1);
                break;
            case LeaderboardTypes.TWO_HITS:
                gameLeaderboards = (_currentTab == 1) ? gameDataManager.Leaderboards().LBCol2Country.GetDataList(1) : (_currentTab == 2) ? gameDataManager.Leaderboards().LBCol2Buddies.GetDataList(1) : gameDataManager.Leaderboards().LBCol2World.GetDataList(1);
                break;
            case LeaderboardTypes.GRAND_SLAMS:
                gameLeaderboards = (_currentTab == 1) ? gameDataManager.Leaderboards().LBCol3Country.GetDataList(1) : (_currentTab == 2) ? gameDataManager.Leaderboards().LBCol3Buddies.GetDataList(1) : gameDataManager.Leaderboards().LBCol3World.GetDataList(1);
                break;
            case LeaderboardTypes.FIGHTS_WON:
                gameLeaderboards = (_currentTab == 1) ? gameDataManager.Leaderboards().LBCol4Country.GetDataList(1) : (_currentTab == 2) ? gameDataManager.Leaderboards().LBCol4Buddies.GetDataList(1) : gameDataManager.Leaderboards().LBCol4World.GetDataList(1);
                break;
            case LeaderboardTypes.TONGITS:
                gameLeaderboards = (_currentTab == 1) ? gameDataManager.Leaderboards().LBCol5Country.GetDataList(1) : (_currentTab == 2) ? gameDataManager.Leaderboards().LBCol5Buddies.GetDataList(1) : gameDataManager.Leaderboards().LBCol5World.GetDataList(1);
                break;
            case LeaderboardTypes.BATTLES_WON:
                gameLeaderboards = (_currentTab == 1) ? gameDataManager.Leaderboards().LBCol6Country.GetDataList(1) : (_currentTab == 2) ? gameDataManager.Leaderboards().LBCol6Buddies.GetDataList(1) : gameDataManager.Leaderboards().LBCol6World.GetDataList(1);
                break;
            case LeaderboardTypes.BASICS_WON:
                gameLeaderboards = (_currentTab == 1) ? gameDataManager.Leaderboards().LBCol7Country.GetDataList(1) : (_currentTab == 2) ? gameDataManager.Leaderboards().LBCol7Buddies.GetDataList(1) : gameDataManager.Leaderboards().LBCol7World.GetDataList(1);
                break;
            default:
                gameLeaderboards = (_currentTab == 1) ? gameDataManager.Leaderboards().LBRecordsCountry.GetDataList(1) : (_currentTab == 2) ? gameDataManager.Leaderboards().LBRecordsBuddies.GetDataList(1) : gameDataManager.Leaderboards().LBRecordsWorld.GetDataList(1);
                break;
        }
        return gameLeaderboards;
    }

    /// <summary>
    /// Merges the row's action payload into the reused action object, stores its DataId as the
    /// selection, then calls the inherited completion callback. The id is set first so a completion
    /// handler that calls GetParams gets it.
    /// </summary>
    private void OnLeaderboardAction(string serializedParams)
    {
        JsonUtility.FromJsonOverwrite(serializedParams, _leaderboardAction);
        _selectedAcctId = _leaderboardAction.DataId;
        _onComplete();
    }
}
