using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;


namespace JalraNix.UI
{
	/// <summary>
	/// Handles multiple image loaders per instance
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class ImageLoader : MonoActorBase
	{
		#region Data Structures
		
		/// <summary>
		/// Image response event triggered by clicking on the image
		/// </summary>
		[Serializable]
		public class ResponseEventData : PopupEventBase
		{
			/// <summary>
			/// One shared instance is reused for every event, so Action holds only the latest
			/// result.
			/// </summary>
			public Actions Action;
			
			/// <summary>
			/// Initializes a new instance of the <see cref="JalraNix.UI.ImageLoader+ResponseEventData"/> class.
			/// </summary>
			public ResponseEventData() : base()
			{
				Action = Actions.INIT;
			}
		}
		
		/// <summary>
		/// Responsible for calling events on click.
		/// </summary>
		public class ResponseEvent : UnityEvent<ResponseEventData>
		{
		}
		
		#endregion
		
		#region Enums
		
		public enum Actions
		{
			INIT,
			LOAD_COMPLETE,
			LOAD_FAILURE,
			CLICK,
			CANCEL
		}
		
		#endregion
		
		#region Properties
		
		/// Image component that renders the loaded image
		[SerializeField]
		private Image _ImageRenderer;
		
		/// Image background, useful for previewing the image being loaded
		[SerializeField]
		private Image _ImageBG;
		
		/// The width of the image being loaded
		[SerializeField]
		private int _ImageWidth;
		
		/// The height of the image being loaded
		[SerializeField]
		private int _ImageHeight;
		
		/// Specifies whether to hide the image when the user clicks on it
		[SerializeField]
		private bool _HideOnClick;
		
		/// Texture instance
		private Texture2D _renderer;
		
		/// Button instance if clickable
		private Button _imageButton;
		
		/// Image URL location
		private string _imageURL;
		
		/// Image data associated with this image (serialized JSON for instance)
		private string _imageData;
		
		/// Specifies whether or not the image has been downloaded to the local cache
		private bool _isLoaded;
		
		/// Specifies whether or not the image is visible or not
		private bool _isShown;

		/// Specifies whether to auto hide and show image upon load
		[SerializeField]
		private bool _AutoShowOnComplete = true;

		/// On click event
		private ResponseEvent _onImageAction = new ResponseEvent();
		
		/// Response event data
		private ResponseEventData _responseEventData = new ResponseEventData();

		/// Color to set on image hide
		private Color _hideColor = new Color(1f,1f,1f,0f);

		/// Color to set on image reveal
		private Color _normalColor = new Color(1f,1f,1f,1f);
		
		#endregion
		
		#region Event Handlers
		
		/// <summary>
		/// Initialize resources
		/// </summary>
		private void Awake()
		{
			_isLoaded = false;

			// Check for clickable button
			_imageButton = gameObject.GetComponent<Button>();

			// Get graphic resolution from sprite renderer
			if (_ImageRenderer == null)
			{
				// With no renderer the size is zeroed and the texture is never created.
				_ImageWidth = 0;
				_ImageHeight = 0;
				TraceError("No Image component attached");
			}
			else
			{
				// Pre-load texture container in memory
				_renderer = new Texture2D(_ImageWidth, _ImageHeight, TextureFormat.ARGB32, false);
			}
		}
		#endregion
		
		#region Public Methods
		
		/// <summary>
		/// Loads an image from a given URL
		/// </summary>
		/// <param name="imageURL">URL of image to load</param>
		/// <param name="imageData">Extra data with image callback</param>
		/// <param name="hideWhileLoading">Specifies whether or not to hide the image while its loading from the URL</param>
		/// <param name="onImageAction">On image action triggered onclick</param>
		public void LoadFromURL(string imageURL, string imageData, bool hideWhileLoading = false, UnityAction<ResponseEventData> onImageAction = null)
		{
			if (_ImageRenderer != null)
			{
				// Activated first because a coroutine cannot be started on an inactive object.
				gameObject.SetActive(true);
				
				// Assign image URL
				_imageURL = imageURL;
				_imageData = imageData;
				_isLoaded = false;
				_isShown = false;
				
				// Data carries the caller's image data on every later event from this load.
				_responseEventData.Data = _imageData;
				
				// Without hiding, the renderer keeps its current color, which may still be hidden
				// from an earlier load.
				if (hideWhileLoading)
					_ImageRenderer.color = _hideColor;
				if (_ImageBG != null)
					_ImageBG.color = _ImageRenderer.color;
				
				// Add image event listener
				if (onImageAction != null && _imageButton != null)
				{
					// The listener is replaced only when this object has a Button. Otherwise the
					// earlier listener, if any, keeps receiving load results.
					_onImageAction.RemoveAllListeners();
					_onImageAction.AddListener(onImageAction);
				}
				
				// Load image in a coroutine
				TraceLog("Loading image from URL:" + imageURL);
				// Each call starts a separate load. One still running from an earlier call is not
				// stopped and also reports its own result.
				StartCoroutine(CoLoadImage());
			}
		}
		
		/// <summary>
		/// Callback from clicking on image
		/// </summary>
		public void OnImageClick()
		{
			_responseEventData.Action = Actions.CLICK;
			_onImageAction.Invoke(_responseEventData);
			// Listeners run before the optional hide, while the object is still active.
			HideOnClick();
		}
		
		/// <summary>
		/// Callback from cancelling image view
		/// </summary>
		public void OnImageCancel()
		{
			_responseEventData.Action = Actions.CANCEL;
			_onImageAction.Invoke(_responseEventData);
			HideOnClick();
		}
		
		/// <summary>
		/// Gets the image data.
		/// </summary>
		/// <returns>The image data.</returns>
		public string GetImageData()
		{
			return _imageData;
		}
		
		/// <summary>
		/// Hides the image on click.
		/// </summary>
		private void HideOnClick()
		{
			// Check if banner should be hidden
			if (_HideOnClick)
			{
				gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Specifies whether this image has been loaded or not
		/// </summary>
		public bool IsLoaded()
		{
			return _isLoaded;
		}
		
		/// <summary>
		/// Specifies whether this image has been shown or not
		/// </summary>
		public bool IsShown()
		{
			return _isShown;
		}

		#endregion

		#region Coroutines
		
		/// <summary>
		/// Co-routine method to load an image in the background.
		/// </summary>
		/// <returns>The System.Collections.IEnumerator to process while the coroutine waits.</returns>
		private System.Collections.IEnumerator CoLoadImage()
		{
			// Ensure sprite is valid before continuing
			if (_ImageRenderer != null && _imageURL != string.Empty)
			{
				// Note: This loads a new image overtop of the default image
				WWW www = new WWW(_imageURL);
				// Waits until the download finishes or fails.
				yield return www;
				
				// On failure _isLoaded stays false and the colors are left as they were.
				if (!string.IsNullOrEmpty(www.error))
				{
					TraceError("Image failed to load: " + www.error);
					_responseEventData.Action = Actions.LOAD_FAILURE;
					_onImageAction.Invoke(_responseEventData);
					yield break;
				}
				
				// Import image into texture
				www.LoadImageIntoTexture(_renderer);
				
				// Build image sprite
				_ImageRenderer.sprite = Sprite.Create(_renderer, new Rect(0f, 0f, _renderer.width, _renderer.height), new Vector2(0f, 0f));
				// The sprite above spans the whole downloaded texture, with its pivot at the
				// bottom-left. When auto show is off, the color is left unchanged.
				if (_AutoShowOnComplete)
					_ImageRenderer.color = _normalColor;
				
				if (_ImageBG != null)
					_ImageBG.color = _ImageRenderer.color;
				
				TraceLog("Image loaded successfully! WIDTH=" + _ImageWidth + " HEIGHT=" + _ImageHeight);
				// Set before LOAD_COMPLETE is sent, so listeners see IsLoaded() as true.
				_isLoaded = true;
				_responseEventData.Action = Actions.LOAD_COMPLETE;
				_onImageAction.Invoke(_responseEventData);
			}
			else
			{
				// Waits one frame so the failure is reported after LoadFromURL returns.
				yield return null;
				_responseEventData.Action = Actions.LOAD_FAILURE;
				_onImageAction.Invoke(_responseEventData);
			}
		}
		#endregion
	}
}
