/*
 * Signs users up and in with e-mail and password through Firebase Authentication and keeps a copy
 * of the signed-in user's id, e-mail, name and token. Each public method starts a coroutine that
 * waits on its Firebase task and then reports the outcome to the caller's callback as a
 * FirebaseResponseData with an event code. LinkExternalManagers must run before any other call,
 * because every method reads the FirebaseAuth instance it stores. A sign-in by a verified user
 * goes on to reload the profile and fetch a token. An unverified user is sent a verification
 * e-mail and ends signed out.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using Firebase.Auth;

namespace JalraNix.Addons
{
    /// <summary>
    /// Handles the Firebase Authentication features of the app (e-mail sign-up and sign-in).
    /// </summary>
    public class FirebaseAuthManager : MonoSingletonBase<FirebaseAuthManager>
    {
        //-----------------------------------------------------------------

        #region Private Vars

        private const string PROVIDER_EMAIL = "password";
        private const string PROVIDER_GOOGLE = "google.com";

        /// <summary>
        /// Null until LinkExternalManagers sets it.
        /// </summary>
        private FirebaseAuth _auth;
        /// <summary>
        /// The shared copy of the signed-in user, filled in place by SetLoggedInUser. Only a
        /// successful reload sets AuthToken. SignOut replaces the object, so a reference taken
        /// earlier keeps the old values.
        /// </summary>
        private FirebaseUserProfile _loggedInUser = new FirebaseUserProfile();

        #endregion

        //-----------------------------------------------------------------

        #region MonoSingletonBase Implementations

        protected override void InitSingleton()
        {
        }

        public override void LinkExternalManagers()
        {
            if (_auth == null)
            {
                _auth = FirebaseAuth.DefaultInstance;
            }
        }

        #endregion

        //-----------------------------------------------------------------

        #region Public Methods

        public bool IsLoggedInByEmail()
        {
            // True only while a user is signed in and that user's provider id equals the e-mail
            // constant.
            return (_auth.CurrentUser != null && _auth.CurrentUser.ProviderId == PROVIDER_EMAIL);
        }

        public bool IsLoggedInByGoogle()
        {
            return (_auth.CurrentUser != null && _auth.CurrentUser.ProviderId == PROVIDER_GOOGLE);
        }

        public FirebaseUserProfile GetLoggedInUser()
        {
            // With no current user, the last copy is returned as it stands: empty after SignOut.
            if (_auth.CurrentUser != null)
            {
                SetLoggedInUser(_auth.CurrentUser);
            }
            return _loggedInUser;
        }

        /// <summary>
        /// Reads the signed-in user again into the logged-in profile.
        /// </summary>
        public void ReloadProfile()
        {
            // With no callback the reload raises no event; only the stored profile changes.
            StartCoroutine(CoReloadProfile(null));
        }

        public void CreateUser(string email, string password, string displayName, UnityAction<FirebaseResponseData> onAuthEvent)
        {
            StartCoroutine(CoCreateUser(email, password, displayName, onAuthEvent));
        }

        /// <summary>
        /// Signs in; an unverified user is sent the verification e-mail (SENT_EMAIL_VERIFY), signed out and reported as
        /// SIGNIN_EMAIL; a verified one is reloaded and reported as RELOADED_PROFILE with the profile in RawJson.
        /// </summary>
        public void SigninWithEmail(string email, string password, UnityAction<FirebaseResponseData> onAuthEvent)
        {
            StartCoroutine(CoSigninWithEmail(email, password, onAuthEvent));
        }

        public void UpdateUserProfile(string displayName)
        {
            if (_auth.CurrentUser != null)
            {
                _loggedInUser.DisplayName = displayName;
                // The local name changes at once; the Firebase update is started but not waited
                // for.
                _auth.CurrentUser.UpdateUserProfileAsync(new Firebase.Auth.UserProfile() { DisplayName = displayName });
            }
        }

        /// <summary>
        /// Forgets the session on this device (the game was linked to another account).
        /// </summary>
        public void UnlinkGameFromAccount()
        {
            SignOut();
        }

        public void SignOut()
        {
            _auth.SignOut();
            // A fresh, empty profile, so the token is dropped too.
            _loggedInUser = new FirebaseUserProfile();
        }

        #endregion

        //-----------------------------------------------------------------

        #region Coroutines

        private IEnumerator CoCreateUser(string email, string password, string displayName, UnityAction<FirebaseResponseData> onAuthEvent)
        {
            Task<FirebaseUser> task = _auth.CreateUserWithEmailAndPasswordAsync(email, password);
            // Checks the task once a frame, so the result is read back on Unity's main thread.
            yield return new WaitUntil(() => task.IsCompleted);

            // A faulted or canceled task counts as failure. The name is set only on success and
            // only when one was given.
            bool isSuccessful = !(task.IsFaulted || task.IsCanceled);
            if (isSuccessful && !string.IsNullOrEmpty(displayName))
            {
                UpdateUserProfile(displayName);
            }

            TraceLog("Create User: " + email + (isSuccessful ? " OK" : " FAILED " + GetErrorMessage(task)));
            // Raised right after the name update is started, without profile JSON.
            RaiseAuthEvent(onAuthEvent, FirebaseEventCodes.CREATE_USER, isSuccessful, string.Empty);
        }

        private IEnumerator CoSigninWithEmail(string email, string password, UnityAction<FirebaseResponseData> onAuthEvent)
        {
            Task<FirebaseUser> task = _auth.SignInWithEmailAndPasswordAsync(email, password);
            yield return new WaitUntil(() => task.IsCompleted);

            if (task.IsFaulted || task.IsCanceled)
            {
                TraceLog("Sign In: " + email + " FAILED " + GetErrorMessage(task));
                RaiseAuthEvent(onAuthEvent, FirebaseEventCodes.SIGNIN_EMAIL, false, string.Empty);
            }
            else if (!task.Result.IsEmailVerified)
            {
                // For an unverified account, the verification e-mail is sent, and the session is
                // closed once sending finishes, whether it worked or not.
                Task verifyTask = task.Result.SendEmailVerificationAsync();
                yield return new WaitUntil(() => verifyTask.IsCompleted);
                SignOut();

                bool isSent = !(verifyTask.IsFaulted || verifyTask.IsCanceled);
                TraceLog("Email Verification: " + email + (isSent ? " SENT" : " FAILED " + GetErrorMessage(verifyTask)));
                // Two events in this order: the result of sending the verification, then
                // SIGNIN_EMAIL as a success, because the password itself was accepted.
                RaiseAuthEvent(onAuthEvent, FirebaseEventCodes.SENT_EMAIL_VERIFY, isSent, string.Empty);
                RaiseAuthEvent(onAuthEvent, FirebaseEventCodes.SIGNIN_EMAIL, true, string.Empty);
            }
            else
            {
                // Runs the reload as a nested coroutine, so its RELOADED_PROFILE event is this
                // sign-in's only report.
                yield return CoReloadProfile(onAuthEvent);
            }
        }

        private IEnumerator CoReloadProfile(UnityAction<FirebaseResponseData> onAuthEvent)
        {
            FirebaseUser user = _auth.CurrentUser;
            bool isSuccessful = false;

            if (user != null)
            {
                Task reloadTask = user.ReloadAsync();
                yield return new WaitUntil(() => reloadTask.IsCompleted);

                Task<string> tokenTask = user.TokenAsync(false);
                yield return new WaitUntil(() => tokenTask.IsCompleted);

                // Success needs the reload not to fault and the token task neither to fault nor to
                // cancel. Only then are the stored profile and token replaced.
                isSuccessful = !(reloadTask.IsFaulted || tokenTask.IsFaulted || tokenTask.IsCanceled);
                if (isSuccessful)
                {
                    SetLoggedInUser(user);
                    _loggedInUser.AuthToken = tokenTask.Result;
                }
            }

            // Also raised when there is no current user, as a failure carrying the stored profile
            // unchanged.
            RaiseAuthEvent(onAuthEvent, FirebaseEventCodes.RELOADED_PROFILE, isSuccessful, JsonUtility.ToJson(_loggedInUser));
        }

        #endregion

        //-----------------------------------------------------------------

        #region Helpers

        private void SetLoggedInUser(FirebaseUser user)
        {
            _loggedInUser.UserId = user.UserId;
            _loggedInUser.Email = user.Email;
            _loggedInUser.DisplayName = user.DisplayName;
        }

        private void RaiseAuthEvent(UnityAction<FirebaseResponseData> onAuthEvent, FirebaseEventCodes eventCode, bool isSuccessful, string rawJson)
        {
            if (onAuthEvent != null)
            {
                onAuthEvent(new FirebaseResponseData() { EventCode = eventCode, IsSuccessful = isSuccessful, RawJson = rawJson });
            }
        }

        private string GetErrorMessage(Task task)
        {
            // The innermost exception's message, or "canceled" when the task holds no exception.
            return (task.Exception != null) ? task.Exception.GetBaseException().Message : "canceled";
        }

        #endregion
    }

    /// <summary>
    /// Serializable so that JsonUtility.ToJson writes its fields into RawJson.
    /// </summary>
    [Serializable]
    public class FirebaseUserProfile
    {
        public string UserId = string.Empty;
        public string Email = string.Empty;
        public string DisplayName = string.Empty;
        public string AuthToken = string.Empty;
    }

    public class FirebaseResponseData
    {
        public FirebaseEventCodes EventCode = FirebaseEventCodes.DEFAULT;
        public bool IsSuccessful;
        public string RawJson = string.Empty;
    }

    public enum FirebaseEventCodes
    {
        DEFAULT,
        CREATE_USER,
        SIGNIN_EMAIL,
        SIGNIN_GOOGLE,
        RELOADED_PROFILE,
        SENT_PASS_RESET,
        SENT_EMAIL_VERIFY
    }
}
