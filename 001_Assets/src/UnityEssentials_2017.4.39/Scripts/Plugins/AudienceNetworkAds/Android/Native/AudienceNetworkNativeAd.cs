/*
 * Loads an Audience Network native ad and fills a UI layout with its title, social context,
 * call-to-action text, cover image and icon. OnEnable creates the NativeAd and wires its
 * callbacks, and Start requests the first load through ShowAd. The load callback fills in the
 * texts and starts coroutines that download the two images. Because the sprites arrive later,
 * Update polls the ad while _adLoaded is set. It swaps in each sprite once it differs from the one
 * on screen and makes that Image opaque.
 */
using UnityEngine;
using UnityEngine.UI;  
using UnityEngine.Events;
using AudienceNetwork;
using TMPro;

[RequireComponent (typeof (RectTransform))]
[RequireComponent (typeof (CanvasRenderer))]
public class AudienceNetworkNativeAd : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _AdTitle;
    [SerializeField] private TextMeshProUGUI _SocialContext;    
    [SerializeField] private Image _CoverImage;
    [SerializeField] private Image _IconImage;
    [SerializeField] private TextMeshProUGUI _CallToActionLabel;
    [SerializeField] private Button _CallToAction;
    [SerializeField] private bool _HideSocialContext;
    [SerializeField] private bool _HideIcon;


    private NativeAd _nativeAd = null;
    /// <summary>
    /// This flag also controls polling in Update. The load callback sets it. ShowAd clears it, and
    /// so does Update once the cover is in place, unless the icon is still awaited.
    /// </summary>
    private bool _adLoaded = false;

    /// <summary>
    /// The images are drawn fully transparent until their downloaded sprite is assigned. They are
    /// then set to opaque white, which shows the sprite without tinting.
    /// </summary>
    private Color _transparentColor = new Color (0f, 0f, 0f, 0f);
    private Color _fullColor = new Color (1f, 1f, 1f, 1f);

    [SerializeField] private string _AndroidPlacementId = "YOUR_PLACEMENT_ID";
    [SerializeField] private UnityEvent _OnAdLoaded = new UnityEvent ();
    [SerializeField] private UnityEvent _OnAdFailed = new UnityEvent ();
    [SerializeField] private UnityEvent _OnAdWillLogImpression = new UnityEvent ();
    [SerializeField] private UnityEvent _OnAddClicked = new UnityEvent ();

    private void OnEnable (){
        string adFormatID = null;

        this._adLoaded = false;

        adFormatID = this._AndroidPlacementId;

        this._nativeAd = new NativeAd (adFormatID);
        // The whole GameObject counts for impressions, but only the call-to-action button is
        // passed as a clickable element.
        this._nativeAd.RegisterGameObjectForImpression (this.gameObject, new Button[]{ this._CallToAction });

        this._nativeAd.NativeAdDidLoad = () => {

            StartCoroutine (this._nativeAd.LoadIconImage (this._nativeAd.IconImageURL));
            StartCoroutine (this._nativeAd.LoadCoverImage (this._nativeAd.CoverImageURL));

            this._AdTitle.text = this._nativeAd.Title;
            this._SocialContext.text = this._HideSocialContext ? string.Empty : this._nativeAd.SocialContext;
            this._CallToActionLabel.text = this._nativeAd.CallToAction;                      

            this._CoverImage.sprite = this._nativeAd.CoverImage;
            this._IconImage.sprite = this._nativeAd.IconImage;

            // The image downloads have only just started, so both Images stay hidden until Update
            // sees their sprites change.
            this._CoverImage.color = this._transparentColor;
            this._IconImage.color = this._transparentColor;

            this._adLoaded = true;
            this._OnAdLoaded.Invoke ();
        };

        this._nativeAd.NativeAdDidFailWithError = (error) => {
            this._OnAdFailed.Invoke ();
        };


        this._nativeAd.NativeAdWillLogImpression = () => {
            this._OnAdWillLogImpression.Invoke ();
        };

        this._nativeAd.NativeAdDidClick = () => {
            this._OnAddClicked.Invoke ();
        };
    }

    void Start() {
        this.ShowAd();
    }

    private void Update() {
        if (this._adLoaded) 
        {
            if (this._CoverImage.sprite != this._nativeAd.CoverImage) 
            {
                this._CoverImage.color = this._fullColor;
                this._CoverImage.sprite = this._nativeAd.CoverImage;
                // Polling continues only while the icon is shown but not yet downloaded. For
                // example, with _HideIcon false and a null IconImage this gives true; any other
                // case gives false and stops the polling.
                this._adLoaded = !this._HideIcon && this._nativeAd.IconImage == null;
            }

            // This check runs on every polling frame, so an icon that arrives before or after the
            // cover is picked up either way.
            if (!this._HideIcon && this._IconImage.sprite != this._nativeAd.IconImage) 
            {
                this._IconImage.sprite = this._nativeAd.IconImage;
                this._IconImage.color = this._fullColor;
            }
        }
    }

    private void OnDestroy() {
        if (this._nativeAd) {
            this._nativeAd.Dispose();
        }
    }

    public void ShowAd() {       
        // Clearing the flag stops Update from comparing against the previous ad while the new load
        // runs; NativeAdDidLoad sets it again.
        this._adLoaded = false;
        this._nativeAd.LoadAd();              
    }
}
