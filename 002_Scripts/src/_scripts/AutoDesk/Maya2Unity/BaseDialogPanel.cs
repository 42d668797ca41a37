using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace com.mirifen.fw.core
{
	[System.Serializable]
	public class ButtonActionParams
	{
		public string Caption;
		public string ButtonIconName;

		public ButtonActionParams() {

			Caption = string.Empty;
			ButtonIconName = string.Empty;
		}
	}


	/// <summary>
	/// Base class for dialog panels with up to three action buttons.
	/// </summary>
	public abstract class BaseDialogPanel : MonoBehaviour, com.mirifen.fw.core.ISerializable
	{
		public SpriteLibrary _SpriteLibrary;

		[SerializeField]
		protected Image _ImageIcon;

		[SerializeField]
		protected TextMeshProUGUI _TextTitle;

		[SerializeField]
		protected TextMeshProUGUI _TextMessage;

		[SerializeField]
		protected UnityEngine.UI.Button _ButtonAction1;

		[SerializeField]
		protected UnityEngine.UI.Button _ButtonAction2;

		[SerializeField]
		protected UnityEngine.UI.Button _ButtonAction3;

		[SerializeField]
		protected TextMeshProUGUI _ButtonCaption1;

		[SerializeField]
		protected TextMeshProUGUI _ButtonCaption2;

		[SerializeField]
		protected TextMeshProUGUI _ButtonCaption3;

		[SerializeField]
		protected Image _ButtonImage1;
		
		[SerializeField]
		protected Image _ButtonImage2;
		
		[SerializeField]
		protected Image _ButtonImage3;

		[SerializeField]
		protected float _ButtonDelay = 0.2f;

		protected UnityEngine.Events.UnityEvent _onComplete = new UnityEngine.Events.UnityEvent();


		/// <summary>
		/// Shows the dialog.
		/// </summary>
		public virtual void ShowDialog(bool setOnTop = false)
		{		
			gameObject.SetActive(true);
			// SetAsLastSibling makes this the last child of its parent, so the dialog draws over
			// its sibling panels.
			if (setOnTop) transform.SetAsLastSibling();
		}


		/// <summary>
		/// Closes the dialog.
		/// </summary>
		public virtual void CloseDialog()
		{
			ClosePanel();
		}
		
		
		/// <summary>
		/// Sets the default button listener.
		/// </summary>
		/// <param name="buttonListener1">Button listener1.</param>
		/// <param name="buttonListener2">Button listener2.</param>
		/// <param name="buttonListener3">Button listener3.</param>
		public virtual void SetDefaultButtonListeners(UnityEngine.Events.UnityAction buttonListener1, UnityEngine.Events.UnityAction buttonListener2 = null, UnityEngine.Events.UnityAction buttonListener3 = null) 
		{
			// Implement on derived class
		}


		/// <summary>
		/// Sets the button listener.
		/// </summary>
		/// <param name="button">Button.</param>
		/// <param name="buttonListener">Button listener.</param>
		/// <param name="buttonAnchor">Button anchor. Game object top anchor of the button</param>
		protected void SetButtonListener(UnityEngine.UI.Button button, UnityEngine.Events.UnityAction buttonListener, GameObject buttonAnchor = null)
		{
			bool isListenerExists = (buttonListener != null);

			if (button != null)
			{
				// Old listeners are cleared first, so reusing the dialog does not stack handlers
				// from earlier calls.
				button.onClick.RemoveAllListeners();

				if (isListenerExists)
				{
					button.onClick.AddListener(buttonListener);
					// ClosePanel is added after the caller's listener, and UnityEvent runs
					// listeners in the order added, so the action runs before the close is
					// scheduled.
					button.onClick.AddListener(ClosePanel);
				}
				
				// A button with a null listener is hidden, so passing only listener 1 gives a
				// single-button dialog.
				button.gameObject.SetActive(isListenerExists);

				if (buttonAnchor != null)
					buttonAnchor.SetActive(isListenerExists);
			}
		}

		
		/// <summary>
		/// Sets the on complete listener.
		/// </summary>
		/// <param name="onComplete">On complete.</param>
		public void SetOnCompleteListener(UnityEngine.Events.UnityAction onComplete)
		{
			// Only one completion listener is kept; each call replaces the previous one.
			_onComplete.RemoveAllListeners();
			_onComplete.AddListener(onComplete);
		}

		protected void ClosePanel()
		{
			// Invoke finds the method by name, so renaming DeactivateDialog breaks this. With the
			// default _ButtonDelay the dialog hides 0.2 seconds after a button click.
			Invoke("DeactivateDialog", _ButtonDelay);
		}

		private void DeactivateDialog()
		{
			gameObject.SetActive(false);
			// Runs after the panel is deactivated, so completion listeners already see the dialog
			// hidden.
			_onComplete.Invoke();
		}


		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="cmd">Cmd.</param>
		/// <param name="serializedParams">Serialized parameters.</param>
		public virtual void ExecuteCmd(string cmd, string serializedParams)
		{
			// Execute external commands based on the specified cmd
		}

		/// <summary>
		/// Sets the serialized params.
		/// </summary>
		/// <param name="serializedParams">Serialized parameters.</param>
		public virtual void SetParams(string serializedParams)
		{
			// Implement on derived class
		}


		/// <summary>
		/// Gets the serialized params.
		/// </summary>
		/// <returns>The serialized parameters.</returns>
		public virtual string GetParams()
		{
			// Implement on derived class
			return string.Empty;
		}
	}
}
