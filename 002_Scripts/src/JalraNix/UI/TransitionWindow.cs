using UnityEngine.Events;

using UnityEngine;

namespace JalraNix.UI {

	/// <summary>
	/// A Transition Window forwards show and hide requests to its ITransitionable component.
	/// A Transition Windows needs a Component that implements ITransitionable.
	/// </summary>
	public class TransitionWindow : MonoActorBase {

		private ITransitionable _transitionableComponent;

		/// <summary>
		/// This method is called when a TransitionWindow instance is created.
		/// </summary>
		private void Awake() {
			InitTransitionableComponent();
		}

		/// <summary>
		/// This method is called when a TransitionWindow instance gets enabled.
		/// </summary>
		private void OnEnable() {
			InitTransitionableComponent();
		}

		/// <summary>
		/// This method verify and initialise the reference to the ITransitionable component.
		/// </summary>
		private void InitTransitionableComponent() {
			if(_transitionableComponent == null) {
				// Load Transitionable Type
				_transitionableComponent = GetComponent<ITransitionable>();
			}
		}

		/// <summary>
		/// This method calls the ITransitionable.Show method from the implemented component.
		/// </summary>
		/// <param name="onTransition">
		/// UnityAction delegate, handle transition events.
		/// </param>
		/// <param name="serializedParams">
		/// String based serialized parameters.
		/// </param>
		public void Show(string transitionKey, bool animate, string serializedParams, UnityAction<string, string> onTransition) {
			// Retried here because a window that was never active has not run Awake or OnEnable
			// yet.
			InitTransitionableComponent();
			if(_transitionableComponent != null) {
				// The component handles activation itself; unlike PopupWindow, the GameObject is
				// not activated here.
				_transitionableComponent.Show(transitionKey, animate, serializedParams, onTransition);
			} else {
				// With no component found, showing just activates the GameObject.
				gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// This method calls the ITransitionable.Hide method from the implemented component.
		/// </summary>
		/// <param name="animate">
		/// Flag defines if the transition must be animated or immediate.
		/// </param>
		/// <param name="serializedParams">
		/// String based serialized parameters.
		/// </param>
		public void Hide(bool animate, string serializedParams = "") {
			// Hide does not retry the lookup. A window never shown or enabled falls back to
			// deactivating itself.
			if(_transitionableComponent != null) {
				_transitionableComponent.Hide(animate, serializedParams);
			} else {
				gameObject.SetActive(false);
			}
		}
	}
}
