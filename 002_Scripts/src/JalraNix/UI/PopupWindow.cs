using UnityEngine.Events;

using UnityEngine;

namespace JalraNix.UI {

	public class PopupWindow : MonoActorBase {

		private IPopable _popableComponent;

		/// <summary>
		/// This Method is used to initialise references and components.
		/// </summary>
		private void Awake() {
			InitPopableComponent();
		}

		/// <summary>
		/// This Method is used to check and load components that can't be loaded in the Awake method.
		/// This can load components that were added manually or something dynamically from a resources script.
		/// </summary>
		private void OnEnable() {
			InitPopableComponent();
		}

		/// <summary>
		/// This methods loads a popup component attached to the gameObject.
		/// </summary>
		private void InitPopableComponent() {
			// The lookup runs only while the reference is still null, so a component added after
			// Awake is picked up on the next enable.
			if(_popableComponent == null) {
				_popableComponent = GetComponent<IPopable>();
			}
			if(_popableComponent == null) {
				TraceWarning("There is no IPopable component attached to " + transform.name);
			}
		}

		/// <summary>
		/// Call this method to Show the Popup and a serialized class of IPopable params.
		/// </summary>
		public void Show(string popupKey, string serializedParams, UnityAction<string, string> onPopupAction) {
			// Activating first also runs OnEnable, which retries the lookup before anything is
			// forwarded.
			gameObject.SetActive(true);
			if(_popableComponent != null) {
				_popableComponent.LinkExternalManagers();
				_popableComponent.Show(popupKey, serializedParams, onPopupAction );
			}
		}

		/// <summary>
		/// Call this method when the popup is finished
		/// </summary>
		public void Hide(string serializedParams = "") {
			// The GameObject is deactivated before Hide is forwarded, so the component's Hide runs
			// while it is inactive.
			gameObject.SetActive(false);
			if(_popableComponent != null) {
				_popableComponent.Hide(serializedParams);
			}
		}
	}
}
