/*
 * Defines the JSON-serializable parameter and event shapes shared by popups, and the abstract
 * component that PopupWindow drives through IPopable. Every string field defaults to empty, so
 * unset values reach the UI and the event JSON as "" rather than null. AutoHide deactivates the
 * whole object; subclasses supply linking, showing, hiding, field and button setup, and action
 * handling.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JalraNix.UI {

	[System.Serializable]
	public abstract class PopupParamsBase {

		public string Title;
		public string Content;
		public string Command;
		public string Data;
		public string IconKey;
		public string ButtonLabel1;
		public string ButtonLabel2;
		public string ButtonLabel3;

		public PopupParamsBase() {
			Title = string.Empty;
			Content = string.Empty;
			Command = string.Empty;
			Data = string.Empty;
			IconKey = string.Empty;
			ButtonLabel1 = string.Empty;
			ButtonLabel2 = string.Empty;
			ButtonLabel3 = string.Empty;
		}
	}

	[System.Serializable]
	public abstract class PopupEventBase {
		public string Command;
		public string Data;
		public PopupEventBase() {
			Command = string.Empty;
			Data = string.Empty;
		}
	}

	[RequireComponent(typeof(PopupWindow))]
	public abstract class PopupBase : MonoActorBase, IPopable {
		[SerializeField]
		protected bool _AutoHideOnButtonClick = true;
		[SerializeField]
		protected bool _SetOnTop = true;

		/// <summary>
		/// Set by subclasses in Show and passed back to callers with each action.
		/// </summary>
		protected string _popupKey;

		public virtual void AutoHide() {
			gameObject.SetActive(false);
		}

		public abstract void LinkExternalManagers();
		public abstract void Hide(string serializedParams);
		public abstract void Show(string popupKey, string serializedParams, UnityAction<string, string> onAction);
		protected abstract void SetButtons();
		protected abstract void SetFields();
		public abstract void OnPopupAction(string popupAction);
	}
}
