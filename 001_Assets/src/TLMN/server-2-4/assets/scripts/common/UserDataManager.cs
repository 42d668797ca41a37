/*
 * Keeps the local player's state: a profile with stats, int-keyed collections of items, bonuses,
 * orders, achievements, notifications, messages, buddies, invitations and quests, a list of saved
 * games, and a pending top-up deal id. On singleton start it fills offline defaults through
 * SetOfflineProfile(true), so every collection exists before any getter is used.
 * LinkExternalManagers must run before IsUserVIP or IsUserJoinedInTournament, because both call
 * the linked game data manager. The helper methods scan the collections' lists and return either
 * the first match or a filtered list. The pending top-up deal id decides whether top-up
 * notifications are shown.
 */
using UnityEngine;
using System.Collections.Generic;

using JalraNix;
using JalraNix.Utilities;
using Sfs2X.Entities.Data;



public class UserDataManager : MonoSingletonBase<UserDataManager>
{
	private UserProfile _userProfile;
	private DataManager<int, UserItem> _userItems;
	private DataManager<int, UserBonus> _userBonuses;
	private DataManager<int, UserOrder> _userOrders;
	private DataManager<int, UserAchievement> _userAchievements;
	private DataManager<int, UserNotification> _userNotifications;
	private DataManager<int, UserMessage> _userMessages;
	private DataManager<int, UserBuddy> _userBuddies;
	private DataManager<int, UserInvitation> _userInvitations;
	private DataManager<int, UserQuest> _userQuests;
	private List<SavedGame> _userSavedGames;
	/// <summary>
	/// An empty string means no pending deal; the notification helpers hide top-up deals unless
	/// this is set.
	/// </summary>
	private string _topupDealExternalId;
	
	// other managers
	private GameDataManager _gameDataManager;
	
	/// <summary>
	/// Assigned a new empty list only when SetOfflineProfile runs with initAll true.
	/// </summary>
	public List<string> UserInvites {get; set;}
	
	public bool IsPlayingTournament {get; set;}
	public bool IsValidToPlayTournament {get; set;}	
	
	
    //--------------------------------------
    //  INITIALIZE
    //--------------------------------------
    protected override void InitSingleton()
    {
    	// Builds every container and the default profile, so the property getters never return
    	// unset collections after startup.
    	InitUserData();
    }
    
    public override void LinkExternalManagers()
    {
    	// The reference is fetched once and kept; later calls do nothing.
    	if (_gameDataManager == null)
    		_gameDataManager = GameDataManager.Instance;
    	
    }
	
	private void InitUserData()
	{
		SetOfflineProfile(true);
		IsPlayingTournament = false;
		_topupDealExternalId = string.Empty;
	}
	
	
	//--------------------------------------
    //  GET / SET
    //--------------------------------------
	public bool IsUserVIP()
	{
		return _gameDataManager.IsMembershipVIP(_userProfile.Membership);
	}
	
	public bool IsUserJoinedInTournament()
	{
		int eventId = _userProfile.EventId;
		bool isValidEvent = _gameDataManager.IsTournamentActive(eventId);
		// Both conditions must hold, so an eventId of 0 or below gives false even when the game
		// data reports that id as active.
		return (eventId>0 && isValidEvent);
	}
	
	public bool HasPendingTopupDeal()
	{
		// Both null and empty count as no pending deal.
		return !string.IsNullOrEmpty(_topupDealExternalId);
	}
	
	public void ClearPendingTopupDealId()
	{
		_topupDealExternalId = string.Empty;
	}
	
	public void SetPendingTopupDealId(string pendingTopupDealId)
	{
		_topupDealExternalId = pendingTopupDealId;
	}
	
	
	public UserProfile GetUserProfile()
	{
		return _userProfile;
	}
	
	public DataManager<int, UserItem> UserItems
	{
		get { return _userItems; }
	}
	
	public DataManager<int, UserBonus> UserBonuses
	{
		get { return _userBonuses; }
	}
	
	public DataManager<int, UserOrder> UserOrders
	{
		get { return _userOrders; }
	}
	
	public DataManager<int, UserAchievement> UserAchievements
	{
		get { return _userAchievements; }
	}
	
	public DataManager<int, UserNotification> UserNotifications
	{
		get { return _userNotifications; }
	}
	
	public DataManager<int, UserMessage> UserMessages
	{
		get { return _userMessages; }
	}
	
	public DataManager<int, UserBuddy> UserBuddies
	{
		get { return _userBuddies; }
	}
	
	public DataManager<int, UserInvitation> UserInvitations
	{
		get { return _userInvitations; }
	}
	
