/*
 * Lets the user pick a bet chip for a battle or tournament table. Show decodes JSON parameters,
 * and SetFields fills the texts, the online buddy count, random availability counts and table
 * titles, then builds the chip selectors. SetChipSelectors pairs each bet amount item with the
 * selector at the same index and enables it from its tier, the player's level and VIP status.
 * OnChipClick stores the chosen chip's encoded item id in the event Data, or clears Data and shows
 * a notice. OnJoinTable fires JOIN only when a chip was accepted. LinkExternalManagers must run
 * before Show.
 */
using JalraNix;
using JalraNix.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class SelectBattlePopup : PopupBase
{
    // Unity inspector fields
    [SerializeField] private Image _Icon;
    [SerializeField] private TextMeshProUGUI _Title;
    [SerializeField] private TextMeshProUGUI _Content;
    [SerializeField] private TextMeshProUGUI _ButtonCaption1;
    [SerializeField] private TextMeshProUGUI _ButtonCaption2;
    [SerializeField] private TextMeshProUGUI _ButtonCaption3;
    [SerializeField] private GameObject _ButtonContainer1;
    [SerializeField] private GameObject _ButtonContainer2;
    [SerializeField] private GameObject _ButtonContainer3;
    [SerializeField] private TextMeshProUGUI _OnlineBuddies;
    /// <summary>
    /// Indexed in step with the bet amount items. It needs at least as many entries as
    /// GetBetAmountItems returns, and at least one for the closing OnChipClick(0).
    /// </summary>
    [SerializeField] private BetChipSelector[] _BetChipSelectors;
    /// <summary>
    /// Every text in the four availability arrays is overwritten with a fresh random count on each
    /// SetFields.
    /// </summary>
    [SerializeField] private TextMeshProUGUI[] _AvailabilityCommon;
    [SerializeField] private TextMeshProUGUI[] _AvailabilityUncommon;
    [SerializeField] private TextMeshProUGUI[] _AvailabilityRare;
    [SerializeField] private TextMeshProUGUI[] _AvailabilitySpecial;
    [SerializeField] private TextMeshProUGUI[] _BattleTableTitles;
    [SerializeField] private GameObject _CreateGamePanel;
    [SerializeField] private GameObject _FriendsBattlePanel;

    // External managers
    private SpriteLibrary _spriteLibrary;
    private UserDataManager _userDataManager;
    private GameDataManager _gameDataManager;
    private NotificationManager _notificationManager;

    // Other variables
    private List<GameDataManager.BetAmountItem>     _betAmountItems;
    /// <summary>
    /// Set in SetFields and read by OnChipClick to decide whether the lock notice adds the upgrade
    /// hint.
    /// </summary>
    private bool                                    _isVIP;
    private SerializedEvent                         _onPopupAction      = new SerializedEvent();
    private PopupEventData                          _popupEventData     = new PopupEventData();
    private PopupParams                             _popupParams        = new PopupParams();

    // Constructor
    public SelectBattlePopup()
    {

    }

    // Life-cycle methods
    public override void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
        {
            _spriteLibrary = SpriteLibrary.Instance;
        }

        if (_userDataManager == null)
        {
            _userDataManager = UserDataManager.Instance;
        }

        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }

        if (_notificationManager == null)
        {
            _notificationManager = NotificationManager.Instance;
        }
    }

    public override void Hide(string serializedParams)
    {
        if (!string.IsNullOrEmpty(serializedParams))
        {
        }
    }

    public override void Show(string popupKey, string serializedParams, UnityAction<string, string> onPopupAction)
    {
        _popupKey = popupKey;

        // Decode popup parameters
        if (!string.IsNullOrEmpty(serializedParams))
        {
            // FromJsonOverwrite writes only the fields present in the JSON, so IsTournament and
            // the labels keep their previous values when omitted.
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            SetFields();
            SetButtons();

            // Handle suggested auto actions, if any
            _popupEventData.Command = _popupParams.Command;
            // SetFields above ends with OnChipClick(0), which writes Data. That value is replaced
            // here by the Data from the parameters and stays so until the next chip click.
            _popupEventData.Data = _popupParams.Data;
        }

        // Callback on popup action
        if (onPopupAction != null)
        {
            // Clearing first leaves one listener, the latest caller's; a null callback keeps the
            // previous one.
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        // Set popup on top, if required
        if (_SetOnTop)
        {
            transform.SetAsLastSibling();
        }
    }

    #region Custom helper methods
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
            // A button container is shown only when its label is non-empty.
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
            _Content.text = _popupParams.Content;
        }

        // Handle hustler icon
        if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey))
        {
            _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
        }

        // Captured before the chip setup, because the initial OnChipClick(0) may show a lock
        // notice that reads it.
        _isVIP = _userDataManager.IsUserVIP();
        // N0 groups digits and drops decimals under the current culture; for example, 1234 becomes
        // 1,234 under en-US.
        _OnlineBuddies.text = _userDataManager.GetTotalOnlineBuddies().ToString("N0");
        RandomizeAvailability();

        foreach (var item in _BattleTableTitles)
        {
            item.text = _popupParams.IsTournament ? "Tournament" : "Battle Game";
        }

        // Both panels are shown for a battle and hidden for a tournament, matching the title
        // choice above.
        _CreateGamePanel.SetActive(!_popupParams.IsTournament);
        _FriendsBattlePanel.SetActive(!_popupParams.IsTournament);

        SetChipSelectors();
    }

    private void RandomizeAvailability()
    {
        foreach (var item in _AvailabilityCommon)
        {
            // Random.Range with int arguments excludes the upper bound. Common therefore shows 5
            // to 17, uncommon 3 to 9, rare 2 to 5 and special 1 or 2.
            item.text = UnityEngine.Random.Range(5, 18).ToString("N0");
        }
        foreach (var item in _AvailabilityUncommon)
        {
            item.text = UnityEngine.Random.Range(3, 10).ToString("N0");
        }
        foreach (var item in _AvailabilityRare)
        {
            item.text = UnityEngine.Random.Range(2, 6).ToString("N0");
        }
        foreach (var item in _AvailabilitySpecial)
        {
            item.text = UnityEngine.Random.Range(1, 3).ToString("N0");
        }
    }

    private void SetChipSelectors()
    {
        int chipId = 0;
        bool hasJumpedToUpperTier = false;

        // With enableTier2 true and hasJumpedToUpperTier false, tiers 1 to 3 end with chipLocked
        // true exactly when the player has the required level or is VIP. Tier 4 ends so only for
        // VIP users.
        bool enableTier2 = true;
        bool hasUnlockedAllChips = _userDataManager.IsUserVIP();
        int playerLevel = _userDataManager.GetUserProfile().GetUserStats().ExpLevel;
        _betAmountItems = _gameDataManager.GetBetAmountItems();
        foreach (var item in _betAmountItems)
        {
            // Set up chip information
            GameItem gameItem = _gameDataManager.GameItems.GetData(item.ItemId);
            // chipId walks the selectors in the order of the bet items, so the item list and
            // selector array must line up.
            BetChipSelector chipSelector = _BetChipSelectors[chipId];
            bool chipLocked = false;
            bool showUnlockedMessage = true;
            bool isLockedByMembershipType = true;
            // For example, level 10 against a RequiredLevel of 5 is true, and level 4 is false.
            bool hasRequiredLevel = playerLevel >= item.RequiredLevel;

            // An item whose tier is not 1 to 4 keeps the defaults above and ends in
            // DisableChip(true, true).
            switch (item.Tier)
            {
                case 1:
                    showUnlockedMessage = false; // Never present a user with unlocked message
                    if (hasRequiredLevel || hasUnlockedAllChips || hasJumpedToUpperTier)
                    {
                        isLockedByMembershipType = false;
                        chipLocked = true;
                    }
                    break;

                case 2:
                    if (hasRequiredLevel || hasUnlockedAllChips)
                    {
                        isLockedByMembershipType = false;
                    }

                    if (hasUnlockedAllChips || enableTier2)
                    {
                        showUnlockedMessage = false;
                    }

                    if ((hasRequiredLevel && enableTier2) || (hasUnlockedAllChips && !hasJumpedToUpperTier))
                    {
                        chipLocked = true;
                    }

                    break;

                case 3:
                    showUnlockedMessage = false;
                    if (hasRequiredLevel || hasUnlockedAllChips)
                    {
                        isLockedByMembershipType = false;
                    }

                    if (enableTier2)
                    {
                        if (hasRequiredLevel || hasUnlockedAllChips)
                        {
                            chipLocked = true;
                        }
                    }
                    break;

                case 4:
                    if (hasRequiredLevel || hasUnlockedAllChips)
                    {
                        isLockedByMembershipType = false;
                    }

                    if (hasUnlockedAllChips)
                    {
                        showUnlockedMessage = false;
                    }

                    if (enableTier2 && hasUnlockedAllChips)
                    {
                        chipLocked = true;
                    }
                    break;
            }

            // A true chipLocked leads to EnableChip and a false one to DisableChip, both with the
            // membership and message flags. For example, a non-VIP player at level 10 on a tier 4
            // item needing level 5 gets DisableChip(false, true).
            if (chipLocked)
            {
                chipSelector.EnableChip(isLockedByMembershipType, showUnlockedMessage);
            }
            else
            {
                chipSelector.DisableChip(isLockedByMembershipType, showUnlockedMessage);
            }

            // Unselecting before SetChip drops any selection left from a previous show.
            // OnChipClick(0) below reselects the first chip if it is enabled.
            chipSelector.UnSelectChip();
            // The caption appends "-chip Table" to the item name, so a name "500" gives "500-chip
            // Table".
            chipSelector.SetChip(
                gameItem.ItemId,
                _spriteLibrary.GetSpriteByKey(gameItem.Thumbnail),
                gameItem.ItemName,
                gameItem.ItemName + "-chip Table");
            
            chipId++;
        }

        // Sets the initial selection. If the first chip is disabled, the user sees its notice as
        // soon as the popup fills.
        OnChipClick(0);
    }

    /// <summary>
    /// Handles a chip press by index. An enabled chip is selected and its encoded id becomes the
    /// event Data. Otherwise Data is cleared, so a JOIN through OnJoinTable is skipped, and a
    /// notification explains the refusal.
    /// </summary>
    public void OnChipClick(int chipId)
    {
        BetChipSelector chipSelector = _BetChipSelectors[chipId];
        if (chipSelector.IsChipEnabled())
        {
            chipSelector.SelectChip();

            // Pass on selected item id to popup event data
            _popupEventData.Data = EncodeItemId(chipSelector.GetItemId());
        }
        else
        {
            string message = string.Empty;
            _popupEventData.Data = string.Empty;

            // Chips that are disabled but not locked are told apart by IsVipOnly, and both of
            // those notices pass an empty message.
            if (!chipSelector.IsChipLocked())
            {
                if (chipSelector.IsVipOnly())
                {
                    // This chip is VIP ONLY
                    _notificationManager.ShowServerError(
                            SmartFoxManager.ServerResultCodes.CHIP_VIP_ONLY,
                            true,
                            message,
                            null,
                            "OK");
                }
                else
                {
                    // This chip is available for multiplayer games only
                    _notificationManager.ShowServerError(
                            SmartFoxManager.ServerResultCodes.CHIP_MULTI_ONLY,
                            true,
                            message,
                            null,
                            "OK");
                }
            }
            else
            {
                // This chip is locked for VIP and premium players
                message = _betAmountItems[chipId].RequiredLevel.ToString();
                // The message starts with the required level of the item at the same index, for
                // example "12". Non-VIP users also get the upgrade hint after a blank line.
                message += !_isVIP ? "\n\nYou can unlock it now by upgrading to a VIP membership" : string.Empty;
                _notificationManager.ShowServerError(
                        SmartFoxManager.ServerResultCodes.CHIP_LOCKED,
                        true,
                        message,
                        null,
                        "OK");
            }
        }
    }

    private string EncodeItemId(int itemId)
    {
        // Item ids are offset by 100 before going into Data, so item 7 is sent as "107".
        return (itemId + 100).ToString();
    }

    public void OnJoinTable(int chipId)
    {
        // Selection runs first so that Data reflects this chip. An empty Data means the chip was
        // refused, and the notice from OnChipClick is the only result.
        OnChipClick(chipId);

        // If chip is selected, then order the join button click
        if (!String.IsNullOrEmpty(_popupEventData.Data))
        {
            OnPopupAction("JOIN");
        }
    }

    public override void OnPopupAction(string popupAction)
    {
        // The action string is mapped to Actions, and the event is serialized with the current
        // Data, which holds the encoded chip id after a successful click. The listener is invoked
        // before any auto-hide.
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

        if (_AutoHideOnButtonClick)
        {
            AutoHide();
        }
    }
    #endregion

    #region Serialized classes
    [System.Serializable]
    public class PopupParams : PopupParamsBase
    {
        public bool IsTournament;

        public PopupParams()
        {
            IsTournament = false;
        }
    }

    [System.Serializable]
    public class PopupEventData : PopupEventBase
    {
        public Actions Action;
        public PopupEventData()
        {
            // A new event stays INIT until OnPopupAction stores the pressed action.
            Action = Actions.INIT;
        }
    }
    #endregion

    #region Standardized enumurations
    // WARNING: Do not modify
    public enum Actions
    {
        /// <summary>
        /// JsonUtility sends enums as integers, so INIT is 0, CREATE 1, FRIENDS 2, JOIN 3 and EXIT
        /// 99; OnJoinTable's "JOIN" string must keep matching a member name.
        /// </summary>
        INIT,
        // Specific actions
        CREATE,
        FRIENDS,
        JOIN,
        EXIT = 99,
    };
    #endregion
}
