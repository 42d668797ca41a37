using UnityEngine;
using UnityEngine.Events;
using com.mirifen.fw.core;

/// <summary>
/// Attach this script to any GameObject to listen in all Screen resolution changes. 
/// </summary>
public class ScreenResolutionNotifier : MonoBehaviour {
    public UnityEvent OnScreenResolutionChange;

    // Local variable
    private Resolution _screenResolution;

    private void Start() {
        _screenResolution = Screen.currentResolution;
    }

    private void Update() {
        // Checked every frame. Only width and height are compared, so a change in refresh rate
        // alone raises no event.
        if (_screenResolution.width != Screen.currentResolution.width || _screenResolution.height != Screen.currentResolution.height) {
            // The new size is stored before invoking, so each change fires the event once.
            _screenResolution = Screen.currentResolution;
            OnScreenResolutionChange.Invoke();
            AppDebug.Log("Resolution Change", typeof(ScreenResolutionNotifier).Name);
        }
    }
} // end ScreenResolutionNotifier