	public DataManager<int, UserQuest> UserQuests
	{
		get { return _userQuests; }
	}
	
	public List<SavedGame> UserSavedGames
	{
		get { return _userSavedGames; }
	}
	
	public SavedGame GetSavedGame(GameSettings.GameModes gameMode)
	{
		SavedGame result = null;
		// Only BASIC mode is searched; any other mode returns null without scanning.
		if (gameMode == GameSettings.GameModes.BASIC)
		{
			foreach (SavedGame sg in UserSavedGames)
			{
				// A saved game qualifies only with a non-empty table name and a status other than
				// GAMEOVER; the first one found wins.
				if (sg.TableName != string.Empty && sg.Status != GameState.GameStatus.GAMEOVER && sg.GameMode == GameSettings.GameModes.BASIC)
				{
					result = sg;
					break;
				}
			}
		}
		
		return result;
	}
	
	public void RemoveSavedGame(GameSettings.GameModes gameMode)
	{
		int nn = _userSavedGames.Count;
		for (int i=0; i<nn; ++i)
		{
			// Removes only the first entry with the matching mode. The break is needed because
			// RemoveAt shifts later items down while nn still holds the old count.
			if (_userSavedGames[i].GameMode == gameMode)
			{
				_userSavedGames.RemoveAt(i);
				break;
			}
		}
	}
	
	public void AddUserItem(int itemId, int quantity)
	{
		UserItem userItem = _userItems.GetData(itemId);
		// Quantities add up: an item held at 3 with quantity 2 becomes 5; an unknown id gets a new
		// entry.
		if (userItem != null)
			userItem.Quantity += quantity;
		else
			_userItems.PutData(itemId, new UserItem(itemId, quantity));
	}
	
	// Init data offline
	public void SetOfflineProfile(bool initAll = false)
	{
		// With initAll false the existing containers are kept, but the profile fields below are
		// still overwritten and the three lists at the end are cleared.
		if (initAll)
		{
			_userProfile = new UserProfile();
			
			_userItems = new DataManager<int, UserItem>();
			_userBonuses = new DataManager<int, UserBonus>();
			_userOrders = new DataManager<int, UserOrder>();
			_userAchievements = new DataManager<int, UserAchievement>();
			_userNotifications = new DataManager<int, UserNotification>();
			_userMessages = new DataManager<int, UserMessage>();
			_userBuddies = new DataManager<int, UserBuddy>();
			_userInvitations = new DataManager<int, UserInvitation>();
			_userQuests = new DataManager<int, UserQuest>();
			
			_userSavedGames = new List<SavedGame>();
			UserInvites = new List<string>();
		}
		
		// user profile
		_userProfile.FirstName = "You";
		_userProfile.Membership = 100;
		UserStats us = _userProfile.GetUserStats();
		// Chips are stored in prefs as a float and cast to long. If the stored value is missing or
		// at most 0, the balance becomes 10000 and is saved back, so the next call reads 10000.
		us.GameUnits = (long)AppPrefs.GetFloat("P1ChipsTemp", 0f);
		if (us.GameUnits <= 0)
		{
			us.GameUnits = 10000;
			
			AppPrefs.SetFloat("P1ChipsTemp", us.GameUnits);
		}
		us.GameCurrency = 0;
		us.ExpLevel = 1;
		us.ExpValue = 0;
		us.TongJar = 0;
        
		// Achievements, notifications and bonuses are cleared on every call, but items, orders,
		// messages, buddies, invitations and quests are not.
		_userAchievements.ClearList();
		_userNotifications.ClearList();
		_userBonuses.ClearList();
	}
	
	
	// HELPERS
	public List<UserNotification> GetPriorityUserNotifications()
    {
        List<UserNotification> resultList = new List<UserNotification>();
        List<UserNotification> userNotificationList = UserNotifications.GetDataList(1);
        foreach (UserNotification item in userNotificationList)
        {
            // Only category 11 notifications are kept, and top-up deals among them only while a
            // pending deal id is set.
            if (item.Category == 11)
            {
                if (item.IsTopupDeal())
                {
                    if (HasPendingTopupDeal()) resultList.Add(item);
                }
                else
                    resultList.Add(item);
            }
        }
        return resultList;
    }
    
    public List<UserNotification> GetAllUserNotifications()
    {
        List<UserNotification> resultList = new List<UserNotification>();
        List<UserNotification> userNotificationList = UserNotifications.GetDataList(1);
        foreach (UserNotification item in userNotificationList)
        {
            // Same top-up gating as the priority list, but with no category filter.
            if (item.IsTopupDeal())
            {
                if (HasPendingTopupDeal()) resultList.Add(item);
            }
            else
                resultList.Add(item);
        }
        return resultList;
    }
	
