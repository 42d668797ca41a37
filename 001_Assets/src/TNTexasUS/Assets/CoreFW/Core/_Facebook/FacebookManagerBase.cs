/*
 * Wraps the Facebook Unity SDK in a MonoBehaviour that starts the SDK, logs users in with read or
 * publish permissions, loads the logged-in profile, shares links, screenshots and app requests,
 * and queries friends. Each request starts an SDK call whose callback passes the result through
 * ValidateResult, which yields "SUCCESS" or a failure text. Success paths fill a
 * FacebookResponseData or LoggedInUser and raise the matching event; failure paths trace locally
 * and, for login and friend queries, post a trace form to a remote logger. The private event
 * fields are created only in InitManager, so AddEventListener, LoginForPublish and
 * GetAppUsersFromFriends need InitManager to have run first. Screenshot sharing takes two steps:
 * PrepareScreenshot captures bytes at end of frame, then ShareScreenshot uploads them, and the
 * upload callback clears them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Facebook.Unity;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using Facebook;
using Facebook.MiniJSON;

namespace com.mirifen.fw.core.facebook
{
    public abstract class FacebookManagerBase : MonoBehaviour
    {
        /// <summary>
        /// Inspector-wired event raised from OnInitialized, which runs on both the fresh-init path
        /// and the already-initialized path.
        /// </summary>
        [SerializeField] UnityEvent _OnFacebookInit;

        /// <summary>
        /// Raised by OnInitFailed only if the SDK is still not initialized when the _InitTimeout
        /// delay scheduled in InitFB runs out.
        /// </summary>
        [SerializeField] UnityEvent _OnFacebookInitFailed;
        /// <summary>
        /// Raised only from ExtractLoginInfo, once the profile request returns an id, not as soon
        /// as the login dialog succeeds.
        /// </summary>
        [SerializeField] UnityEvent _OnFacebookLogin;
        [SerializeField] UnityEvent _OnFacebookLoginFailed;
        /// <summary>
        /// Raised both when the publish login fails and when it succeeds without granting
        /// publish_actions.
        /// </summary>
        [SerializeField] UnityEvent _OnFacebookLoginPublishFailed;
        /// <summary>
        /// Chosen when the failure text from ValidateResult contains "Cancelled Response"; every
        /// other read-login failure goes to _OnFacebookLoginFailed.
        /// </summary>
        [SerializeField] UnityEvent _OnFacebookLoginCancelled;

        //Facebook Page ID
        [SerializeField] string _FacebookAppPageId;
        /// <summary>
        /// Delay in seconds passed to Invoke in InitFB; with 5, OnInitFailed checks
        /// FB.IsInitialized five seconds after InitFB is called.
        /// </summary>
        [SerializeField] float _InitTimeout = 5;
        /// <summary>
        /// Gates TraceMessage only; server traces from SendLoginTraceToServer are posted whatever
        /// this is set to.
        /// </summary>
        [SerializeField] bool _DebugEnabled = true;
        /// <summary>
        /// When true, Awake and resuming from pause start full initialization if the SDK is not yet
        /// initialized; when false they only activate an SDK that is already initialized.
        /// </summary>
        [SerializeField] bool _AutoActivateApp;

        /// <summary>
        /// Cache keyed by FbID; AddUserProfileData keeps the first profile stored for an ID, and
        /// GetUserProfileData returns null for unknown IDs.
        /// </summary>
        Dictionary<string, FacebookUserProfile> _facebookUserProfiles = new Dictionary<string, FacebookUserProfile>();

        /// <summary>
        /// Share and request events gather listeners through AddEventListener; each InitManager run
        /// replaces them with new instances, which drops earlier listeners.
        /// </summary>
        FacebookResponseEvent _onLinkShare;
        FacebookResponseEvent _onPhotoShare;
        FacebookResponseEvent _onAppRequest;
        /// <summary>
        /// Holds a single caller's callback: GetAppUsersFromFriends removes all listeners before
        /// adding its own, so only the latest caller is notified.
        /// </summary>
        FacebookResponseEvent _onApiRequestSuccess;

        UnityEvent _onLoginPublishSuccess;
        UnityEvent _onApiRequestFailure;

        /// <summary>
        /// PNG bytes from TakeScreenshot; null means there is nothing to share, and
        /// OnShareScreenshot resets it after every upload attempt.
        /// </summary>
        byte[] _screenshot;
        string _screenshotCaption = string.Empty;

        //========================
        // PROPERTIES
        //========================
        public FacebookUserProfile LoggedInUser { get; set; }

        //========================
        // BUILT-IN METHODS
        //========================

        void Awake()
        {
            //Activate FBApp everytime launch
            ActivateApp();
        }

        /// <summary>
        /// Logs an app activation only when the SDK is ready; otherwise it may start
        /// initialization, and OnInitialized then calls FB.ActivateApp itself.
        /// </summary>
        void ActivateApp()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else if (_AutoActivateApp)
            {
                InitFB();
            }
        }

        /// <summary>
        /// Resets LoggedInUser, recreates the events (dropping their listeners) and clears the
        /// screenshot before starting FB.Init. An exception from Init is only traced, so the
        /// timeout scheduled by InitFB is what reports the failure.
        /// </summary>
        protected void InitManager()
        {
            InitLoggedInUser();

            _onLinkShare = new FacebookResponseEvent();
            _onPhotoShare = new FacebookResponseEvent();
            _onAppRequest = new FacebookResponseEvent();

            _onApiRequestSuccess = new FacebookResponseEvent();
            _onLoginPublishSuccess = new UnityEvent();
            _onApiRequestFailure = new UnityEvent();

            _screenshot = null;

            try
            {
                // The second callback receives whether the game is shown, which OnUnityHide uses
                // to pause or resume.
                FB.Init(() => OnInitialized(), isGameShown => OnUnityHide(isGameShown));
            }
            catch (Exception ex)
            {
                TraceMessage(ex.Message);
            }
        }

        void TraceMessage(string message)
        {
            if (_DebugEnabled)
            {
                AppDebug.Log(message, transform.name);
            }
        }

        /// <summary>
        /// Raises _OnFacebookInit whether or not a user is logged in; logging in is a separate step
        /// through Login.
        /// </summary>
        void OnInitialized()
        {
            TraceMessage("FB SDK Initialized!");

            if (FB.IsLoggedIn)
            {
                TraceMessage("FB User is already logged in");
            }

            FB.ActivateApp();

            _OnFacebookInit.Invoke();
        }

        /// <summary>
        /// Because it rechecks FB.IsInitialized when the timer fires, an init that finished before
        /// the timeout suppresses the failure event.
        /// </summary>
        void OnInitFailed()
        {
            if (!FB.IsInitialized)
            {
                _OnFacebookInitFailed.Invoke();
            }
        }

        void OnUnityHide(bool isGameShown)
        {
            // A timeScale of 0 freezes time-scaled updates while the SDK's overlay hides the game,
            // and 1 restores normal speed.
            if (!isGameShown)
            {
                // Pause the game - we will need to hide
                Time.timeScale = 0;
            }
            else
            {
                // Resume the game - we're getting focus again
                Time.timeScale = 1;
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // False means the app has returned to the foreground, so every resume tries to record
            // a new activation.
            if (!pauseStatus)
            {
                ActivateApp();
            }
        }

        //========================
        // ACCESSOR METHODS
        //========================
        public void InitLoggedInUser()
        {
            LoggedInUser = new FacebookUserProfile();
        }

        /// <summary>
        /// Schedules the timeout check before branching, so both the fresh-init and the
        /// already-initialized paths are covered.
        /// </summary>
        public void InitFB()
        {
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

        /// <summary>
        /// If already logged in, skips the dialog and fetches the profile directly; either way the
        /// outcome arrives through _OnFacebookLogin or a failure event after ExtractLoginInfo.
        /// </summary>
        public void Login()
        {
            if (!FB.IsLoggedIn)
            {
                List<string> permissions = new List<string>() 
                { 
                    "public_profile", 
                    "email", 
                    "user_friends"
                };

                //The LogIn function will returns an AccessToken member in its
                //IResult argument call back. the membership of the returned type:
                // - UserId - ID assoc with current Facebook Account
                // - Permissions - enum of all active user permission 
                // - ExpirationTime - associated time unti valid

                FB.LogInWithReadPermissions(permissions, OnLoginForRead);
            }
            else
            {
                GetLoggedInUserInfo();
            }
        }

        /// <summary>
        /// Keeps only this callback; if the current token already holds publish_actions, it is
        /// called at once with no dialog.
        /// </summary>
        public void LoginForPublish(UnityAction onLoginPublishSuccess)
        {
            _onLoginPublishSuccess.RemoveAllListeners();
            _onLoginPublishSuccess.AddListener(onLoginPublishSuccess);

            if (HasPublishPermission())
            {
                _onLoginPublishSuccess.Invoke();
            }
            else
            {
                List<string> permissions = new List<string>() 
                { 
                    "publish_actions"
                };
                FB.LogInWithPublishPermissions(permissions, OnLoginForPublish);
            }
        }

        /// <summary>
        /// Clears the local profile even when the SDK reports no login.
        /// </summary>
        public void Logout()
        {
            LoggedInUser.Reset();

            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
        }

        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Replaces the dictionary rather than clearing it, so profiles fetched earlier by callers
        /// stay intact.
        /// </summary>
        public void ClearFacebookUserProfiles()
        {
            _facebookUserProfiles = new Dictionary<string, FacebookUserProfile>();
        }

        public FacebookUserProfile GetUserProfileData(string facebookID)
        {
            return _facebookUserProfiles.ContainsKey(facebookID) ? _facebookUserProfiles[facebookID] : null;
        }

        /// <summary>
        /// Routes only three event codes; any other code, such as GET_APP_USERS, adds no listener.
        /// </summary>
        public void AddEventListener(FacebookResponseData.EventCodes facebookEvent, UnityAction<FacebookResponseData> eventListener)
        {
            switch (facebookEvent)
            {
                case FacebookResponseData.EventCodes.LINK_SHARE:
                    _onLinkShare.AddListener(eventListener);
                    break;
                case FacebookResponseData.EventCodes.APP_REQUEST:
                    _onAppRequest.AddListener(eventListener);
                    break;
                case FacebookResponseData.EventCodes.PHOTO_SHARE:
                    _onPhotoShare.AddListener(eventListener);
                    break;
            }
        }

        public void AddUserProfileData(FacebookUserProfile facebookUserProfile)
        {
            if (!_facebookUserProfiles.ContainsKey(facebookUserProfile.FbID))
            {
                _facebookUserProfiles.Add(facebookUserProfile.FbID, facebookUserProfile);
            }
        }

        /// <summary>
        /// Both permission checks read the current access token's permission list and return false
        /// when there is no token or the lookup throws.
        /// </summary>
        public bool HasPublishPermission()
        {
            return HasPermission("publish_actions");
        }

        public bool HasPermission(string permissionKey = "publish_actions")
        {
            return GetPermissionFromSession(permissionKey);
        }

        /// <summary>
        /// new Uri throws on a null or relative string, so both linkUrl and linkPicture must be
        /// absolute URLs.
        /// </summary>
        public void ShareLinkToTimeline(string title, string description, string linkUrl, string linkPicture)
        {
            FB.ShareLink(
                new Uri(linkUrl),
                title,
                description,
                new Uri(linkPicture),
                OnShareLink);
        }

        /// <summary>
        /// Must run, and its coroutine must finish at end of frame, before ShareScreenshot;
        /// otherwise _screenshot is null and nothing is shared.
        /// </summary>
        public void PrepareScreenshot()
        {
            StartCoroutine("TakeScreenshot");
        }

        IEnumerator TakeScreenshot()
        {
            // ReadPixels must run after rendering completes, so waiting for end of frame captures
            // the finished frame.
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            // Full-screen RGB24 texture with no mipmaps; a 1920x1080 screen gives a 1920x1080
            // image.
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();

            // Encode texture into PNG
            _screenshot = tex.EncodeToPNG();
        }

        /// <summary>
        /// Does nothing without a prepared screenshot or publish permission, so callers should go
        /// through LoginForPublish first. The caption puts the title and the description on
        /// separate lines.
        /// </summary>
        public void ShareScreenshot(string title, string description)
        {
            // Publish
            if (_screenshot != null && HasPublishPermission())
            {
                _screenshotCaption = title + "\n" + description;
                PublishScreenshot();
            }
        }

        void PublishScreenshot()
        {
            // Upload picture
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddBinaryData("image", _screenshot, "tw-screenshot.png");
            wwwForm.AddField("caption", _screenshotCaption);

            // Graph API POST to me/photos with the multipart form that holds the image bytes and
            // the caption.
            FB.API("me/photos", HttpMethod.POST, OnShareScreenshot, wwwForm);
        }

        //One time use per player - Default top 50 friends only
        //Only Invited Friends will receive a notification
        //No filter for testing
        //
        //FRIENDFILTER,NONUSER,APPUSER

        public enum FriendFilter { APP_USERS, NON_APP_USERS, NONE }

        /// <summary>
        /// NONE leaves filter null, so no audience filter is sent; the target and exclude lists are
        /// null and reqData travels as the request's data field.
        /// </summary>
        public void SendAppRequest(string reqTitle, string reqMessage, FriendFilter friendFilter = FriendFilter.NONE, string reqData = "")
        {
            List<object> filter = null;
            if (friendFilter == FriendFilter.APP_USERS)
            {
                filter = new List<object> { "app_users" };
            }
            else if (friendFilter == FriendFilter.NON_APP_USERS)
            {
                filter = new List<object> { "app_non_users" };
            }

            FB.AppRequest(
                reqMessage,
                null,
                filter,
                null,
                0,
                reqData,
                reqTitle,
                OnAppRequest
            );
        }

        public bool IsPageLiked()
        {            
            if (FB.IsLoggedIn)
            {
                //public_profile only / no permission - items, birthday, education, email, friendlists,
                //have no permission for tabbed
            }
            return false;
        }

        //user_friends & autnor has been approved for app's user_friends
        public void GetAppUsersFromFriends(UnityAction<FacebookResponseData> onSuccess, UnityAction onFailure)
        {
            // Without user_friends, the failure callback runs synchronously before this method
            // returns, and a trace is posted.
            if (HasPermission("user_friends"))
            {
                _onApiRequestSuccess.RemoveAllListeners();
                _onApiRequestSuccess.AddListener(onSuccess);
                //Retrieves all friends, up to a limit of 5000.
                FB.API("/me/friends?limit=5000", HttpMethod.GET, OnGetAppUsersFromFriends);
            }
            else
            {
                _onApiRequestFailure.RemoveAllListeners();
                _onApiRequestFailure.AddListener(onFailure);
                _onApiRequestFailure.Invoke();
                SendLoginTraceToServer("No user_friends permission", traceType: "GET_APP_USERS_FAILED");
            }        
        }

        //========================
        // EVENT HANDLERS
        //========================
        void OnLoginForRead(IResult result)
        {            
            // A successful dialog only starts the profile fetch; the login is reported once that
            // fetch returns an id.
            string response = ValidateResult(result);
            if (response == "SUCCESS")
            {
                TraceMessage("Login Read Success: " + result.RawResult);
                GetLoggedInUserInfo();
            }
            else
            {
                TraceMessage("Login Read Failure: " + response);
                SendLoginTraceToServer(response, traceType: "LOGIN_FAILED");
                // ValidateResult prefixes cancellations with "Cancelled Response: ", which is what
                // this test matches.
                if (response.Contains("Cancelled Response"))
                {
                    _OnFacebookLoginCancelled.Invoke();
                }
                else
                {
                    _OnFacebookLoginFailed.Invoke();
                }
            }
        }

        void OnGetLoggedInUserInfo(IResult result)
        {
            string response = ValidateResult(result);
            if (response == "SUCCESS")
            {
                TraceMessage("Get User Info Success: " + result.RawResult);
                ExtractLoginInfo(result.RawResult);
            } 
            else
            {
                TraceMessage("Get User Info Failure: " + response);
                SendLoginTraceToServer(response, traceType: "GET_INFO_FAILED");
                _OnFacebookLoginFailed.Invoke();
            }
        }

        /// <summary>
        /// On success the friend IDs are parsed into DataList; a response of
        /// {"data":[{"id":"1"},{"id":"2"}]} gives ["1","2"]. A success trace is also posted to the
        /// server.
        /// </summary>
        void OnGetAppUsersFromFriends(IResult result)
        {
            string response = ValidateResult(result);
            string rawData = result.RawResult;
            if (response == "SUCCESS")
            {
                TraceMessage("Get App Users Success: " + rawData);

                SendLoginTraceToServer(response, traceType: "GET_APP_USERS_SUCCESS");

                FacebookResponseData facebookResponse = new FacebookResponseData();
                facebookResponse.EventCode = FacebookResponseData.EventCodes.GET_APP_USERS;
                facebookResponse.RawJson = rawData;

                facebookResponse.DataList = FacebookUtils.DeserializeFriendIds(rawData);

                _onApiRequestSuccess.Invoke(facebookResponse);

            }
            else
            {
                TraceMessage("Get App Users Failure: " + rawData);
                SendLoginTraceToServer(response + ", RAW:[ " + rawData + " ]", traceType: "GET_APP_USERS_FAILED");
                _onApiRequestFailure.Invoke();
            }
        }

        void OnLoginForPublish(IResult result)
        {
            string response = ValidateResult(result);
            if (response == "SUCCESS")
            {
                TraceMessage("Login for Publish Response: " + result.RawResult);

                // A successful dialog can still come back without publish_actions if the user
                // declined it, so the token is checked again.
                if (HasPublishPermission())
                {
                    _onLoginPublishSuccess.Invoke();
                }
                else
                {
                    _OnFacebookLoginPublishFailed.Invoke();
                    TraceMessage("Login for Publish Failed: No Permission");
                    SendLoginTraceToServer("Login for Publish Failed: No Permission", traceType: "LOGIN_PUBLISH_NOPERM");
                }
            }
            else
            {
                TraceMessage("Login for Publish Failed: " + response);
                SendLoginTraceToServer(response, traceType: "LOGIN_PUBLISH_FAILED");
                _OnFacebookLoginPublishFailed.Invoke();
            }
        }

        void OnPermissionFetch(IResult result)
        {
            string response = ValidateResult(result);
            if (response == "SUCCESS")
            {
                TraceMessage("Get Permissions Response: " + result.RawResult);
            }
            else
            {
                TraceMessage("Get Permissions Failed: " + response);
            }
        }

        void OnShareLink(IShareResult result)
        {
            string response = ValidateResult(result);
            if (response == "SUCCESS")
            {
                TraceMessage("Link Share Response: " + result.RawResult);

                FacebookResponseData facebookResponse = new FacebookResponseData();
                facebookResponse.EventCode = FacebookResponseData.EventCodes.LINK_SHARE;
                facebookResponse.RawJson = result.RawResult;

                _onLinkShare.Invoke(facebookResponse);
            }
            else
            {
                TraceMessage("Link Share Failed: " + response);
            }
        }

        /// <summary>
        /// Reset of the screenshot and caption runs whatever the outcome, so each share needs a
        /// fresh PrepareScreenshot.
        /// </summary>
        void OnShareScreenshot(IResult result)
        {
            string response = ValidateResult(result);
            if (response == "SUCCESS")
            {
                TraceMessage("Photo Share Response: " + result.RawResult);
                FacebookResponseData facebookResponse = new FacebookResponseData();
                facebookResponse.EventCode = FacebookResponseData.EventCodes.PHOTO_SHARE;
                facebookResponse.RawJson = result.RawResult;

                _onPhotoShare.Invoke(facebookResponse);
            }
            else
            {
                TraceMessage("Photo Share Failed: " + response);
            }

            _screenshot = null;
            _screenshotCaption = string.Empty;
        }

        void OnAppRequest(IAppRequestResult result)
        {
            string response = ValidateResult(result);
            if (response == "SUCCESS")
            {
                TraceMessage("App Request Response: " + result.RawResult);

                FacebookResponseData facebookResponse = new FacebookResponseData();
                facebookResponse.EventCode = FacebookResponseData.EventCodes.APP_REQUEST;
                facebookResponse.RawJson = result.RawResult;

                _onAppRequest.Invoke(facebookResponse);
            }
            else
            {
                TraceMessage(response);
            }
        }

        /// <summary>
        /// Public catch-all callback that only traces the result.
        /// </summary>
        public void OnFacebookResult(IResult result)
        {
            string response = ValidateResult(result);
            if (response == "SUCCESS")
            {
                TraceMessage("Default Success Response: " + result.RawResult);
            }
            else
            {
                TraceMessage("Default Failure Response: " + response);
            }
        }

        //========================
        // HELPER METHODS
        //========================
        string ValidateResult(IResult result)
        {
            // Tests in priority order: null, error, cancelled, non-empty raw result, then empty. A
            // result that is both cancelled and carries an error yields "Error Response: …"
            // because the error check comes first. Callers compare against "SUCCESS" exactly.
            string response = string.Empty;

            if (result == null)
            {
                response = "Null Response";
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                response = "Error Response: " + result.Error;
            }
            else if (result.Cancelled)
            {
                response = "Cancelled Response: " + result.RawResult;
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                response = "SUCCESS";
            }
            else
            {
                response = "Empty Response";
            }

            return response;
        }

        string GetUserIdFromSession()
        {
            // Returns an empty string when there is no token or reading it throws.
            string fbUserId = string.Empty;

            try
            {
                if (AccessToken.CurrentAccessToken != null)
                {
                    fbUserId = AccessToken.CurrentAccessToken.UserId;
                }
            }
            catch {}

            return fbUserId;
        }

        bool GetPermissionFromSession(string permissionKey)
        {
            bool isPermitted = false;

            try
            {
                if (AccessToken.CurrentAccessToken != null)
                {
                    isPermitted = AccessToken.CurrentAccessToken.Permissions.Contains(permissionKey);
                }
            }
            catch { }

            return isPermitted;
        }

        void GetLoggedInUserInfo()
        {
            // Through GetProfileDataURL this builds "/me?fields=id,first_name,last_name,email".
            List<string> fields = new List<string>() { "first_name", "last_name", "email" };
            FB.API(FacebookUtils.GetProfileDataURL("me", fields), HttpMethod.GET, OnGetLoggedInUserInfo);
        }

        void ExtractLoginInfo(string rawResult)
        {
            Dictionary<string, string> deserializedJSON = FacebookUtils.FromJsonToDict(rawResult);
            // The presence of an id decides success; the other fields are optional. Reset runs
            // first so that fields of a previous user don't survive when a field is missing.
            if (deserializedJSON.ContainsKey("id"))
            {
                LoggedInUser.Reset();
                LoggedInUser.FbID = deserializedJSON["id"];

                if (deserializedJSON.ContainsKey("first_name"))
                {
                    LoggedInUser.FirstName = deserializedJSON["first_name"];
                }
                if (deserializedJSON.ContainsKey("last_name"))
                {
                    LoggedInUser.LastName = deserializedJSON["last_name"];
                }
                if (deserializedJSON.ContainsKey("email"))
                {
                    LoggedInUser.Email = deserializedJSON["email"];
                }

                TraceMessage("Logged in as: " + LoggedInUser.FbID);

                _OnFacebookLogin.Invoke();
            }
            else
            {
                TraceMessage("Get User Info Failure: " + rawResult);
                SendLoginTraceToServer(rawResult, traceType: "GET_INFO_FAILED");
                _OnFacebookLoginFailed.Invoke();
            }
        }

        /// <summary>
        /// Posts the trace type and contents together with the session's user id; the coroutine
        /// only traces the reply, and nothing waits on it.
        /// </summary>
        public void SendLoginTraceToServer(string rawResult, string traceType = "LOGIN_FAILED")
        {
            string url = "https://logger.example/web-preview-live/logger/tracelogin.php";
            WWWForm form = new WWWForm();
            form.AddField("type", traceType);
            form.AddField("contents", rawResult + ", FbIdFromSession:[" + GetUserIdFromSession() + "]");
            WWW web = new WWW(url, form);
            StartCoroutine(WaitForWebResponse(web));
        }

        void SendLoginEventToServer(FacebookUserProfile facebookUserProfile)
        {
            // Posts the profile's ID, email and full name as form fields, with the reply handled
            // by WaitForWebResponse.
            string url = "https://logger.example/web-preview-live/logger/login.php";
            WWWForm form = new WWWForm();
            form.AddField("fbid", facebookUserProfile.FbID);
            form.AddField("email", facebookUserProfile.Email);
            form.AddField("name", facebookUserProfile.GetFullName());
            WWW web = new WWW(url, form);
            StartCoroutine(WaitForWebResponse(web));
        }

        IEnumerator WaitForWebResponse(WWW www)
        {
            // Yielding a WWW suspends the coroutine until the request completes; a null error
            // means it succeeded.
            yield return www;

            if (www.error == null)
            {
                TraceMessage("WWW Response: " + www.text);
            }
            else
            {
                TraceMessage("WWW Error: " + www.error);
            }
        }
    }
}
