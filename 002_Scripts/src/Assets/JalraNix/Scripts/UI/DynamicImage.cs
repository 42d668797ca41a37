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
    public class DynamicImage : MonoActorBase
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
            /// Initializes a new instance of the <see cref="JalraNix.UI.DynamicImage+ResponseEventData"/> class.
            /// </summary>
            public ResponseEventData()
            {
                // Stays INIT until the first load result, click or cancel.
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

        /// Scale tweener
        [SerializeField]
        private TweenScaleUI _ScaleTweener;

        /// Exit game button
        [SerializeField]
        private GameObject _ExitButton;

        /// Specifies whether to hide the image when the user clicks on it
        [SerializeField]
        private bool _HideOnClick;

        /// Rectangle transform to position which layer this dynamic image is
        private RectTransform _rect;

        /// Texture instance
        private Texture2D _renderer;

        /// Button instance if clickable
        private Button _imageButton;

        /// Image URL location
        private string _imageURL;

        /// Image id associated with this image
        private string _imageId;

        /// The width of the image being loaded
        private int _imageWidth;

        /// The height of the image being loaded
        private int _imageHeight;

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
        private Color _hideColor = new Color(1f, 1f, 1f, 0f);

        /// Color to set on image reveal
        private Color _normalColor = new Color(1f, 1f, 1f, 1f);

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

            // Check for rectangle transform
            _rect = gameObject.GetComponent<RectTransform>();

            // Get graphic resolution from sprite renderer
            if (_ImageRenderer == null)
            {
                // With no renderer the size is zero and the texture is never created.
                _imageWidth = 0;
                _imageHeight = 0;
                TraceError("No Image component attached");
            }
            else
            {
                // The size is read once at Awake and truncated, so a 199.6-wide rect gives 199.
                // Later layout changes do not resize the texture.
                _imageWidth = (int) _ImageRenderer.rectTransform.rect.width;
                _imageHeight = (int) _ImageRenderer.rectTransform.rect.height;

                // Pre-load texture container in memory
                _renderer = new Texture2D(_imageWidth, _imageHeight, TextureFormat.ARGB32, false);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads an image from a given URL
        /// </summary>
        /// <param name="imageURL">URL of image to load</param>
        /// <param name="imageId">Image identifier for reference in event callback</param>
        /// <param name="hideWhileLoading">Specifies whether or not to hide the image while its loading from the URL</param>
        /// <param name="onImageAction">On image action triggered onclick</param>
        public void LoadFromURL(string imageURL, string imageId, bool hideWhileLoading = false,
            UnityAction<ResponseEventData> onImageAction = null)
        {
            // Without a renderer nothing happens and no event is sent.
            if (_ImageRenderer != null)
            {
                // Activated first because a coroutine cannot be started on an inactive object.
                gameObject.SetActive(true);

                // Assign image URL
                _imageURL = imageURL;
                _imageId = imageId;
                _isLoaded = false;
                _isShown = false;

                // Data carries the image id on every later event from this load.
                _responseEventData.Data = _imageId;

                // Without hiding, the renderer keeps its current color, which may still be hidden
                // from an earlier load.
                if (hideWhileLoading)
                    _ImageRenderer.color = _hideColor;

                // The background always mirrors the renderer's color.
                if (_ImageBG != null)
                    _ImageBG.color = _ImageRenderer.color;

                // Add image event listener
                if (onImageAction != null && _imageButton != null)
                {
                    // The listener is replaced only when this object has a Button. Otherwise the
                    // earlier listener, if any, keeps receiving load results too.
                    _onImageAction.RemoveAllListeners();
                    _onImageAction.AddListener(onImageAction);
                }

                // Check exit button toggle
                if (_ExitButton != null)
                    _ExitButton.SetActive(false);

                // Load image in a coroutine
                TraceLog("Loading image from URL:" + imageURL);
                // Any earlier load is stopped so that only the latest URL fills the shared
                // texture.
                StopCoroutine("ImageLoader");
                StartCoroutine("ImageLoader");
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
        /// Gets the image identifier.
        /// </summary>
        /// <returns>The image identifier.</returns>
        public string GetImageId()
        {
            return _imageId;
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

        /// <summary>
        /// Depending on custom layering, reveals a certain image over another
        /// </summary>
        public void SetOnTop()
        {
            // As the last sibling, this image is drawn above its siblings.
            _rect.SetAsLastSibling();
            _isShown = true;
            _ImageRenderer.color = _normalColor;
            if (_ImageBG != null)
                _ImageBG.color = _ImageRenderer.color;
            // Check exit button toggle
            if (_ExitButton != null)
                _ExitButton.SetActive(true);
            // The reveal tween runs only when one is assigned.
            if (_ScaleTweener != null)
                _ScaleTweener.StartTween();
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Co-routine method to load an image in the background.
        /// </summary>
        /// <returns>The System.Collections.IEnumerator to process while the coroutine waits.</returns>
        private System.Collections.IEnumerator ImageLoader()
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
                _ImageRenderer.sprite = Sprite.Create(_renderer,
                    new Rect(0f, 0f, Mathf.Min(_imageWidth, _renderer.width), Mathf.Min(_imageHeight, _renderer.height)), new Vector2(0f, 0f));
                // The sprite built above is cropped to the smaller of the Awake size and the
                // downloaded size. A 256x256 slot with a 512x300 download uses 256x256 from the
                // bottom-left. When auto show is off, the image stays as colored until SetOnTop.
                if (_AutoShowOnComplete)
                    _ImageRenderer.color = _normalColor;
                if (_ImageBG != null)
                    _ImageBG.color = _ImageRenderer.color;
                TraceLog("Image loaded successfully!");
                // Set before LOAD_COMPLETE is sent, so listeners see IsLoaded() as true.
                _isLoaded = true;
                _responseEventData.Action = Actions.LOAD_COMPLETE;
                _onImageAction.Invoke(_responseEventData);
            }
            else
            {
                // Waits one frame so the failure is reported after LoadFromURL returns, as on the
                // download path.
                yield return null;
                _responseEventData.Action = Actions.LOAD_FAILURE;
                _onImageAction.Invoke(_responseEventData);
            }
        }

        #endregion
    }
}
