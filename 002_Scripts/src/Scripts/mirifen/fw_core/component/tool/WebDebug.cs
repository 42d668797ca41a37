using UnityEngine;
using System.Collections;

namespace com.mirifen.fw.core
{

	/// <summary>
	///  WebDebug, logs information for debugging via web
	/// </summary>
	public class WebDebug : MonoBehaviour
	{
		#region Singleton Pattern

		/// <summary>
		/// The static instance.
		/// </summary>
		private static WebDebug _instance = null;
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static WebDebug Instance
		{
			// Looks up an instance in the scene first and creates one only if none exists, so a
			// WebDebug placed in a scene is preferred over a generated one.
			get
			{
				if (_instance == null)
				{
					// FindObjectOfType returns only an active instance, so an inactive one in the
					// scene is skipped and a second object is created.
					_instance = FindObjectOfType<WebDebug> ();
					if (_instance == null)
					{
						_instance = new GameObject ("WebDebug").AddComponent<WebDebug> ();
					}
				}
				return _instance;
			}
		}

		#endregion


		/// <summary>
		/// The URI for web debugging
		/// </summary>
		[SerializeField]private string _WebDebugURI = string.Empty;

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			// The implicit bool check is false for a destroyed Unity object as well as for null,
			// so a stale reference is replaced.
			if (_instance && _instance != this)
			{
				// The whole GameObject is destroyed, not just this component, so anything else
				// attached to a duplicate goes with it.
				DestroyImmediate (gameObject);
			}
			else
			{
				_instance = this;
				DontDestroyOnLoad (gameObject);
			}
		}

		/// <summary>
		/// Logs the contents.
		/// </summary>
		/// <param name="contents">The debug log.</param>
		public void Log(string contents)
		{
			// check contents
			if (!string.IsNullOrEmpty (_WebDebugURI) && !string.IsNullOrEmpty(contents)) {
				// prepare form
				WWWForm form = new WWWForm ();
				// Nothing is posted when the URI or contents are null or empty.
				form.AddField ("contents", contents);

				// do post to web server
				WWW www = new WWW (_WebDebugURI, form);

				// wait for web response
				StartCoroutine (WaitForWebResponse (www));
			}
		}

		/// <summary>
		/// Waits for the web response.
		/// </summary>
		/// <returns>The for web response.</returns>
		/// <param name="www">Www.</param>
		private IEnumerator WaitForWebResponse( WWW www )
		{
			// wait for response
			yield return www;
		}
	}
}
