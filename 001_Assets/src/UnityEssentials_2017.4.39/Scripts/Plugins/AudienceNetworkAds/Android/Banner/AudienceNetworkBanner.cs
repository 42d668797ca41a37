/*
 * Wraps an Audience Network banner in a Unity component. Each time the component is enabled it
 * builds a new AdView for the configured placement and size, registers it on this GameObject, and
 * routes the view's callbacks to UnityEvents set in the Inspector. Loading starts only when ShowAd
 * is called, and the banner is shown once the load succeeds. OnDestroy disposes the view.
 */
using UnityEngine;
using UnityEngine.Events;
using AudienceNetwork;

public class AudienceNetworkBanner : MonoBehaviour
{
    [SerializeField] AdSize _AdSize;

    private AdView _adView;

    [SerializeField] private string _AndroidPlacementId = string.Empty;
    [SerializeField] private UnityEvent _OnAdLoaded = new UnityEvent ();
    [SerializeField] private UnityEvent _OnAdFailed = new UnityEvent ();
    [SerializeField] private UnityEvent _OnWillLogImpression = new UnityEvent ();
    [SerializeField] private UnityEvent _OnAddClicked = new UnityEvent ();

    private void OnEnable (){
        string adFormatID = null;

        adFormatID = this._AndroidPlacementId;

        // Enabling the component again replaces the earlier view, so the old one is disposed
        // first.
        if (this._adView != null) {
            this._adView.Dispose ();
        }
        this._adView = new AdView (adFormatID, this._AdSize);
        this._adView.Register (this.gameObject);

        this._adView.AdViewDidLoad = () => {

            this._adView.Show (100);
            this._OnAdLoaded.Invoke ();

        };

        this._adView.AdViewDidFailWithError = (error) => {
            this._OnAdFailed.Invoke ();
        };

        this._adView.AdViewWillLogImpression = () => {
            this._OnWillLogImpression.Invoke ();
        };

        this._adView.AdViewDidClick = () => {
            this._OnAddClicked.Invoke ();
        };
    }

    private void OnDestroy () {
        if (this._adView != null) {
            this._adView.Dispose ();
            this._adView = null;
        }
    }

    /// <summary>
    /// This depends on OnEnable having run first, because _adView is created there.
    /// </summary>
    public void ShowAd() {
        this._adView.LoadAd ();
    }
}
