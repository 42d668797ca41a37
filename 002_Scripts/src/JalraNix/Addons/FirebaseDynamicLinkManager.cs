using UnityEngine;
using Firebase.DynamicLinks;

namespace JalraNix.Addons
{
    /// <summary>
    /// Handles the Firebase Dynamic Links of the app: keeps the link the app was opened with until it is fetched.
    /// </summary>
    public class FirebaseDynamicLinkManager : MonoSingletonBase<FirebaseDynamicLinkManager>
    {
        //-----------------------------------------------------------------

        #region Private Vars

        private string _dynamicLinkData = string.Empty;

        #endregion

        //-----------------------------------------------------------------

        #region MonoSingletonBase Implementations

        protected override void InitSingleton()
        {
        }

        public override void LinkExternalManagers()
        {
        }

        #endregion

        //-----------------------------------------------------------------

        #region Unity Life-cycle

        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so the static SDK event does not keep
            // calling a destroyed manager.
            DynamicLinks.DynamicLinkReceived += OnDynamicLinkReceived;
        }

        private void OnDestroy()
        {
            DynamicLinks.DynamicLinkReceived -= OnDynamicLinkReceived;
        }

        #endregion

        //-----------------------------------------------------------------

        #region Public Methods

        /// <summary>
        /// Returns the URL of the last link received (its query holds k=OPCODE-REF-DATA) and forgets it.
        /// </summary>
        public string FetchDynamicLinkData()
        {
            // Fetch-and-clear: a second call returns an empty string until another link arrives.
            string linkData = _dynamicLinkData;
            _dynamicLinkData = string.Empty;
            return linkData;
        }

        #endregion

        //-----------------------------------------------------------------

        #region Firebase SDK Integration

        private void OnDynamicLinkReceived(object sender, ReceivedDynamicLinkEventArgs args)
        {
            // Only the latest link is kept; a new one overwrites a link not yet fetched.
            _dynamicLinkData = args.ReceivedDynamicLink.Url.OriginalString;
            TraceLog("Dynamic Link: " + _dynamicLinkData);
        }

        #endregion
    }
}
