using UnityEngine;
using System.Collections;
using UnityEngine.Networking;


namespace JalraNix
{
	/// <summary>
	/// Provides a PHP layer to send debug messages to a log file from the device it is run on.
	/// </summary>
	public class WebDebug : MonoSingletonBase<WebDebug>
	{
		#region Properties

		/// <summary>PHP User address for the service</summary>
		[SerializeField]
		private string _WebDebugURI = string.Empty;

		#endregion

		#region Event Handlers
		
		/// <summary>
		/// Called when the WebDebug singleton is first awakened.
		/// </summary>
		protected override void InitSingleton()
		{
		}
		
		/// <summary>
		/// Links external managers.
		/// </summary>
		public override void LinkExternalManagers ()
		{
		}
		
		#endregion
		
		#region Public Methods

		/// <summary>
		/// Logs a message to the web service.
		/// </summary>
		/// <param name="contents">Message contents</param>
		/// <param name="channel">Target channel (WEB_DEBUG is default)</param>
		public void Log(string contents, string channel = "")
		{
			// An empty URI turns logging off without any message.
			if (!string.IsNullOrEmpty(_WebDebugURI))
			{
				// Empty contents are never sent.
				if (!string.IsNullOrEmpty(contents))
				{
					WWWForm form = new WWWForm();
					form.AddField("contents", contents);
					// An empty channel falls back to "WEB_DEBUG".
					form.AddField("channel", string.IsNullOrEmpty(channel) ? "WEB_DEBUG" : channel);
					// Passing a form makes this a POST request.
					WWW www = new WWW(_WebDebugURI, form);
					// The request is awaited in a coroutine so Log returns without blocking. This
					// needs the singleton's object to be active.
					StartCoroutine(WaitForWebResponse(www));
				}
			}
		}
		
		#endregion
		
		#region Coroutines

		/// <summary>
		/// Waits for Web response before proceeding.
		/// </summary>
		/// <returns>The for web response.</returns>
		/// <param name="www">Www.</param>
		private IEnumerator WaitForWebResponse(WWW www)
		{
			yield return www;
			if (www.error == null)
			{
			}
		}

		#endregion
	}
}
