/*
 * Drives a player profile popup with several pages. Show reads JSON into a reused params object,
 * and SetFields then fills every label, the avatar and the VIP visuals. SetButtons sets button
 * captions and visibility, and Show finally copies Command and Data into the payload that
 * OnPopupAction sends back with the popup key. SetFields ends by calling ShowPage, which hides
 * every page, shows one and sets the title; the main title is cached first so that returning to
 * MAIN restores it. The items page is filled from the user's items through pooled ItemEntry rows,
 * and ShowInfo maps benefit keys to info notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;


public class PlayerProfilePopup : JalraNix.UI.PopupBase
{
    #region Enumerators
    /// <summary>
    /// Each action has an explicit number, and EXIT is set apart at 99.
    /// </summary>
    public enum Actions
    {
        INIT = 0,
        OK = 1,
        BUY_CHIPS = 2,
        BUY_GOLD = 3,
        BUY_ITEM = 4,
        VIP_UPGRADE = 5,
        COLLECT_REWARD = 6,
        EXIT = 99
    }

    /// <summary>
    /// Numbering starts at 1 to match the int passed to ShowPage(int). Any other int, including 0,
    /// ends up on the main page.
    /// </summary>
    public enum ProfilePages
    {
        MAIN = 1,
        VIP_CLUB = 2,
        VIP_BENEFITS = 3,
        ACHIEVEMENTS = 4,
        ITEMS = 5
    }
    #endregion

    #region Inspector Variables
    // Page Components
    [SerializeField] Image _Icon = null;
    [SerializeField] TextMeshProUGUI _Title = null;
    [SerializeField] TextMeshProUGUI _Content = null;
    [SerializeField] TextMeshProUGUI _ButtonCaption1 = null;
    [SerializeField] TextMeshProUGUI _ButtonCaption2 = null;
    [SerializeField] TextMeshProUGUI _ButtonCaption3 = null;    
    // General
    [SerializeField] GameObject _ButtonContainer1 = null;
    [SerializeField] GameObject _ButtonContainer2 = null;
    [SerializeField] GameObject _ButtonContainer3 = null;    
    [SerializeField] TextMeshProUGUI _Stats = null;
    [SerializeField] TextMeshProUGUI _Records = null;
    [SerializeField] TextMeshProUGUI _Chips = null;
    [SerializeField] TextMeshProUGUI _Coins = null;
    [SerializeField] TextMeshProUGUI _ExpLevel = null;
    [SerializeField] TextMeshProUGUI _ExpValue = null;
    [SerializeField] Slider _ExpProgress = null;
    [SerializeField] TextMeshProUGUI _Membership = null;
    [SerializeField] TextMeshProUGUI _Winnings = null;
    [SerializeField] TextMeshProUGUI _PlayerSince = null;
    [SerializeField] TextMeshProUGUI _AppVersion = null;
    [SerializeField] PlayerAvatar _PlayerAvatar = null;
    [SerializeField] ContentSizeFitter _StatsContentFitter = null;
    [SerializeField] GameObject _MainPage = null;
    [SerializeField] GameObject _VipClubPage = null;
    [SerializeField] GameObject _VipBenefitsPage = null;
    [SerializeField] GameObject _AchievementsPage = null;
    [SerializeField] GameObject _ItemsPage = null;
    [SerializeField] GameObject _BackButton = null;
    // VIP Club
    [SerializeField] VipClub _VipClub = null;
    [SerializeField] GameObject _ConfirmUpgrade = null;
    // VIP Glow
    [SerializeField] GameObject _VipButton = null;
    [SerializeField] GameObject _VipGlow = null;
    [SerializeField] Image _VipIcon = null;
    [SerializeField] Image _UnitsIcon = null;
    // Items
    [SerializeField] GameObject _ItemsButton = null;    
    [SerializeField] GameObject _AchievementsButton = null;
    /// <summary>
    /// Pool key used both to spawn item rows and to clear them before each refill of the items
    /// page.
    /// </summary>
    [SerializeField] string _ItemPoolKey = string.Empty;
    #endregion

    #region Local Variables
    /// <summary>
    /// Holds the caller's popup callback. Show replaces its listener, and OnPopupAction invokes it
    /// with the popup key and a JSON payload.
    /// </summary>
    SerializedEvent _onPopupAction = new SerializedEvent();
    /// <summary>
    /// Payload reused for every action: Command and Data come from the last Show, and Action comes
    /// from the last click.
    /// </summary>
    PopupEventData _popupEventData = new PopupEventData();
    PopupParams _popupParams = new PopupParams();
    /// <summary>
    /// Page last shown; OnBackClick reads it to decide where Back goes.
    /// </summary>
    ProfilePages _currentPage = ProfilePages.MAIN;
    /// <summary>
    /// Title taken from the params. It is kept because each subpage overwrites _Title, and MAIN
    /// must put it back.
    /// </summary>
    string _mainPageTitle = string.Empty;
    #endregion    

    #region External Managers    
    private SpriteLibrary _spriteLibrary = null;
    private ObjectPoolManager _objectPoolManager = null;
    private UserDataManager _userDataManager = null;
    private GameDataManager _gameDataManager = null;
    private NotificationManager _notificationManager = null;
    #endregion

    #region Internal Data Class/s
    [System.Serializable]
    public class PopupParams : PopupParamsBase
    {
        public string FbId = string.Empty;
        public string Name = string.Empty;
        public string CountryFlagKey = string.Empty;
        public string Stats = string.Empty;
        public string Records = string.Empty;
        public string Chips = string.Empty;
        public string Coins = string.Empty;
        public string Tokens = string.Empty;
        public string ExpLevel = string.Empty;
        public string ExpValue = string.Empty;
        public float ExpProgress = 0f;
        public string Membership = string.Empty;
        public int VipPoints = 0;
        public int VipPointsNext = 0;
        public int MembershipId = 0;
        public string Winnings = string.Empty;
        public string PlayerSince = string.Empty;
        public string AppVersion = string.Empty;
        public bool IsUser = false;
        public bool ItemsEnabled = false;
        public bool AchievementsEnabled = false;
        public ProfilePages ProfilePage = ProfilePages.MAIN;
    }

    [System.Serializable]
    public class PopupEventData : PopupEventBase
    {
        public Actions Action = Actions.INIT;
    }
    #endregion

    #region Setup

    public override void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
            _spriteLibrary = SpriteLibrary.Instance;

        if (_objectPoolManager == null)
            _objectPoolManager = ObjectPoolManager.Instance;

        if (_userDataManager == null)
            _userDataManager = UserDataManager.Instance;

        if (_gameDataManager == null)
            _gameDataManager = GameDataManager.Instance;

        if (_notificationManager == null)
            _notificationManager = NotificationManager.Instance;
    }

    #endregion

    #region Business Logic    

    public override void Hide(string serializedParams)
    {
        if (!string.IsNullOrEmpty(serializedParams)) { }
    }

    public override void Show(string popupKey, string serializedParams, UnityAction<string, string> onPopupAction)
    {
        _popupKey = popupKey;

        // An empty or null string leaves all visuals and the payload unchanged; only the callback
        // and the sibling order can change.
        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            // SetFields ends in ShowPage, so the page title it writes is final. SetButtons touches
            // only captions and button containers.
            SetFields();
            SetButtons();

            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        // Null keeps the previous listener; otherwise the new callback replaces all earlier ones.
        if (onPopupAction != null)
        {
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        // Moving the popup to last sibling draws it above the other children of the same parent.
        if (_SetOnTop)
            transform.SetAsLastSibling();
    }

    protected override void SetButtons()
    {
        if (_ButtonCaption1 != null)
        {
            _ButtonCaption1.text = _popupParams.ButtonLabel1;
        }

        if (_ButtonCaption2 != null)
        {
            _ButtonCaption2.text = _popupParams.ButtonLabel2;
        }

        if (_ButtonCaption3 != null)
        {
            _ButtonCaption3.text = _popupParams.ButtonLabel3;
        }

        // Each container is shown only when its label is non-empty. For example, labels "OK", "",
        // "" leave just the first button visible.
        if (_ButtonContainer1 != null)
        {
            _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1));
        }

        if (_ButtonContainer2 != null)
        {
            _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2));
        }

        if (_ButtonContainer3 != null)
        {
            _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
        }
    }

    protected override void SetFields()
    {
        if (_Title != null)
        {
            _Title.text = _popupParams.Title;
        }

        if (_Content != null)
        {
            string content = _popupParams.Content;

            // Only the user's own profile with non-empty content gets a number prefix; otherwise
            // the text is cleared. The prefix is one less than the parsed number but never below
            // 1: 5 gives "4" + content, while 1 or 0 both give "1" + content.
            if(!string.IsNullOrEmpty(content) && _popupParams.IsUser)
            {
                int level = content.RightParseInt(1);
                _Content.text = (level > 1 ? level - 1 : 1).ToString() + content;
            }               
            else
            {
                _Content.text = string.Empty;
            }            
        }

        if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey))
        {
            _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
        }

        // The fitter is off while the labels change and is switched back on afterwards, so it
        // sizes against the final texts.
        _StatsContentFitter.enabled = false;

        bool isDemoMode = false;
        
        // Cached before ShowPage runs at the end of SetFields; for MAIN, ShowPage writes this
        // title back to _Title.
        _mainPageTitle = _popupParams.Title;
        // From here on, the references are used without null checks, so each one must be assigned
        // in the inspector for SetFields to complete.
        _Stats.text = _popupParams.Stats;
        _Records.text = _popupParams.Records;
        // With isDemoMode false, the chips text and the "CHIP" sprite are the ones shown.
        _Chips.text = isDemoMode ? _popupParams.Tokens : _popupParams.Chips;
        _Coins.text = _popupParams.Coins;        
        _UnitsIcon.sprite = isDemoMode ? _spriteLibrary.GetSpriteByKey("TOKEN"): _spriteLibrary.GetSpriteByKey("CHIP");
        _ExpLevel.text = _popupParams.ExpLevel;
        _ExpValue.text = _popupParams.ExpValue;
        _ExpProgress.value = _popupParams.ExpProgress;
        _Membership.text = _popupParams.Membership;
        _Winnings.text = _popupParams.Winnings;
        _PlayerSince.text = _popupParams.PlayerSince;
        _AppVersion.text = _popupParams.AppVersion;
           
        // vip button
        _VipButton.SetActive(_popupParams.IsUser);

        // player icon
        _PlayerAvatar.SetPlayer(
                    _spriteLibrary.GetSpriteByKey("DEFAULT"), 
                    _popupParams.Name == string.Empty ? "You" : _popupParams.Name,
                    _popupParams.FbId,
                    _spriteLibrary.GetSpriteByKey(_popupParams.CountryFlagKey));

        // The game data manager gives the icon key for the membership id, and that key is then
        // resolved to a sprite.
        _VipIcon.sprite = _spriteLibrary.GetSpriteByKey(_gameDataManager.GetVipIconKey(_popupParams.MembershipId));

        // vip glow
        _VipGlow.SetActive(_gameDataManager.IsPlatinumVIP(_popupParams.MembershipId));        

        // Re-enabled only after every text above is set.
        _StatsContentFitter.enabled = true;

        // Opening the page also sets the title, which overrides the title written above for every
        // page other than MAIN.
        ShowPage(_popupParams.ProfilePage);

        // Items
        _ItemsButton.SetActive(_popupParams.ItemsEnabled);

        // Achievements
        _AchievementsButton.SetActive(_popupParams.AchievementsEnabled);
    }

    /// <summary>
    /// Back steps from VIP benefits to the VIP club. Every other page, including items and
    /// achievements, goes to MAIN.
    /// </summary>
    public void OnBackClick()
    {
        switch(_currentPage)
        {
            case ProfilePages.VIP_BENEFITS:
                ShowPage(ProfilePages.VIP_CLUB);
                break;

            default:
                ShowPage(ProfilePages.MAIN);
                break;
        }
    }

    /// <summary>
    /// Int entry point for UI events. The cast accepts any int, and values outside 1..5 fall to the
    /// default branch and show MAIN.
    /// </summary>
    public void ShowPage(int page)
    {
        ShowPage((ProfilePages)page);
    }

    public void ShowPage(ProfilePages page)
    {
        // Recorded before the switch so that OnBackClick sees the page just opened.
        _currentPage = page;

        // Every page, including the upgrade confirmation, is hidden first so that exactly one page
        // is active afterwards. Back is shown unless the MAIN branch turns it off.
        _MainPage.SetActive(false);
        _VipClubPage.SetActive(false);
        _ConfirmUpgrade.SetActive(false);
        _VipBenefitsPage.SetActive(false);
        _AchievementsPage.SetActive(false);
        _ItemsPage.SetActive(false);
        _BackButton.SetActive(true);

        switch (page)
        {
            case ProfilePages.VIP_CLUB:
                _VipClubPage.SetActive(true);
                _Title.text = "VIP Club";                
                // The VIP club component is told to show each time this page opens.
                _VipClub.Show();
                break;

            case ProfilePages.VIP_BENEFITS:
                _VipBenefitsPage.SetActive(true);
                _Title.text = "VIP Benefits";
                break;

            case ProfilePages.ACHIEVEMENTS:
                _AchievementsPage.SetActive(true);
                _Title.text = "Achievements";
                break;

            case ProfilePages.ITEMS:
                _ItemsPage.SetActive(true);
                _Title.text = "Items";
                // The list is rebuilt every time the page opens, clearing the pooled rows first.
                PopulateItems(true);
                break;

            case ProfilePages.MAIN:
            default:
                _BackButton.SetActive(false);
                _MainPage.SetActive(true);
                _Title.text = _mainPageTitle;
                break;
        }
    }

    private void PopulateItems(bool forceClear = false)
    {
        // Rows end up in this list's order, because each filled row is moved to last sibling.
        List<UserItem> userItems = _userDataManager.UserItems.GetDataList(1);
        
        if(forceClear)
            _objectPoolManager.ClearObjectPool(_ItemPoolKey);

        foreach (UserItem userItem in userItems)
        {
            // One pooled row is spawned per user item; a null spawn skips that item.
            GameObject goEntry = _objectPoolManager.Spawn(_ItemPoolKey, Vector3.zero, string.Empty, false, null);

            if (goEntry != null)
            {
                ItemEntry itemEntry = goEntry.GetComponent<ItemEntry>();
                // StartCoroutine runs the coroutine up to its first yield immediately, so each row
                // is filled during this loop rather than a frame later.
                StartCoroutine(CoPopulateItems(itemEntry, userItem));
            }
        }
    }

    private IEnumerator CoPopulateItems(ItemEntry itemEntry, UserItem userItem)
    {
        // A spawned object without an ItemEntry component is left unfilled.
        if (itemEntry != null)
        {
            // ItemId is passed as a string, and ItemEntry converts it back with Convert.ToInt32.
            ItemEntry.ItemEntryParams _itemEntryParams = new ItemEntry.ItemEntryParams
            {
                ItemId = userItem.ItemId.ToString(),
                Quantity = userItem.Quantity
            };
            // Each row reports to OnItemAction, and ShowEntry replaces any listener the pooled row
            // had before.
            itemEntry.ShowEntry(JsonUtility.ToJson(_itemEntryParams), OnItemAction);
            itemEntry.transform.SetAsLastSibling();
        }

        yield return null;
    }
    
    private void OnItemAction(ItemEntry.ResponseEventData responseData)
    {
        // Data is the item id string set by ItemEntry.ShowEntry. It is parsed back to look up the
        // game item, whose name is only logged.
        int itemId = Convert.ToInt32(responseData.Data);

        GameItem gameItem = _gameDataManager.GameItems.GetData(itemId);
        if (gameItem != null)
        {
            TraceLog("Item Selected: " + gameItem.ItemName);
        }         
    }

    public void ShowInfo(string infoKey)
    {        
        // The code starts as chips-unlocked, so an unknown key is logged and still shows that
        // info, because the call below runs for every key.
        NotificationManager.InfoCodes infoCode = NotificationManager.InfoCodes.BENEFITS_CHIPS_UNLOCKED;

        switch(infoKey)
        {
            case "CHIP_LEVEL":
                infoCode = NotificationManager.InfoCodes.BENEFITS_CHIPS_UNLOCKED;
                break;

            case "NO_ADS":
                infoCode = NotificationManager.InfoCodes.BENEFITS_ADS_DISABLED;
                break;

            case "SETTINGS":
                infoCode = NotificationManager.InfoCodes.BENEFITS_CUSTOMIZE_SETTINGS;
                break;

            case "MEGA_JACKPOT":
                infoCode = NotificationManager.InfoCodes.BENEFITS_MEGA_JACKPOTS;
                break;

            case "AUTO_MUCK":
                infoCode = NotificationManager.InfoCodes.BENEFITS_AUTO_MUCK;
                break;

            case "DAILY_BONUS":
                infoCode = NotificationManager.InfoCodes.BENEFITS_DAILY_BONUS;
                break;

            case "FREE_CHIPS":
                infoCode = NotificationManager.InfoCodes.BENEFITS_FREE_CHIPS;
                break;

            case "EXP_BONUS":
                infoCode = NotificationManager.InfoCodes.BENEFITS_EXP_BONUS;
                break;

            case "REFERRALS":
                infoCode = NotificationManager.InfoCodes.BENEFITS_MAX_REFERRALS;
                break;

            case "CHIPS_PURCHASE":
                infoCode = NotificationManager.InfoCodes.BENEFITS_CHIPS_PURCHASE;
                break;

            case "COINS_PURCHASE":
                infoCode = NotificationManager.InfoCodes.BENEFITS_GOLD_PURCHASE;
                break;

            case "TONG_JAR":
                infoCode = NotificationManager.InfoCodes.BENEFITS_TONG_JAR;
                break;

            default:
                TraceLog("Show Info: " + infoKey);
                break;
        }

        _notificationManager.ShowInfo(infoCode, string.Empty, null, "OK");        
    }

    #endregion    

    #region Response to Events
    public override void OnPopupAction(string popupAction)
    {
        // The clicked button's string becomes Action, while Command and Data still hold the values
        // from the last Show.
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);

        // The caller receives the popup key and the whole payload as JSON.
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

        // Hiding happens after the callback, so the handler always runs first.
        if (_AutoHideOnButtonClick)
            AutoHide();
    }
    #endregion
}
