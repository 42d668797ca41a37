/*
 * Shows the three-seat waiting screen before a battle. Show fills each seat's avatar, chip count
 * and status text from the caller's values. It then compares the new seated count with the count
 * kept from the previous call to pick a sit-in or sit-out sound, and restarts two
 * self-rescheduling coroutines: a one-second countdown and a rotating tip. Hide stops both
 * coroutines and deactivates the object, and can also clear the remembered seat count.
 * SetFullSeats presets that remembered count to three, which changes which sound the next Show
 * plays.
 */
using UnityEngine;
using UnityEngine.UI;
using JalraNix;
using JalraNix.Utilities;
using System.Collections;
using TMPro;

public class BattleWait : MonoActorBase {
  [SerializeField] private GameObject _TitleGlow;
  [SerializeField] private PlayerAvatar _P1Avatar;
  [SerializeField] private PlayerAvatar _P2Avatar;
  [SerializeField] private PlayerAvatar _P3Avatar;
  [SerializeField] private TextMeshProUGUI _P1Chips;
  [SerializeField] private TextMeshProUGUI _P2Chips;
  [SerializeField] private TextMeshProUGUI _P3Chips;
  [SerializeField] private TextMeshProUGUI _P1Status;
  [SerializeField] private TextMeshProUGUI _P2Status;
  [SerializeField] private TextMeshProUGUI _P3Status;
  [SerializeField] private TextMeshProUGUI _BattleTimer;
  [SerializeField] private TextMeshProUGUI _BattleMessage;
  [SerializeField] private TextMeshProUGUI _BattleTip;
  [SerializeField] private float _BattleTipInterval = 4.0f;
  [SerializeField] private GameObject _P2SpinWheel;
  [SerializeField] private GameObject _P2WatchVideo;
  [SerializeField] private GameObject _P3SpinWheel;
  [SerializeField] private GameObject _P3WatchVideo;
  [SerializeField] private string[] _BattleTips;
  /// <summary>
  /// Seated count from the previous Show, which the next Show compares against to choose a sound;
  /// only Hide(true) resets it to zero, and SetFullSeats sets it to three.
  /// </summary>
  private int _totalSeated;
  private int _battleTimer;
  private bool _showTimer;
  /// <summary>
  /// Handle of the newest countdown tick; each tick starts its successor and stores it here, so
  /// stopping this one handle ends the whole chain.
  /// </summary>
  private Coroutine _coTimer;

  // External manager references.
  SpriteLibrary _spriteLibrary;
  SoundClipManager _soundClipManager;

  #region INITIALIZATION
  /// <summary>
  /// Called at the start of each Show, so the singletons are linked before any use below.
  /// </summary>
  private void LinkExternalManagers() {
    if (_spriteLibrary == null) _spriteLibrary = SpriteLibrary.Instance;
    if (_soundClipManager == null) _soundClipManager = SoundClipManager.Instance;
  }
  #endregion

