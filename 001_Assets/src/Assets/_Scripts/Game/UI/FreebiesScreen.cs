/*
 * Shows a countdown panel: Show fetches the manager singletons, activates the object and starts
 * TimeRemaining with the given seconds, and OnTimerComplete calls SetTimer again with zero
 * seconds.
 */
using JalraNix.UI;
using UnityEngine;

public class FreebiesScreen : JalraNix.MonoActorBase
{
    [SerializeField]
    private TimeRemaining _TimeRemaining;

    private UserDataManager _userDataManager;
    private GameDataManager _gameDataManager;

    // ---------------------------> Mono Framework Methods
    private void LinkExternalManagers()
    {
        if (_userDataManager == null)
        {
            _userDataManager = UserDataManager.Instance;
        }
        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }
    }

    public void Show(long remainingSecs)
    {
        LinkExternalManagers();

        gameObject.SetActive(true);
        SetWaitTime(remainingSecs);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnTimerComplete()
    {
        SetWaitTime();
    }

    /// <summary>
    /// Both paths pass true as the second SetTimer argument, and OnTimerComplete relies on the
    /// default of 0 seconds.
    /// </summary>
    private void SetWaitTime(long remainingSecs = 0)
    {
        _TimeRemaining.SetTimer(remainingSecs, true);
    }
}
