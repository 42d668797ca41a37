/*
 * Wraps one player's seat panel. It forwards avatar, chip, buy-in, winnings and turn-timer updates
 * to PlayerAvatar, AnimatedTextPro and WinningsInfo, and toggles the skin and glow that mark the
 * active turn. Reset returns everything to an empty, non-turn state.
 */
using UnityEngine;
using JalraNix;
using JalraNix.UI;

public class PlayerPanel : MonoActorBase 
{
    [SerializeField] private GameObject _PanelSkin = null;
    [SerializeField] private GameObject _PanelGlow = null;
    [SerializeField] private WinningsInfo _WinningsInfo = null;
    [SerializeField] private AnimatedTextPro _Chips = null;
    [SerializeField] private PlayerAvatar _PlayerAvatar = null;

    private RectTransform _rect;

    /// <summary>
    /// The RectTransform is cached once here, so GetRectTransform returns null if called before
    /// Awake.
    /// </summary>
    private void Awake()
    {
        _rect = GetComponent<RectTransform>();
    }

    public RectTransform GetRectTransform()
    {
        return _rect;
    }

    public void Reset(bool hideBuyin = false)
    {
        _PanelSkin.SetActive(false);
        _PanelGlow.SetActive(false);
        _WinningsInfo.Reset(hideBuyin);

        _PlayerAvatar.Reset();
        // Chips are set to 0 without animation, then SetTurn(false) hides the turn visuals and
        // zeroes the timer.
        UpdateChips(0f, 0f, false);
        SetTurn(false);
    }

    public void SetPlayerAvatar(Sprite playerPic, string playerName, string facebookID, Sprite countryFlag)
    {
        _PlayerAvatar.SetPlayer(playerPic, playerName, facebookID, countryFlag);
    }

    public void SetChipIcon(Sprite chipIcon)
    {
        _PlayerAvatar.SetChipIcon(chipIcon);
    }

    public PlayerAvatar GetPlayerAvatar()
    {
        return _PlayerAvatar;
    }

    public void SetBuyinChips(bool show = true)
    {
        _WinningsInfo.SetBuyinChips(show);
    }

    public void UpdateChips(float fromValue, float toValue, bool animate = true)
    {
        _Chips.UpdateValue(fromValue, toValue, animate);
    }

    public void UpdateBuyinChips(float fromValue, float toValue)
    {
        _WinningsInfo.UpdateBuyinChips(fromValue, toValue);
    }

    public void UpdateChipsWon(float fromValue, float toValue)
    {
        _WinningsInfo.UpdateChipsWon(fromValue, toValue);
    }

    public void UpdateRoundsWon(float value)
    {
        _WinningsInfo.UpdateRoundsWon(value);
    }

    /// <summary>
    /// Skin and glow follow show. The avatar timer receives turnTimer (default -1) when shown and 0
    /// when hidden, the same value ClearTurnTimer uses.
    /// </summary>
    public void SetTurn(bool show = true, int turnTimer = -1)
    {
        _PanelSkin.SetActive(show);
        _PanelGlow.SetActive(show);

        if(show) _PlayerAvatar.SetTurnTimer(turnTimer);
        else _PlayerAvatar.SetTurnTimer(0);
    }

    public void ClearTurnTimer()
    {
        _PlayerAvatar.SetTurnTimer(0);
    }
} //End of class PlayerPanel
