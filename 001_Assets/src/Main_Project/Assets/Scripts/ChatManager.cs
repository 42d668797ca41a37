/*
 * Routes chat and private game invitations between the SmartFox networking manager and the UI
 * pieces that link themselves in. Those pieces are the chat panel, the invite panel and the
 * friends list. Each UI call does nothing while its view is unlinked. Incoming invitations are
 * stored in _userInvitation and shown as a dialog with accept, deny and reserve choices. Each
 * choice may open a confirmation whose "no" reopens the dialog without sound. LinkExternalManagers
 * must run before sending or handling invitations, since those dereference the manager fields and
 * the cached profile.
 */
using UnityEngine;
using JalraNix;

public class ChatManager : MonoSingletonBase<ChatManager>
{
  // PRIVATE MEMBERS
  private AppFramework _appFramework;
  private SpriteLibrary _spriteLibrary;
  private UserDataManager _userDataManager;
  private GameDataManager _gameDataManager;
  private NotificationManager _notificationManager;
  private LocalizationManager _localizationManager;
  private SmartFoxManager _smartFoxManager;

  private UserProfile _userProfile;
  private ChatPanel _chatPanel;
  private InviteToPlay _inviteToPlay;
  private FriendsWait _friendsWait;
  /// <summary>
  /// Holds the one invitation the dialog and its callbacks act on. Each new invitation replaces it,
  /// so pending callbacks use the latest one.
  /// </summary>
  private UserInvitation _userInvitation = new UserInvitation();

  /// <summary>
  /// Cast to int as the message type code sent over the network, so GAME_INVITATION goes out as 2.
  /// </summary>
  public enum MessageTypes
  {
    CHAT, GIFT, GAME_INVITATION
  }

  protected override void InitSingleton()
  {
  }

  public override void LinkExternalManagers()
  {
    if (_appFramework == null)
    {
      _appFramework = AppFramework.Instance;
    }

    if (_spriteLibrary == null)
    {
      _spriteLibrary = SpriteLibrary.Instance;
    }

    if (_notificationManager == null)
    {
      _notificationManager = NotificationManager.Instance;
    }

    if (_localizationManager == null)
    {
      _localizationManager = LocalizationManager.Instance;
    }

    if (_smartFoxManager == null)
    {
      _smartFoxManager = SmartFoxManager.Instance;
    }

    if (_userDataManager == null)
    {
      _userDataManager = UserDataManager.Instance;
      // The profile is captured only on the first link, when the manager field is still null.
      _userProfile = _userDataManager.GetUserProfile();
    }

    if (_gameDataManager == null)
    {
      _gameDataManager = GameDataManager.Instance;
    }
  }

  // ==============================
  // CHAT PANEL
  // ==============================
  public void LinkChatPanel(ChatPanel chatPanel)
  {
    // The panel registers itself. Chat methods below silently skip while this is null.
    _chatPanel = chatPanel;
  }

  public void UnlinkChatPanel()
  {
    _chatPanel = null;
  }

  public void ClearChatPanel()
  {
    if (_chatPanel != null)
    {
      _chatPanel.ClearMessages();
    }
  }

  public void ShowChatPanel(bool showHandle = true)
  {
    if(_chatPanel != null)
    {
      _chatPanel.Show(showHandle);
    }
  }

  public void HideChatPanel()
  {
    if (_chatPanel != null)
    {
      _chatPanel.Hide();
    }
  }

  public void CollapseChatPanel()
  {
    if (_chatPanel != null)
    {
      _chatPanel.Collapse(0);
    }
  }

  // ==============================
  // FRIENDS WAIT
  // ==============================
  public void LinkFriendsWait(FriendsWait friendsWait)
  {
    _friendsWait = friendsWait;
  }

  public void UnlinkFriendsWait()
  {
    _friendsWait = null;
  }

  public void LinkInviteToPlay(InviteToPlay inviteToPlay)
  {
    _inviteToPlay = inviteToPlay;
  }

  public void UnlinkInviteToPlay()
  {
    _inviteToPlay = null;
  }

  public void UpdateOnlineBuddies()
  {
    if(_friendsWait != null)
    {
      _friendsWait.UpdateOnlineBuddies();
    }
  }

  public void ShowInviteToPlay(GameSettings gameSettings, string excludeP1Id, string excludeP2Id, string excludeP3Id)
  {
    if(_inviteToPlay != null)
    {
      // Uses the room last joined at call time, plus the bet settings and up to three player ids
      // to exclude.
      _inviteToPlay.Show(
        _smartFoxManager.GetLastJoinedRoomId(), 
        gameSettings.BetUnitsId, gameSettings.BetAmount, gameSettings.MinimumRounds, 
        excludeP1Id, excludeP2Id, excludeP3Id
        );
    }
  }

  // ==============================
  // RECEIVE CHAT
  // ==============================
  public void ReceivePublicMessage(string senderName, string senderAvatar, string message, bool isFromSender = false)
  {
    if(_chatPanel != null)
    {
      _chatPanel.NewMessage(senderName, senderAvatar, message, isFromSender);
    }
  }

  // ==============================
  // SEND CHAT
  // ==============================
  public void SendPublicMessage(string message)
  {
    // Only sends. Messages reach the panel solely through ReceivePublicMessage.
    _smartFoxManager.SendPublicMessage(_userProfile.FirstName, _userProfile.UserName, message);
  }

