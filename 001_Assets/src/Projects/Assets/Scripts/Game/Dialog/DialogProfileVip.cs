/*
 * Fills a multi-page profile modal from a JSON string. SetParams merges the JSON into the stored
 * params object, resets the pooled panels, writes the text fields and picks the VIP badge sprite,
 * then opens the requested page. ShowPage hides every page, shows one by number and sets the title
 * to match. OnBackClick uses the page number saved by ShowPage to step back. The items page is
 * filled from the user's item list with pooled entries, and each entry reports back through
 * OnItemAction. ShowInfo maps a benefit key to an info code and raises it through the error
 * manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using org.json;
using System.Collections.Generic;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Util;
using SmartFoxClientAPI.Data;
using com.mirifen.fw.core;
using com.mirifen.fw.utilities;

public class ProfileDialog : BaseModalDialog
{
	/// <summary>
	/// JsonUtility.FromJsonOverwrite only overwrites fields present in the JSON. The constructor
	/// defaults keep strings non-empty-safe and the button params non-null when the JSON leaves
	/// them out.
	/// </summary>
	[Serializable]
	public class ProfileDialogParams
	{
		public string 		Title;
		public string 		FbId;
		public string 		Name;
		public string       Stats;
		public string       Records;
		public string 		Chips;
		public string 		Coins;
		public string 		ExpLevel;
		public string 		ExpValue;
		public float 		ExpProgress;
		public string 		Membership;
		/// <summary>
		/// VipPoints and VipPointsNext are only compared in SetParams: the tier badge from
		/// MembershipId is shown only when VipPoints reaches VipPointsNext.
		/// </summary>
		public int			VipPoints;
		public int			VipPointsNext;
		/// <summary>
		/// Values 0 to 4 pick the basic, bronze, silver, gold and platinum badge sprites; other
		/// values leave the icon's sprite as it was.
		/// </summary>
		public int			MembershipId;
		public string 		Winnings;
		public string 		PlayerSince;
		/// <summary>
		/// Page number handed to ShowPage: 2 VIP club, 3 VIP benefits, 4 achievements, 5 items, any
		/// other value the main page.
		/// </summary>
		public int 			ProfilePage;
		public bool 		IsOpponent;
		public bool 		ItemsEnabled;
		public bool 		AchievementsEnabled;
		public ButtonActionParams ButtonAction1;
		public ButtonActionParams ButtonAction2;

		public ProfileDialogParams()
		{
            FbId = string.Empty;
			Name = string.Empty;
			Stats = string.Empty;
			Records = string.Empty;
			Chips = string.Empty;
			Coins = string.Empty;
			ExpLevel = string.Empty;
			ExpValue = string.Empty;
			ExpProgress = 0;
			Membership = string.Empty;
			VipPoints = 0;
			VipPointsNext = 0;
			Winnings = string.Empty;
			PlayerSince = string.Empty;
			IsOpponent = false;
			ButtonAction1 = new ButtonActionParams();
			ButtonAction2 = new ButtonActionParams();
    	}
	}

	[SerializeField] private ObjectPool _ItemsObjectPool;
	[SerializeField] private ObjectPool _AchievementsObjectPool;
	[SerializeField] private TextMeshProUGUI _Stats;
	[SerializeField] private TextMeshProUGUI _Records;
	[SerializeField] private TextMeshProUGUI _Chips;
	[SerializeField] private TextMeshProUGUI _Coins;
	[SerializeField] private TextMeshProUGUI _ExpLevel;
	[SerializeField] private TextMeshProUGUI _ExpValue;
	[SerializeField] private Slider _ExpProgress;
	[SerializeField] private TextMeshProUGUI _Membership;
	[SerializeField] private TextMeshProUGUI _Winnings;
	[SerializeField] private TextMeshProUGUI _PlayerSince;
	[SerializeField] private PlayerAvatar _PlayerAvatar;
	[SerializeField] private ContentSizeFitter _StatsContentFitter;
	[SerializeField] private GameObject _MainPage;
	[SerializeField] private GameObject _VipClubPage;
	[SerializeField] private GameObject _VipBenefitsPage;
	[SerializeField] private GameObject _AchievementsPage;
	[SerializeField] private GameObject _ItemsPage;
	[SerializeField] private GameObject _BackButton;
	[SerializeField] private VipClub _VipClub;
	[SerializeField] private GameObject _ConfirmUpgrade;
	[SerializeField] private GameObject _VipButton;
	[SerializeField] private GameObject _VipGlow;
	[SerializeField] private Image _VipIcon;
	[SerializeField] private GameObject _ItemsButton;
	[SerializeField] private GameObject _AchievementsButton;
	
	/// <summary>
	/// One instance is reused across SetParams calls, so fields missing from a later JSON keep the
	/// values from the earlier one.
	/// </summary>
	private ProfileDialogParams _profileDialogParams = new ProfileDialogParams();
	/// <summary>
	/// Written by ShowPage and read by OnBackClick to decide where Back leads.
	/// </summary>
	private int _currentPage;
	/// <summary>
	/// Kept apart from _TextTitle because subpages overwrite that label; returning to the main page
	/// restores this text.
	/// </summary>
	private string _mainPageTitle;
	/// <summary>
	/// Cached from the items pool's prefab on the first InitObjectPools call and used by
	/// PopulateItems to instantiate entries.
	/// </summary>
	private GameObject _itemsPrefab;
	private GameObject _achievementsPrefab;

	public override void ExecuteCmd(string cmd, string serializedParams)
    {
	}

	public override void SetParams(string serializedParams)
	{
		// An empty string leaves every field and page as it was.
		if(serializedParams != string.Empty)
		{
			JsonUtility.FromJsonOverwrite(serializedParams, _profileDialogParams);

			// Pools are registered and cleared before any page is shown, so opening the items page
			// below starts from an empty list.
			InitObjectPools();
			ClearPanels();

			// The fitter is off while all texts change and is turned back on afterwards, so it
			// sizes against the new content.
			_StatsContentFitter.enabled = false;
			
			_mainPageTitle = _profileDialogParams.Title;
			_Stats.text = _profileDialogParams.Stats;
			_Records.text = _profileDialogParams.Records;
			_Chips.text = _profileDialogParams.Chips;
			_Coins.text = _profileDialogParams.Coins;
			_ExpLevel.text = _profileDialogParams.ExpLevel;
			_ExpValue.text = _profileDialogParams.ExpValue;
			_ExpProgress.value = _profileDialogParams.ExpProgress;
			_Membership.text = _profileDialogParams.Membership;
			_Winnings.text = _profileDialogParams.Winnings;
			_PlayerSince.text = _profileDialogParams.PlayerSince;
			// Hidden when the profile belongs to an opponent, so VIP pages cannot be reached from
			// their profile.
			_VipButton.SetActive(!_profileDialogParams.IsOpponent);
			if(_SpriteLibrary != null)
			{
				// An empty Name is shown as "You"; the avatar starts from the DEFAULT sprite.
				_PlayerAvatar.SetPlayer(_SpriteLibrary.GetSpriteByKey("DEFAULT"), _profileDialogParams.Name == string.Empty ? "You" : _profileDialogParams.Name ,_profileDialogParams.FbId, null);
				// Example: VipPoints 500 and VipPointsNext 1000 give the basic badge whatever
				// MembershipId is; 1000 and 1000 give the tier badge, with the glow for id 4.
				if(_profileDialogParams.VipPoints >= _profileDialogParams.VipPointsNext)
				{
					switch(_profileDialogParams.MembershipId)
					{
						case 0:
						_VipIcon.sprite = _SpriteLibrary.GetSpriteByKey("VIP_BASIC_BIG");
						break;
						
						case 1:
						_VipIcon.sprite = _SpriteLibrary.GetSpriteByKey("VIP_BRONZE_BIG");
						break;
						
						case 2:
						_VipIcon.sprite = _SpriteLibrary.GetSpriteByKey("VIP_SILVER_BIG");
						break;
						
						case 3:
						_VipIcon.sprite = _SpriteLibrary.GetSpriteByKey("VIP_GOLD_BIG");
						break;
						
						case 4:
						_VipIcon.sprite = _SpriteLibrary.GetSpriteByKey("VIP_PLATINUM_BIG");
						_VipGlow.SetActive(true);
						break;
					}
				}
				else
					_VipIcon.sprite = _SpriteLibrary.GetSpriteByKey("VIP_BASIC_BIG");
			}
			_StatsContentFitter.enabled = true;

			// Runs after _mainPageTitle is set, because the default page reads it.
			ShowPage(_profileDialogParams.ProfilePage);

			_ItemsButton.SetActive(_profileDialogParams.ItemsEnabled);
			_AchievementsButton.SetActive(_profileDialogParams.AchievementsEnabled);

			// Captions are written only when the matching action button exists.
			if(_ButtonAction1 != null)
			{
				_ButtonCaption1.text = _profileDialogParams.ButtonAction1.Caption;
			}
			if(_ButtonAction2 != null)
			{
				_ButtonCaption2.text = _profileDialogParams.ButtonAction2.Caption;
			}
		}
	}

	public override string GetParams()
    {
        return string.Empty;
    }

	/// <summary>
	/// Called on each SetParams; only the items pool is registered with the manager here.
	/// </summary>
	void InitObjectPools()
	{
		ObjectPoolManager.Instance.AddObjectPool(_ItemsObjectPool);

		if(_itemsPrefab == null)
		{
			_itemsPrefab = _ItemsObjectPool.prefab.gameObject;
		}
	}

	void ClearPanels()
	{
		if(_ItemsObjectPool != null)
		{
			_ItemsObjectPool.ClearObjects();
		}

		if(_AchievementsObjectPool != null)
		{
			_AchievementsObjectPool.ClearObjects();
		}	
	}

	/// <summary>
	/// Example: from VIP benefits (3) Back goes to VIP club (2); from pages 2, 4 or 5 it goes to
	/// the main page (1).
	/// </summary>
	public void OnBackClick()
	{
		switch(_currentPage)
		{
			default:
			ShowPage(1);
			break;
			
			case 3:
			ShowPage(2);
			break;
		}
	} 

	/// <summary>
	/// Every page, the upgrade confirmation included, is hidden first so exactly one page stays
	/// visible; only the main page hides the Back button.
	/// </summary>
	public void ShowPage(int page)
	{
		_currentPage = page;
		_MainPage.SetActive(false);
		_VipClubPage.SetActive(false);
		_ConfirmUpgrade.SetActive(false);
		_VipBenefitsPage.SetActive(false);
		_AchievementsPage.SetActive(false);
		_ItemsPage.SetActive(false);
		_BackButton.SetActive(true);

		switch(page)
		{
			case 2:
			_VipClubPage.SetActive(true);
			_TextTitle.text = "VIP Club";
			// The VIP club is refreshed on every visit, with the current sprite library.
			_VipClub.Show(_SpriteLibrary);
			break;
			
			case 3:
			_VipBenefitsPage.SetActive(true);
			_TextTitle.text = "VIP Benefits";
			break;
			
			case 4:
			_AchievementsPage.SetActive(true);
			_TextTitle.text = "Achievements";
			break;
			
			case 5:
			_ItemsPage.SetActive(true);
			_TextTitle.text = "Items";
			// Cleared and rebuilt on each visit, so entries are not added twice.
			PopulateItems(true);
			break;
			
			default:
			_BackButton.SetActive(false);
			_MainPage.SetActive(true);
			_TextTitle.text = _mainPageTitle;
			break;
		}
	}

	void PopulateItems(bool forceClear = false)
	{
		List<UserItem> itemList = UserDataManager.Instance.UserItems.GetDataList(1);
		// One data object is reused for all entries; it is turned into JSON for each entry before
		// the next iteration overwrites it.
		ItemEntry.ItemEntryData itemEntryData = new ItemEntry.ItemEntryData ();

		if(forceClear && _ItemsObjectPool != null)
		{
			_ItemsObjectPool.ClearObjects();
		}
		
		foreach(UserItem item in itemList)
		{
			// Entries are parented to this dialog's transform, and moving each one to last sibling
			// keeps the on-screen order the same as itemList.
			GameObject obj = ObjectPoolManager.Instance.Instantiate(_itemsPrefab, Vector3.zero, gameObject.transform);
			ItemEntry itemEntry = obj.GetComponent<ItemEntry>();
			itemEntryData.ItemId = item.ItemId.ToString();
			itemEntryData.Quantity = item.Quantity;
			itemEntry.ShowEntry(_SpriteLibrary, JsonUtility.ToJson(itemEntryData), OnItemAction);
			itemEntry.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// The action arrives as JSON; ItemId is turned into an int with Convert.ToInt32, which throws
	/// on non-numeric text, before the game item lookup.
	/// </summary>
	void OnItemAction(string serializedParams)
	{
		ItemEntry.ItemEntryAction action = new ItemEntry.ItemEntryAction();
		JsonUtility.FromJsonOverwrite(serializedParams, action);
		GameItem item = GameDataManager.Instance.GameItems.GetData(Convert.ToInt32(action.ItemId));

		if(item != null)
		{

		}
	}

    public void ShowInfo(string infoKey)
    {
        // Starts as the chips-unlocked code, so an unknown key is logged and still raises this
        // code.
        GameErrorManager.InfoCodes infoCode = GameErrorManager.InfoCodes.BENEFITS_CHIPS_UNLOCKED;

        switch (infoKey)
        {
            case "CHIP_LEVEL":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_CHIPS_UNLOCKED;
                break;
            case "NO_ADS":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_ADS_DISABLED;
                break;
            case "SETTINGS":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_CUSTOMIZE_SETTINGS;
                break;
            case "MEGA_JACKPOT":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_MEGA_JACKPOTS;
                break;
            case "AUTO_MUCK":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_AUTO_MUCK;
                break;
            case "DAILY_BONUS":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_DAILY_BONUS;
                break;
            case "FREE_CHIPS":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_FREE_CHIPS;
                break;
            case "EXP_BONUS":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_EXP_BONUS;
                break;
            case "REFERRALS":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_MAX_REFERRALS;
                break;
            case "CHIPS_PURCHASE":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_CHIPS_PURCHASE;
                break;
            case "COINS_PURCHASE":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_GOLD_PURCHASE;
                break;
            case "TONG_JAR":
                infoCode = GameErrorManager.InfoCodes.BENEFITS_TONG_JAR;
                break;
            default:
                AppDebug.Log("Show Info: " + infoKey);
                break;
        }

        GameErrorManager.Instance.RaiseInfoEvent(infoCode);
    }
}
