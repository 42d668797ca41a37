using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;


namespace JalraNix.UI
{
	/// <summary>
	/// This script animates a piece of text, swelling up, then fading away
	/// </summary>
	public class BubbleText : MonoActorBase, IPoolable
	{
		#region Data Structures
		
		/// <summary>
		/// BubbleText custom parameters which can be passed as a serialized stringified JSON data from unity event
		/// </summary>
		[Serializable]
		public class BubbleTextParams
		{
			public string TextMessage;
			public string TextPrefix;
			public Vector3 BubblePos;

			/// <summary>
			/// Initializes a new instance of the <see cref="JalraNix.UI.BubbleText+BubbleTextParams"/> class.
			/// </summary>
			public BubbleTextParams()
			{
				TextMessage = string.Empty;
				TextPrefix = string.Empty;
				BubblePos = Vector3.zero;
			}
		}
		
		#endregion



		#region Properties
		
		/// Text component instance
		[SerializeField]
		private TextMeshProUGUI _textRenderer;
		
		/// Scale tween instance
		[SerializeField]
		private TweenScaleUI _tweenScale;
		
		/// Alpha tween instance
		[SerializeField]
		private TweenAlphaTextPro _tweenAlpha;
		
		/// Bubble up tween instance
		[SerializeField]
		private TweenBubbleUpUI _tweenBubbleUp;
		
		/// Specifies whether to fade up the text automatically upon enable
		[SerializeField]
		private bool AutoBubble;
		
		/// Custom text parameters
		private BubbleTextParams _bubbleTextParams = new BubbleTextParams();
		
		#endregion
		
		#region Initializers
		
		/// <summary>
		/// Called when the BubbleText game object is enabled
		/// </summary>
		private void OnEnable()
		{
			// This only logs; the method carries on.
			if (_textRenderer == null)
				TraceError("There is no Text component attached to " + transform.name);
			// With AutoBubble, the tweens start every time the object is enabled, including when
			// it is reused from a pool.
			if (AutoBubble)
				BubbleUp(true);
		}
		
		/// <summary>
		/// Called when the BubbleText game object is disabled
		/// </summary>
		private void OnDisable()
		{
			if (AutoBubble)
				BubbleUp(false);
		}
		
		#endregion


		#region Public Methods
		
		/// <summary>
		/// Restarts the bubble text from the pool with a given set of serialized parameters instead of constructing them over and over again
		/// </summary>
		/// <param name="serializedParams">Serialized parameters.</param>
		/// <param name="onAction">On action.</param>
		public void Restart(string serializedParams, UnityAction<string, string> onAction)
		{
			// An empty string leaves the previous text and position in place and does not start
			// the tweens.
			if (serializedParams != string.Empty)
			{				
				// Apply custom parameters
				JsonUtility.FromJsonOverwrite(serializedParams, _bubbleTextParams);
                
                // The prefix goes before the message: prefix "+" and message "50" show "+50".
                _textRenderer.text = _bubbleTextParams.TextPrefix + _bubbleTextParams.TextMessage;
                
				// The position is local, so it is relative to the parent transform.
				transform.localPosition = _bubbleTextParams.BubblePos;

				// Bubble up text
				BubbleUp(true);
			}
		}
		#endregion

		#region IPoolable Methods
		/// <summary>
		/// Executes any action
		/// </summary>
		/// <param name="cmd">Cmd.</param>
		/// <param name="serializedParams">Serialized parameters.</param>
		public void Execute(string cmd, string serializedParams)
		{
		}
		
		/// <summary>
		/// Shutdown the specified object from the data pool
		/// </summary>
		/// <param name="serializedParams">Serialized parameters.</param>
		public void Shutdown(string serializedParams)
		{
		}
		#endregion
		
		#region Private Methods
		
		/// <summary>
		/// Swell up
		/// </summary>
		private void BubbleUp(bool show = true)
		{
			// All three tweens are always switched together so scale, alpha and rise stay in step.
			_tweenScale.enabled = show;
			_tweenAlpha.enabled = show;
			_tweenBubbleUp.enabled = show;
		}
		
		/// <summary>
		/// Hide bubble text
		/// </summary>
		public void OnTweenComplete()
		{
			// The tweens are turned off here before deactivating, because OnDisable only turns
			// them off when AutoBubble is set.
			BubbleUp(false);
            
			gameObject.SetActive(false);
		}

		#endregion
	}
}
