/*
 * Shows connection icons for three player slots after a delay. Each ShowPn sets a flag and starts
 * a coroutine that waits _TimeOut seconds before applying that flag to the icon. A HidePn call
 * during the wait clears the flag and stops the coroutine, so the icon stays hidden.
 */
using UnityEngine;
using System.Collections;
using System.Timers;

public class WiFiStatus : JalraNix.MonoActorBase {

	[SerializeField] GameObject	_P1WiFi;
	[SerializeField] GameObject	_P2WiFi;
	[SerializeField] GameObject	_P3WiFi;
    [SerializeField] float		_TimeOut = 2.0f;

	private bool _showP1;
	private bool _showP2;
	private bool _showP3;

    private Coroutine _coP1;
    private Coroutine _coP2;
    private Coroutine _coP3;

    public void Show(bool showP1, bool showP2, bool showP3)
    {
        // A false argument leaves that slot as it is, and no auto-clear is scheduled.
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
            // With the default 2 second _TimeOut the hide lands between 6.5 and 10 seconds later,
            // after the delayed show.
            Invoke("HideP1", UnityEngine.Random.Range(4.5f, 8.0f) + _TimeOut);
        }
	}

    public void ShowP2(bool autoClear = false)
    {
        _showP2 = true;
        _coP2 = StartCoroutine(CoShowP2());

        if (autoClear)
        {
            Invoke("HideP2", UnityEngine.Random.Range(4.5f, 8.0f) + _TimeOut);
        }
    }

    public void ShowP3(bool autoClear = false)
    {
        _showP3 = true;
        _coP3 = StartCoroutine(CoShowP3());

        if (autoClear)
        {
            Invoke("HideP3", UnityEngine.Random.Range(4.5f, 8.0f) + _TimeOut);
        }
    }

    private IEnumerator CoShowP1()
    {
        yield return new WaitForSeconds(_TimeOut);
        // The flag is read after the wait, so it reflects the latest show or hide call.
        _P1WiFi.SetActive(_showP1);
    }

    private IEnumerator CoShowP2()
    {
        yield return new WaitForSeconds(_TimeOut);
        _P2WiFi.SetActive(_showP2);
    }

    private IEnumerator CoShowP3()
    {
        yield return new WaitForSeconds(_TimeOut);
        _P3WiFi.SetActive(_showP3);
    }

    public void Hide()
	{
        HideP1();
        HideP2();
        HideP3();
	}

    /// <summary>
    /// Hides only slots 2 and 3 and leaves slot 1 untouched.
    /// </summary>
    public void HideEnemies()
    {
        HideP2();
        HideP3();
    }

    private void HideP1()
    {
        if (_coP1 != null) { StopCoroutine(_coP1); }
        _showP1 = false;
        _P1WiFi.SetActive(false);
    }

    private void HideP2()
    {
        if (_coP2 != null) { StopCoroutine(_coP2); }
        _showP2 = false;
        _P2WiFi.SetActive(false);
    }

    private void HideP3()
    {
        if (_coP3 != null) { StopCoroutine(_coP3); }
        _showP3 = false;
        _P3WiFi.SetActive(false);
    }
}