  #region PUBLIC METHODS
  public void Show(
    string p1FbId,
    string p2FbId,
    string p3FbId,

    string p1Name,
    string p2Name,
    string p3Name,

    long p1Chips,
    long p2Chips,
    long p3Chips,

    string p1Status,
    string p2Status,
    string p3Status,

    string p1CountryFlag,
    string p2CountryFlag,
    string p3CountryFlag,

    Sprite chipIcon,

    bool showP2WatchVideo,
    bool showP3WatchVideo,

    bool showP2SpinWheel,
    bool showP3SpinWheel,

    int battleTimer,
    string battleMessage,
    bool overrideTimer = false
  ) {
    int seatCount = 0;

    LinkExternalManagers();

    gameObject.SetActive(true);

    _battleTimer = battleTimer;
    _BattleMessage.text = battleMessage != string.Empty ? battleMessage : "Waiting for players";
    _BattleTimer.text = _battleTimer.ToString();

    // Reset all avatar containers.
    _P1Avatar.Reset();
    _P2Avatar.Reset();
    _P3Avatar.Reset();

    // Deactivate watch ads and spin wheel buttons.
    _P2SpinWheel.SetActive(false);
    _P2WatchVideo.SetActive(false);
    _P3SpinWheel.SetActive(false);
    _P3WatchVideo.SetActive(false);

    // Set the default chip icon.
    _P1Avatar.SetChipIcon(chipIcon);
    _P2Avatar.SetChipIcon(chipIcon);
    _P3Avatar.SetChipIcon(chipIcon);

    // Seat only players with "SEATED" or "OFFLINE" status.
    switch (p1Status.ToUpper()) {
      case "SEATED": {
        _P1Avatar.SetPlayer(
          _spriteLibrary.GetSpriteByKey("DEFAULT"),
          p1Name,
          p1FbId,
          _spriteLibrary.GetSpriteByKey(p1CountryFlag)
        );
        seatCount++;
        break;
      }
      case "OFFLINE": {
        _P1Avatar.SetPlayer(
          _spriteLibrary.GetSpriteByKey("DEFAULT"),
          p1Name,
          p1FbId,
          _spriteLibrary.GetSpriteByKey(p1CountryFlag)
        );
        break;
      }
    }

    switch (p2Status.ToUpper()) {
      case "SEATED": {
        _P2Avatar.SetPlayer(
          _spriteLibrary.GetSpriteByKey("DEFAULT"),
          p2Name,
          p2FbId,
          _spriteLibrary.GetSpriteByKey(p2CountryFlag)
        );

        // These buttons appear only for a seated player and only when the caller's flags ask for
        // them; seat one has no such buttons.
        _P2SpinWheel.SetActive(showP2SpinWheel);
        _P2WatchVideo.SetActive(showP2WatchVideo);

        seatCount++;
        break;
      }
      case "OFFLINE": {
        _P2Avatar.SetPlayer(
          _spriteLibrary.GetSpriteByKey("DEFAULT"),
          p2Name,
          p2FbId,
          _spriteLibrary.GetSpriteByKey(p2CountryFlag)
        );
        break;
      }
    }

    switch (p3Status.ToUpper()) {
      case "SEATED": {
        _P3Avatar.SetPlayer(
          _spriteLibrary.GetSpriteByKey("DEFAULT"),
          p3Name,
          p3FbId,
          _spriteLibrary.GetSpriteByKey(p3CountryFlag)
        );

        _P3SpinWheel.SetActive(showP3SpinWheel);
        _P3WatchVideo.SetActive(showP3WatchVideo);

        seatCount++;
        break;
      }
      case "OFFLINE": {
        _P3Avatar.SetPlayer(
          _spriteLibrary.GetSpriteByKey("DEFAULT"),
          p3Name,
          p3FbId,
          _spriteLibrary.GetSpriteByKey(p3CountryFlag)
        );
        break;
      }
    }

    // N0 adds group separators and drops decimals, so 1234567 becomes 1,234,567 under an English
    // culture.
    _P1Chips.text = p1Chips.ToString("N0");
    _P2Chips.text = p2Chips.ToString("N0");
    _P3Chips.text = p3Chips.ToString("N0");

    _P1Status.text = p1Status;
    _P2Status.text = p2Status;
    _P3Status.text = p3Status;

    // Check if players has been increased or decreased.
    if (seatCount >= _totalSeated) {
      if (seatCount == 3) {
      } else {
        _soundClipManager.PlaySound("TABLE_SIT_IN");
      }
    } else if (seatCount < _totalSeated) {
      _soundClipManager.PlaySound("TABLE_SIT_OUT");
    }

    // Show title glow if there are 3 players, but overrideTimer will deactivate it.
    _TitleGlow.SetActive(seatCount == 3 && !overrideTimer ? true : false);

    _totalSeated = seatCount;

    _showTimer = true;
    // Stopping the old chain before starting a new one keeps a single countdown running, however
    // often Show is called.
    if (_coTimer != null) StopCoroutine(_coTimer);
    _coTimer = StartCoroutine(CoBattleTimerCountdown());

    // The tip coroutine is started and stopped by name, because StopCoroutine with a name only
    // stops coroutines that were started with that same name.
    StopCoroutine("ShowBattleTips");
    StartCoroutine("ShowBattleTips");
  }

  public void Hide(bool resetSeats = false) {
    _showTimer = false;
    if (resetSeats) _totalSeated = 0;
    if (_coTimer != null) StopCoroutine(_coTimer);
    StopCoroutine("ShowBattleTips");
    gameObject.SetActive(false);
  }

  public void SetFullSeats() {
    _totalSeated = 3;
  }
  #endregion

  #region COROUTINES
  /// <summary>
  /// Trace from 3: shows 3, 2 and 1 a second apart, then shows blank while the value goes to 0 and
  /// then -1. On the following tick it resets the value to 0 and ends without starting another
  /// tick. Clearing _showTimer also ends the chain after the current tick.
  /// </summary>
  private IEnumerator CoBattleTimerCountdown() {
    _BattleTimer.text = _battleTimer > 0 ? _battleTimer.ToString() : string.Empty;

    yield return new WaitForSeconds(1);

    if (_battleTimer < 0) {
      _battleTimer = 0;
      _BattleTimer.text = string.Empty;
    } else {
      _battleTimer--;
      if (_showTimer) _coTimer = StartCoroutine(CoBattleTimerCountdown());
    }
  }

  /// <summary>
  /// Shows a random tip from the serialized list, waits _BattleTipInterval seconds and restarts
  /// itself by name, so it loops until Show or Hide stops it by name.
  /// </summary>
  private IEnumerator ShowBattleTips() {
    _BattleTip.text = _BattleTips.GetRandomElement();
    yield return new WaitForSeconds(_BattleTipInterval);
    StartCoroutine("ShowBattleTips");
  }
  #endregion
}
