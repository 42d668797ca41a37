/*
 * Shows the waiting screen for a private game with buddies. Show caches the three account ids and
 * the game settings for a later invite, fills each seat from its status and counts the seats still
 * open for invites. From those counts it decides whether the invite panel and a sit-in or sit-out
 * sound apply. OnInviteClick passes the cached settings and ids to the chat manager, so it depends
 * on an earlier Show. UpdateOnlineBuddies refreshes the online buddy count and runs at the end of
 * every Show, while Hide deactivates the object and can clear the remembered seat count.
 */
using UnityEngine;
using UnityEngine.UI;
using JalraNix;
using JalraNix.Utilities;
using System.Collections;
using TMPro;

public class FriendsWait : MonoActorBase {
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
  [SerializeField] private GameObject _P2SpinWheel;
  [SerializeField] private GameObject _P2WatchVideo;
  [SerializeField] private GameObject _P3SpinWheel;
  [SerializeField] private GameObject _P3WatchVideo;
  [SerializeField] private TextMeshProUGUI _BattleTimer;
  [SerializeField] private TextMeshProUGUI _BattleMessage;
  [SerializeField] private TextMeshProUGUI _OnlineBuddies;
  [SerializeField] private GameObject _InvitePanel;
  /// <summary>
  /// Seated count from the previous Show, which the next Show compares against; RESERVED seats
  /// count as seated here.
  /// </summary>
  private int _totalSeated;
  private int _battleTimer;
  private bool _showTimer;
  private Coroutine _coTimer;
  /// <summary>
  /// Cached by Show so that OnInviteClick can hand the same settings on later.
  /// </summary>
  private GameSettings _gameSettings;
  private bool _isGameCreator;
  /// <summary>
  /// Account ids for the three seats, cached by Show and passed unchanged to the invite call.
  /// </summary>
  private string _p1AcctId;
  private string _p2AcctId;
  private string _p3AcctId;

  // External manager references.
  SpriteLibrary _spriteLibrary;
  SoundClipManager _soundClipManager;
  ChatManager _chatManager;
  UserDataManager _userDataManager;

  #region INITIALIZATION
  /// <summary>
  /// Runs on each Show; the invite and buddy-count methods use these references, so they rely on an
  /// earlier Show having linked them.
  /// </summary>
  private void LinkExternalManagers() {
    if (_spriteLibrary == null) _spriteLibrary = SpriteLibrary.Instance;
    if (_soundClipManager == null) _soundClipManager = SoundClipManager.Instance;
    if (_chatManager == null) _chatManager = ChatManager.Instance;
    if (_userDataManager == null) _userDataManager = UserDataManager.Instance;
  }
  #endregion

