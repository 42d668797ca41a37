/*
 * Shows a surrender marker for each of three players, but only after a delay of _TimeOut seconds.
 * Each ShowPn sets that player's flag and starts a coroutine that waits and then sets the marker
 * to the flag's value at that moment. A HidePn before the delay ends therefore stops the coroutine
 * and keeps the marker hidden. With autoClear, HidePn is scheduled by name to run later.
 */
using System.Collections;
using UnityEngine;
using JalraNix;

/// <summary>
/// SurrenderStatus - Shows if an Autobot has surrendered as dummy or not
/// </summary>

public class SurrenderStatus : MonoActorBase
{
    [SerializeField] private GameObject _P1Surrender;
    [SerializeField] private GameObject _P2Surrender;
    [SerializeField] private GameObject _P3Surrender;

    /// <summary>
    /// These flags are read when each delay ends, not when Show is called.
    /// </summary>
    private bool _showP1 = false;
    private bool _showP2 = false;
    private bool _showP3 = false;

    private Coroutine _coP1;
    private Coroutine _coP2;
    private Coroutine _coP3;

    [SerializeField]
    private float _TimeOut = 3.0f;

    /// <summary>
    /// A false argument does not hide that player's marker, and markers shown this way are not
    /// cleared automatically.
    /// </summary>
    public void Show(bool showP1, bool showP2, bool showP3)
    {
        if (showP1) { ShowP1(); }
        if (showP2) { ShowP2(); }
        if (showP3) { ShowP3(); }
    }

    public void ShowP1(bool autoClear = false)
    {
        _showP1 = true;
        _coP1 = StartCoroutine(CoShowP1());

        if (autoClear)
        {
            // Invoke finds the method by its string name, so renaming HideP1 would break this
            // call. With _TimeOut at 3, the hide comes 7.5–11 s after the call, which is 4.5–8 s
            // after the marker appears.
            this.Invoke("HideP1", Random.Range(4.5f, 8.0f) + _TimeOut);
        }
    }

    public void ShowP2(bool autoClear = false)
    {
        _showP2 = true;
        _coP2 = StartCoroutine(CoShowP2());

        if (autoClear)
        {
            this.Invoke("HideP2", Random.Range(4.5f, 8.0f) + _TimeOut);
        }
    }

    public void ShowP3(bool autoClear = false)
    {
        _showP3 = true;
        _coP3 = StartCoroutine(CoShowP3());

        if (autoClear)
        {
            this.Invoke("HideP3", Random.Range(4.5f, 8.0f) + _TimeOut);
        }
    }

    private IEnumerator CoShowP1()
    {
        yield return new WaitForSeconds(_TimeOut);
        _P1Surrender.SetActive(_showP1);
    }

    private IEnumerator CoShowP2()
    {
        yield return new WaitForSeconds(_TimeOut);
        _P2Surrender.SetActive(_showP2);
    }

    private IEnumerator CoShowP3()
    {
        yield return new WaitForSeconds(_TimeOut);
        _P3Surrender.SetActive(_showP3);
    }

    public void Hide()
    {
        HideP1();
        HideP2();
        HideP3();
    }

    /// <summary>
    /// Clears players 2 and 3 and leaves player 1's marker as it is.
    /// </summary>
    public void HideEnemies()
    {
        HideP2();
        HideP3();
    }

    /// <summary>
    /// The marker is deactivated and the flag cleared even if no coroutine was ever started.
    /// </summary>
    private void HideP1()
    {
        if (_coP1 != null)
        {
            StopCoroutine(_coP1);
        }
        _showP1 = false;
        _P1Surrender.SetActive(false);
    }

    private void HideP2()
    {
        if (_coP2 != null)
        {
            StopCoroutine(_coP2);
        }
        _showP2 = false;
        _P2Surrender.SetActive(false);
    }

    private void HideP3()
    {
        if (_coP3 != null)
        {
            StopCoroutine(_coP3);
        }
        _showP3 = false;
        _P3Surrender.SetActive(false);
    }
}
