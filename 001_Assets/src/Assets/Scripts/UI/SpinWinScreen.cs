/*
 * Runs a prize-wheel screen. Show wires the caller's three callbacks, shows a preloader, and loads
 * the wheel's prize labels from the game API once, caching them for later showings. The buttons
 * appear after the wheel's pre-spin delay. The spin button passes the alternate-ads flag to the
 * spin-click callback. StartSpin asks the API for the result, spins the wheel to the returned
 * index and, two seconds after it stops, raises the win callback. Cancel raises its callback and
 * hides the screen.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using JalraNix;
using JalraNix.Addons.TongitsWarsApi;
using JalraNix.Utilities;


/// <summary>
/// SpinWinScreen Override class.
/// 
/// GAME CODE: TWUI
/// </summary>
public class SpinWinScreen : MonoActorBase
{
    [SerializeField]
    private SpinWheel _SpinWheel;

    [SerializeField]
    private GameObject _ExitButton;
    [SerializeField]
    private GameObject _Info;
    [SerializeField]
    private GameObject _SpinButton;

    [SerializeField]
    private GameObject _Preloader;

    /// <summary>
    /// Each event holds only the listener passed to the latest Show, since SetListeners clears
    /// before adding.
    /// </summary>
    private IntegerUnityEvent _onSpinClick = new IntegerUnityEvent();
    private UnityEvent _onSpinCancel = new UnityEvent();
    private UnityEvent _onPlayerWin = new UnityEvent();

    /// <summary>
    /// Display labels for the wheel slots, filled once by the first successful prize fetch and
    /// reused on later showings.
    /// </summary>
    private string[] _prizes;
    /// <summary>
    /// Slot index the wheel lands on; reset to 0 by ResetGame and set from the server result in
    /// StartSpin.
    /// </summary>
    private int _multiplierIndex;
    /// <summary>
    /// Flag taken from the latest API reply and passed to the spin-click listener as an int.
    /// </summary>
    private bool _showAltAds;


    private NotificationManager _notificationManager;
    private SoundClipManager _soundClipManager;
    private GameDataManager _gameDataManager;
    private UserDataManager _userDataManager;
    private TongitsWarsApiManager _tongitsWarsApi;


    /// <summary>
    /// Stays false after a failed fetch, so the next Show sends the request again.
    /// </summary>
    bool _isInitialized = false;


    /// <summary>
    /// Fills only references that are still null, so calling it on every Show keeps links made
    /// earlier.
    /// </summary>
    private void LinkExternalManagers()
    {
        if (_notificationManager == null) _notificationManager = NotificationManager.Instance;
        if (_soundClipManager == null) _soundClipManager = SoundClipManager.Instance;
        if (_gameDataManager == null) _gameDataManager = GameDataManager.Instance;
        if (_userDataManager == null) _userDataManager = UserDataManager.Instance;
        if (_tongitsWarsApi == null) _tongitsWarsApi = TongitsWarsApiManager.Instance;
    }


    // SHOW VIEW
    public void Show(UnityAction<int> onSpinClick, UnityAction onSpinCancel, UnityAction onPlayerWin)
    {
        LinkExternalManagers();

        gameObject.SetActive(true);

        SetListeners(onSpinClick, onSpinCancel, onPlayerWin);

        ShowPreloader();
        ResetGame();

        SetFields(false);
        // Exit, info and spin controls appear after the wheel's pre-spin duration, whether or not
        // the prize fetch has finished or failed.
        Invoke("ShowFields", _SpinWheel.GetPreSpinDuration());
    }

    // HIDE VIEW
    public void Hide()
    {
        gameObject.SetActive(false);

        SetFields(false);
        _SpinWheel.Hide();
    }

    // SET LISTENERS
    private void SetListeners(UnityAction<int> onSpinClick, UnityAction onSpinCancel, UnityAction onPlayerWin)
    {
        _onPlayerWin.RemoveAllListeners();
        _onPlayerWin.AddListener(onPlayerWin);

        _onSpinClick.RemoveAllListeners();
        _onSpinClick.AddListener(onSpinClick);

        _onSpinCancel.RemoveAllListeners();
        _onSpinCancel.AddListener(onSpinCancel);
    }

    // SHOW PRELOADER
    private void ShowPreloader()
    {
        _Preloader.SetActive(true);
    }

    // HIDE PRELOADER
    private void HidePreloader()
    {
        _Preloader.SetActive(false);
    }

    // RESET GAME
    private void ResetGame()
    {
        _multiplierIndex = 0;

        // Only the first successful fetch builds the prizes; after that the cached labels are
        // shown without another request.
        if (_isInitialized == false)
            _tongitsWarsApi.GetSpinWin(
            delegate (TongitsWarsApiManager.SpinWinData spinWin) {
                TraceLog("SPIN WIN DATA: " + spinWin.GameInfo);

                // GameInfo is a colon-separated list of prize IDs, e.g. "3:7:12" gives three
                // lookups and three slot labels in that order; a non-numeric entry makes
                // Convert.ToInt32 throw.
                string[] game_prizes = StringUtils.StrToArray(spinWin.GameInfo, ":");
                List<string> prize_list = new List<string>();

                foreach (string game_prize in game_prizes)
                {
                    GamePrize game_data = _gameDataManager.GamePrizes.GetData(Convert.ToInt32(game_prize));
                    // Currency prizes show their plain amount; otherwise the unit bonus is shown
                    // in short-hand form.
                    prize_list.Add(game_data.BonusCurrency > 0 ? game_data.BonusCurrency.ToString() : StringUtils.ShortHandValue(game_data.BonusUnits, true, true));
                }

                _prizes = prize_list.ToArray();
                _showAltAds = spinWin.ShowAlt;

                _isInitialized = true;

                _SpinWheel.Show(_prizes);
                HidePreloader();
            },
            delegate (string error) {
                // On failure the wheel is not shown and _prizes keeps its previous value.
                TraceError("SPIN WIN ERROR: " + error);
                HidePreloader();
            },
            _userDataManager.GetUserProfile().ConnectionType,
            _userDataManager.IsUserVIP());
        else
        {
            _SpinWheel.Show(_prizes);
            HidePreloader();
        }
    }

    // SHOW FIELDS
    private void ShowFields()
    {
        SetFields(true);
    }

    // SET FIELDS
    private void SetFields(bool show)
    {
        _ExitButton.SetActive(show);
        _Info.SetActive(show);
        SetSpinButton(show);
    }

    // SET SPIN BUTTON
    private void SetSpinButton(bool show)
    {
        _SpinButton.SetActive(show);
    }

    public void OnSpinClick()
    {
        // The alt-ads flag is converted to an int before it reaches the listener.
        _onSpinClick.Invoke(NumberUtils.BoolToInt(_showAltAds));
    }

    public void StartSpin()
    {
        // Controls stay hidden while the request is pending; every reply path hides the preloader
        // again.
        SetFields(false);
        ShowPreloader();

        _tongitsWarsApi.PlaySpinWin(
            delegate (TongitsWarsApiManager.SpinWinData spinWin) {
                // Any result other than 200 is reported as the spin limit being reached, and the
                // controls come back so the player can leave.
                if (spinWin.Result == 200)
                {
                    _showAltAds = spinWin.ShowAlt;
                    _multiplierIndex = spinWin.GameRes;
                    // OnSpinComplete runs when the wheel stops at this index.
                    _SpinWheel.StartSpin(_multiplierIndex, OnSpinComplete);
                }
                else
                {
                    ShowFields();
                    _notificationManager.ShowError(NotificationManager.ErrorCodes.SPIN_WIN_MAX_REACHED, true);
                }
                HidePreloader();
            },
            delegate (string error) {
                TraceError("SPIN WIN ERROR: " + error);
                ShowFields();
                HidePreloader();
                _notificationManager.ShowError(NotificationManager.ErrorCodes.SPIN_WIN_ERROR, true);
            },
            _userDataManager.GetUserProfile().ConnectionType,
            _userDataManager.IsUserVIP());
    }

    public void NextSpin()
    {
        // Brings the controls back and returns the wheel to its pre-spin state for another round.
        ShowFields();
        _SpinWheel.ResetSpin();
    }

    private void OnSpinComplete()
    {
        _soundClipManager.PlaySound("CHEST_GOOD_PICK");
        _soundClipManager.PlaySound("APPLAUSE1");
        _soundClipManager.PlaySound("APPLAUSE2");

        // The two-second pause lets the sounds play before the win listener runs.
        Invoke("SendResults", 2.0f);
    }

    private void SendResults()
    {
        _onPlayerWin.Invoke();
    }

    public void OnCancelSpin()
    {
        // The listener runs before the screen is hidden.
        _onSpinCancel.Invoke();
        Hide();
    }
}
