// Stand-in for Facebook Audience Network (AudienceNetwork): banner and native ads load at once with blank content;
// nothing is drawn.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
    public enum AdSize
    {
        BANNER_HEIGHT_50,
        BANNER_HEIGHT_90,
        RECTANGLE_HEIGHT_250
    }

    public delegate void FBAdViewBridgeCallback();

    public delegate void FBAdViewBridgeErrorCallback(string error);

    public delegate void FBNativeAdBridgeCallback();

    public delegate void FBNativeAdBridgeErrorCallback(string error);

    public class AdView : UnityEngine.Object, IDisposable
    {
        public AdView(string placementId, AdSize size)
        {
        }

        public FBAdViewBridgeCallback AdViewDidLoad { get; set; }

        public FBAdViewBridgeErrorCallback AdViewDidFailWithError { get; set; }

        public FBAdViewBridgeCallback AdViewWillLogImpression { get; set; }

        public FBAdViewBridgeCallback AdViewDidClick { get; set; }

        /// <summary>Nothing is drawn, so the banner needs no place in the scene.</summary>
        public void Register(GameObject gameObject)
        {
        }

        /// <summary>
        /// The load succeeds within the call, with no request made; the real SDK loads over the
        /// network and calls back later, and AdViewDidFailWithError is never raised here.
        /// </summary>
        public void LoadAd()
        {
            if (AdViewDidLoad != null)
            {
                AdViewDidLoad();
            }
        }

        /// <summary>Shows the loaded banner at the given height on screen; it logs its impression.</summary>
        public bool Show(double y)
        {
            if (AdViewWillLogImpression != null)
            {
                AdViewWillLogImpression();
            }
            return true;
        }

        public void Dispose()
        {
            DestroyImmediate(this);
        }
    }

    public class NativeAd : UnityEngine.Object, IDisposable
    {
        public NativeAd(string placementId)
        {
            Title = string.Empty;
            SocialContext = string.Empty;
            CallToAction = string.Empty;
            IconImageURL = string.Empty;
            CoverImageURL = string.Empty;
        }

        public FBNativeAdBridgeCallback NativeAdDidLoad { get; set; }

        public FBNativeAdBridgeErrorCallback NativeAdDidFailWithError { get; set; }

        public FBNativeAdBridgeCallback NativeAdWillLogImpression { get; set; }

        public FBNativeAdBridgeCallback NativeAdDidClick { get; set; }

        public string Title { get; private set; }

        public string SocialContext { get; private set; }

        public string CallToAction { get; private set; }

        public string IconImageURL { get; private set; }

        public string CoverImageURL { get; private set; }

        public Sprite IconImage { get; private set; }

        public Sprite CoverImage { get; private set; }

        /// <summary>Nothing is drawn or clicked by the stand-in, so there is nothing to watch.</summary>
        public void RegisterGameObjectForImpression(GameObject gameObject, Button[] clickableButtons)
        {
        }

        public void LoadAd()
        {
            if (NativeAdDidLoad != null)
            {
                NativeAdDidLoad();
            }
        }

        /// <summary>
        /// The url is ignored: one frame later the icon is a blank 8 by 8 sprite, where the real
        /// SDK downloads the image at url.
        /// </summary>
        public IEnumerator LoadIconImage(string url)
        {
            yield return null;
            IconImage = BlankSprite();
        }

        public IEnumerator LoadCoverImage(string url)
        {
            yield return null;
            CoverImage = BlankSprite();
        }

        public void Dispose()
        {
            DestroyImmediate(this);
        }

        private static Sprite BlankSprite()
        {
            Texture2D texture = new Texture2D(8, 8);
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
