/*
 * Shows two jackpots in tabs, the first filled from the jackpot with code "luckyaces" and the
 * second from "grandtongits". Show fetches both jackpots, sets their titles, shows the VIP-only
 * marker to non-VIP users, clears every tab and then turns on the one asked for. OnTabSelect,
 * given a tab index, swaps the winner panel, icon, description and prize text. The first time a
 * tab's content is shown, it also fills that tab's winner list with rows spawned from the object
 * pool. Profile requests from those rows go to the listener passed to Show.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JalraNix;
using JalraNix.Utilities;
using JalraNix.UI;

/// <summary> 
/// Mega Jackpot Screen
/// </summary>

public class MegaJackpotScreen : MonoActorBase
{
    /// <summary>
    /// Event type that carries a ResponseEventData to the single listener registered in Show.
    /// </summary>
    private class MegaJackpotEvent : UnityEvent<ResponseEventData> { }
    /// <summary>
    /// JOIN and VIEW_PROFILE take the values 1 and 2, and EXIT is set apart at 99.
    /// </summary>
    public enum Actions
    {
        DEFAULT = 0,
        JOIN,
        VIEW_PROFILE,
        EXIT = 99
    }

    [Serializable]
    public class ResponseEventData : PopupEventBase
    {
        public Actions Action;

        public ResponseEventData()
        {
            Action = Actions.DEFAULT;
        }
    }

    [SerializeField] private Toggle[] _TabButtons;
    [SerializeField] private GameObject _Winners1Panel;
    [SerializeField] private GameObject _Winners2Panel;
    [SerializeField] private TextMeshProUGUI _JackpotTitle1;
    [SerializeField] private TextMeshProUGUI _JackpotTitle2;
    [SerializeField] private TextMeshProUGUI _JackpotPrize;
    [SerializeField] private TextMeshProUGUI _Description;
    [SerializeField] private GameObject _JackpotIcon1;
    [SerializeField] private GameObject _JackpotIcon2;
    [SerializeField] private GameObject _VipOnly;
    [SerializeField] private string _Jackpot1PoolKey;
    [SerializeField] private string _Jackpot2PoolKey;

    /// <summary>
    /// Both jackpots are cached by Show and read again by OnTabSelect, so Show has to run before
    /// any tab is selected.
    /// </summary>
    private GameJackpot _luckyAcesJackpot;
    private GameJackpot _grandTongitsJackpot;
    /// <summary>
    /// These flags are never cleared, so each winner list is built at most once for the life of
    /// this component.
    /// </summary>
    private bool _isJackpot1Populated;
    private bool _isJackpot2Populated;
    private SpriteLibrary _spriteLibrary;
    private ObjectPoolManager _objectPoolManager;
    private LocalizationManager _localizationManager;
    private GameDataManager _gameDataManager;
    private UserDataManager _userDataManager;
    private MegaJackpotEvent _onJackpotAction = new MegaJackpotEvent();

    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
        {
            _spriteLibrary = SpriteLibrary.Instance;
        }
        if (_objectPoolManager == null)
        {
            _objectPoolManager = ObjectPoolManager.Instance;
        }
        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }
        if (_userDataManager == null)
        {
            _userDataManager = UserDataManager.Instance;
        }
        if (_localizationManager == null)
        {
            _localizationManager = LocalizationManager.Instance;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show(int jackpotType, UnityAction<ResponseEventData> onJackpotAction)
    {
        LinkExternalManagers();

        // A null callback leaves the previously registered listener in place rather than removing
        // it.
        if (null != onJackpotAction)
        {
            _onJackpotAction.RemoveAllListeners();
            _onJackpotAction.AddListener(onJackpotAction);
        }

        _luckyAcesJackpot = _gameDataManager.GetJackpotByCode("luckyaces");
        _grandTongitsJackpot = _gameDataManager.GetJackpotByCode("grandtongits");

        _JackpotTitle1.text = _luckyAcesJackpot.JackpotName;
        _JackpotTitle2.text = _grandTongitsJackpot.JackpotName;

        _VipOnly.SetActive(!_userDataManager.IsUserVIP());

        gameObject.SetActive(true);
        // Every toggle is cleared before one is chosen: jackpotType 1 turns on _TabButtons[0], 2
        // turns on _TabButtons[1], and any other value leaves all tabs off.
        DisableTabButtons();

        switch (jackpotType)
        {
            case 1:
                _TabButtons[0].isOn = true;
                break;
            case 2:
                _TabButtons[1].isOn = true;
                break;
        }

        // Each time the screen is shown, the preference key "MegaJackpotInfo" is stored as 1.
        AppPrefs.SetInt("MegaJackpotInfo", 1);
    }

    private void DisableTabButtons()
    {
        foreach (var tabButton in _TabButtons)
        {
            tabButton.isOn = false;
        }
    }

    /// <summary>
    /// tabId is a 0-based tab index, so tab 0 is jackpot 1 and tab 1 is jackpot 2.
    /// </summary>
    public void OnTabSelect(int tabId)
    {
        var selection = Convert.ToInt32(tabId);

        // The panels follow tabId whether or not its toggle is on. Any value other than 0 or 1
        // hides both panels.
        _Winners1Panel.SetActive(tabId == 0 ? true : false);
        _Winners2Panel.SetActive(tabId == 1 ? true : false);

        // The icon, description, prize and winner list are only updated when the toggle for this
        // index is on.
        if (_TabButtons[selection].isOn)
        {
            switch (selection)
            {
                case 0:
                    _JackpotIcon1.SetActive(true);
                    _JackpotIcon2.SetActive(false);
                    _Description.text = _localizationManager.GetLocalizedString("MEGA_JACKPOT1_CONTENT");
                    // "N0" gives group separators and no decimals in the current culture, so
                    // 1234567 becomes "1,234,567" under en-US.
                    _JackpotPrize.text = _luckyAcesJackpot.JackpotPrize.ToString("N0");
                    if (!_isJackpot1Populated)
                    {
                        PopulateWinners(1);
                        _isJackpot1Populated = true;
                    }
                    break;
                case 1:
                    _JackpotIcon1.SetActive(false);
                    _JackpotIcon2.SetActive(true);
                    _Description.text = _localizationManager.GetLocalizedString("MEGA_JACKPOT2_CONTENT");
                    _JackpotPrize.text = _grandTongitsJackpot.JackpotPrize.ToString("N0");
                    if (!_isJackpot2Populated)
                    {
                        PopulateWinners(2);
                        _isJackpot2Populated = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// winnerType 1 uses the jackpot 1 pool key, and any other value uses the jackpot 2 pool key.
    /// </summary>
    private void PopulateWinners(int winnerType)
    {
        int ctr = 0;
        string poolKey = (winnerType == 1) ? _Jackpot1PoolKey : _Jackpot2PoolKey;

        foreach (var winner in _gameDataManager.GetJackpotWinnersByType(winnerType))
        {
            // A winner is skipped if the pool returns nothing or the spawned object has no
            // MegaJackpotWinner.
            GameObject item = _objectPoolManager.Spawn(poolKey, Vector3.zero);
            if (item != null)
            {
                var jackpotWinner = item.GetComponent<MegaJackpotWinner>();
                if (null != jackpotWinner)
                {
                    // Every row gets the sprite keyed "DEFAULT". The win date is written as "dd
                    // MMM yyyy HH:mm:ss" followed by " UTC".
                    jackpotWinner.Show(
                        _spriteLibrary.GetSpriteByKey("DEFAULT"),
                        winner.AcctId,
                        winner.FacebookId,
                        winner.Firstname,
                        winner.JackpotPrize.ToString("N0"),
                        DateTimeUtils.DateToStr(winner.WonDate, "dd MMM yyyy HH:mm:ss") + " UTC",
                        OnWinnerAction);

                    // Moving each row to last sibling keeps the on-screen order the same as the
                    // order the winners are listed.
                    jackpotWinner.transform.SetAsLastSibling();
                    ctr++;
                }
            }
        }
    }

    /// <summary>
    /// Only VIEW_PROFILE from a winner row is passed on, with its Data unchanged; any other action
    /// is ignored.
    /// </summary>
    private void OnWinnerAction(MegaJackpotWinner.ResponseEventData responseEvent)
    {
        var action = responseEvent.Action;

        switch (action)
        {
            case MegaJackpotWinner.Actions.VIEW_PROFILE:
                _onJackpotAction.Invoke(new ResponseEventData()
                {
                    Action = Actions.VIEW_PROFILE,
                    Data = responseEvent.Data
                });
                break;
        }
    }

}