  #region PUBLIC METHODS
  public void Show(
    string p1AcctId,
    string p2AcctId,
    string p3AcctId,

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

    bool showP2WatchVideo,
    bool showP3WatchVideo,

    bool showP2SpinWheel,
    bool showP3SpinWheel,

    int battleTimer,
    string battleMessage,

    GameSettings gameSettings,
    bool isGameCreator,
    bool overrideTimer = false
  ) {
    int seatCount = 0;
    int invitePlayerCount = 0;
    _gameSettings = gameSettings;
    _isGameCreator = isGameCreator;
    _p1AcctId = p1AcctId;
    _p2AcctId = p2AcctId;
    _p3AcctId = p3AcctId;

    LinkExternalManagers();

    gameObject.SetActive(true);

    _battleTimer = battleTimer;
    // Only an exactly empty message falls back to the buddies prompt.
    _BattleMessage.text = battleMessage != string.Empty ? battleMessage : "Waiting for Buddies";

    // Reset all avatar containers.
    _P1Avatar.Reset();
    _P2Avatar.Reset();
    _P3Avatar.Reset();

    // Deactivate watch ads and spin wheel buttons.
    _P2SpinWheel.SetActive(false);
    _P2WatchVideo.SetActive(false);
    _P3SpinWheel.SetActive(false);
    _P3WatchVideo.SetActive(false);

    // Seat only players with "SEATED", "RESERVED" or "OFFLINE" status.
    switch (p1Status.ToUpper()) {
      case "SEATED":
      case "RESERVED": {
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
      case "NOT SEATED": {
        invitePlayerCount++;
        break;
      }
    }

    switch (p2Status.ToUpper()) {
      case "SEATED":
      case "RESERVED": {
        _P2Avatar.SetPlayer(
          _spriteLibrary.GetSpriteByKey("DEFAULT"),
          p2Name,
          p2FbId,
          _spriteLibrary.GetSpriteByKey(p2CountryFlag)
        );
        seatCount++;
        // A reserved seat is drawn like a seated one but never shows the spin-wheel or watch-video
        // buttons.
        if (p2Status.ToUpper() == "SEATED") {
          _P2SpinWheel.SetActive(showP2SpinWheel);
          _P2WatchVideo.SetActive(showP2WatchVideo);
        }
        break;
      }
      case "OFFLINE" : {
        _P2Avatar.SetPlayer(
          _spriteLibrary.GetSpriteByKey("DEFAULT"),
          p2Name,
          p2FbId,
          _spriteLibrary.GetSpriteByKey(p2CountryFlag)
        );
        break;
      }
      case "NOT SEATED": {
        invitePlayerCount++;
        break;
      }
    }

    switch (p3Status.ToUpper()) {
      case "SEATED":
      case "RESERVED": {
        _P3Avatar.SetPlayer(
          _spriteLibrary.GetSpriteByKey("DEFAULT"),
          p3Name,
          p3FbId,
          _spriteLibrary.GetSpriteByKey(p3CountryFlag)
        );
        seatCount++;
        if (p3Status.ToUpper() == "SEATED") {
          _P3SpinWheel.SetActive(showP3SpinWheel);
          _P3WatchVideo.SetActive(showP3WatchVideo);
        }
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
      case "NOT SEATED": {
        invitePlayerCount++;
        break;
      }
    }

    // N0 adds group separators and drops decimals, so 25000 becomes 25,000 under an English
    // culture.
    _P1Chips.text = p1Chips.ToString("N0");
    _P2Chips.text = p2Chips.ToString("N0");
    _P3Chips.text = p3Chips.ToString("N0");

    _P1Status.text = p1Status;
    _P2Status.text = p2Status;
    _P3Status.text = p3Status;

    // Show invite button only to the game creator, unless all three seats are not seated.
    _InvitePanel.SetActive((invitePlayerCount == 3 ||!_isGameCreator) ? false : true);

    // With overrideTimer set no sound plays, yet the count is still stored below, so the next call
    // compares against it.
    if (!overrideTimer) {
      // Check if players has been increased or decreased.
      if (seatCount >= _totalSeated) {
        if (seatCount == 3) {
        } else if (seatCount > _totalSeated) {
          _soundClipManager.PlaySound("TABLE_SIT_IN");
        }
      } else if (seatCount < _totalSeated) {
        _soundClipManager.PlaySound("TABLE_SIT_OUT");
      }
    }

    // Show title glow if there are 3 players, but overrideTimer will deactivate it.
    _TitleGlow.SetActive(seatCount == 3 && !overrideTimer ? true : false);

    // Stored after the sound check so that the comparison above always sees the previous call's
    // count.
    _totalSeated = seatCount;

    UpdateOnlineBuddies();
  }

  public void Hide(bool resetSeats = false) {
    _showTimer = false;
    // Without resetSeats the count survives hiding, so the next Show compares against the seats
    // seen before Hide.
    if (resetSeats) _totalSeated = 0;
    if (_coTimer != null) StopCoroutine(_coTimer);
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Presetting three makes the next Show play the sit-out sound if fewer than three are seated,
  /// and stay silent if all three are.
  /// </summary>
  public void SetFullSeats() {
    _totalSeated = 3;
  }

  public void OnInviteClick() {
    _chatManager.ShowInviteToPlay(_gameSettings, _p1AcctId, _p2AcctId, _p3AcctId);
  }

  public void UpdateOnlineBuddies() {
    // Shows the total reported by the user data manager with N0 grouping.
    _OnlineBuddies.text = _userDataManager.GetTotalOnlineBuddies().ToString("N0");
  }
  #endregion

  #region COROUTINES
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
  #endregion
}