	public UserBonus GetUserBonusByType(GameBonus.GameBonusTypes bonusType)
	{
		UserBonus result = null;
		List<UserBonus> userBonusList = UserBonuses.GetDataList(1);
		foreach (UserBonus item in userBonusList)
		{
			// The enum is cast to byte before comparing it with BonusId; the first match is
			// returned.
			if (item.BonusId == (byte)bonusType)
			{
				result = item;
				break;
			}
		}
		
		return result;
	}
	
	public UserOrder GetPendingOrderByProductId(int productId)
	{
		UserOrder result = null;
		List<UserOrder> userOrderList = UserOrders.GetDataList(1);
		foreach (UserOrder item in userOrderList)
		{
			// The status must equal "PENDING" exactly, case included.
			if (item.ProductId == productId && item.OrderStatus == "PENDING")
			{
				result = item;
				break;
			}
		}
		return result;
	}
	
	public bool DidOrderProduct(int productId)
	{
		bool result = false;
		List<UserOrder> userOrderList = UserOrders.GetDataList(1);
		foreach (UserOrder item in userOrderList)
		{
			// Any order for the product counts, whatever its status.
			if (item.ProductId == productId)
			{
				result = true;
				break;
			}
		}
		return result;
	}
	
	public string GetSenderName(string senderId)
	{
		// Convert.ToInt32 returns 0 for a null string, which takes the fixed-name branch; a
		// non-numeric string throws FormatException.
		return GetSenderName(System.Convert.ToInt32(senderId));
	}
	
	public string GetSenderName(int senderId)
	{
		// Sender id 0 gets a fixed name; any other id is looked up among the buddies.
		return (senderId == 0) ? "Lotus Crew" : UserBuddies.GetData(senderId).Name;
	}
	
	public string GetSenderAvatar(string senderId)
	{
		return GetSenderAvatar(System.Convert.ToInt32(senderId));
	}
	
	public string GetSenderAvatar(int senderId)
	{
		return (senderId == 0) ? "TW" : UserBuddies.GetData(senderId).Avatar;
	}
	
	public List<UserMessage> GetMessagesByType(UserMessage.MessageTypes messageType, bool includeRead = true)
	{
		List<UserMessage> result = new List<UserMessage>();
		List<UserMessage> userMessageList = UserMessages.GetDataList(1);
		
		foreach (UserMessage item in userMessageList)
		{
			// Only MAIL honours includeRead; GIFT and INVITATION always return unread messages
			// only, whatever the flag.
			if ((messageType == UserMessage.MessageTypes.MAIL && item.IsMail() && (item.IsUnread() || includeRead)) ||
				(messageType == UserMessage.MessageTypes.GIFT && item.IsGift() && item.IsUnread()) ||
				(messageType == UserMessage.MessageTypes.INVITATION && item.IsInvitation() && item.IsUnread())
				 )
				result.Add(item);
		}
		
		return result;
	}
	
	public int GetTotalUnreadMessages(UserMessage.MessageTypes messageType = UserMessage.MessageTypes.MAIL)
	{
		// Passing false counts only unread messages of the given type.
		return GetMessagesByType(messageType, false).Count;
	}
	
	public void SetMessageRead(int uniqueId)
	{
		UserMessage message = UserMessages.GetData(uniqueId);
		
		// An id with no stored message is ignored.
		if (message != null)
			message.Status = 0;
	}
	
	public int GetTotalOnlineBuddies()
	{
		int nn = 0;
		List<UserBuddy> userBuddyList = UserBuddies.GetDataList(1);
		foreach (UserBuddy item in userBuddyList)
		{
			// Counts the buddies whose IsOnline flag is true.
			if (item.IsOnline) ++nn;
		}
		return nn;
	}
	
	public UserInvitation GetInvitationByState(UserInvitation.InvitationState state)
	{
		UserInvitation result = null;
		List<UserInvitation> userInvitationList = UserInvitations.GetDataList(1);
		foreach (UserInvitation item in userInvitationList)
		{
			// Returns the first invitation in list order with the requested state, or null if
			// there is none.
			if (item.Status == state)
			{
				result = item;
				break;
			}
		}
		
		return result;
	}
	
	public void ResetVipStatus()
	{
		// Sets Membership to the same value the offline profile uses, and the expiry to the Unix
		// epoch.
		_userProfile.Membership = 100;
		_userProfile.VipExpiryDate = DateTimeUtils.StrToDate("1970-01-01 00:00:00");
	}
}
