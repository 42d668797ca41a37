/*
 * Alternates a display between two jackpots fetched from GameDataManager by code, showing one
 * jackpot's panel and prize at a time. Show loads both jackpots, sets their titles, clears the
 * fields and starts the toggle coroutine once. Hide stops the coroutine by name and clears the
 * fields. _isStarted keeps a second Show from starting a parallel chain.
 */
using UnityEngine;
using JalraNix;
using TMPro;
using System.Collections;

public class MegaJackpot : MonoActorBase {

    [SerializeField] private TextMeshProUGUI _LuckyAcesTitle = null;
    [SerializeField] private TextMeshProUGUI _GrandTongitsTitle = null;
    [SerializeField] private TextMeshProUGUI _JackpotPrize = null;
    [SerializeField] private GameObject _LuckyAces = null;
    [SerializeField] private GameObject _GrandTongits = null;
    [SerializeField] private GameObject _Info = null;
    [SerializeField] private float _ToggleInterval = 8f;

    private bool _isStarted = false;
    private bool _toggleJackpot = false;

    private GameJackpot _luckyAcesJackpot = null;
    private GameJackpot _grandTongitsJackpot = null;

    private GameDataManager _gameDataManager = null;

    private void LinkExternalManagers()
    {
        if (_gameDataManager == null) _gameDataManager = GameDataManager.Instance;
    }

    public void Hide()
    {
        // The coroutine was started by its string name, so it can be stopped by that same name
        // here.
        if(_isStarted) StopCoroutine("CoToggleJackpots");
        _isStarted = false;
        ClearFields();
        this.gameObject.SetActive(false);
    }

    public void Show()
    {
        LinkExternalManagers();

        _luckyAcesJackpot = _gameDataManager.GetJackpotByCode("luckyaces");
        _grandTongitsJackpot = _gameDataManager.GetJackpotByCode("grandtongits");

        // Nothing is shown when the luckyaces jackpot is missing.
        if(_luckyAcesJackpot != null)
        {
            _LuckyAcesTitle.text = _luckyAcesJackpot.JackpotName;
            _GrandTongitsTitle.text = _grandTongitsJackpot.JackpotName;

            this.gameObject.SetActive(true);
            // Fields stay blank until the first tick, _ToggleInterval seconds (8 by default)
            // later.
            ClearFields();

            if(!_isStarted)
            {
                _isStarted = true;
                StartCoroutine("CoToggleJackpots");
            }
        }
    }

    private void ClearFields()
    {
        _LuckyAces.SetActive(false);
        _GrandTongits.SetActive(false);
        _Info.SetActive(false);
        _JackpotPrize.text = string.Empty;
    }

    /// <summary>
    /// Trace from _toggleJackpot false: after the interval, the grandtongits panel and prize appear
    /// and the flag flips, so the next tick shows luckyaces. The flag survives Hide, so a later
    /// Show continues the alternation where it stopped.
    /// </summary>
    private IEnumerator CoToggleJackpots()
    {
        yield return new WaitForSeconds(_ToggleInterval);
        _LuckyAces.SetActive(_toggleJackpot);
        _GrandTongits.SetActive(!_toggleJackpot);
        _JackpotPrize.text = _toggleJackpot ? _luckyAcesJackpot.JackpotPrize.ToString("N0") : _grandTongitsJackpot.JackpotPrize.ToString("N0");
        _toggleJackpot = !_toggleJackpot;
        _Info.SetActive(true);
        StartCoroutine("CoToggleJackpots");
    }
}
