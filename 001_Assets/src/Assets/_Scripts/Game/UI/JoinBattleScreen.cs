/*
 * Lets the player pick a bet group before joining a battle. Show reads the bet amount items, the
 * player's experience level and VIP flag, sets the enabled, locked and VIP-only state of the chip
 * selectors, then tries to select group 0. Chips map to groups three at a time by index, and
 * choosing a group selects its enabled chips. Clicking an enabled chip selects its group, while a
 * disabled chip raises a server-error notification instead. The join and cancel buttons raise
 * their UnityEvents after a short delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class JoinBattleScreen : JalraNix.MonoActorBase
{
    [SerializeField]
    private BetChipSelector[] _ChipSelectors;
    [SerializeField]
    private Toggle[] _BetGroups;
    [SerializeField]
    private UnityEvent OnJoinGame;
    [SerializeField]
    private UnityEvent OnCancel;

    /// <summary>
    /// Filled by Show; item i here drives _ChipSelectors[i], so the selector array needs at least
    /// as many entries as there are items.
    /// </summary>
    private List<GameDataManager.BetAmountItem> _betAmountItems;
    /// <summary>
    /// Zero-based index into _BetGroups; GetBetRange reports it one-based, e.g. group 2 is returned
    /// as 3.
    /// </summary>
    private int _betRange;
    private int _expLevel;
    private bool _isVIP;
    private const float BTN_DELAY = 0.2f;

    private JalraNix.SpriteLibrary _spriteLibrary;
    private GameDataManager _gameDataManager;
    private UserDataManager _userDataManager;
    private NotificationManager _notificationManager;

    // ---------------------------> Mono Framework Methods
    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
        {
            _spriteLibrary = JalraNix.SpriteLibrary.Instance;
        }
        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }
        if (_userDataManager == null)
        {
            _userDataManager = UserDataManager.Instance;
        }
        if (_notificationManager == null)
        {
            _notificationManager = NotificationManager.Instance;
        }
    }

    public void Show()
    {
        LinkExternalManagers();

        _betAmountItems = _gameDataManager.GetBetAmountItems();
        _expLevel = _userDataManager.GetUserProfile().GetUserStats().ExpLevel;
        _isVIP = _userDataManager.IsUserVIP();
        // Every Show starts again from group 0, even if another group was chosen before.
        _betRange = 0;

        SetChipSelectors();
        // All group toggles are cleared first; if group 0 has no enabled chip, SelectBetGroup
        // changes nothing and no toggle stays on.
        UnselectBetGroups();
        SelectBetGroup(_betRange);
        gameObject.SetActive(true);
    }

    private void UnselectBetGroups()
    {
        foreach (Toggle toggle in _BetGroups)
        {
            toggle.isOn = false;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public int GetBetRange()
    {
        return _betRange + 1;
    }

    public void OnJoinClick()
    {
        // Invoke calls the method by its name string, so renaming OnJoin or OnExit breaks the call
        // without a compile error.
        Invoke("OnJoin", BTN_DELAY);
    }

    private void OnJoin()
    {
        OnJoinGame.Invoke();
    }

    public void OnCancelClick()
    {
        Invoke("OnExit", BTN_DELAY);
    }

    private void OnExit()
    {
        OnCancel.Invoke();
    }

    public void OnChipClick(int chipId)
    {
        // chipId must be a valid index into _ChipSelectors and, for locked chips, into
        // _betAmountItems.
        BetChipSelector betChipSelector = _ChipSelectors[chipId];

        if (betChipSelector.IsChipEnabled())
        {
            SelectBetGroup(GetGroupIdFromSelectedChip(chipId));
        }
        else
        {
            string handOver = string.Empty;

            // A disabled chip that is not locked gets a VIP-only or multi-only message; a locked
            // one gets CHIP_LOCKED with the required level as hand-over text.
            if (!betChipSelector.IsChipLocked())
            {
                if (betChipSelector.IsVipOnly())
                {
                    _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.CHIP_VIP_ONLY, true, handOver, null, "OK");
                }
                else
                {
                    _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.CHIP_MULTI_ONLY, true, handOver, null, "OK");
                }
            }
            else
            {
                handOver = _betAmountItems[chipId].RequiredLevel.ToString();
                // Non-VIP players get an upgrade hint appended after the level, so a required
                // level of 20 becomes "20" followed by two line breaks and the VIP message.
                handOver += !_isVIP ? "\n\nYou can unlock it now by upgrading to a VIP membership" : string.Empty;
                _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.CHIP_LOCKED, true, handOver, null, "OK");
            }
        }
    }

    private int GetGroupIdFromSelectedChip(int chipId)
    {
        // Chips 0 to 2, and any id not listed, stay in group 0; for example chip 7 maps to group
        // 2, whose chips are 6 to 8.
        int groupId = 0;

        switch (chipId)
        {
            case 3:
            case 4:
            case 5:
                groupId = 1;
                break;
            case 6:
            case 7:
            case 8:
                groupId = 2;
                break;
            case 9:
            case 10:
            case 11:
                groupId = 3;
                break;
            case 12:
                groupId = 4;
                break;
        }

        return groupId;
    }

    private void SelectBetGroup(int targetBetRange)
    {
        // Group g covers chips 3g to 3g+2; the bounds checks let the last group hold fewer, e.g.
        // group 4 starts at 12 and only chip 12 is checked when there are 13 selectors.
        int idx = targetBetRange * 3;
        int totalEnabledChips = 0;
        int totalChipSelectors = _ChipSelectors.Length;

        if (idx < totalChipSelectors && _ChipSelectors[idx].IsChipEnabled()) { totalEnabledChips++; }
        if (idx + 1 < totalChipSelectors && _ChipSelectors[idx + 1].IsChipEnabled()) { totalEnabledChips++; }
        if (idx + 2 < totalChipSelectors && _ChipSelectors[idx + 2].IsChipEnabled()) { totalEnabledChips++; }

        // A group with no enabled chip is refused, and the current group and toggles stay as they
        // are.
        if (totalEnabledChips > 0)
        {
            _betRange = targetBetRange;
            _BetGroups[_betRange].isOn = true;
            SelectChips(idx, totalChipSelectors);
        }
    }

    private void SelectChips(int idx, int totalChipSelectors)
    {
        // Resetting all selectors first unselects every chip, so only the new group's enabled
        // chips end up selected.
        SetChipSelectors();

        if (idx < totalChipSelectors && _ChipSelectors[idx].IsChipEnabled())
        {
            _ChipSelectors[idx].SelectChip();
        }
        if (idx + 1 < totalChipSelectors && _ChipSelectors[idx + 1].IsChipEnabled())
        {
            _ChipSelectors[idx + 1].SelectChip();
        }
        if (idx + 2 < totalChipSelectors && _ChipSelectors[idx + 2].IsChipEnabled())
        {
            _ChipSelectors[idx + 2].SelectChip();
        }
    }

    private void SetChipSelectors()
    {
        int idx = 0;
        // Neither flag is changed inside the loop, so nonVipFixedAdded stays false and
        // multiPunchVipAdded stays true for every item.
        bool nonVipFixedAdded = false;
        bool multiPunchVipAdded = true;

        foreach (GameDataManager.BetAmountItem betAmountItem in _betAmountItems)
        {
            bool isChipEnabled = false;
            bool isLocked = true;
            bool isVipOnly = true;

            // With those flags, tiers 1 to 3 enable a chip when the player meets its level or is
            // VIP, while tier 4 enables it only for VIP players.
            bool meetsReqLevel = _expLevel >= betAmountItem.RequiredLevel;

            switch (betAmountItem.Tier)
            {
                case 1:
                    isLocked = false;
                    if (meetsReqLevel || _isVIP || nonVipFixedAdded)
                    {
                        isVipOnly = false;
                        isChipEnabled = true;
                    }
                    break;

                case 2:
                    if (meetsReqLevel || _isVIP) { isVipOnly = false; }
                    // Since multiPunchVipAdded is true, tier 2 chips are never passed as locked.
                    if (_isVIP || multiPunchVipAdded) { isLocked = false; }

                    if ((meetsReqLevel && multiPunchVipAdded) || (_isVIP && !nonVipFixedAdded))
                    {
                        isChipEnabled = true;
                    }
                    break;

                case 3:
                    isLocked = false;

                    if (meetsReqLevel || _isVIP) { isVipOnly = false; }

                    if (multiPunchVipAdded)
                    {
                        if (meetsReqLevel || _isVIP)
                        {
                            isChipEnabled = true;
                        }
                    }
                    break;

                case 4:
                    if (meetsReqLevel || _isVIP) { isVipOnly = false; }
                    // Tier 4 is passed to the selector as locked for every non-VIP player.
                    if (_isVIP) { isLocked = false; }

                    if (multiPunchVipAdded && _isVIP)
                    {
                        isChipEnabled = true;
                    }
                    break;
            }

            // Any tier outside 1 to 4 keeps the defaults: disabled, locked and VIP-only.
            if (isChipEnabled)
            {
                _ChipSelectors[idx].EnableChip(isLocked, isVipOnly);
            }
            else
            {
                _ChipSelectors[idx].DisableChip(isLocked, isVipOnly);
            }

            _ChipSelectors[idx].UnSelectChip();
            idx++;
        }
    }
}
