/*
 * Displays one player's seat: picture, name, optional country flag, chip icon, border glow and a
 * turn timer. SetPlayer fills the picture and name and, for a numeric Facebook id, asks the avatar
 * component to fetch the profile picture; Reset clears them. SetTurnTimer starts or stops a
 * draining outline tween and a once-per-second countdown coroutine. The countdown updates the
 * timer text, plays warning sounds in the last seconds and invokes the expiry event at zero. The
 * sound manager is linked only in SetPlayer, so SetPlayer must run before a countdown that plays
 * sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalraNix.UI;
using UnityEngine.Events;
using JalraNix;
using JalraNix.Addons;
using JalraNix.Utilities;

public class PlayerAvatar : MonoActorBase
{
    #region Unity References
    [SerializeField] private Image _SkinBG = null;
    [SerializeField] private Image _PlayerPic = null;
    [SerializeField] private Image _CountryFlag = null;
    [SerializeField] private Image _ChipsIcon = null;
    [SerializeField] private GameObject _BorderGlow = null;
    [SerializeField] private TextMeshProUGUI _PlayerName = null;    
    [SerializeField] private TextMeshProUGUI _TimerCountdown = null;
    [SerializeField] private TweenValueImage _TurnTweener = null;
    [SerializeField] private TweenValueImage _TurnOutlineTweener = null;
    [SerializeField] private GameObject _TimerTint = null;
    [SerializeField] private FacebookAvatarUI _FacebookAvatar = null;
    /// <summary>
    /// Invoked only when _EnableWarningSounds is also true.
    /// </summary>
    [SerializeField] private UnityEvent _OnTimerExpired = null;
    [SerializeField] private bool _EnableWarningSounds = false;
    #endregion

    #region Private Variables
    /// <summary>
    /// Seconds left in the current turn, decremented once per countdown step.
    /// </summary>
    private int _turnTimer;
    private SoundClipManager _soundClipManager;
    #endregion

    #region Initialization Methods / MonoBehaviour Methods
    private void LinkExternalManagers()
    {
        if (_soundClipManager == null)
            _soundClipManager = SoundClipManager.Instance;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Leaves the turn timer, glow and chip icon unchanged.
    /// </summary>
    public void Reset()
    {
        _PlayerPic.gameObject.SetActive(false);
        _PlayerName.text = string.Empty;
        _FacebookAvatar._FacebookID = string.Empty;

        if(_CountryFlag != null)
            _CountryFlag.gameObject.SetActive(false);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetPlayer(Sprite playerPic, string playerName = "", string facebookID = "", Sprite countryFlag = null)
    {
        LinkExternalManagers();
        gameObject.SetActive(true);

        // A null picture also skips the Facebook fetch and the flag update, so a flag shown
        // earlier keeps its state.
        if (playerPic == null)
        {
            _PlayerPic.gameObject.SetActive(false);
        }
        else
        {
            _PlayerPic.gameObject.SetActive(true);
            _PlayerPic.sprite = playerPic;
            // Only non-empty numeric ids are stored and fetched; other ids keep the given sprite.
            if (!string.IsNullOrEmpty(facebookID) && StringUtils.IsNumeric(facebookID))
            {
                _FacebookAvatar._FacebookID = facebookID;
                _FacebookAvatar.FetchProfilePic();
            }

            if (_CountryFlag != null)
            {
                // The flag is hidden first and shown again only when a sprite is given.
                _CountryFlag.gameObject.SetActive(false);

                if (countryFlag != null)
                {
                    _CountryFlag.gameObject.SetActive(true);
                    _CountryFlag.sprite = countryFlag;
                }
            }
        }

        _PlayerName.text = playerName;
    }

    public void SetChipIcon(Sprite iconImage)
    {
        if (_ChipsIcon != null)
            _ChipsIcon.sprite = iconImage;
    }

    public Sprite GetPlayerPic()
    {
        return _PlayerPic.sprite;
    }

    public Image GetPlayerImage()
    {
        return _PlayerPic;
    }

    public void SetBorderGlow(bool show)
    {
        if (_BorderGlow != null)
            _BorderGlow.SetActive(show);
    }

    public string GetPlayerName()
    {
        return _PlayerName.text;
    }

    /// <summary>
    /// timer is the turn length in seconds; zero stops everything the timer shows.
    /// </summary>
    public void SetTurnTimer(int timer = 0)
    {
        _TurnTweener.gameObject.SetActive(timer == 0 ? false : true);

        if (timer > 0)
        {
            if (_TurnOutlineTweener != null)
            {
                _TurnOutlineTweener.gameObject.SetActive(true);
                // Duration and start value are both the timer, so the outline drains from 15 to 0
                // over 15 seconds for a timer of 15.
                _TurnOutlineTweener._Duration = timer;
                _TurnOutlineTweener.FromValue = timer;
                _TurnOutlineTweener.ToValue = 0f;
                _TurnOutlineTweener.StartTween();

                // StopCoroutine with a name stops only coroutines started with that name, which is
                // why the countdown is always started by name. The countdown starts only when
                // _TurnOutlineTweener is assigned.
                StopCoroutine("TurnCountdown");
                _turnTimer = timer;
                StartCoroutine("TurnCountdown");
            }
            if (_TimerTint != null)
                _TimerTint.SetActive(true);
        }
        else
        {
            if (_TurnOutlineTweener != null)
            {
                _TurnOutlineTweener.StopTween();
                _TurnOutlineTweener.gameObject.SetActive(false);
            }
            if(_TimerTint != null)
                _TimerTint.SetActive(false);
            if (_TimerCountdown != null)
            {
                StopCoroutine("TurnCountdown");
                _TimerCountdown.text = string.Empty;
            }
        }
    }
    #endregion

    #region Unity Handlers
    /// <summary>
    /// Each step waits one second, decrements, updates the text and starts the next step by name.
    /// Example from 12: the text shows 11 down to 1, a warning sound plays at 9 through 1, and at 0
    /// the text clears and expiry is handled.
    /// </summary>
    private IEnumerator TurnCountdown()
    {
        yield return new WaitForSeconds(1f); //wait 1 second

        _turnTimer--;
        if (_TimerCountdown != null)
        {
            _TimerCountdown.text = _turnTimer > 0 ? _turnTimer.ToString() : string.Empty;
        }

        if (_turnTimer > 0)
        {
            // The check runs after the decrement, so warnings cover the last nine displayed
            // seconds.
            if (_OnTimerExpired != null && _turnTimer < 10 && _EnableWarningSounds)
                _soundClipManager.PlaySound("TIMER_WARNING");

            StartCoroutine("TurnCountdown");
        }
        else
        {
            // The expiry event, the expiry sound and hiding the tint all require warning sounds to
            // be enabled.
            if (_OnTimerExpired != null && _EnableWarningSounds)
            {
                _OnTimerExpired.Invoke();
                _soundClipManager.PlaySound("TIMER_EXPIRED");
                if (_TimerTint != null)
                    _TimerTint.SetActive(false);
            }
        }
    }
    #endregion
}
