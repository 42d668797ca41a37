/*
 * Declares serializable param and event bases that carry Command and Data strings, both defaulting
 * to empty, plus the abstract component that TransitionWindow drives; subclasses implement show,
 * hide and action handling, while AutoHide just deactivates the object.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix {

	[System.Serializable]
	public abstract class TransitionParamsBase {
		public string Command;
		public string Data;
		public TransitionParamsBase() {
			Command = string.Empty;
			Data = string.Empty;
		}
	}

	[System.Serializable]
	public abstract class TransitionEventBase {
		public string Command;
		public string Data;
		public TransitionEventBase() {
			Command = string.Empty;
			Data = string.Empty;
		}
	}
}

namespace JalraNix.UI {

	[RequireComponent(typeof(TransitionWindow))]
	public abstract class TransitionBase : MonoActorBase, ITransitionable {

		/// <summary>
		/// Subclasses store this key in Show and pass it back as the first argument of each
		/// callback.
		/// </summary>
		protected string _transitionKey;

		public virtual void AutoHide() {
			gameObject.SetActive(false);
		}

		public abstract void Hide(bool animate, string serializedParams);
		public abstract void Show(string popupKey, bool animate, string serializedParams, UnityAction<string, string> onTransition);
		public abstract void OnTransition(string transition);
	}
}
