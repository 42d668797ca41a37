using com.mirifen.fw.entities.data.serialization;
using UnityEngine;
using UnityEngine.Events;

namespace com.mirifen.fw.core
{
	/// <summary>
	/// Custom parameters specifically flowing to a ModalDialog instance
	/// </summary>
	[System.Serializable]
	public class ModalDialogParams
	{
		/// <summary>
		/// The constructor sets every field, so a default-constructed instance has no null strings
		/// or button entries.
		/// </summary>
		public string Title;
		public string Message;
		public string IconSpriteName;

		/// <summary>
		/// The three button entries line up with button anchors 1 to 3 in BaseModalDialog.
		/// </summary>
		public ButtonActionParams ButtonAction1;
		public ButtonActionParams ButtonAction2;
		public ButtonActionParams ButtonAction3;

		public ModalDialogParams()
		{
			Title = string.Empty;
			Message = string.Empty;
			IconSpriteName = string.Empty;

			ButtonAction1 = new ButtonActionParams();
			ButtonAction2 = new ButtonActionParams();
			ButtonAction3 = new ButtonActionParams();
		}
	}

	/// <summary>
	///  BaseModalDialog, base class for Modal Dialog box
	/// </summary>
	public abstract class BaseModalDialog : BaseDialogPanel
	{

		/// <summary>
		/// Button Anchor for Action1
		/// </summary>
		[SerializeField] protected GameObject _ButtonAnchor1;

		/// <summary>
		/// Button Anchor for Action2
		/// </summary>
		[SerializeField] protected GameObject _ButtonAnchor2;

		/// <summary>
		/// Button Anchor for Action3
		/// </summary>
		[SerializeField] protected GameObject _ButtonAnchor3;

		/// <summary>
		/// Sets the default button listeners.
		/// </summary>
		/// <param name="buttonListener1">Button listener1.</param>
		/// <param name="buttonListener2">Button listener2.</param>
		/// <param name="buttonListener3">Button listener3.</param>
		public override void SetDefaultButtonListeners(UnityAction buttonListener1, UnityAction buttonListener2 = null, UnityAction buttonListener3 = null)
		{
			// Listeners 2 and 3 default to null and are passed through unchanged, so how a null
			// listener is handled depends on SetButtonListener.
			SetButtonListener( _ButtonAction1, buttonListener1, _ButtonAnchor1 );
			SetButtonListener( _ButtonAction2, buttonListener2, _ButtonAnchor2 );
			SetButtonListener( _ButtonAction3, buttonListener3, _ButtonAnchor3 );
		}

		/// <summary>
		/// Shows the dialog.
		/// </summary>
		/// <param name="setOnTop">If set to <c>true</c> set on top.</param>
		public override void ShowDialog( bool setOnTop = false)
		{
			// Only forwards to the base class and gives subclasses a point to override.
			base.ShowDialog( setOnTop );
		}

		/// <summary>
		/// Closes the dialog.
		/// </summary>
		public override void CloseDialog()
		{
			base.CloseDialog();
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="cmd">Cmd.</param>
		/// <param name="serializedParams">Serialized parameters.</param>
		public override void ExecuteCmd( string cmd, string serializedParams )
		{
		}

		/// <summary>
		/// Sets the parameters.
		/// </summary>
		/// <param name="serializedParams">Serialized parameters.</param>
		public override void SetParams( string serializedParams )
		{
		}

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		/// <returns>The parameters.</returns>
		public override string GetParams()
		{
			// Returns an empty string rather than null when there are no parameters.
			return string.Empty;
		}

	}
}