  // ==============================
  // GAME INVITATION
  // ==============================
  public void ReceiveGameInvitation(string playerId, int battleId, int betId)
  {
    // A fresh object leaves any previously shown invitation untouched. Both ids are numeric
    // strings parsed with Convert.ToInt32, and ToAcctId is the local user.
    _userInvitation = new UserInvitation();
    _userInvitation.FromAcctId = System.Convert.ToInt32(playerId);
    _userInvitation.ToAcctId = System.Convert.ToInt32(_userProfile.AcctId);
    _userInvitation.BetId = betId;
    _userInvitation.BattleId = battleId;
    ShowGameInvitationDialog();
  }

  public void ShowGameInvitation(UserInvitation userInvitation)
  {
    _userInvitation = userInvitation;
    ShowGameInvitationDialog();
  }

  private void ShowGameInvitationDialog(bool playSound = true)
  {
    // The bet id selects the game item whose thumbnail and name the dialog shows.
    GameItem _battleData = _gameDataManager.GameItems.GetData(_userInvitation.BetId);
    UserBuddy inviter = _userDataManager.UserBuddies.GetData(_userInvitation.FromAcctId);

    // Invitations from accounts not in the buddy list produce no dialog.
    if (inviter != null)
    {
      _notificationManager.ShowBattleInvitation(
        _userInvitation.FromAcctId.ToString(), 
        inviter.Name, inviter.Avatar, 
        _battleData.Thumbnail, _battleData.ItemName, 
        playSound, OnGameInvitationAccept, OnGameInvitationDeny, () => {
          // The reserve choice acts only away from the lobby; in the lobby it does nothing.
          if (!_appFramework.IsAtLobbyScreen()) {
            OnGameInvitationReserve();
          }
        }
      );
    }
  }

  private void OnGameInvitationAccept()
  {
    // In the lobby the game is joined at once. In a game the player must first confirm quitting.
    // On any other screen nothing happens.
    if (_appFramework.IsAtLobbyScreen())
    {
      OnGameInvitationConfirmAccept();
    }
    else if(_appFramework.IsAtGameScreen())
    {
      // Answering no reopens the invitation dialog silently, so the player can choose again.
      _notificationManager.ShowConfirm("Join Now",
          "Do you want to Quit your current game and Accept the private Battle Game invitation?",
          _localizationManager.GetLocalizedString("BTN_YES"), _localizationManager.GetLocalizedString("BTN_NO"),
          OnGameInvitationConfirmAccept,
          () => { ShowGameInvitationDialog(false); }
          );
    }
  }

  private void OnGameInvitationConfirmAccept()
  {
    _notificationManager.JoinPrivateGame(
      _userInvitation.BattleId,
      () => {
        TraceLog("JOIN PRIVATE GAME SUCCESS! ");
        _appFramework.IsMultiplayer = true;
        _userDataManager.UserInvitations.ClearList();
        _appFramework.LoadGameScreen(false);
      }
    );
  }

  private void OnGameInvitationReserve()
  {
    _notificationManager.ShowConfirm(
      "Reserve Seat",
      "Do you want to Reserve a seat on this private Battle Game? This will automatically Quit the current game at the end of the round.",
      _localizationManager.GetLocalizedString("BTN_YES"), _localizationManager.GetLocalizedString("BTN_NO"),
      OnGameInvitationConfirmReserve,
      () => { ShowGameInvitationDialog(false); }
    );
  }

  private void OnGameInvitationConfirmReserve()
  {
    // The invitation is stored as ACCEPTED before the reservation request, so the list holds it
    // while the seat is reserved.
    AddUserInvitation(UserInvitation.InvitationState.ACCEPTED);
    _notificationManager.ReservePrivateGame(_userInvitation.BattleId);
  }

  private void OnGameInvitationDeny()
  {
    _notificationManager.ShowConfirm(
      "Ignore Invitation",
      "Are you sure you want to ignore this private Battle Game?",
      _localizationManager.GetLocalizedString("BTN_YES"), _localizationManager.GetLocalizedString("BTN_NO"),
      OnGameInvitationConfirmDeny,
      () => { ShowGameInvitationDialog(false); }
    );
  }

  private void OnGameInvitationConfirmDeny()
  {
    // Denying only clears stored invitations. Nothing is sent to the inviter here.
    _userDataManager.UserInvitations.ClearList();
  }

  private void AddUserInvitation(UserInvitation.InvitationState status = UserInvitation.InvitationState.ACCEPTED)
  {
    _userInvitation.Status = status;
    // Clearing first keeps at most one stored invitation, keyed by the inviter's account id.
    _userDataManager.UserInvitations.ClearList();
    _userDataManager.UserInvitations.PutData(_userInvitation.FromAcctId, _userInvitation);
  }

  public void SendGameInvitation(System.Collections.Generic.List<string> buddyList, int battleId, int betId)
  {
    // Sends one message per buddy id, so an empty list sends nothing.
    foreach(string recepientId in buddyList)
    {
      _smartFoxManager.SendGameInvitation(recepientId, (int)MessageTypes.GAME_INVITATION, battleId, betId);
    }
  }
}
