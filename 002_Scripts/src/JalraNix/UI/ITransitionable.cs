using UnityEngine.Events;

namespace JalraNix.UI {

	/// <summary>
	/// A component that a TransitionWindow shows and hides.
	/// </summary>
	public interface ITransitionable {
		/// <summary>
		/// onTransition receives the transition key and the event data as a JSON string.
		/// </summary>
		void Show(string transitionKey, bool animate, string serializedParams, UnityAction<string, string> onTransition);
		void Hide(bool animate, string serializedParams);
	}
}
