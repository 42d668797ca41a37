/*
 * Shows a three-player pre-battle screen with title, round, avatars, flags and chip counts, then
 * counts down once per second in the timer label. Show fills every field and starts the countdown
 * coroutine, and Hide stops the current coroutine instance and deactivates the object. The
 * countdown chains itself, so _coTimer holds the latest instance, and _showTimer lets Hide end the
 * chain.
 */
using UnityEngine;
using JalraNix;
using TMPro;

public class BattleReady : MonoActorBase
{
    [SerializeField] private TextMeshProUGUI _Title = null;
    [SerializeField] private TextMeshProUGUI _Round = null;
    [SerializeField] private PlayerAvatar _P1Avatar = null;
    [SerializeField] private PlayerAvatar _P2Avatar = null;
    [SerializeField] private PlayerAvatar _P3Avatar = null;
    [SerializeField] private TextMeshProUGUI _P1Chips = null;
    [SerializeField] private TextMeshProUGUI _P2Chips = null;
    [SerializeField] private TextMeshProUGUI _P3Chips = null;
    [SerializeField] private TextMeshProUGUI _BattleTimer = null;

    /// <summary>
    /// Seconds left to display. Show seeds it and each tick decrements it, so it drops below zero
    /// once before the countdown stops.
    /// </summary>
    private int _battleTimer = 0;
    private bool _showTimer = false;
    private Coroutine _coTimer = null;
    private SpriteLibrary _spriteLibrary = null;
    private SoundClipManager _soundClipManager = null;

    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null) _spriteLibrary = SpriteLibrary.Instance;
        if (_soundClipManager == null) _soundClipManager = SoundClipManager.Instance;
    }

    public void Show(string p1FbId, string p2FbId, string p3FbId, string p1Name, string p2Name, string p3Name, long p1Chips, long p2Chips, long p3Chips, 
                        string p1CountryFlag, string p2CountryFlag, string p3CountryFlag, Sprite chipIcon, string round, int battleTimer = 3, string title = "Battle Game")
    {
        // Must run first, because the sprite and sound manager fields stay null until linked.
        LinkExternalManagers();
        this.gameObject.SetActive(true);
        _Title.text = title;
        _Round.text = round;
        _BattleTimer.text = string.Empty;
        _battleTimer = battleTimer;

        _P1Avatar.Reset();
        _P2Avatar.Reset();
        _P3Avatar.Reset();

        // Each avatar starts from the DEFAULT sprite, and each flag string is used as a
        // sprite-library key.
        _P1Avatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), p1Name, p1FbId, _spriteLibrary.GetSpriteByKey(p1CountryFlag));
        _P2Avatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), p2Name, p2FbId, _spriteLibrary.GetSpriteByKey(p2CountryFlag));
        _P3Avatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), p3Name, p3FbId, _spriteLibrary.GetSpriteByKey(p3CountryFlag));
        _P1Avatar.SetChipIcon(chipIcon);
        _P2Avatar.SetChipIcon(chipIcon);
        _P3Avatar.SetChipIcon(chipIcon);
        // N0 adds group separators and drops decimals, so 1234567 shows as 1,234,567 in an English
        // culture.
        _P1Chips.text = p1Chips.ToString("N0");
        _P2Chips.text = p2Chips.ToString("N0");
        _P3Chips.text = p3Chips.ToString("N0");

        _soundClipManager.PlaySound("TABLE_SIT_COMPLETE");
        _showTimer = true;
        _coTimer = StartCoroutine(CoBattleTimerCountdown());
    }

    public void Hide()
    {
        if(_coTimer != null) StopCoroutine(_coTimer);
        _showTimer = false;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Trace for battleTimer 3: after one second each, the label shows 3, 2, 1 and 0. At -1 it
    /// blanks, the value resets to 0 and the chain ends, so the label changes five times.
    /// </summary>
    private System.Collections.IEnumerator CoBattleTimerCountdown()
    {
        yield return new WaitForSeconds(1.0f);
        _BattleTimer.text = _battleTimer >= 0 ? _battleTimer.ToString() : string.Empty;
        if(_battleTimer < 0)
        {
            _battleTimer = 0;
            yield break;
        } 

        _battleTimer--;
        // Starts the next tick as a new coroutine rather than looping, and stores its handle so
        // Hide can stop the pending one.
        if(_showTimer) _coTimer = StartCoroutine(CoBattleTimerCountdown());
    }

} //End of class BattleReady
