/*
 * Displays one app-link row. ShowEntry fills a reused params object from JSON, writes its texts
 * and icon into whichever UI references are assigned, and shows either the account/status group or
 * the controls group depending on the linked flag. It also makes the caller's callback the only
 * listener of a private event. OnAppLinkAction is wired to the row's buttons: it turns an action
 * string into Actions and fires that event with a reused response object. Because that response's
 * Data is copied during ShowEntry, ShowEntry must run before any action carries meaningful data.
 */
using JalraNix;
using JalraNix.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AppLinkEntry : MonoActorBase
{
    #region Enumerators
    /// <summary>
    /// Values that OnAppLinkAction parses from its string argument. DEFAULT is the response's
    /// starting value.
    /// </summary>
    public enum Actions
    {
        DEFAULT,
        LINK,
        REGISTER,
        CANCEL
    }
    #endregion

    #region Inspector Variables
    [SerializeField] private ImageLoader _AppLinkIcon = null;
    [SerializeField] private TextMeshProUGUI _AppLinkDescription = null;
    [SerializeField] private TextMeshProUGUI _AppLinkRegisterDescription = null;
    [SerializeField] private TextMeshProUGUI _AppLinkAccount = null;
    [SerializeField] private TextMeshProUGUI _AppLinkStatus = null;
    [SerializeField] private GameObject _Account = null;
    [SerializeField] private GameObject _Status = null;
    [SerializeField] private GameObject _Controls = null;
    #endregion

    #region Local Variables    
    /// <summary>
    /// Reused across calls. FromJsonOverwrite only replaces fields present in the JSON, so a field
    /// missing from a later call keeps its earlier value.
    /// </summary>
    private AppLinkEntryParams _appLinkEntryParams = new AppLinkEntryParams();
    private AppLinkEvent _onAppLinkAction = new AppLinkEvent();
    /// <summary>
    /// One response instance is reused for every invocation, so a listener that keeps it will see
    /// Action change on the next click.
    /// </summary>
    private ResponseEventData _responseData = new ResponseEventData();
    #endregion

    #region External Manager Data
    private SpriteLibrary _spriteLibrary = null;
    private UserDataManager _userDataManager = null;    
    private GameDataManager _gameDataManager = null;
    #endregion    

    #region Internal Data Class
    [Serializable]
    public class AppLinkEntryParams
    {
        public string Data;
        public string IconUrl;
        public string LinkDescription;
        public string RegisterDescription;
        public string Account;
        public string Status;
        public bool IsLinked;

        public AppLinkEntryParams()
        {
            Data = string.Empty;
            IconUrl = string.Empty;
            LinkDescription = string.Empty;
            RegisterDescription = string.Empty;
            Account = string.Empty;
            Status = string.Empty;
            IsLinked = false;
        }
    }

    private class AppLinkEvent : UnityEvent<ResponseEventData> { }

    [Serializable]
    public class ResponseEventData : ActorEventBase
    {        
        public Actions Action = Actions.DEFAULT;
    }
    #endregion

    #region Setup External Managers
    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
            _spriteLibrary = SpriteLibrary.Instance;

        if (_userDataManager == null)
            _userDataManager = UserDataManager.Instance;

        if (_gameDataManager == null)
            _gameDataManager = GameDataManager.Instance;
    }

    #endregion

    #region Business Logic
    public void ShowEntry(string serializedParams, UnityAction<ResponseEventData> onAppLinkAction)
    {
        LinkExternalManagers();

        // An empty string skips all display updates and leaves Data as it was; only the callback
        // can still change.
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _appLinkEntryParams);

            // The icon is loaded only when both the loader and a URL are present; otherwise the
            // previous image stays.
            if (_AppLinkIcon != null && !string.IsNullOrEmpty(_appLinkEntryParams.IconUrl))
            {
                _AppLinkIcon.LoadFromURL(_appLinkEntryParams.IconUrl, string.Empty, true, null);
            }

            if (_AppLinkDescription != null)
                _AppLinkDescription.text = _appLinkEntryParams.LinkDescription;

            if (_AppLinkRegisterDescription != null)
                _AppLinkRegisterDescription.text = _appLinkEntryParams.RegisterDescription;

            if (_AppLinkAccount != null)
                _AppLinkAccount.text = _appLinkEntryParams.Account;

            if (_AppLinkStatus != null)
                _AppLinkStatus.text = _appLinkEntryParams.Status;

            // Linked rows show account and status and hide the controls; unlinked rows do the
            // reverse. For example, IsLinked false leaves only _Controls active.
            if (_Account != null)
                _Account.SetActive(_appLinkEntryParams.IsLinked);

            if (_Status != null)
                _Status.SetActive(_appLinkEntryParams.IsLinked);

            if (_Controls != null)
                _Controls.SetActive(!_appLinkEntryParams.IsLinked);

            _responseData.Data = _appLinkEntryParams.Data;
        }
        // A null callback keeps the previous listener. Otherwise the new callback replaces every
        // earlier one, so repeated ShowEntry calls never stack listeners.
        if (onAppLinkAction != null)
        {
            _onAppLinkAction.RemoveAllListeners();
            _onAppLinkAction.AddListener(onAppLinkAction);
        }
    }
    #endregion

    #region Response to Events
    public void OnAppLinkAction (string action)
    {
        // The parsed value overwrites Action on the shared response, whose Data is still the value
        // set by the last ShowEntry.
        _responseData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
        _onAppLinkAction?.Invoke(_responseData);
    }
    #endregion
}
