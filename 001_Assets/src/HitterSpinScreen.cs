/*
 * Runs the bonus spin screen. Show stores the two multiplier tables, the winning index, the base
 * chips and the VIP state, binds the caller's seven callbacks to internal events, and reveals the
 * controls after the normal wheel's pre-spin delay. Button handlers only raise the caller's
 * events. The Start methods spin one wheel to the stored index and record which kind of spin is
 * running. When the wheel stops, the chip display animates to the multiplied total, and
 * OnUpdateChipsComplete raises the matching done event after a short pause.
 */
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using TMPro;

public class HitterSpinScreen : MonoActorBase {
  public enum SpinTypes {
    NORMAL = 1,
    FREE = 2,
    SPECIAL = 3
  }

  [SerializeField] private SpinWheel _NormalSpinWheel;
  [SerializeField] private SpinWheel _SpecialSpinWheel;
  [SerializeField] private GameObject _ExitButton;
  [SerializeField] private GameObject _Selectors;
  [SerializeField] private GameObject _FreeSpinInfo;
  [SerializeField] private GameObject _Info;

  [SerializeField] private GameObject _NormalSpinButton;
  [SerializeField] private GameObject _FreeSpinButton;
  [SerializeField] private TimeRemaining _FreeSpinTimer;
  [SerializeField] private GameObject _FreeSpinVipOnly;
  [SerializeField] private AnimatedTextPro _ChipsWonTweener;
  [SerializeField] private TextMeshProUGUI _NormalPrice;
  [SerializeField] private TextMeshProUGUI _SpecialPrice;
  [SerializeField] private TextMeshProUGUI _NormalLabel;
  [SerializeField] private TextMeshProUGUI _SpecialLabel;
	
  UnityEvent _onNormalSpin;
  UnityEvent _onFreeSpin;
  UnityEvent _onSpecialSpin;

  UnityEvent _onNormalSpinDone;
  UnityEvent _onFreeSpinDone;
  UnityEvent _onSpecialSpinDone;

  UnityEvent _onHitterSpinCancel;
  /// <summary>
  /// Multiplier tables for the two wheels; OnSpinComplete reads the table that matches the spin
  /// kind at _multiplierIndex, so that index must fall inside the table used.
  /// </summary>
  private byte[] _normalMultipliers;
  private byte[] _specialMultipliers;
  /// <summary>
  /// Winning slot fixed before the spin; the wheel animation and the payout both use it.
  /// </summary>
  private int _multiplierIndex;
  private int _chipsWon;
  private long _remainingSecs;
  private bool _isVIP;
  /// <summary>
  /// Set by the Start methods and read when the spin ends, to choose the multiplier table and which
  /// done event to raise; a free spin leaves _isSpecialSpin false and so pays from the normal
  /// table.
  /// </summary>
  private bool _isFreeSpin;
  private bool _isSpecialSpin;

  // External manager references.
  NotificationManager _notificationManager;
  SoundClipManager _soundClipManager;

  #region INITIALIZATION
  private void LinkExternalManagers() {
    if (_notificationManager == null) _notificationManager = NotificationManager.Instance;
    if (_soundClipManager == null) _soundClipManager = SoundClipManager.Instance;
  }
  #endregion

  #region PUBLIC METHODS
  public void Show(
    byte[] normalMultipliers,
    byte[] specialMultipliers,
    int multiplierIndex,
    int chipsWon,
    bool isVIP,
    long remainingSecs,
    int normalPrice,
    int specialPrice,
    string normalLabel,
    string specialLabel,
    UnityAction onNormalSpin,
    UnityAction onNormalSpinDone,
    UnityAction onFreeSpin,
    UnityAction onFreeSpinDone,
    UnityAction onSpecialSpin,
    UnityAction onSpecialSpinDone,
    UnityAction onHitterSpinCancel
  ) {
    LinkExternalManagers();

    gameObject.SetActive(true);

    _normalMultipliers = normalMultipliers;
    _specialMultipliers = specialMultipliers;
    _multiplierIndex = multiplierIndex;
    _chipsWon = chipsWon;
    _remainingSecs = remainingSecs;
    _isVIP = isVIP;

    SetListeners(
      onNormalSpin,
      onNormalSpinDone,
      onFreeSpin,
      onFreeSpinDone,
      onSpecialSpin,
      onSpecialSpinDone,
      onHitterSpinCancel
    );

    // Equal start and end values put the base chip amount on screen without animating a change.
    _ChipsWonTweener.UpdateValue(_chipsWon, _chipsWon, false);

    _NormalPrice.text = normalPrice.ToString("N0");
    _SpecialPrice.text = specialPrice.ToString("N0");
    _NormalLabel.text = normalLabel;
    _SpecialLabel.text = specialLabel;

    _NormalSpinWheel.Show(_normalMultipliers);
    _SpecialSpinWheel.Show(_specialMultipliers);

    // Controls stay hidden while the wheels run their pre-spin animation; the delayed ShowFields
    // call brings them back, timed by the normal wheel only.
    SetFields(false);

    Invoke("ShowFields", _NormalSpinWheel.GetPreSpinDuration());
  }

