/*
 * A modal dialog that shows two mega jackpots on tabs, each with its name, prize, description,
 * icon and recent winners. SetParams reads JSON parameters whose Title field holds a 1-based tab
 * number, loads both jackpots from GameDataManager and turns on the matching toggle. OnTabSelect
 * takes a 0-based tab id and fills the prize, description, icon and winner slots for that tab from
 * the loaded jackpots, so it relies on SetParams having run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.mirifen.fw.core;

using TMPro;

using ModalDialogParams = com.mirifen.fw.core.ModalDialogParams;

using DateTimeUtils = JalraNix.Utilities.DateTimeUtils;

public class MegaJackpotDialog : BaseModalDialog
{
    #region Fields

    [SerializeField]
    private Toggle[] _TabButtons;

    [SerializeField]
    private MegaJackpotWinner[] _MegaJackpotWinners;

    [SerializeField]
    private TextMeshProUGUI _JackpotTitle1;
    [SerializeField]
    private TextMeshProUGUI _JackpotTitle2;

    [SerializeField]
    private TextMeshProUGUI _JackpotPrize;

    [SerializeField]
    private TextMeshProUGUI _Description;

    [SerializeField]
    private GameObject _JackpotIcon1;
    [SerializeField]
    private GameObject _JackpotIcon2;

    [SerializeField]
    private GameObject _VipOnly;

    private GameJackpot _luckyAcesJackpot;
    private GameJackpot _grandTongitsJackpot;

    private string _jackpotDescription1 = "Win this cumulative Mega Jackpot every time you get four Aces immediately upon game start or after the cards are dealt.";
    private string _jackpotDescription2 = "Get this cumulative Mega Jackpot every time you win Tongits immediately upon game start or after the cards are dealt.";
    #endregion

    #region Commands

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
    }

    public override void SetParams(string serializedParams)
    {
        // An empty string skips all setup, so the jackpot fields stay unloaded.
        if (serializedParams != string.Empty)
        {
            ModalDialogParams dialogParams = new ModalDialogParams();
            JsonUtility.FromJsonOverwrite(serializedParams, dialogParams);
            
            // Title carries the tab number: "1" turns on toggle 0 (lucky aces) and "2" turns on
            // toggle 1 (grand tongits). Any other number leaves every toggle off.
            int jackpotTabIndex = Convert.ToInt32(dialogParams.Title);
            _luckyAcesJackpot = GameDataManager.Instance.GetJackpotByCode("luckyaces");
            _grandTongitsJackpot = GameDataManager.Instance.GetJackpotByCode("grandtongits");

            // Every toggle is cleared first, so at most the requested one ends up on.
            DisableTabButtons();

            switch (jackpotTabIndex)
            {
                case 1:
                    _TabButtons[0].isOn = true;
                    break;
                case 2:
                    _TabButtons[1].isOn = true;
                    break;
            }

            _JackpotTitle1.text = _luckyAcesJackpot.JackpotName;
            _JackpotTitle2.text = _grandTongitsJackpot.JackpotName;

            // The VIP-only marker is shown only when the user's membership is not VIP.
            _VipOnly.SetActive(!GameDataManager.Instance.IsMembershipVIP(UserDataManager.Instance.GetUserProfile().Membership));
            // Stores 1 under "MegaJackpotInfo" each time non-empty params are applied.
            PlayerPrefs.SetInt("MegaJackpotInfo", 1);
        }
    }

    private void DisableTabButtons()
    {
        foreach (Toggle btn in _TabButtons)
            btn.isOn = false;
    }

    private void HideWinners()
    {
        foreach (MegaJackpotWinner megaJackpotWinner in _MegaJackpotWinners)
        {
            megaJackpotWinner.Hide();
        }
    }

    public void OnTabSelect(int tabId)
    {
        int id = Convert.ToInt32(tabId);
        // Acts only when the toggle is on, so a call for a toggle that has just turned off changes
        // nothing.
        if (_TabButtons[id].isOn)
        {
            switch (id)
            {
                case 0:
                    _JackpotIcon1.SetActive(true);
                    _JackpotIcon2.SetActive(false);
                    _Description.text = _jackpotDescription1;
                    // "N0" adds group separators and drops decimals; for example, 1234567 becomes
                    // "1,234,567" in a comma-grouping culture.
                    _JackpotPrize.text = _luckyAcesJackpot.JackpotPrize.ToString("N0");
                    SetWinners(1);
                    break;
                case 1:
                    _JackpotIcon1.SetActive(false);
                    _JackpotIcon2.SetActive(true);
                    _Description.text = _jackpotDescription2;
                    _JackpotPrize.text = _grandTongitsJackpot.JackpotPrize.ToString("N0");
                    SetWinners(2);
                    break;
            }
        }
    }

    private void SetWinners(int winnerType)
    {
        // Every slot is hidden first, then slots are filled from index 0 in list order. Winners
        // beyond the slot count are dropped, and unused slots stay hidden.
        HideWinners();

        int count = 0;
        List<GameWinner> winners = GameDataManager.Instance.GetJackpotWinnersByType(winnerType);
        foreach (GameWinner winner in winners)
        {
            if (count >= _MegaJackpotWinners.Length)
                break;

            // The win date is formatted and given a literal " UTC" suffix.
            _MegaJackpotWinners[count].Show(_SpriteLibrary.GetSpriteByKey("DEFAULT"), winner.AcctId, winner.FacebookId, winner.Firstname, winner.JackpotPrize.ToString("N0"), (DateTimeUtils.DateToStr(winner.WonDate, "dd MMM yyyy HH:mm:ss") + " UTC"), null);
            count++;
        }
    }

    public override string GetParams()
    {
        return string.Empty;
    }

    #endregion
}
