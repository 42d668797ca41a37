/*
 * Shows a read-only summary of a game's settings. Show looks up the bet item by the settings' bet
 * units id to get its icon and name, then turns each setting into a fixed label. OnInfoClick maps
 * a button's key string to an info code for the notification manager, which Show links, so Show
 * must run before any info button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using JalraNix;
using TMPro;

public class GameSettingsScreen : MonoActorBase {
  [SerializeField] private Image _BetIcon;
  [SerializeField] private TextMeshProUGUI _BetAmount;
  [SerializeField] private TextMeshProUGUI _DeckType;
  [SerializeField] private TextMeshProUGUI _FightMode;
  [SerializeField] private TextMeshProUGUI _ChallengeMode;
  [SerializeField] private TextMeshProUGUI _BonusCards;
  [SerializeField] private TextMeshProUGUI _IncludeDroppedMelds;
  [SerializeField] private TextMeshProUGUI _SapawMode;

  // External manager references.
  SpriteLibrary _spriteLibrary;
  GameDataManager _gameDataManager;
  NotificationManager _notificationManager;

  #region INITIALIZATION
  private void LinkExternalManagers() {
    if (_spriteLibrary == null) _spriteLibrary = SpriteLibrary.Instance;
    if (_gameDataManager == null) _gameDataManager = GameDataManager.Instance;
    if (_notificationManager == null) _notificationManager = NotificationManager.Instance;
  }
  #endregion

  #region PUBLIC METHODS
  public void Hide() {
    gameObject.SetActive(false);
  }

  public void Show(GameSettings gameSettings) {
    LinkExternalManagers();

    gameObject.SetActive(true);

    // GetData is keyed by BetUnitsId; the item's Thumbnail serves as the sprite key and its
    // ItemName becomes the bet label.
    GameItem gameItem = _gameDataManager.GameItems.GetData(gameSettings.BetUnitsId);

    _BetIcon.sprite = _spriteLibrary.GetSpriteByKey(gameItem.Thumbnail);
    _BetAmount.text = gameItem.ItemName;

    // Each label checks the named values and lets everything else fall to the last branch, so any
    // deck type other than STANDARD reads as the jokers deck.
    _DeckType.text =
      gameSettings.DeckType == GameSettings.DeckTypes.STANDARD
      ? "Standard Deck (52 cards)"
      : "Jokers Deck (54-card)"
    ;

    _FightMode.text =
      gameSettings.FightMode == GameSettings.FightModes.ONE_DOWN
      ? "1 Dropped Meld"
      : "2 Dropped Melds"
    ;

    // Checks SECRETS, then NDNC, and shows every other mode as open challenge; the bonus card
    // label below follows the same pattern with ACES, KINGS and then None.
    _ChallengeMode.text =
      gameSettings.ChallengeMode == GameSettings.ChallengeModes.SECRETS
      ? "Secret Melds can Challenge"
      : gameSettings.ChallengeMode == GameSettings.ChallengeModes.NDNC
      ? "No Drop, No Challenge"
      : "Anyone can Challenge"
    ;

    _BonusCards.text =
      gameSettings.BonusCard == GameSettings.BonusCards.ACES
      ? "Aces"
      : gameSettings.BonusCard == GameSettings.BonusCards.KINGS
      ? "Kings"
      : "None"
    ;

    // Only two outcomes here: a true flag reads as include, false as exclude; the sapaw label
    // below works the same way.
    _IncludeDroppedMelds.text =
      gameSettings.PayDroppedBonusCards
      ? "Include Dropped Melds"
      : "Exclude Dropped Melds"
    ;

    _SapawMode.text =
      gameSettings.SapawMandatory
      ? "Sapaw is Mandatory"
      : "Sapaw is Optional"
    ;
  }
  #endregion

  #region PUBLIC BUTTONS
  /// <summary>
  /// Keys arrive as strings from the caller and must match exactly, case included; an unmatched key
  /// shows no info and is only written to the trace log with its text.
  /// </summary>
  public void OnInfoClick(string infoKey) {
    switch (infoKey) {
      case "DECK_TYPE": {
        _notificationManager.ShowInfo(NotificationManager.InfoCodes.DECK_TYPE);
        break;
      }
      case "FIGHT_MODE": {
        _notificationManager.ShowInfo(NotificationManager.InfoCodes.FIGHT_MODE);
        break;
      }
      case "CHALLENGE_MODE": {
        _notificationManager.ShowInfo(NotificationManager.InfoCodes.CHALLENGE_MODE);
        break;
      }
      case "BONUS_CARDS": {
        _notificationManager.ShowInfo(NotificationManager.InfoCodes.BONUS_CARDS);
        break;
      }
      case "SAPAW_MODE": {
        _notificationManager.ShowInfo(NotificationManager.InfoCodes.SAPAW_MODE);
        break;
      }
      default: {
        TraceLog("INFO:" + infoKey);
        break;
      }
    }
  }
  #endregion
}
