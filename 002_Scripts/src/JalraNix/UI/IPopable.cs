using UnityEngine.Events;

namespace JalraNix.UI {

	/// <summary>
	/// A component that a PopupWindow shows and hides.
	/// </summary>
	public interface IPopable {
		void LinkExternalManagers();
		/// <summary>
		/// onAction receives the popup key and the event data as a JSON string.
		/// </summary>
		void Show(string popupKey, string serializedParams, UnityAction<string, string> onAction);
		void Hide(string serializedParams);
	}
}