  public void Hide() {
    gameObject.SetActive(false);
    SetFields(false);
    _NormalSpinWheel.Hide();
    _SpecialSpinWheel.Hide();
  }

  private void SetListeners(
    UnityAction onNormalSpin,
    UnityAction onNormalSpinDone,
    UnityAction onFreeSpin,
    UnityAction onFreeSpinDone,
    UnityAction onSpecialSpin,
    UnityAction onSpecialSpinDone,
    UnityAction onHitterSpinCancel
  ) {
    // All seven events are created together on the first Show, and later calls replace the
    // listeners, so a callback from an earlier Show does not fire again. The button handlers need
    // a prior Show, because these events exist only after it.
    if (_onNormalSpin == null) {
      _onNormalSpin = new UnityEvent();
      _onNormalSpinDone = new UnityEvent();
      _onFreeSpin = new UnityEvent();
      _onFreeSpinDone = new UnityEvent();
      _onSpecialSpin = new UnityEvent();
      _onSpecialSpinDone = new UnityEvent();
      _onHitterSpinCancel = new UnityEvent();
    }

    _onNormalSpin.RemoveAllListeners();
    _onNormalSpin.AddListener(onNormalSpin);

    _onNormalSpinDone.RemoveAllListeners();
    _onNormalSpinDone.AddListener(onNormalSpinDone);

    _onFreeSpin.RemoveAllListeners();
    _onFreeSpin.AddListener(onFreeSpin);

    _onFreeSpinDone.RemoveAllListeners();
    _onFreeSpinDone.AddListener(onFreeSpinDone);

    _onSpecialSpin.RemoveAllListeners();
    _onSpecialSpin.AddListener(onSpecialSpin);

    _onSpecialSpinDone.RemoveAllListeners();
    _onSpecialSpinDone.AddListener(onSpecialSpinDone);

    _onHitterSpinCancel.RemoveAllListeners();
    _onHitterSpinCancel.AddListener(onHitterSpinCancel);
  }

  private void ShowFields() {
    SetFields(true);
    SetFreeSpin();
  }

  private void SetFields(bool show) {
    _ExitButton.SetActive(show);
    _Selectors.SetActive(show);
    _Info.SetActive(show);
    _FreeSpinInfo.SetActive(show);
  }

  /// <summary>
  /// A VIP with a ready timer gets the free spin button in place of the normal one, and the free
  /// spin info is hidden. A VIP with time left gets the normal button. A non-VIP gets the normal
  /// button, the VIP-only notice, and a stopped timer.
  /// </summary>
  private void SetFreeSpin() {
    if (_isVIP) {
      _FreeSpinVipOnly.SetActive(false);
      _FreeSpinTimer.SetTimer(_remainingSecs);
      SetNormalSpinButton(!_FreeSpinTimer.IsReady());
      if (_FreeSpinTimer.IsReady()) _FreeSpinInfo.SetActive(false);
    } else {
      _FreeSpinVipOnly.SetActive(true);
      _FreeSpinTimer.StopTimer();
      SetNormalSpinButton(true);
    }
  }

  /// <summary>
  /// When the timer runs out for a VIP, the free spin button replaces the normal one; non-VIP
  /// players see no change.
  /// </summary>
  public void OnFreeSpinTimerComplete() {
    if (_isVIP) {
      SetNormalSpinButton(false);
      _FreeSpinInfo.SetActive(false);
    }
  }

