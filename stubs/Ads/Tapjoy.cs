// Stand-in for the Tapjoy SDK (TapjoyUnity): connecting succeeds at once, every placement has content once requested,
// and showing it plays a video to its end and closes (a rewarded video reports that it was watched).
using System;
using System.Collections.Generic;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static event Action OnConnectSuccess;

        public static event Action OnConnectFailure;

        public static event Action<string, int> OnAwardCurrencyResponse;

        public static event Action<string> OnAwardCurrencyResponseFailure;

        public static event Action<string, int> OnSpendCurrencyResponse;

        public static event Action<string> OnSpendCurrencyResponseFailure;

        public static event Action<string, int> OnGetCurrencyBalanceResponse;

        public static event Action<string> OnGetCurrencyBalanceResponseFailure;

        public static event Action<string, int> OnEarnedCurrency;

        public static bool IsConnected { get; private set; }

        public static string UserId { get; private set; }

        /// <summary>
        /// Connection succeeds within the call whatever the key, with OnConnectSuccess raised
        /// before Connect returns; the real SDK connects over the network and reports later.
        /// </summary>
        public static void Connect(string sdkKey)
        {
            IsConnected = true;
            if (OnConnectSuccess != null)
            {
                OnConnectSuccess();
            }
        }

        public static void SetUserID(string userId)
        {
            UserId = userId;
        }
    }

    /// <summary>A placement's answer to a purchase or reward request.</summary>
    public class TJActionRequest
    {
        public bool IsCompleted { get; private set; }

        public void Completed()
        {
            IsCompleted = true;
        }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess;

        public static event Action<TJPlacement, string> OnRequestFailure;

        public static event Action<TJPlacement> OnContentReady;

        public static event Action<TJPlacement> OnContentShow;

        public static event Action<TJPlacement> OnContentDismiss;

        public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;

        public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

        public static event Action<TJPlacement> OnVideoStart;

        public static event Action<TJPlacement, string> OnVideoError;

        public static event Action<TJPlacement> OnVideoComplete;

        private readonly string _name;
        private bool _contentReady;

        private TJPlacement(string name)
        {
            _name = name;
        }

        public static TJPlacement CreatePlacement(string placementName)
        {
            return new TJPlacement(placementName);
        }

        public string GetName()
        {
            return _name;
        }

        public bool IsContentAvailable()
        {
            return _contentReady;
        }

        public bool IsContentReady()
        {
            return _contentReady;
        }

        public void RequestContent()
        {
            if (!Tapjoy.IsConnected)
            {
                Raise(OnRequestFailure, "Tapjoy is not connected");
                return;
            }
            _contentReady = true;
            Raise(OnRequestSuccess);
            Raise(OnContentReady);
        }

        /// <summary>Shows the content: a video played to its end, then the placement closes.</summary>
        public void ShowContent()
        {
            if (!_contentReady)
            {
                return;
            }
            // Every event of the show, dismissal included, fires within this call; with the real
            // SDK they arrive as the user watches and closes the content, and OnRewardRequest and
            // OnPurchaseRequest are never raised here.
            _contentReady = false;
            Raise(OnContentShow);
            Raise(OnVideoStart);
            Raise(OnVideoComplete);
            Raise(OnContentDismiss);
        }

        private void Raise(Action<TJPlacement> handlers)
        {
            if (handlers != null)
            {
                handlers(this);
            }
        }

        private void Raise(Action<TJPlacement, string> handlers, string error)
        {
            if (handlers != null)
            {
                handlers(this, error);
            }
        }
    }
}
