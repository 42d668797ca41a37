using UnityEngine;
using System.Collections.Generic;
using com.mirifen.fw.core;


namespace com.mirifen.fw.core
{
	/// <summary>
	/// Base dialog panel manager.
	/// </summary>
	public class BaseDialogPanelManager : BaseSerializableObject 
	{
		/// <summary>
		/// Inspector entry mapping a key to a panel; the dictionary is built from these by
		/// InitDialogPanels.
		/// </summary>
		[System.Serializable]
		public class DialogPanelEntry
		{
			public string DialogKey;
			public BaseDialogPanel DialogPanel;
		}	

		public DialogPanelEntry[] DialogPanels;	

		protected Dictionary<string, DialogPanelEntry> _dialogPanels;
		
			
		/// <summary>
		/// Perform initialization of the BaseSerializable object.
		/// </summary>
		protected override void InitObject() 
		{
			// Implement on derived class			
		}
		
		
		/// <summary>
		/// Executes the command for the BaseSerializable object.
		/// </summary>
		/// <param name="cmd">Command to be executed</param>
		/// <param name="serializedParams">Serialized (JSON)  script variables </param>
		public override void ExecuteCmd(string cmd, string serializedParams)
		{
			// Execute external commands based on the specified cmd
		}
		
		
		/// <summary>
		/// Sets the parameters of the BaseSerializable object..
		/// </summary>
		/// <param name="serializedParams">Serialized (JSON) script variables </param>
		public override void SetParams(string serializedParams)
		{
			if (serializedParams != string.Empty) 
			{
				// Handle de-serialization of script variables
			}
		}
		
		
		/// <summary>
		/// Gets the parameters of the BaseSerializable object.
		/// </summary>
		public override string GetParams()
		{
			return string.Empty;
		}


		/// <summary>
		/// Init the dialog panels listed on the "DialogPanels" array.
		/// </summary>
		protected virtual void InitDialogPanels() 
		{
			// The dictionary is rebuilt on every call, so later edits to DialogPanels need another
			// call.
			_dialogPanels = new Dictionary<string, DialogPanelEntry>();

			if (DialogPanels != null) 
			{				
				foreach (DialogPanelEntry dialogPanel in DialogPanels) 
				{
					// With duplicate keys the first entry wins and later ones are ignored.
					// DialogKey must not be null, since Dictionary rejects null keys.
					if (! _dialogPanels.ContainsKey(dialogPanel.DialogKey))
						_dialogPanels.Add(dialogPanel.DialogKey, dialogPanel);
				}
			}
		}


		/// <summary>
		/// Shows the dialog.
		/// </summary>
		/// <param name="dialogKey">Dialog key.</param>
		public void ShowDialog(string dialogKey)
		{
			SetDialog(dialogKey, true);
		}

		
		/// <summary>
		/// Hides the dialog.
		/// </summary>
		/// <param name="dialogKey">Dialog key.</param>
		public void HideDialog(string dialogKey)
		{
			SetDialog(dialogKey, false);
		}


		
		/// <summary>
		/// Show/Hide the dialog based on the available selection in the menu.
		/// </summary>
		/// <param name="dialogKey">Dialog key.</param>
		/// <param name="show">Flag indicating if the dialog is to be displayed or not. (Default is true)</param>
		protected virtual void SetDialog(string dialogKey, bool show = true) 
		{
			// _dialogPanels exists only after InitDialogPanels has run. Keys not in it are
			// ignored.
			if (_dialogPanels.ContainsKey(dialogKey))
			{
				switch(dialogKey)
				{
				case "ALERT_DIALOG":
					break;
				}
			}
		}
		
		private void TestAction()
		{
		}
	}
}