  /// <summary>
  /// The two buttons are mutually exclusive: after each call exactly one of them is active.
  /// </summary>
  private void SetNormalSpinButton(bool show) {
    _NormalSpinButton.SetActive(show);
    _FreeSpinButton.SetActive(!show);
  }
  #endregion

  #region PUBLIC BUTTONS
  public void OnNormalSpinClick() {
    _onNormalSpin.Invoke();
  }

  /// <summary>
  /// Explains why a free spin is unavailable: a non-VIP gets the VIP-only error, and a VIP whose
  /// timer is not ready gets the not-ready error with the remaining time text. A ready VIP gets no
  /// message.
  /// </summary>
  public void OnFreeSpinInfoClick() {
    if (!_isVIP) {
      _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.FREESPIN_VIP_ONLY, true);
    } else if (!_FreeSpinTimer.IsReady()) {
      _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.FREESPIN_NOT_READY, true, _FreeSpinTimer.GetTimerText());
    }
  }

  public void OnFreeSpinClick() {
    _onFreeSpin.Invoke();
  }

  public void OnSpecialSpinClick() {
    _onSpecialSpin.Invoke();
  }

  /// <summary>
  /// Hides the controls, spins the normal wheel to the stored index and hides the special wheel;
  /// StartFreeSpin does the same and differs only in the flags it sets.
  /// </summary>
  public void StartNormalSpin() {
    SetFields(false);
    _NormalSpinWheel.StartSpin(_multiplierIndex, OnSpinComplete);
    _SpecialSpinWheel.Hide();

    _isFreeSpin = false;
    _isSpecialSpin = false;
  }

  public void StartFreeSpin() {
    SetFields(false);
    _NormalSpinWheel.StartSpin(_multiplierIndex, OnSpinComplete);
    _SpecialSpinWheel.Hide();

    _isFreeSpin = true;
    _isSpecialSpin = false;
  }

  /// <summary>
  /// Spins the special wheel instead and hides the normal one; the special flag makes the payout
  /// read the special table.
  /// </summary>
  public void StartSpecialSpin() {
    SetFields(false);
    _SpecialSpinWheel.StartSpin(_multiplierIndex, OnSpinComplete);
    _NormalSpinWheel.Hide();

    _isFreeSpin = false;
    _isSpecialSpin = true;
  }

  /// <summary>
  /// Payout is base chips times the slot's multiplier: 500 chips at multiplier 3 animates from 500
  /// to 1500. The animation always starts from the base amount.
  /// </summary>
  private void OnSpinComplete() {
    byte multiplier = _isSpecialSpin ? _specialMultipliers[_multiplierIndex] : _normalMultipliers[_multiplierIndex];
    _ChipsWonTweener.UpdateValue(_chipsWon, _chipsWon * multiplier);

    _soundClipManager.PlaySound("CHEST_GOOD_PICK");
    _soundClipManager.PlaySound("APPLAUSE1");
    _soundClipManager.PlaySound("APPLAUSE2");
  }

  private void OnNormalSpinComplete() {
    _onNormalSpinDone.Invoke();
  }

  private void OnFreeSpinComplete() {
    _onFreeSpinDone.Invoke();
  }

  private void OnSpecialSpinComplete() {
    _onSpecialSpinDone.Invoke();
  }

  /// <summary>
  /// The free flag is checked before the special flag, and neither set means a normal spin. After a
  /// 1.5 second pause the matching done event fires through the private handlers, which are invoked
  /// by name.
  /// </summary>
  public void OnUpdateChipsComplete() {
    float delay = 1.5f;

    if (_isFreeSpin) {
      Invoke("OnFreeSpinComplete", delay);
    } else if (_isSpecialSpin) {
      Invoke("OnSpecialSpinComplete", delay);
    } else {
      Invoke("OnNormalSpinComplete", delay);
    }
  }

  /// <summary>
  /// The cancel callback runs before Hide, so it sees the screen still active.
  /// </summary>
  public void OnCancelHitterSpin() {
    _onHitterSpinCancel.Invoke();
    Hide();
  }
  #endregion
}
