/*
 * Turns game requests into modal dialogs, and turns presses on those dialogs back into named
 * commands. Each Show method fetches one panel from the inherited _dialogPanels table by a fixed
 * key and fills a params object. It serializes that object with JsonUtility.ToJson, attaches a
 * sprite library, passes the JSON to the panel through SetParams, wires up to three button
 * callbacks and shows the panel. A callback either runs a UnityAction the caller passed in or
 * calls a private handler that forwards an EVT_ constant and a string payload through RelayCmd;
 * some handlers first read a string back from the panel with GetParams. Awake closes every
 * registered panel.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Takes _dialogPanels, RelayCmd and the virtual InitDialogPanels and SetDialog from the framework
/// base class. Each dialog kind has its own string key. SetDialog checks ContainsKey before using a
/// key, but the public Show and sidekick methods use the indexer directly, so the panel must
/// already be registered under that key.
/// </summary>
public class DialogPanelManager : com.mirifen.fw.core.BaseDialogPanelManager
{
  #region command constants
  /// <summary>
  /// Command names passed to RelayCmd. Each value is the same text as its constant's name, so
  /// comparing against the constant or the literal gives the same result. The handlers in the
  /// events region set the payload. Fold, challenge, fight, sidekick, quit, payout, result,
  /// continue and close-dump send an empty string; the rest send an id or a string the panel
  /// returned.
  /// </summary>
  public const string EVT_USER_FOLD = "EVT_USER_FOLD";
  public const string EVT_USER_CHALLENGE = "EVT_USER_CHALLENGE";
  public const string EVT_USER_FIGHT = "EVT_USER_FIGHT";
  public const string EVT_USER_SIDEKICK = "EVT_USER_SIDEKICK";
  /// <summary>
  /// EVT_SIDEKICK_USE and EVT_QUICK_BUY are raised only from OnSidekickUse. The action type the
  /// sidekick panel reports chooses between them, and both carry that action's DataId as text.
  /// </summary>
  public const string EVT_SIDEKICK_USE = "EVT_SIDEKICK_USE";
  public const string EVT_CONTINUE_GAME = "EVT_CONTINUE_GAME";
  public const string EVT_QUIT_GAME = "EVT_QUIT_GAME";
  public const string EVT_VIEW_PROFILE = "EVT_VIEW_PROFILE";
  public const string EVT_VIEW_PAYOUT = "EVT_VIEW_PAYOUT";
  public const string EVT_VIEW_RESULT = "EVT_VIEW_RESULT";
  public const string EVT_CLOSE_DUMP = "EVT_CLOSE_DUMP";
  /// <summary>
  /// Both notification commands carry the notification id as decimal text; for example, 42 is sent
  /// as "42". The level-up, new-record, order, VIP-upgrade, voucher-redeem and jackpot-winner
  /// dialogs raise complete. Only the level-up, new-record and jackpot-winner dialogs also raise
  /// share.
  /// </summary>
  public const string EVT_NOTIFICATION_COMPLETE = "EVT_NOTIFICATION_COMPLETE";
  public const string EVT_NOTIFICATION_SHARE = "EVT_NOTIFICATION_SHARE";
  /// <summary>
  /// The bonus commands carry uniqueBonusId rather than a notification id, and only the buttons
  /// wired by ShowBonusDialog raise them.
  /// </summary>
  public const string EVT_BONUS_COMPLETE = "EVT_BONUS_COMPLETE";
  public const string EVT_BONUS_SHARE = "EVT_BONUS_SHARE";
  /// <summary>
  /// Raised from two handlers: OnShopSelect sends whatever string the shop panel returns, and
  /// OnVipUpgrade sends the ProdId of the product looked up by the code "vipclub".
  /// </summary>
  public const string EVT_SHOP_SELECT = "EVT_SHOP_SELECT";
  public const string EVT_QUICK_BUY = "EVT_QUICK_BUY";
  /// <summary>
  /// OnVoucherRedeem raises this with the voucher panel's returned string, and only when that
  /// string is not empty.
  /// </summary>
  public const string EVT_VOUCHER_REDEEM = "EVT_VOUCHER_REDEEM";
  #endregion

  public DialogPanelManager() { }

  // Use this for initialization
  void Awake()
  {
    // All setup is delegated to InitDialogPanels, which leaves every registered panel closed.
    this.InitDialogPanels();
  }

  #region private methods
  protected override void InitDialogPanels()
  {
    // The base setup runs first. CloseAllDialogs then walks _dialogPanels, so it acts on whatever
    // entries exist at that point.
    base.InitDialogPanels();

    // Closes every registered panel whatever state it was in, so a panel only becomes visible when
    // a Show method or SetDialog opens it.
    this.CloseAllDialogs();
  }

  /// <summary>
  /// Shows or closes a panel by key and does nothing for a key that is not registered. When
  /// showing, the switch supplies params and listeners for the listed keys. Any other key gets an
  /// empty params string and three null actions. Closing only needs the key.
  /// </summary>
  protected override void SetDialog(string dialogKey, bool show = true)
  {
    if (_dialogPanels.ContainsKey(dialogKey))
    {
      com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels[dialogKey].DialogPanel;

      if (show)
      {
        //Map dialogKey to data param and button actions
        com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
        // These defaults apply to every key without a case below: an empty JSON string and no
        // button actions.
        string dialogParams = string.Empty;
        UnityAction action1 = null;
        UnityAction action2 = null;
        UnityAction action3 = null;

        switch (dialogKey)
        {
          // Gives the ALERT_DIALOG panel fixed content with three buttons, all wired to
          // OnDefaultAction, which does nothing. The public ShowAlertDialog fills the same panel
          // from caller arguments instead.
          case "ALERT_DIALOG":
            //test values
            data = new com.mirifen.fw.core.ModalDialogParams
            {
              Title = "Test Title",
              Message = "Hello World!",
              IconSpriteName = "Bobo01",
              ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Yes", ButtonIconName = string.Empty },
              ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "No", ButtonIconName = string.Empty },
              ButtonAction3 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Cancel", ButtonIconName = string.Empty }
            };
            // Only this branch serializes data. For every other key the ModalDialogParams built
            // above is never turned into JSON, so SetParams receives string.Empty.
            dialogParams = JsonUtility.ToJson(data);
            action1 = OnDefaultAction;
            action2 = OnDefaultAction;
            action3 = OnDefaultAction;
            break;
          // VIEW_DUMP_DIALOG gets no params and only a first-button listener, which relays
          // EVT_CLOSE_DUMP with an empty payload.
          case "VIEW_DUMP_DIALOG":
            action1 = CloseDumpPile;
            break;
          default:
            break;
        }

        // Params are set before the listeners and before showing. This path passes true to
        // ShowDialog; the public Show methods pass false, except ShowPayoutDialog.
        dialog.SetParams(dialogParams);
        dialog.SetDefaultButtonListeners(action1, action2, action3);
        dialog.ShowDialog(true);
      }
      else
      {
        // Closes a single panel with the same CloseDialog call that CloseAllDialogs makes for each
        // panel.
        dialog.CloseDialog();
      }
    }
  }
  #endregion

  #region public methods
  /// <summary>
  /// Calls CloseDialog on each registered panel in dictionary iteration order. It does nothing when
  /// no panels are registered.
  /// </summary>
  public void CloseAllDialogs()
  {
    foreach (KeyValuePair<string, DialogPanelEntry> entry in _dialogPanels)
    {
      entry.Value.DialogPanel.CloseDialog();
    }
  }

  /// <summary>
  /// Builds a two-button dialog on CONFIRM_DIALOG. Slot 1 gets confirmCaption and onConfirm, slot 2
  /// gets cancelCaption and onCancel, and slot 3 gets no params entry and a null listener. Both
  /// callbacks are passed through unchanged, without the OnDefaultAction fallback that
  /// ShowAlertDialog applies.
  /// </summary>
  public void ShowConfirmDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, UnityAction onConfirm, UnityAction onCancel, string confirmCaption = "OK", string cancelCaption = "Cancel")
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["CONFIRM_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = confirmCaption, ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = cancelCaption, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    // The sprite library is assigned before SetParams, so it is already on the panel when the
    // params naming IconSpriteName arrive.
    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(onConfirm, onCancel, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Builds a one-button dialog on ALERT_DIALOG. A null onAcknowledge is replaced by
  /// OnDefaultAction, so the button always receives a non-null listener. For example,
  /// ShowAlertDialog(t, m, lib, key) wires the empty handler, while passing a lambda wires that
  /// lambda.
  /// </summary>
  public void ShowAlertDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, UnityAction onAcknowledge = null, string buttonCaption = "OK")
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["ALERT_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = buttonCaption, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(onAcknowledge == null ? OnDefaultAction : onAcknowledge, null, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Built the same way as ShowAlertDialog, including the null-to-OnDefaultAction fallback, but on
  /// the INFO_DIALOG panel.
  /// </summary>
  public void ShowInfoDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, UnityAction onAcknowledge = null, string buttonCaption = "OK")
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["INFO_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = buttonCaption, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(onAcknowledge == null ? OnDefaultAction : onAcknowledge, null, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Shows a single OK button wired to OnDefaultAction. The caller passes no callback, so pressing
  /// OK raises no command from this class.
  /// </summary>
  public void ShowGameSettings(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["GAME_SETTINGS_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "OK", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(OnDefaultAction, null, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// The dialog's Title comes from playerName and its icon from playerSpriteKey. canChallenge
  /// chooses the layout: false gives one OK button, true gives Fold then Challenge. In both layouts
  /// slot 1 relays EVT_USER_FOLD, so pressing OK counts as a fold.
  /// </summary>
  public void ShowFightDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string playerName, string playerSpriteKey, bool canChallenge)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["FIGHT_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = playerName;
    data.Message = message;
    data.IconSpriteName = playerSpriteKey;
    if (!canChallenge)
    {
      data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "OK", ButtonIconName = string.Empty };
    }
    else
    {
      data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Fold", ButtonIconName = string.Empty };
      data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Challenge", ButtonIconName = string.Empty };
    }

    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    // Two separate checks of canChallenge choose the captions and the listeners. They must be
    // changed together or a button's caption and its action will no longer match.
    if (!canChallenge)
    {
      dialog.SetDefaultButtonListeners(OnPlayerFold, null, null);
    }
    else
    {
      dialog.SetDefaultButtonListeners(OnPlayerFold, OnPlayerChallenge, null);
    }
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Works like ShowFightDialog but on FIGHT_SK_DIALOG, with three buttons when canChallenge is
  /// true. Slots 1 to 3 are Sidekick, Fold and Challenge, relaying EVT_USER_SIDEKICK, EVT_USER_FOLD
  /// and EVT_USER_CHALLENGE. When canChallenge is false, slot 1 is OK and relays fold.
  /// </summary>
  public void ShowFightSidekickDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string playerName, string playerSpriteKey, bool canChallenge)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["FIGHT_SK_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = playerName;
    data.Message = message;
    data.IconSpriteName = playerSpriteKey;
    if (!canChallenge)
    {
      data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "OK", ButtonIconName = string.Empty };
    }
    else
    {
      data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Sidekick", ButtonIconName = string.Empty };
      data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Fold", ButtonIconName = string.Empty };
      data.ButtonAction3 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Challenge", ButtonIconName = string.Empty };
    }
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    if (!canChallenge)
    {
      dialog.SetDefaultButtonListeners(OnPlayerFold, null, null);
    }
    else
    {
      // Fold is in slot 2 here but in slot 1 in ShowFightDialog. Code that depends on slot
      // positions must tell the two panels apart.
      dialog.SetDefaultButtonListeners(OnPlayerSidekick, OnPlayerFold, OnPlayerChallenge);
    }
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Uses SidekickDialogParams instead of ModalDialogParams so the panel also receives IsFight,
  /// MustFight and SidekickId. When isFight is true there is one Fight button, which relays
  /// EVT_USER_FIGHT. Otherwise there are Fold and Challenge buttons, relaying EVT_USER_FOLD and
  /// EVT_USER_CHALLENGE.
  /// </summary>
  public void ShowSidekickDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary, bool isFight, bool mustFight, int sidekickId)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["SIDEKICK_DIALOG"].DialogPanel;

    SidekickDialog.SidekickDialogParams data = new SidekickDialog.SidekickDialogParams();
    data.Title = title;
    data.IsFight = isFight;
    data.MustFight = mustFight;
    data.SidekickId = sidekickId;
    if (isFight)
    {
      data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Fight", ButtonIconName = string.Empty };
    }
    else
    {
      data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Fold", ButtonIconName = string.Empty };
      data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Challenge", ButtonIconName = string.Empty };
    }
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    if (isFight)
    {
      dialog.SetDefaultButtonListeners(OnPlayerFight, null, null);
    }
    else
    {
      dialog.SetDefaultButtonListeners(OnPlayerFold, OnPlayerChallenge, null);
    }
    // Besides the buttons, a complete listener is attached. OnSidekickUse reads the panel's
    // current params back as a SidekickAction and relays use or quick-buy from it.
    dialog.SetOnCompleteListener(OnSidekickUse);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Casts the SIDEKICK_DIALOG panel to SidekickDialog to reach methods the base panel type does
  /// not have. If a panel of another type is registered under that key, the cast throws
  /// InvalidCastException.
  /// </summary>
  public void ConfirmSidekickConsultation(int sidekickId)
  {
    SidekickDialog dialog = (SidekickDialog)_dialogPanels["SIDEKICK_DIALOG"].DialogPanel;
    dialog.ConfirmSidekickUse(sidekickId);
  }

  /// <summary>
  /// Uses the same cast as ConfirmSidekickConsultation and forwards the id. Neither method sets
  /// params or shows the panel; both act on it in whatever state earlier calls left it.
  /// </summary>
  public void ShowSidekickConsultation(int sidekickId)
  {
    SidekickDialog dialog = (SidekickDialog)_dialogPanels["SIDEKICK_DIALOG"].DialogPanel;
    dialog.ShowSidekickConsultation(sidekickId);
  }

  /// <summary>
  /// Copies three PlayerResultParams into the P1 to P3 fields of one ResultDialogParams, so a
  /// single JSON string carries all three players. Each argument is dereferenced, so none may be
  /// null. The buttons are Quit, which relays EVT_QUIT_GAME; Payout, which relays EVT_VIEW_PAYOUT;
  /// and Play, which relays EVT_CONTINUE_GAME.
  /// </summary>
  public void ShowResultDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary, PlayerResultParams p1Result, PlayerResultParams p2Result, PlayerResultParams p3Result, int winnerId, string winnerDetails)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["RESULT_DIALOG"].DialogPanel;

    ResultDialog.ResultDialogParams data = new ResultDialog.ResultDialogParams();
    data.Title = title;
    data.P1PicKey = p1Result.PlayerIconKey;
    data.P2PicKey = p2Result.PlayerIconKey;
    data.P3PicKey = p3Result.PlayerIconKey;
    data.P1Name = p1Result.PlayerName;
    data.P2Name = p2Result.PlayerName;
    data.P3Name = p3Result.PlayerName;
    data.P1Details = p1Result.EndResultDetails;
    data.P2Details = p2Result.EndResultDetails;
    data.P3Details = p3Result.EndResultDetails;
    data.P1HandsValue = p1Result.HandsValue;
    data.P2HandsValue = p2Result.HandsValue;
    data.P3HandsValue = p3Result.HandsValue;
    data.WinnerId = winnerId;
    data.WinnerDetails = winnerDetails;
    data.P1Winnings = p1Result.Winnings;
    data.P2Winnings = p2Result.Winnings;
    data.P3Winnings = p3Result.Winnings;
    data.P1Score = p1Result.Score;
    data.P2Score = p2Result.Score;
    data.P3Score = p3Result.Score;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Quit", ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Payout", ButtonIconName = string.Empty };
    data.ButtonAction3 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Play", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    // The result and payout dialogs lead to each other. Payout here relays EVT_VIEW_PAYOUT, and
    // slot 3 of the payout dialog relays EVT_VIEW_RESULT.
    dialog.SetDefaultButtonListeners(QuitGame, ViewPayout, ContinueGame);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Copies seven value and score pairs per player (normal, tongits, bonus, secrets, burned, fight,
  /// delta). For three players that is 42 fields, plus the hitter and killer pots and the winner id
  /// and details. All three payout arguments are dereferenced and must be non-null. The buttons are
  /// Quit, Play and an uncaptioned third slot.
  /// </summary>
  public void ShowPayoutDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary, PlayerPayoutParams p1Payout, PlayerPayoutParams p2Payout, PlayerPayoutParams p3Payout, int winnerId, string winnerDetails, bool isAceBonus, int hitterPot, int killerPot)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["PAYOUT_DIALOG"].DialogPanel;

    PayoutDialog.PayoutDialogParams data = new PayoutDialog.PayoutDialogParams();
    data.Title = title;
    data.P1PicKey = p1Payout.PlayerIconKey;
    data.P2PicKey = p2Payout.PlayerIconKey;
    data.P3PicKey = p3Payout.PlayerIconKey;
    data.P1Name = p1Payout.PlayerName;
    data.P2Name = p2Payout.PlayerName;
    data.P3Name = p3Payout.PlayerName;
    // These row labels are fixed strings set here rather than passed in by the caller.
    data.NormalText = "Normal Win";
    data.TongitsText = "Tongits";
    data.FightText = "Challengers";
    data.DeltaText = "Variable Pay";
    data.BurnedText = "Burned Players";
    data.SecretsText = "Secret Melds";
    data.BonusText = "Bonus Cards";
    data.P1NormalValue = p1Payout.NormalValue;
    data.P1TongitsValue = p1Payout.TongitsValue;
    data.P1BonusValue = p1Payout.BonusValue;
    data.P1SecretsValue = p1Payout.SecretsValue;
    data.P1BurnedValue = p1Payout.BurnedValue;
    data.P1FightValue = p1Payout.FightValue;
    data.P1DeltaValue = p1Payout.DeltaValue;
    data.P1NormalScore = p1Payout.NormalScore;
    data.P1TongitsScore = p1Payout.TongitsScore;
    data.P1BonusScore = p1Payout.BonusScore;
    data.P1SecretsScore = p1Payout.SecretsScore;
    data.P1BurnedScore = p1Payout.BurnedScore;
    data.P1FightScore = p1Payout.FightScore;
    data.P1DeltaScore = p1Payout.DeltaScore;
    data.P2NormalValue = p2Payout.NormalValue;
    data.P2TongitsValue = p2Payout.TongitsValue;
    data.P2BonusValue = p2Payout.BonusValue;
    data.P2SecretsValue = p2Payout.SecretsValue;
    data.P2BurnedValue = p2Payout.BurnedValue;
    data.P2FightValue = p2Payout.FightValue;
    data.P2DeltaValue = p2Payout.DeltaValue;
    data.P2NormalScore = p2Payout.NormalScore;
    data.P2TongitsScore = p2Payout.TongitsScore;
    data.P2BonusScore = p2Payout.BonusScore;
    data.P2SecretsScore = p2Payout.SecretsScore;
    data.P2BurnedScore = p2Payout.BurnedScore;
    data.P2FightScore = p2Payout.FightScore;
    data.P2DeltaScore = p2Payout.DeltaScore;
    data.P3NormalValue = p3Payout.NormalValue;
    data.P3TongitsValue = p3Payout.TongitsValue;
    data.P3BonusValue = p3Payout.BonusValue;
    data.P3SecretsValue = p3Payout.SecretsValue;
    data.P3BurnedValue = p3Payout.BurnedValue;
    data.P3FightValue = p3Payout.FightValue;
    data.P3DeltaValue = p3Payout.DeltaValue;
    data.P3NormalScore = p3Payout.NormalScore;
    data.P3TongitsScore = p3Payout.TongitsScore;
    data.P3BonusScore = p3Payout.BonusScore;
    data.P3SecretsScore = p3Payout.SecretsScore;
    data.P3BurnedScore = p3Payout.BurnedScore;
    data.P3FightScore = p3Payout.FightScore;
    data.P3DeltaScore = p3Payout.DeltaScore;
    data.HitterPot = hitterPot;
    data.KillerPot = killerPot;
    data.WinnerId = winnerId;
    data.WinnerDetails = winnerDetails;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Quit", ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Play", ButtonIconName = string.Empty };
    // Slot 3 has an empty caption but still receives the ViewResult listener below, which relays
    // EVT_VIEW_RESULT.
    data.ButtonAction3 = new com.mirifen.fw.core.ButtonActionParams { Caption = string.Empty, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(QuitGame, ContinueGame, ViewResult);
    // This is the only public Show method here that passes true to ShowDialog; SetDialog also
    // passes true.
    dialog.ShowDialog(true);
  }

  /// <summary>
  /// Copies the profile fields one to one, except ProfilePage, which is sent as its int value. Slot
  /// 1 has an empty caption and does nothing. Slot 2, Upgrade, calls OnVipUpgrade, which relays
  /// EVT_SHOP_SELECT for the "vipclub" product.
  /// </summary>
  public void ShowProfileDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary, PlayerProfileParams playerProfile)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["PROFILE_DIALOG"].DialogPanel;

    ProfileDialog.ProfileDialogParams data = new ProfileDialog.ProfileDialogParams();
    data.Title = title;
    data.FbId = playerProfile.FbId;
    data.Name = playerProfile.Name;
    data.Stats = playerProfile.Stats;
    data.Records = playerProfile.Records;
    data.Chips = playerProfile.Chips;
    data.Coins = playerProfile.Coins;
    data.ExpLevel = playerProfile.ExpLevel;
    data.ExpValue = playerProfile.ExpValue;
    data.ExpProgress = playerProfile.ExpProgress;
    data.Membership = playerProfile.Membership;
    data.VipPoints = playerProfile.VipPoints;
    data.VipPointsNext = playerProfile.VipPointsNext;
    data.MembershipId = playerProfile.MembershipId;
    data.Winnings = playerProfile.Winnings;
    data.PlayerSince = playerProfile.PlayerSince;
    // Because the enum starts at 1, the values are MAIN 1, VIP_CLUB 2, VIP_BENEFITS 3,
    // ACHIEVEMENTS 4 and ITEMS 5. For example, opening on ACHIEVEMENTS sends 4 in the JSON.
    data.ProfilePage = (int)playerProfile.ProfilePage;
    data.IsOpponent = playerProfile.IsOpponent;
    data.ItemsEnabled = playerProfile.ItemsEnabled;
    data.AchievementsEnabled = playerProfile.AchievementsEnabled;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = string.Empty, ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Upgrade", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    // Here the listeners are set and the dialog is shown before SetParams delivers the data.
    // Several Show methods below use the same show-then-set order; others set params first.
    dialog.SetDefaultButtonListeners(OnDefaultAction, OnVipUpgrade, null);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// Shows a single button with an empty caption, wired to OnDefaultAction, so closing it raises no
  /// command.
  /// </summary>
  public void ShowOpponentDialog(string title, string acctId, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["OPPONENT_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = acctId; // acctId to be used to look up the personal details of the player in the dialog panel
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = string.Empty, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(OnDefaultAction, null, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// levelId is sent as text; for example, 7 becomes "7". ToJson turns the unlock icon key list
  /// into a string at once, so later changes to the caller's list do not reach the panel.
  /// </summary>
  public void ShowLevelUpDialog(string title, string subTitle, com.mirifen.fw.core.SpriteLibrary spriteLibrary, int levelId, int notificationId, string bonus, List<string> unlockItemIconKeys)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["LEVEL_UP_DIALOG"].DialogPanel;

    LevelUpDialog.LevelUpDialogParams data = new LevelUpDialog.LevelUpDialogParams();
    data.Title = title;
    data.LevelId = levelId.ToString();
    data.Bonus = bonus;
    data.SubTitle = subTitle;
    data.UnlockItemIconKeys = unlockItemIconKeys;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Collect", ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Share", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    // Each call creates new lambdas that capture this call's notificationId. Collect relays
    // EVT_NOTIFICATION_COMPLETE and Share relays EVT_NOTIFICATION_SHARE, both with that id as
    // text.
    dialog.SetDefaultButtonListeners(() => OnNotificationComplete(notificationId),
      () => OnNotificationShare(notificationId), null);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// Built like the level-up dialog: OK and Share relay notification complete and share for
  /// notificationId, and params are set after the dialog is shown.
  /// </summary>
  public void ShowNewRecordDialog(string title, string subTitle, com.mirifen.fw.core.SpriteLibrary spriteLibrary, int notificationId, string record)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["NEW_RECORD_DIALOG"].DialogPanel;

    RecordDialog.RecordDialogParams data = new RecordDialog.RecordDialogParams();
    data.Title = title;
    data.SubTitle = subTitle;
    data.Record = record;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "OK", ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Share", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(() => OnNotificationComplete(notificationId),
      () => OnNotificationShare(notificationId), null);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// Captions default to Collect and Share. Collect relays EVT_BONUS_COMPLETE and Share relays
  /// EVT_BONUS_SHARE, both with uniqueBonusId as text. Unlike the other notification-style dialogs,
  /// SetParams runs before ShowDialog here.
  /// </summary>
  public void ShowBonusDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary, int uniqueBonusId, string bonusAmount, int bonusType, int BonusMultiplier, bool isVIP, bool showGuide, string extraText = "", string shareText = "Share", string actionText = "Collect")
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["BONUS_DIALOG"].DialogPanel;

    BonusDialog.BonusDialogParams data = new BonusDialog.BonusDialogParams();
    data.Title = title;
    data.Bonus = bonusAmount;
    data.BonusType = bonusType;
    data.BonusMultiplier = BonusMultiplier;
    data.IsVIP = isVIP;
    data.ShowGuide = showGuide;
    data.Extra = extraText;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = actionText, ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = shareText, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(() => OnBonusComplete(uniqueBonusId),
      () => OnBonusShare(uniqueBonusId), null);
    dialog.SetParams(dialogParams);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Shows a single button carrying confirmCaption. onConfirm is passed through unchanged, without
  /// the OnDefaultAction fallback of the alert and info dialogs.
  /// </summary>
  public void ShowBreakTimeDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, UnityAction onConfirm, string confirmCaption = "Play")
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["BREAKTIME_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = confirmCaption, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(onConfirm, null, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Has the same shape as ShowConfirmDialog but uses the CHOW_TREAT_DIALOG panel and different
  /// default captions. Both callbacks are passed through as given.
  /// </summary>
  public void ShowChowTreatDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, UnityAction onConfirm, UnityAction onCancel, string confirmCaption = "Watch Video", string cancelCaption = "No, thanks")
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["CHOW_TREAT_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = confirmCaption, ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = cancelCaption, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(onConfirm, onCancel, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Slot 1, Create New, runs onCreateNew and slot 2, Continue, runs onContinue. Slot 3 has no
  /// params entry but is given OnDefaultAction. Bet and round values arrive as already formatted
  /// strings. Only the second and third players' pictures and names are sent, along with a separate
  /// hitter picture key.
  /// </summary>
  public void ShowLoadBasicDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string p2PicKey, string p3PicKey, string hitterPicKey, string p2Name, string p3Name, string summary, string betChipKey, string betChipValue, string roundsPlayed, string prompt, UnityAction onCreateNew, UnityAction onContinue)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["LOAD_BASIC_DIALOG"].DialogPanel;

    LoadBasicDialog.LoadBasicDialogParams data = new LoadBasicDialog.LoadBasicDialogParams();
    data.Title = title;
    data.P2PicKey = p2PicKey;
    data.P3PicKey = p3PicKey;
    data.HitterPicKey = hitterPicKey;
    data.P2Name = p2Name;
    data.P3Name = p3Name;
    data.Summary = summary;
    data.Prompt = prompt;
    data.BetChipKey = betChipKey;
    data.BetChipValue = betChipValue;
    data.RoundsPlayed = roundsPlayed;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Create New", ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Continue", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(onCreateNew, onContinue, OnDefaultAction);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// Sends a visibility flag for each of the three players and names for the second and third. A
  /// single OK button runs onOK.
  /// </summary>
  public void ShowGameOverDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string p2Name, string p3Name, string prompt, bool showP1, bool showP2, bool showP3, UnityAction onOK)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["GAME_OVER_DIALOG"].DialogPanel;

    GameOverDialog.GameOverDialogParams data = new GameOverDialog.GameOverDialogParams();
    data.Title = title;
    data.P2Name = p2Name;
    data.P3Name = p3Name;
    data.Prompt = prompt;
    data.ShowP1 = showP1;
    data.ShowP2 = showP2;
    data.ShowP3 = showP3;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "OK", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(onOK, null, null);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// The category is sent as text in Title; for example, 2 becomes "2". A purchase choice is not
  /// read from a button. The complete listener OnShopSelect reads it back from the panel's params.
  /// </summary>
  public void ShowShopDialog(int category, com.mirifen.fw.core.SpriteLibrary spriteLibrary)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["SHOP_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = category.ToString();
    data.Message = String.Empty;
    data.IconSpriteName = String.Empty;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = string.Empty, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(OnDefaultAction, null, null);
    dialog.SetOnCompleteListener(OnShopSelect);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// subTitle is placed in ProductName. The single Collect button relays EVT_NOTIFICATION_COMPLETE
  /// with notificationId. Params are set after the dialog is shown.
  /// </summary>
  public void ShowOrderDialog(string title, string subTitle, com.mirifen.fw.core.SpriteLibrary spriteLibrary, int notificationId, string productValue, int category, bool isVIP, int multiplier)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["ORDER_DIALOG"].DialogPanel;

    OrderDialog.OrderDialogParams data = new OrderDialog.OrderDialogParams();
    data.Title = title;
    data.ProductName = subTitle;
    data.ProductValue = productValue;
    data.Category = category;
    data.Multiplier = multiplier;
    data.IsVIP = isVIP;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Collect", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(() => OnNotificationComplete(notificationId), null, null);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// The single OK button relays EVT_NOTIFICATION_COMPLETE with notificationId. Params are set
  /// before the dialog is shown.
  /// </summary>
  public void ShowVipUpgradeDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, int notificationId)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["VIP_UPGRADE_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "OK", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(() => OnNotificationComplete(notificationId), null, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Same as ShowGameSettings but on APP_SETTINGS_DIALOG. The single OK button does nothing.
  /// </summary>
  public void ShowAppSettingsDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["APP_SETTINGS_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "OK", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(OnDefaultAction, null, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Sends IsPromo and AutoPopulateCode in VoucherDialogParams. Redeem calls OnVoucherRedeem, which
  /// reads the panel's params back at press time. Cancel runs the empty handler.
  /// </summary>
  public void ShowVoucherDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, bool isPromo, string autoPopulateCode)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["VOUCHER_DIALOG"].DialogPanel;

    VoucherDialog.VoucherDialogParams data = new VoucherDialog.VoucherDialogParams();
    data.Title = title;
    data.Message = message;
    data.IsPromo = isPromo;
    data.AutoPopulateCode = autoPopulateCode;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Redeem", ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Cancel", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(OnVoucherRedeem, OnDefaultAction, null);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// The single Collect button relays EVT_NOTIFICATION_COMPLETE with notificationId. Params are set
  /// after the dialog is shown.
  /// </summary>
  public void ShowVoucherRedeemDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, int notificationId, bool isPromo)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["VOUCHER_REDEEM_DIALOG"].DialogPanel;

    VoucherRedeemDialog.VoucherRedeemDialogParams data = new VoucherRedeemDialog.VoucherRedeemDialogParams();
    data.Title = title;
    data.Message = message;
    data.IsPromo = isPromo;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Collect", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(() => OnNotificationComplete(notificationId), null, null);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// Sends only a title and an icon key. The single button has an empty caption and runs the empty
  /// handler.
  /// </summary>
  public void ShowMegaJackpotDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["MEGA_JACKPOT_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = string.Empty, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(OnDefaultAction, null, null);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// subTitle is placed in JackpotName, and the prize and type go over as ints. Collect and Share
  /// relay notification complete and share for notificationId.
  /// </summary>
  public void ShowJackpotWinnerDialog(string title, string subTitle, com.mirifen.fw.core.SpriteLibrary spriteLibrary, int notificationId, int jackpotPrize, int jackpotType)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["JACKPOT_WINNER_DIALOG"].DialogPanel;

    JackpotWinnerDialog.JackpotWinnerDialogParams data = new JackpotWinnerDialog.JackpotWinnerDialogParams();
    data.Title = title;
    data.JackpotName = subTitle;
    data.JackpotPrize = jackpotPrize;
    data.JackpotType = jackpotType;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Collect", ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Share", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(() => OnNotificationComplete(notificationId),
      () => OnNotificationShare(notificationId), null);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// Captions are required arguments here. Slot 1 runs onCreate, slot 2 runs onJoin, and slot 3 has
  /// an empty caption and runs the empty handler.
  /// </summary>
  public void ShowSelectBattleDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, UnityAction onCreate, UnityAction onJoin, string confirmCaption, string cancelCaption)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["SELECT_BATTLE_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconSpriteName = iconSpriteKey;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = confirmCaption, ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = cancelCaption, ButtonIconName = string.Empty };
    data.ButtonAction3 = new com.mirifen.fw.core.ButtonActionParams { Caption = string.Empty, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(onCreate, onJoin, OnDefaultAction);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// Uses FriendsBattleDialogParams, which carries the icon in IconKey rather than IconSpriteName.
  /// The online-buddy and invitation counts are sent as strings. Buttons are wired as in
  /// ShowSelectBattleDialog.
  /// </summary>
  public void ShowFriendsBattleDialog(string title, string message, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string iconSpriteKey, string totalOnlineBuddies, string totalInvitations, UnityAction onCreate, UnityAction onJoin, string confirmCaption, string cancelCaption)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["FRIENDS_BATTLE_DIALOG"].DialogPanel;

    FriendsBattleDialog.FriendsBattleDialogParams data = new FriendsBattleDialog.FriendsBattleDialogParams();
    data.Title = title;
    data.Message = message;
    data.IconKey = iconSpriteKey;
    data.TotalOnlineBuddies = totalOnlineBuddies;
    data.TotalInvitations = totalInvitations;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = confirmCaption, ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = cancelCaption, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetParams(dialogParams);
    dialog.SetDefaultButtonListeners(onCreate, onJoin, OnDefaultAction);
    dialog.ShowDialog(false);
  }

  /// <summary>
  /// All three slots run caller callbacks: onAccept for Join Now, onDeny for the empty-caption slot
  /// 2, and onReserve for Reserve. PlaySound is passed to the panel in the params.
  /// </summary>
  public void ShowBattleInvitationDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary, string playerId, string playerAvatar, string playerName, string prompt, string betChipKey, string betChipValue, bool playSound, UnityAction onAccept, UnityAction onDeny, UnityAction onReserve)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["BATTLE_INVITATION_DIALOG"].DialogPanel;

    BattleInvitationDialog.BattleInvitationDialogParams data = new BattleInvitationDialog.BattleInvitationDialogParams();
    data.Title = title;
    data.PlayerId = playerId;
    data.Avatar = playerAvatar;
    data.PlayerName = playerName;
    data.Prompt = prompt;
    data.BetChipKey = betChipKey;
    data.BetChipValue = betChipValue;
    data.PlaySound = playSound;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Join Now", ButtonIconName = string.Empty };
    data.ButtonAction2 = new com.mirifen.fw.core.ButtonActionParams { Caption = string.Empty, ButtonIconName = string.Empty };
    data.ButtonAction3 = new com.mirifen.fw.core.ButtonActionParams { Caption = "Reserve", ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(onAccept, onDeny, onReserve);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }

  /// <summary>
  /// The single button runs the empty handler. A selection inside the panel reaches
  /// OnLeaderboardAction through the complete listener, which relays EVT_VIEW_PROFILE.
  /// </summary>
  public void ShowLeaderboardDialog(string title, com.mirifen.fw.core.SpriteLibrary spriteLibrary)
  {
    com.mirifen.fw.core.BaseDialogPanel dialog = _dialogPanels["LEADERBOARD_DIALOG"].DialogPanel;

    com.mirifen.fw.core.ModalDialogParams data = new com.mirifen.fw.core.ModalDialogParams();
    data.Title = title;
    data.ButtonAction1 = new com.mirifen.fw.core.ButtonActionParams { Caption = string.Empty, ButtonIconName = string.Empty };
    string dialogParams = JsonUtility.ToJson(data);

    dialog._SpriteLibrary = spriteLibrary;
    dialog.SetDefaultButtonListeners(OnDefaultAction, null, null);
    dialog.SetOnCompleteListener(OnLeaderboardAction);
    dialog.ShowDialog(false);
    dialog.SetParams(dialogParams);
  }
  #endregion

  #region events
  /// <summary>
  /// Empty listener for buttons that must have a callback but raise no command. ShowAlertDialog and
  /// ShowInfoDialog substitute it when onAcknowledge is null.
  /// </summary>
  void OnDefaultAction()
  {
  }

  /// <summary>
  /// Each parameterless handler relays one fixed constant with an empty payload; the game command
  /// carries nothing beyond the event name.
  /// </summary>
  void OnPlayerFight()
  {
    RelayCmd(EVT_USER_FIGHT, string.Empty);
  }

  void OnPlayerFold()
  {
    RelayCmd(EVT_USER_FOLD, string.Empty);
  }

  void OnPlayerChallenge()
  {
    RelayCmd(EVT_USER_CHALLENGE, string.Empty);
  }

  void OnPlayerSidekick()
  {
    RelayCmd(EVT_USER_SIDEKICK, string.Empty);
  }

  /// <summary>
  /// Runs as the sidekick panel's complete listener. It reads the panel's current params string,
  /// and an empty string means nothing is relayed. Otherwise it parses the string as a
  /// SidekickAction and relays use or quick-buy with the action's DataId.
  /// </summary>
  void OnSidekickUse()
  {
    string dialogParams = _dialogPanels["SIDEKICK_DIALOG"].DialogPanel.GetParams();
    if (dialogParams != String.Empty)
    {

      SidekickDialog.SidekickAction sk = new SidekickDialog.SidekickAction();
      // FromJsonOverwrite fills the new SidekickAction in place. Fields missing from the JSON keep
      // the values the constructor gave them.
      JsonUtility.FromJsonOverwrite(dialogParams, sk);
      // DataId is converted to text once and shared by both cases; for example, 12 becomes "12".
      string dataId = sk.DataId.ToString();

      switch (sk.ActionType)
      {
        case SidekickDialog.SidekickActions.USE_SIDEKICK:
          RelayCmd(EVT_SIDEKICK_USE, dataId);
          break;
        case SidekickDialog.SidekickActions.QUICK_BUY:
          RelayCmd(EVT_QUICK_BUY, dataId);
          break;
        // Any other action type is dropped without relaying a command.
        default:
          break;
      }
    }
  }

  void OnLeaderboardAction()
  {
    // Runs as the leaderboard panel's complete listener and forwards the panel's returned string
    // unchanged as the EVT_VIEW_PROFILE payload.
    string dialogParams = _dialogPanels["LEADERBOARD_DIALOG"].DialogPanel.GetParams();
    if (dialogParams != String.Empty)
    {
      RelayCmd(EVT_VIEW_PROFILE, dialogParams);
    }
  }

  /// <summary>
  /// Slot handlers for the result and payout dialogs: Quit, Payout, Result and Play each relay
  /// their own constant with an empty payload.
  /// </summary>
  void QuitGame()
  {
    RelayCmd(EVT_QUIT_GAME, string.Empty);
  }

  void ViewPayout()
  {
    RelayCmd(EVT_VIEW_PAYOUT, string.Empty);
  }

  void ViewResult()
  {
    RelayCmd(EVT_VIEW_RESULT, string.Empty);
  }

  void ContinueGame()
  {
    RelayCmd(EVT_CONTINUE_GAME, string.Empty);
  }

  /// <summary>
  /// Wired only through SetDialog, as the first button of VIEW_DUMP_DIALOG.
  /// </summary>
  void CloseDumpPile()
  {
    RelayCmd(EVT_CLOSE_DUMP, string.Empty);
  }

  void OnVipUpgrade()
  {
    // The product is looked up when the button is pressed, not when the profile dialog is shown,
    // and its ProdId is sent as text.
    RelayCmd(EVT_SHOP_SELECT, GameDataManager.Instance.GetProductByCode("vipclub").ProdId.ToString());
  }

  void OnNotificationComplete(int notificationId)
  {
    // Called through the per-dialog lambdas, so notificationId is whatever value the Show call
    // that built the lambda received.
    RelayCmd(EVT_NOTIFICATION_COMPLETE, notificationId.ToString());
  }

  void OnNotificationShare(int notificationId)
  {
    RelayCmd(EVT_NOTIFICATION_SHARE, notificationId.ToString());
  }

  void OnBonusComplete(int uniqueBonusId)
  {
    // Called through lambdas built in ShowBonusDialog, carrying that call's uniqueBonusId.
    RelayCmd(EVT_BONUS_COMPLETE, uniqueBonusId.ToString());
  }

  void OnBonusShare(int uniqueBonusId)
  {
    RelayCmd(EVT_BONUS_SHARE, uniqueBonusId.ToString());
  }

  void OnShopSelect()
  {
    // Runs as the shop panel's complete listener. It forwards the panel's params string unchanged,
    // and an empty string sends nothing.
    string dialogParams = _dialogPanels["SHOP_DIALOG"].DialogPanel.GetParams();
    if (dialogParams != String.Empty)
    {
      RelayCmd(EVT_SHOP_SELECT, dialogParams);
    }
  }

  void OnVoucherRedeem()
  {
    // Slot 1 listener of the voucher dialog. It reads the voucher panel's params string at press
    // time and forwards it unchanged; an empty string sends nothing.
    string dialogParams = _dialogPanels["VOUCHER_DIALOG"].DialogPanel.GetParams();
    if (dialogParams != String.Empty)
    {
      RelayCmd(EVT_VOUCHER_REDEEM, dialogParams);
    }
  }
  #endregion

  #region support classes
  /// <summary>
  /// Per-player input for ShowResultDialog. The constructor sets empty strings and zeros, so an
  /// unfilled instance serializes as a blank name, icon and details with zero winnings, score and
  /// hands value.
  /// </summary>
  public class PlayerResultParams
  {
    public string PlayerIconKey;
    public string PlayerName;
    public int PlayerId;
    public string EndResultDetails;
    public int Winnings;
    public int Score;
    public int HandsValue;

    public PlayerResultParams()
    {
      this.PlayerIconKey = string.Empty;
      this.PlayerName = string.Empty;
      this.PlayerId = 0;
      this.EndResultDetails = string.Empty;
      this.Winnings = 0;
      this.Score = 0;
      this.HandsValue = 0;
    }
  }

  /// <summary>
  /// Per-player input for ShowPayoutDialog: seven categories, each with a Value and a Score field,
  /// all zero until the caller sets them.
  /// </summary>
  public class PlayerPayoutParams
  {
    public string PlayerIconKey;
    public string PlayerName;
    public int PlayerId;
    public int NormalValue;
    public int TongitsValue;
    public int BonusValue;
    public int SecretsValue;
    public int BurnedValue;
    public int FightValue;
    public int DeltaValue;
    public int NormalScore;
    public int TongitsScore;
    public int BonusScore;
    public int SecretsScore;
    public int BurnedScore;
    public int FightScore;
    public int DeltaScore;

    public PlayerPayoutParams()
    {
      this.PlayerIconKey = string.Empty;
      this.PlayerName = string.Empty;
      this.PlayerId = 0;
      this.NormalValue = 0;
      this.TongitsValue = 0;
      this.BonusValue = 0;
      this.SecretsValue = 0;
      this.BurnedValue = 0;
      this.FightValue = 0;
      this.DeltaValue = 0;
      this.NormalScore = 0;
      this.TongitsScore = 0;
      this.BonusScore = 0;
      this.SecretsScore = 0;
      this.BurnedScore = 0;
      this.FightScore = 0;
      this.DeltaScore = 0;
    }
  }

  /// <summary>
  /// Input for ShowProfileDialog. Most display values are strings the caller has already formatted.
  /// ExpProgress is a float, and the VIP point counts and MembershipId are ints.
  /// </summary>
  public class PlayerProfileParams
  {
    /// <summary>
    /// Numbering starts at 1, so no page has the value 0. ShowProfileDialog sends this int; for
    /// example, VIP_BENEFITS is sent as 3.
    /// </summary>
    public enum ProfilePages
    {
      MAIN = 1,
      VIP_CLUB,
      VIP_BENEFITS,
      ACHIEVEMENTS,
      ITEMS
    }
    
    public string FbId;
    public string Name;
    public string Stats;
    public string Records;
    public string Chips;
    public string Coins;
    public string ExpLevel;
    public string ExpValue;
    public float ExpProgress;
    public string Membership;
    public int VipPoints;
    public int VipPointsNext;
    public int MembershipId;
    public string Winnings;
    public string PlayerSince;
    public ProfilePages ProfilePage;
    public bool IsOpponent;
    public bool ItemsEnabled;
    public bool AchievementsEnabled;

    /// <summary>
    /// Chips, Coins and Winnings default to "0", ExpLevel to "1" and ExpValue to "0 / 0", so unset
    /// fields serialize as those strings rather than empty ones. The page starts at MAIN and all
    /// three flags are false.
    /// </summary>
    public PlayerProfileParams()
    {
      this.FbId = string.Empty;
      this.Name = string.Empty;
      this.Stats = string.Empty;
      this.Records = string.Empty;
      this.Chips = "0";
      this.Coins = "0";
      this.ExpLevel = "1";
      this.ExpValue = "0 / 0";
      this.ExpProgress = 0f;
      this.Membership = string.Empty;
      this.VipPoints = 0;
      this.VipPointsNext = 0;
      this.MembershipId = 100;
      this.Winnings = "0";
      this.PlayerSince = string.Empty;
      this.ProfilePage = ProfilePages.MAIN;
      this.IsOpponent = false;
      this.ItemsEnabled = false;
      this.AchievementsEnabled = false;
    }
  }
  #endregion
}
