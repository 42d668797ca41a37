/*
 * Wraps the Facebook Unity SDK for one game instance: SDK start-up and app activation, read login
 * followed by a profile fetch, link sharing, screenshot posting, app requests, page-like and
 * friend queries, and canvas in-app purchases. Each SDK call returns through a matching On...
 * callback. That callback runs the result through ValidateResult and then raises one of three
 * shared events, whose listener the caller replaces just before the call when it supplies one. A
 * successful login stores the user's id in AppPrefs to mark the game as linked, and an
 * offline-play counter is kept beside it. Traces go to WebDebug only when enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Facebook.Unity;
using JalraNix.UI;
using FacebookUtils = com.mirifen.fw.core.facebook.FacebookUtils;

namespace JalraNix.Addons
{
    /// <summary>
    /// Handles login and publishing to Facebook platform
    /// including sharing timeline posts and taking screenshots
    /// </summary>
    public class FacebookManager : MonoSingletonBase<FacebookManager>
    {
        /// <summary>
        /// Graph object id whose /products edge InitInAppProducts reads.
        /// </summary>
        [SerializeField]
        private string _FacebookAppId;
        /// <summary>
        /// This URL and the two paths below are only handed out by GetCanvasURL, GetPostsPath and
        /// GetImagePath; no request in this class uses them.
        /// </summary>
        [SerializeField]
        private string _AppFacebookCanvasUrl = "https://apps.facebook.com/tongits";
        [SerializeField]
        private string _AppDomainPostsPath = "https://game-site.example/fb/posts/";
        [SerializeField]
        private string _AppDomainImagePath = "https://game-site.example/fb/static/";
        /// <summary>
        /// Appended to /me/likes/ by IsPageLiked and returned as is by GetAppPageId.
        /// </summary>
        [SerializeField]
        private string _FacebookAppPageId;

        /// <summary>
        /// Seconds InitFB waits before OnInitFailed runs; because OnInitFailed checks
        /// FB.IsInitialized, an init that is slow but finishes in time raises no failure.
        /// </summary>
        [SerializeField]
        private float _InitTimeout = 5F;
        /// <summary>
        /// Compared by HasUserExceededOfflineUsage; with 10, the tenth IncrementOfflineUsage makes
        /// it return true.
        /// </summary>
        [SerializeField]
        private int _OfflineUsageLimit = 10;
        /// <summary>
        /// When the SDK is not yet initialized, ActivateApp starts InitFB only if this is set;
        /// otherwise activation waits for an explicit InitFB.
        /// </summary>
        [SerializeField]
        private bool _AutoActivateApp;
        /// <summary>
        /// When true, LoginForPublish calls the success action at once without asking for
        /// publish_actions, so ShareLinkToTimeline goes ahead even without that permission;
        /// ShareScreenshot does not read this flag.
        /// </summary>
        [SerializeField]
        private bool _BypassLoginForPublish = true;
        /// <summary>
        /// Gate for SendTraceToServer; when false no trace string is built or sent.
        /// </summary>
        [SerializeField]
        private bool _WebDebugEnabled;

        /// <summary>
        /// Set by LinkExternalManagers; until then traces are dropped even with web debug enabled.
        /// </summary>
        private WebDebug _webDebug;

        /// <summary>
        /// Cache keyed by FbID, filled only through AddUserProfileData and emptied by
        /// ClearFacebookUserProfiles.
        /// </summary>
        private Dictionary<string, FacebookUserProfile> _facebookUserProfiles = new Dictionary<string, FacebookUserProfile>();

        /// <summary>
        /// True only after OnGetInAppRequest has loaded the product list; InitFB and
        /// InitInAppProducts set it back to false.
        /// </summary>
        private bool _inAppInitialized;
        /// <summary>
        /// Products from the last non-empty /products response, searched in order by
        /// GetProductByCode.
        /// </summary>
        private List<FacebookInAppProduct> _inAppProducts = new List<FacebookInAppProduct>();

        /// <summary>
        /// PNG bytes from TakeScreenshot; null means no screenshot is ready, and it is cleared
        /// again after every share response.
        /// </summary>
        private byte[] _screenshot;
        /// <summary>
        /// Carries INIT and LOGIN results; its listener is set by InitFB.
        /// </summary>
        private FacebookResponseEvent _onFacebookResponse = new FacebookResponseEvent();
        /// <summary>
        /// Shared by link share, screenshot, app request, page-like, friend and product-list
        /// responses, so a response reaches whichever listener was registered last.
        /// </summary>
        private FacebookResponseEvent _onFacebookGraphResponse = new FacebookResponseEvent();
        /// <summary>
        /// Used only for purchase results, so a purchase listener is not replaced by other Graph
        /// requests made while payment is pending.
        /// </summary>
        private FacebookResponseEvent _onFacebookGraphResponseDynamic = new FacebookResponseEvent();
        /// <summary>
        /// Listeners set by LoginForPublish and fired by OnLoginForPublish once the permission
        /// dialog returns.
        /// </summary>
        private UnityEvent _onLoginForPublishSuccess = new UnityEvent();
        private UnityEvent _onLoginForPublishFailure = new UnityEvent();
        /// <summary>
        /// Title and description joined by a newline in ShareScreenshot and sent as the photo
        /// caption.
        /// </summary>
        private string _screenshotCaption = string.Empty;
        /// <summary>
        /// Caller payload held between BuyProductByCode and its pay callback, copied into the
        /// response and then cleared.
        /// </summary>
        private string _requestPayload = string.Empty;

        /// <summary>
        /// Replaced by InitLoggedInUser, filled by ExtractLoginInfo and reset on Logout.
        /// </summary>
        public FacebookUserProfile LoggedInUser { get; set; }

        protected override void InitSingleton()
        {
            // Runs when the singleton is set up; if the SDK is not ready this may start InitFB,
            // depending on _AutoActivateApp.
            ActivateApp();
        }

        public override void LinkExternalManagers()
        {
            // Looks up WebDebug once; later calls keep the reference already held.
            if (_webDebug == null)
            {
                _webDebug = WebDebug.Instance;
            }
        }

        void ActivateApp()
        {
            // A ready SDK only logs an activation; an uninitialized one is started only with
            // auto-activation, and OnInitialized then activates after init.
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                if (_AutoActivateApp)
                {
                    InitFB();
                }
            }
        }

        /// <summary>
        /// Initializes Login Manager
        /// </summary>
        protected void InitManager()
        {
            // A fresh empty profile replaces any previous user data before the SDK starts.
            InitLoggedInUser();
            _screenshot = null;

            try
            {
                // OnUnityHide is passed as the hide handler so the game pauses while the SDK
                // covers it. Exceptions here are only logged, and the pending OnInitFailed timer
                // then reports the failure.
                FB.Init(OnInitialized, OnUnityHide);
            }
            catch (Exception ex)
            {
                TraceLog(ex.Message);
            }
        }

        void OnInitialized()
        {
            // Also called directly by InitFB when the SDK is already initialized, so INIT success
            // is raised on every InitFB call that finds or reaches a ready SDK.
            TraceLog("FB SDK Initialized!");

            if (FB.IsLoggedIn)
            {
                TraceLog("FB User is already logged in");
            }

            FB.ActivateApp();
            _onFacebookResponse.Invoke(new FacebookResponseData()
            {
                EventCode = FacebookEventCodes.INIT,
                IsSuccessful = true
            });
        }

        void OnInitFailed()
        {
            // Runs from the InitFB timer and raises INIT failure only if the SDK is still not
            // ready, so a timer firing after success does nothing.
            if (!FB.IsInitialized)
            {
                _onFacebookResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.INIT,
                        IsSuccessful = false
                    });
            }
        }

        void OnUnityHide(bool isGameShown)
        {
            // A false flag sets timeScale to 0, freezing time-scaled updates and physics until the
            // SDK reports the game shown again.
            if (!isGameShown)
            {
                // Pause the game
                Time.timeScale = 0;
            }
            else
            {
                // Resume the game
                Time.timeScale = 1;
            }
        }

        /// <summary>
        /// Unity passes false when the app returns to the foreground, which re-runs ActivateApp to
        /// log activation or start init.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            // Check the pauseStatus to see if we are in the foreground or background
            if (!pauseStatus)
            {
                //app resume
                ActivateApp();
            }
        }

        /// <summary>
        /// Inits logged-in user instance
        /// </summary>
        public void InitLoggedInUser()
        {
            LoggedInUser = new FacebookUserProfile();
        }

        /// <summary>
        /// Inits FB SDK.
        /// </summary>
        /// <param name="onFacebookResponse"></param>
        public void InitFB(UnityAction<FacebookResponseData> onFacebookResponse = null)
        {
            // Product data has to be reloaded through InitInAppProducts after every InitFB.
            _inAppInitialized = false;

            // Call response events
            if (onFacebookResponse != null)
            {
                // The listener is swapped only when one is given; passing null keeps the listener
                // from an earlier call.
                _onFacebookResponse.RemoveAllListeners();
                _onFacebookResponse.AddListener(onFacebookResponse);
            }

            // Register response method when FB takes too long to respond.
            Invoke("OnInitFailed", _InitTimeout);

            if (!FB.IsInitialized)
            {
                InitManager();
            }
            else
            {
                OnInitialized();
            }
        }

        public void Login()
        {
            // Not logged in: a read-permission login starts, continuing through OnLoginForRead,
            // GetLoggedInUserInfo, OnGetLoggedInUserInfo and ExtractLoginInfo, which raises LOGIN
            // on _onFacebookResponse. Logged in: the chain starts at the profile fetch.
            if (!FB.IsLoggedIn)
            {
                FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, OnLoginForRead);
            }
            else
            {
                // Already Logged in
                GetLoggedInUserInfo();
            }
        }

        /// <summary>
        /// Logs user in to facebook if publish permission is granted.
        /// </summary>
        /// <param name="onSuccess">Event to call when login is completed successfully.</param>
        void LoginForPublish(UnityAction onSuccess, UnityAction onFailure = null)
        {
            // Old listeners are dropped first so actions left from an earlier share cannot fire
            // for this one.
            _onLoginForPublishSuccess.RemoveAllListeners();
            _onLoginForPublishFailure.RemoveAllListeners();

            if (onSuccess != null)
            {
                _onLoginForPublishSuccess.AddListener(onSuccess);
            }

            if (onFailure != null)
            {
                _onLoginForPublishFailure.AddListener(onFailure);
            }

            // With the permission or the bypass flag, onSuccess runs synchronously inside this
            // call; otherwise the outcome arrives later through OnLoginForPublish.
            if (HasPublishPermission() || _BypassLoginForPublish)
            {
                // We can just invoke response since we already have the publish_actions permission
                onSuccess();
            }
            else
            {
                FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, OnLoginForPublish);
            }
        }

        /// <summary>
        /// Returns logged-in status
        /// </summary>
        /// <returns></returns>
        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Checks if user has publish permission
        /// </summary>
        /// <returns></returns>
        public bool HasPublishPermission()
        {
            return HasPermission("publish_actions");
        }

        /// <summary>
        /// Checks if user has a specific permission
        /// </summary>
        /// <param name="permissionKey"></param>
        /// <returns></returns>
        public bool HasPermission(string permissionKey = "publish_actions")
        {
            // Reads the permissions of the current access token; with no token the result is
            // false.
            return GetPermissionFromSession(permissionKey);
        }

        /// <summary>
        /// Logout from FB
        /// </summary>
        public void Logout()
        {
            // The profile is cleared before the SDK logout, so LoggedInUser is empty even when no
            // SDK session existed.
            LoggedInUser.Reset();

            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }

            // Clears the stored id, so IsGameLinkedToAccount returns false afterwards.
            UnlinkGameFromAccount();
        }

        /// <summary>
        /// Clears the user profiles
        /// </summary>
        public void ClearFacebookUserProfiles()
        {
            _facebookUserProfiles = new Dictionary<string, FacebookUserProfile>();
        }

        /// <summary>
        /// Returns a user profile given a facebookID
        /// </summary>
        /// <param name="facebookID"></param>
        /// <returns></returns>
        public FacebookUserProfile GetUserProfileData(string facebookID)
        {
            // An id that was never added yields null.
            return _facebookUserProfiles.ContainsKey(facebookID) ? _facebookUserProfiles[facebookID] : null;
        }

        /// <summary>
        /// Adds a user profile data.
        /// </summary>
        /// <param name="facebookUserProfile"></param>
        public void AddUserProfileData(FacebookUserProfile facebookUserProfile)
        {
            // The first profile stored for an id is kept; later profiles with the same FbID are
            // ignored rather than replacing it.
            if (!_facebookUserProfiles.ContainsKey(facebookUserProfile.FbID))
            {
                _facebookUserProfiles.Add(facebookUserProfile.FbID, facebookUserProfile);
            }
        }

        #region Timeline Sharing

        /// <summary>
        /// When publish_actions is missing and the bypass is off, onNoPermission runs after the
        /// login dialog fails, and no share is attempted.
        /// </summary>
        public void ShareLinkToTimeline(string title, string description, string linkUrl, string linkPicture, UnityAction<FacebookResponseData> onFacebookGraphResponse, UnityAction onNoPermission = null)
        {
            // Prepare request event
            LoginForPublish(
                // Success Login event
                () =>
                {
                    // Call response events
                    if (onFacebookGraphResponse != null)
                    {
                        _onFacebookGraphResponse.RemoveAllListeners();
                        _onFacebookGraphResponse.AddListener(onFacebookGraphResponse);
                    }
                    // Both strings go through the Uri constructor, so the link and the picture
                    // must be absolute URIs or the share never starts. Failed shares are only
                    // logged by OnShareLink.
                    FB.ShareLink(new Uri(linkUrl), title, description, new Uri(linkPicture), OnShareLink);
                }
                // Fail Login event
                , onNoPermission);
        }

        #endregion

        #region Screenshot Sharing

        /// <summary>
        /// Triggers the method to take screenshot.
        /// </summary>
        public void PrepareScreenshot()
        {
            // Create screenshot
            StartCoroutine("TakeScreenshot");
        }

        /// <summary>
        /// Waiting for the end of the frame lets rendering finish before ReadPixels copies the
        /// screen, so the image is the completed frame.
        /// </summary>
        IEnumerator TakeScreenshot()
        {
            yield return new WaitForEndOfFrame();

            var width = Screen.width;
            var height = Screen.height;
            // Sized to the full screen, so a 1920x1080 screen yields a 1920x1080 RGB PNG without
            // alpha.
            var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            // Read screen contents into the texture
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            _screenshot = tex.EncodeToPNG();
        }

        public void ShareScreenshot(string title, string description)
        {
            // Does nothing when no screenshot is ready or publish_actions is missing, with no
            // callback either way.
            if (_screenshot != null && HasPublishPermission())
            {
                _screenshotCaption = title + "\n" + description;
                // Post it
                PublishScreenshot();
            }
        }

        void PublishScreenshot()
        {
            var wwwForm = new WWWForm();
            // Sent as a multipart form: the image field carries the PNG bytes under a file name,
            // with the caption beside it.
            wwwForm.AddBinaryData("image", _screenshot, "tw-screenshot.png");
            wwwForm.AddField("caption", _screenshotCaption);
            // This path registers no listener, so OnShareScreenshot reports to whichever listener
            // was last set on _onFacebookGraphResponse.
            FB.API("me/photos", HttpMethod.POST, OnShareScreenshot, wwwForm);
        }

        #endregion

        #region App Requests (Invitation)

        public void SendAppRequest(string reqTitle, string reqMessage, UnityAction<FacebookResponseData> onFacebookGraphResponse, FriendFilter friendFilter = FriendFilter.NONE, string reqData = "")
        {
            // Filter option checking
            List<object> filters = null;
            // NONE leaves filters null, so the request carries no friend filter.
            if (friendFilter == FriendFilter.APP_USERS)
            {
                filters = new List<object>() { "app_users" };
            }
            else if (friendFilter == FriendFilter.NON_APP_USERS)
            {
                filters = new List<object>() { "app_non_users" };
            }

            // Call response events
            if (onFacebookGraphResponse != null)
            {
                _onFacebookGraphResponse.RemoveAllListeners();
                _onFacebookGraphResponse.AddListener(onFacebookGraphResponse);
            }

            // No recipients or exclusions are preset, so the SDK dialog lets the player pick;
            // reqData travels with the request, and OnAppRequest only logs failures.
            FB.AppRequest(reqMessage, null, filters, null, 0, reqData, reqTitle, OnAppRequest);
        }

        #endregion

        #region In-App Purchase Module (V2.11 IAP API)

        public void InitInAppProducts()
        {
            _inAppInitialized = false;
            // Products count as unavailable until OnGetInAppRequest succeeds; that success also
            // raises INITIALIZED_INAPP to the last listener on the shared graph event.
            FB.API(_FacebookAppId + "/products", HttpMethod.GET, OnGetInAppRequest);
        }

        public bool IsInAppInitialized()
        {
            return _inAppInitialized;
        }

        /// <summary>
        /// Buy product by code. Product code just needs to contain the code string.
        /// Upon completion a DynamicFacebookEvent is invoked.
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="onPurchaseComplete"></param>
        public void BuyProductByCode(string productCode, string payload, UnityAction<FacebookResponseData> onPurchaseComplete)
        {
            // For an unknown code nothing is sent and onPurchaseComplete is never invoked.
            var inAppProduct = GetProductByCode(productCode);
            if (inAppProduct != null)
            {
                // Call response events
                _onFacebookGraphResponseDynamic.RemoveAllListeners();
                _onFacebookGraphResponseDynamic.AddListener(onPurchaseComplete);

                // Payload marker
                _requestPayload = payload;

                // Pays for one unit of the full ProductId found by the substring lookup; the
                // result arrives in OnPurchaseInAppRequest.
                FB.Canvas.PayWithProductId(inAppProduct.ProductId, "purchaseiap", 1, null, null, null, null, null, OnPurchaseInAppRequest);
            }
        }

        public float GetProductLocalizedPrice(string productCode)
        {
            var price = 0f;
            FacebookInAppProduct inAppProduct = GetProductByCode(productCode);
            if (inAppProduct != null)
            {
                // Stays 0 when the product is unknown, for example before InitInAppProducts has
                // completed.
                price = (float)Convert.ToDecimal(inAppProduct.Price);
            }
            return price;
        }

        public string GetProductLocalizedCurrency(string productCode)
        {
            string code = string.Empty;
            FacebookInAppProduct inAppProduct = GetProductByCode(productCode);
            if (inAppProduct != null)
            {
                // Stays empty when the product is unknown.
                code = inAppProduct.CurrencyCode;
            }
            return code;
        }

        public FacebookInAppProduct GetProductByCode(string productCode)
        {
            FacebookInAppProduct productToReturn = null;
            foreach (FacebookInAppProduct product in _inAppProducts)
            {
                // Matches by substring, and the first product in list order wins: the code
                // "coins_100" matches both "coins_100" and "coins_1000", returning whichever the
                // response listed first. A null or empty code matches nothing.
                if (!string.IsNullOrEmpty(productCode) && product.ProductId.IndexOf(productCode) >= 0)
                {
                    productToReturn = product;
                    break;
                }
            }
            return productToReturn;
        }

        public FacebookInAppReceipt ExtractInAppReceipt(string rawJSON)
        {
            // Every field is read from the "response" object of the raw JSON, which is looked up
            // again for each of the eight fields.
            var receipt = new FacebookInAppReceipt()
                {
                    PaymentId = FacebookUtils.GetDataValueForKey(FacebookUtils.GetObjectForKey(rawJSON, "response"), "payment_id"),
                    PurchaseToken = FacebookUtils.GetDataValueForKey(FacebookUtils.GetObjectForKey(rawJSON, "response"), "purchase_token"),
                    Status = FacebookUtils.GetDataValueForKey(FacebookUtils.GetObjectForKey(rawJSON, "response"), "status"),
                    Amount = FacebookUtils.GetDataValueForKey(FacebookUtils.GetObjectForKey(rawJSON, "response"), "amount"),
                    Currency = FacebookUtils.GetDataValueForKey(FacebookUtils.GetObjectForKey(rawJSON, "response"), "currency"),
                    Quantity = FacebookUtils.GetDataValueForKey(FacebookUtils.GetObjectForKey(rawJSON, "response"), "quantity"),
                    ProductId = FacebookUtils.GetDataValueForKey(FacebookUtils.GetObjectForKey(rawJSON, "response"), "product_id"),
                    PurchaseTime = FacebookUtils.GetDataValueForKey(FacebookUtils.GetObjectForKey(rawJSON, "response"), "purchase_time"),
                };
            return receipt;
        }

        #endregion

        #region New Graph API (as of V2.11)

        /// <summary>
        /// Checks if user has liked an FB app page
        /// </summary>
        /// <returns></returns>
        public bool IsPageLiked(UnityAction<FacebookResponseData> onFacebookGraphResponse)
        {
            // Call response events
            if (onFacebookGraphResponse != null)
            {
                _onFacebookGraphResponse.RemoveAllListeners();
                _onFacebookGraphResponse.AddListener(onFacebookGraphResponse);
            }

            // When not logged in, no response is raised at all. Without user_likes, failure is
            // raised synchronously within this call.
            if (FB.IsLoggedIn)
            {
                if (HasPermission("user_likes"))
                {
                    FB.API("/me/likes/" + _FacebookAppPageId, HttpMethod.GET, OnGetUserLikes);
                }
                else
                {
                    // Invoke with failed status
                    _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                        {
                            EventCode = FacebookEventCodes.GET_USER_LIKES,
                            IsSuccessful = false
                        });
                    SendTraceToServer("No USER_LIKES permission", "GET_USER_LIKES_FAILED");
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the set up page id in-editor.
        /// </summary>
        /// <returns></returns>
        public string GetAppPageId()
        {
            return _FacebookAppPageId;
        }

        public void GetAppUsersFromFriends(UnityAction<FacebookResponseData> onFacebookGraphResponse)
        {
            // Call response events
            if (onFacebookGraphResponse != null)
            {
                _onFacebookGraphResponse.RemoveAllListeners();
                _onFacebookGraphResponse.AddListener(onFacebookGraphResponse);
            }

            // There is no login check here; without a token HasPermission returns false, so the
            // failure path runs synchronously.
            if (HasPermission("user_friends"))
            {
                // Requests up to 5000 friends in one call; OnGetAppUsersFromFriends turns the
                // response into an id list.
                FB.API("/me/friends?limit=5000", HttpMethod.GET, OnGetAppUsersFromFriends);
            }
            else
            {
                _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.GET_APP_FRIEND_USERS,
                        IsSuccessful = false
                    });
                SendTraceToServer("No user_friends permission", "GET_APP_USERS_FAILED");
            }
        }

        #endregion

        string GetFbIdKey()
        {
            // Spaces are removed: product name "Card Game" gives the key "CardGame-FbId".
            var prodName = Application.productName.Replace(" ", string.Empty);
            return prodName + "-FbId";
        }

        string GetOfflineUsageKey()
        {
            // Spaces are kept here, so "Card Game" gives "Card Game-FbOfflineUsage".
            var prodName = Application.productName;
            return prodName + "-FbOfflineUsage";
        }

        public bool IsGameLinkedToAccount()
        {
            // Linked means LinkGameToAccount stored a non-empty id and nothing has cleared it
            // since.
            return !string.IsNullOrEmpty(AppPrefs.GetString(GetFbIdKey(), string.Empty));
        }

        /// <summary>
        /// Links FB Account to this instance of the game.
        /// </summary>
        void LinkGameToAccount()
        {
            // Called from ExtractLoginInfo after LoggedInUser.FbID has been filled.
            AppPrefs.SetString(GetFbIdKey(), LoggedInUser.FbID);
        }

        /// <summary>
        /// Returns true if offline play exceeds the limit of usage.
        /// </summary>
        /// <returns></returns>
        public bool HasUserExceededOfflineUsage()
        {
            // A missing key counts as 0 usages.
            return AppPrefs.GetInt(GetOfflineUsageKey(), 0) >= _OfflineUsageLimit ? true : false;
        }

        /// <summary>
        /// Increments the offline usage.
        /// </summary>
        public void IncrementOfflineUsage()
        {
            var usage = AppPrefs.GetInt(GetOfflineUsageKey(), 0);
            // Has no upper bound; the count keeps rising past the limit, and only
            // ClearOfflineUsage resets it.
            AppPrefs.SetInt(GetOfflineUsageKey(), usage + 1);
        }

        /// <summary>
        /// Clears offline usage.
        /// </summary>
        public void ClearOfflineUsage()
        {
            AppPrefs.SetInt(GetOfflineUsageKey(), 0);
        }

        /// <summary>
        /// Unlink this game from a facebook account
        /// </summary>
        public void UnlinkGameFromAccount()
        {
            // Stores an empty string rather than deleting the key; IsGameLinkedToAccount treats
            // empty as unlinked.
            AppPrefs.SetString(GetFbIdKey(), string.Empty);
        }

        public string GetImagePath()
        {
            return _AppDomainImagePath;
        }

        public string GetPostsPath()
        {
            return _AppDomainPostsPath;
        }

        public string GetCanvasURL()
        {
            return _AppFacebookCanvasUrl;
        }

        #region FB Response Callback Methods

        void OnLoginForRead(IResult result)
        {
            var validateResult = ValidateResult(result);

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                // The login itself raises no event; LOGIN success only follows once the profile
                // fetch yields an id.
                TraceLog("Login Read Success: " + result.RawResult);

                // Get this before publish login
                GetLoggedInUserInfo();
            }
            // Failed response
            else
            {
                TraceLog("Login Read Failure: " + validateResult);
                SendTraceToServer(validateResult, "LOGIN_FAILED");
                // Cancellation is detected through the prefix ValidateResult puts on cancelled
                // results; errors and empty responses report IsCanceled false.
                _onFacebookResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.LOGIN,
                        IsSuccessful = false,
                        IsCanceled = validateResult.Contains("Cancelled Response"),
                    });
            }
        }

        void OnGetLoggedInUserInfo(IResult result)
        {
            var validateResult = ValidateResult(result);

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("Get User Info Success: " + result.RawResult);

                // ExtractLoginInfo raises LOGIN with its own success flag, so a valid response
                // without "id" still reports failure.
                ExtractLoginInfo(result.RawResult);
            }
            // Failed response
            else
            {
                TraceLog("Get User Info Failure: " + validateResult);
                SendTraceToServer(validateResult, "GET_INFO_FAILED");
                _onFacebookResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.LOGIN,
                        IsSuccessful = false
                    });
            }
        }

        /// <summary>
        /// Gets the logged-in friends who has installed the game.
        /// </summary>
        /// <param name="result"></param>
        void OnGetAppUsersFromFriends(IResult result)
        {
            var validateResult = ValidateResult(result);
            var rawJson = result.RawResult;

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("Get App Users Success: " + rawJson);
                SendTraceToServer(validateResult, "GET_APP_USERS_SUCCESS");
                // DataList holds the ids that FacebookUtils.DeserializeFriendIds extracts from the
                // friends JSON.
                _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.GET_APP_FRIEND_USERS,
                        IsSuccessful = true,
                        RawJson = rawJson,
                        DataList = FacebookUtils.DeserializeFriendIds(rawJson),
                    });
            }
            // Failed response
            else
            {
                TraceLog("Get App Users Failure: " + rawJson);
                SendTraceToServer(validateResult + ", RAW:[ " + rawJson + " ]", "GET_APP_USERS_FAILED");
                _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.GET_APP_FRIEND_USERS,
                        IsSuccessful = false
                    });
            }
        }

        /// <summary>
        /// Gets the logged-in user's like of the game's fb app page.
        /// </summary>
        /// <param name="result"></param>
        void OnGetUserLikes(IResult result)
        {
            var validateResult = ValidateResult(result);
            var rawJson = result.RawResult;

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("Get User Likes Success: " + rawJson);
                SendTraceToServer(validateResult, "GET_USER_LIKES_SUCCESS");
                // DataList is empty here; a listener has to inspect RawJson to see whether the
                // page appears among the likes.
                _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.GET_USER_LIKES,
                        IsSuccessful = true,
                        RawJson = rawJson,
                        DataList = new List<string>(),
                    });
            }
            // Failed response
            else
            {
                TraceLog("Get User Likes Failure: " + rawJson);
                SendTraceToServer(validateResult + ", RAW:[ " + rawJson + " ]", "GET_USER_LIKES_FAILED");
                _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.GET_USER_LIKES,
                        IsSuccessful = false
                    });
            }
        }

        void OnLoginForPublish(IResult result)
        {
            var validateResult = ValidateResult(result);

            bool isSuccessful = false;

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                // A successful dialog still counts as failure unless the token now carries
                // publish_actions.
                TraceLog("Login for Publish Response: " + result.RawResult);

                // Check permissions
                if (HasPublishPermission())
                {
                    isSuccessful = true;
                }
                else
                {
                    TraceLog("Login for Publish Failed: No Permission");
                    SendTraceToServer("Login for Publish Failed: No Permission", "LOGIN_PUBLISH_NOPERM");
                }
            }
            // Failed response
            else
            {
                TraceLog("Login for Publish Failed: " + validateResult);
                SendTraceToServer(validateResult, "LOGIN_PUBLISH_FAILED");
            }

            if (isSuccessful)
            {
                _onLoginForPublishSuccess.Invoke();
            }
            else
            {
                // Invokes the failure listener set by LoginForPublish; when none was given,
                // nothing runs.
                _onLoginForPublishFailure.Invoke();
            }
        }

        void OnPermissionFetch(IResult result)
        {
            // Only logs the outcome; no event is raised.
            var validateResult = ValidateResult(result);

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("Get Permissions Response: " + result.RawResult);
            }
            // Failed response
            else
            {
                TraceLog("Get Permissions Failed: " + validateResult);
            }
        }

        void OnShareLink(IShareResult result)
        {
            var validateResult = ValidateResult(result);

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("Link Share Response: " + result.RawResult);
                _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.LINK_SHARED,
                        IsSuccessful = true,
                        RawJson = result.RawResult
                    });
            }
            // Failed response
            else
            {
                // Failed link shares are only logged; the graph listener is not invoked.
                TraceLog("Link Share Failed: " + validateResult);
            }
        }

        void OnShareScreenshot(IResult result)
        {
            var validateResult = ValidateResult(result);

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("Photo Share Response: " + result.RawResult);
                _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.PHOTO_SHARED,
                        IsSuccessful = true,
                        RawJson = result.RawResult
                    });
            }
            // Failed response
            else
            {
                TraceLog("Photo Share Failed: " + validateResult);
            }

            // Cleared on both outcomes, so another share needs a new PrepareScreenshot.
            _screenshot = null;
            _screenshotCaption = string.Empty;
        }

        void OnAppRequest(IAppRequestResult result)
        {
            var validateResult = ValidateResult(result);

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("App Request Response: " + result.RawResult);
                _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.APP_REQUEST_SENT,
                        IsSuccessful = true,
                        RawJson = result.RawResult
                    });
            }
            // Failed response
            else
            {
                // Failed requests are only logged; no listener is invoked.
                TraceLog(validateResult);
            }
        }

        void OnGetInAppRequest(IGraphResult result)
        {
            var validateResult = ValidateResult(result);

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("Graph Request Response: " + result.RawResult);
                // Products are replaced before the event, but _inAppInitialized is set after it,
                // so listeners running inside the event still see IsInAppInitialized return false.
                DeserializeInAppProducts(result.RawResult);
                _onFacebookGraphResponse.Invoke(new FacebookResponseData()
                    {
                        EventCode = FacebookEventCodes.INITIALIZED_INAPP,
                        IsSuccessful = true,
                        RawJson = result.RawResult
                    });

                // We are now able to buy and get price of IAP products
                _inAppInitialized = true;
            }
            // Failed response
            else
            {
                // On failure _inAppInitialized stays false and no event is raised.
                TraceLog(validateResult);
            }
        }

        List<string> DeserializeInAppProducts(string rawData)
        {
            List<object> data = FacebookUtils.FromJsonToArray(rawData, "data");
            List<string> dataList = new List<string>();

            // An empty data array leaves the existing product list untouched.
            if (data.Count > 0)
            {
                _inAppProducts.Clear();
            }

            foreach (var entry in data)
            {
                // Prices are converted from cents through decimal division before the float cast:
                // price_amount_cents 199 becomes 1.99.
                var iapProduct = new FacebookInAppProduct()
                    {
                        ProductId = FacebookUtils.GetDataValueForKey((Dictionary<string, object>)entry, "product_id"),
                        Title = FacebookUtils.GetDataValueForKey((Dictionary<string, object>)entry, "title"),
                        Price = (float)(Convert.ToDecimal(FacebookUtils.GetDataValueForKey((Dictionary<string, object>)entry, "price_amount_cents")) / 100), // Convert from cents
                        CurrencyCode = FacebookUtils.GetDataValueForKey((Dictionary<string, object>)entry, "price_currency_code"),
                    };
                _inAppProducts.Add(iapProduct);
            }
            return dataList;
        }

        void OnPurchaseInAppRequest(IPayResult result)
        {
            var validateResult = ValidateResult(result);
            bool isSuccessful = false;
            string rawJson = string.Empty;

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("Graph Request Response: " + result.RawResult);
                isSuccessful = true;
                rawJson = result.RawResult;
            }
            // Failed response
            else
            {
                TraceLog(validateResult);
                // On failure RawJson carries the error text instead of a response body.
                rawJson = result.Error;
            }

            // Raised on both outcomes, carrying the payload stored by BuyProductByCode.
            _onFacebookGraphResponseDynamic.Invoke(new FacebookResponseData()
                {
                    EventCode = FacebookEventCodes.FB_PAYMENT,
                    IsSuccessful = isSuccessful,
                    Payload = _requestPayload,
                    RawJson = rawJson,
                });

            SendTraceToServer("RAW:[ " + rawJson + " ]", "IN_APP_PURCHASE");
            // Cleared after reporting so a later purchase does not carry this payload.
            _requestPayload = string.Empty;
        }

        public void OnFacebookResult(IResult result)
        {
            // Public default callback that only logs the outcome.
            var validateResult = ValidateResult(result);

            // SUCCESS response
            if (validateResult == "SUCCESS")
            {
                TraceLog("Default Success Response: " + result.RawResult);
            }
            // Failed response
            else
            {
                TraceLog("Default Failure Response: " + validateResult);
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Checks run in order: null, then error, then cancelled, then non-empty body. So a
        /// cancelled result that also has an error reports as an error. Callers compare against the
        /// exact string "SUCCESS".
        /// </summary>
        string ValidateResult(IResult result)
        {
            var validateString = string.Empty;

            // Null Response
            if (result == null)
            {
                validateString = "Null Response";
            }
            // Error Response
            else if (!string.IsNullOrEmpty(result.Error))
            {
                validateString = "Error Response: " + result.Error;
            }
            // Cancelled Response
            else if (result.Cancelled)
            {
                validateString = "Cancelled Response: " + result.RawResult;
            }
            // Successful Response
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                validateString = "SUCCESS";
            }
            else
            {
                validateString = "Empty Response";
            }

            return validateString;
        }

        string GetUserIdFromSession()
        {
            string userId = string.Empty;

            try
            {
                // Returns an empty string when there is no token; any exception while reading it
                // is swallowed.
                if (AccessToken.CurrentAccessToken != null)
                {
                    userId = AccessToken.CurrentAccessToken.UserId;
                }
            }
            catch (Exception) { }

            return userId;
        }

        bool GetPermissionFromSession(string permissionKey)
        {
            bool returnValue = false;

            try
            {
                // With no current token, the null dereference below is caught and false is
                // returned; the match is exact and case-sensitive.
                AccessToken acceToken = AccessToken.CurrentAccessToken;
                foreach (string perm in acceToken.Permissions)
                {
                    if (perm == permissionKey)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            catch (Exception) { }
        
            return returnValue;
        }
        
        void GetLoggedInUserInfo()
        {
            // These are the fields ExtractLoginInfo copies into LoggedInUser besides the id.
            List<string> permissions = new List<string>()
            {
                "first_name",
                "last_name",
                "email"
            };
            FB.API(FacebookUtils.GetProfileDataURL("me", permissions), HttpMethod.GET, OnGetLoggedInUserInfo);
        }

        void ExtractLoginInfo(string rawResult)
        {
            var data = FacebookUtils.FromJsonToDict(rawResult);
            var isSuccessful = false;

            // Only an "id" counts as success; name and email are optional and stay at their reset
            // values when absent.
            if (data.ContainsKey("id"))
            {
                // Reset before filling so that values from a previous user do not survive when
                // this response lacks them.
                LoggedInUser.Reset();

                LoggedInUser.FbID = data["id"];
                if (data.ContainsKey("first_name"))
                {
                    LoggedInUser.FirstName = data["first_name"];
                }
                if (data.ContainsKey("last_name"))
                {
                    LoggedInUser.LastName = data["last_name"];
                }
                if (data.ContainsKey("email"))
                {
                    LoggedInUser.Email = data["email"];
                }

                TraceLog("Logged in as: " + LoggedInUser.FbID);
                isSuccessful = true;
                // The link is stored before the LOGIN event, so listeners already see
                // IsGameLinkedToAccount return true.
                LinkGameToAccount();

                SendTraceToServer(rawResult, "LOGIN_INFO_SUCCESS");
            }
            else
            {
                TraceLog("Get User Info Failure: " + rawResult);
                SendTraceToServer(rawResult, "LOGIN_INFO_FAILED");
            }

            // Invoke login response
            _onFacebookResponse.Invoke(new FacebookResponseData()
                {
                    EventCode = FacebookEventCodes.LOGIN,
                    IsSuccessful = isSuccessful
                });
        }

        #endregion

        #region Logging

        public void SendTraceToServer(string rawResult, string traceType = "LOGIN_FAILED", string channel = "FACEBOOK")
        {
            if (_WebDebugEnabled)
            {
                // Trace type "LOGIN_FAILED" with text "Null Response" and no token gives
                // "LOGIN_FAILED | Null Response, FbIdFromSession:[]".
                var trace = traceType + " | " + rawResult + ", FbIdFromSession:[" + GetUserIdFromSession() + "]";
                if (_webDebug != null)
                {
                    _webDebug.Log(trace, channel);
                }
            }
        }

        #endregion
    }
}
