/*
 * Polls Screen.currentResolution every frame and fires the inspector event when the width or
 * height differs from the last sample; Start and OnEnable resample, so changes made while disabled
 * fire nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix.UI {

	public class ScreenResolutionNotifier : MonoActorBase {

		[SerializeField]
		private UnityEvent OnScreenResolutionChange;

		private Resolution _screenResolution;

		private void Start() {
			_screenResolution = Screen.currentResolution;
		}

		private void OnEnable() {
			_screenResolution = Screen.currentResolution;
		}

		private void Update() {
			if(_screenResolution.width != Screen.currentResolution.width || _screenResolution.height != Screen.currentResolution.height) {
				_screenResolution = Screen.currentResolution;
				OnScreenResolutionChange.Invoke();
				TraceLog("ScreenResolutionNotifier - Resolution Change");
			}
		}
	}
}
