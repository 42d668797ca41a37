/*
 * Loads an image from a URL into a UI Image and reports the outcome through events that hold the
 * caller's listeners. Awake sizes a texture from the Image's rect and creates the events.
 * LoadFromURL stores the URL and id, swaps in any callbacks given, hides the exit button and
 * starts the ImageLoader coroutine, which downloads the image, builds a sprite and fires the
 * complete or failure event. SetOnTop then brings the image forward and makes it opaque, while
 * OnImageClick and OnImageCancel pass the stored id to their listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DynamicImage : MonoBehaviour
{
	[SerializeField] private Image _ImageRenderer;
	[SerializeField] private Image _ImageBG;
	[SerializeField] private bool _AutoShowOnComplete = true;
	[SerializeField] private TweenScaleUI _ScaleTweener;
	[SerializeField] private GameObject _ExitButton;
	[SerializeField] private bool _HideOnClick = false;

    #region local variables
    private com.mirifen.fw.core.events.StringUnityEvent _onClick;
    private com.mirifen.fw.core.events.StringUnityEvent _onCancel;
    private UnityEvent _onLoadComplete;
    private UnityEvent _onLoadFailure;

    private RectTransform _rect;
    private Texture2D _renderer;
    private Button _imageButton;

    private string _imageURL;
    private string _imageId;
    private int _imageWidth;
    private int _imageHeight;
    private bool _isLoaded = false;
    private bool _isShown = false;

    /// <summary>
    /// Fully transparent white, so a hidden image keeps its layout but draws nothing.
    /// </summary>
    private Color _hideColor = new Color(1, 1, 1, 0);
    private Color _normalColor = new Color(1, 1, 1, 1);
	#endregion

	#region Life Cycle
    void Awake() {
		_isLoaded = false;
		_imageButton = gameObject.GetComponent<Button>();
		_rect = gameObject.GetComponent<RectTransform>();
        // Without a renderer both sizes stay zero and no texture is created, and LoadFromURL then
        // does nothing.
        if (_ImageRenderer == null)
        {
            _imageWidth = 0;
            _imageHeight = 0;

            com.mirifen.fw.core.AppDebug.LogError("No Image component attached", transform.name);
        }
        else
        {
            // The sizes are cast to int, so fractions are dropped: a 120.7 × 80.2 rect gives a 120
            // × 80 texture. LoadImageIntoTexture later resizes the texture to the downloaded
            // image.
            _imageWidth = (int)_ImageRenderer.rectTransform.rect.width;
            _imageHeight = (int)_ImageRenderer.rectTransform.rect.height;

            _renderer = new Texture2D(_imageWidth, _imageHeight, TextureFormat.ARGB32, false);
        }

        _onClick = new com.mirifen.fw.core.events.StringUnityEvent();
        _onCancel = new com.mirifen.fw.core.events.StringUnityEvent();
        _onLoadComplete = new UnityEvent();
        _onLoadFailure = new UnityEvent();
    }
    #endregion

    /// <summary>
    /// Public function to call when want to load a url image
    /// </summary>
    /// <param name="imageURL">Image URL.</param>
	public void LoadFromURL(string imageURL, string imageId, bool hideWhileLoading = false,
        UnityAction<string> onClick = null, UnityAction<string> onCancel = null,
        UnityAction onLoadComplete = null, UnityAction onLoadFailure = null)
    {
        if (_ImageRenderer != null)
        {
            _imageURL = imageURL;
            _imageId = imageId;
            _isLoaded = false;
			_isShown = false;
            // This only hides. When it is false the renderer keeps its current color, so an image
            // that is already shown stays visible until the new one replaces it.
            if (hideWhileLoading)
            {
				_ImageRenderer.color = _hideColor;
            }
            // The background copies the renderer's color, so it hides and shows along with the
            // image.
            if (_ImageBG != null)
            {
                _ImageBG.color = _ImageRenderer.color;
            }

            // A null callback leaves the earlier listener in place, so a later load without
            // callbacks still reports to the last ones given. The click listener is only replaced
            // when a Button is present.
            if (_imageButton != null && onClick != null)
            {
                _onClick.RemoveAllListeners();
                _onClick.AddListener(onClick);
            }

            if (onCancel != null)
            {
                _onCancel.RemoveAllListeners();
                _onCancel.AddListener(onCancel);
            }

            if(onLoadComplete != null)
            {
                _onLoadComplete.RemoveAllListeners();
                _onLoadComplete.AddListener(onLoadComplete);
            }
            
            if(onLoadFailure != null)
            {
                _onLoadFailure.RemoveAllListeners();
                _onLoadFailure.AddListener(onLoadFailure);
            }

            if(_ExitButton != null)
            {
                _ExitButton.SetActive(false);
            }

            com.mirifen.fw.core.AppDebug.Log("Loading image from URL:" + imageURL, transform.name);

            // The coroutine is started by name, so it can be stopped with the same string.
            StartCoroutine("ImageLoader");
        }
    }
	#region public
    public void OnImageClick()
    {
        // Listeners receive the id from the last LoadFromURL, not the URL.
        _onClick.Invoke(_imageId);
        HideOnClick();
    }

    public void OnImageCancel()
    {
        _onCancel.Invoke(_imageId);
        HideOnClick();
    }
    public string GetImageId()
    {
        return _imageId;
    }
    /// <summary>
    /// Deactivating the object also stops any ImageLoader coroutine still running on it.
    /// </summary>
    void HideOnClick()
    {
		if (_HideOnClick) {
			this.gameObject.SetActive (false);
		}
    }

  	public bool IsLoaded()
    {
        return _isLoaded;
    }

    public bool IsShown()
    {
        return _isShown;
    }

	/// <summary>
	/// This marks the image as shown whether or not loading has finished, and the next LoadFromURL
	/// resets that flag.
	/// </summary>
	public void SetOnTop(){
		// As the last sibling, the image draws above the others under the same parent.
		_rect.SetAsLastSibling ();
		_isShown = true;
		_ImageRenderer.color = _normalColor;
        if (_ImageBG != null)
        {
            _ImageBG.color = _ImageRenderer.color;
        }
        if (_ExitButton != null)
        {
            _ExitButton.SetActive(true);
        }

		if (_ScaleTweener != null) {
			_ScaleTweener.StartTween (false);
		}

	}
	#endregion

	#region local function
    System.Collections.IEnumerator ImageLoader()
    {
        if (_ImageRenderer != null && _imageURL != string.Empty)
        {
            WWW www = new WWW(_imageURL);
            yield return www;

            // On error the texture and sprite are left as they were, and _isLoaded stays false.
            if (!string.IsNullOrEmpty(www.error))
            {
                com.mirifen.fw.core.AppDebug.LogError("Image load failed: " + www.error, transform.name);
                _onLoadFailure.Invoke();
                yield break;
            }

            www.LoadImageIntoTexture(_renderer);

            // The sprite covers the whole texture with its pivot at the bottom-left corner, since
            // new Vector2() is (0, 0).
            _ImageRenderer.sprite = Sprite.Create(_renderer, new Rect(0, 0, _renderer.width, _renderer.height), new Vector2());
            // When auto-show is off, the image keeps its current color, possibly hidden, until
            // SetOnTop makes it opaque.
            if (_AutoShowOnComplete)
            {
                _ImageRenderer.color = _normalColor;
            }
            if (_ImageBG != null)
            {
                _ImageBG.color = _ImageRenderer.color;
            }
            com.mirifen.fw.core.AppDebug.Log("Image loaded successfully!", transform.name);
            _isLoaded = true;
            _onLoadComplete.Invoke();
        }
        else
        {
            // Waiting one frame means the failure listeners never run inside the LoadFromURL call
            // itself.
            yield return null;
            _onLoadFailure.Invoke();
        }
    }
	#endregion
}
