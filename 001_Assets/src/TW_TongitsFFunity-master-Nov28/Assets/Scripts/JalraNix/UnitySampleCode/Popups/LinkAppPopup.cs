/*
 * Drives a popup that lists external apps and lets the user link an account to one or go to its
 * registration page. Show applies the JSON params, and SetFields then calls ShowAppLinks.
 * ShowAppLinks clears the entry pool, fetches app links asynchronously and spawns one entry per
 * app, with the preloader visible while the request runs. Each entry reports back through
 * OnAppLinkAction. LINK stores the app id in _popupEventData.Data and opens the confirmation
 * panel, where OnLinkClick either submits the typed external id or falls back to registration.
 * REGISTER sends a REGISTER event with the target URL as Data.
 */
using JalraNix;
using JalraNix.Addons.TongitsWarsApi;
using JalraNix.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class LinkAppPopup : PopupBase {
    /// <summary>
    /// Serialized as integers in the event JSON: INIT 0, LINK 1, REGISTER 2, EXIT 99.
    /// </summary>
    public enum Actions { INIT, LINK, REGISTER, EXIT = 99 }

    [Serializable]
    public class PopupParams : PopupParamsBase { }

    [Serializable]
    public class PopupEventData : PopupEventBase {
        public Actions Action;
        public PopupEventData() { Action = Actions.INIT; }
    }

    [SerializeField] private Image _Icon;
    /// <summary>
    /// Shows the selected app's icon in the confirmation panel, loaded from the app's URL.
    /// </summary>
    [SerializeField] private ImageLoader _AppLinkIcon;
    [SerializeField] private InputField _ExternalId;
    [SerializeField] private TMPro.TextMeshProUGUI _Prompt;
    
    [SerializeField] private TMPro.TextMeshProUGUI _Title;
    [SerializeField] private TMPro.TextMeshProUGUI _Content;

    [SerializeField] private TMPro.TextMeshProUGUI _ButtonCaption1;
    [SerializeField] private TMPro.TextMeshProUGUI _ButtonCaption2;
    [SerializeField] private TMPro.TextMeshProUGUI _ButtonCaption3;

    [SerializeField] private GameObject _ButtonContainer1;
    [SerializeField] private GameObject _ButtonContainer2;
    [SerializeField] private GameObject _ButtonContainer3;
    /// <summary>
    /// The panel that LinkApp opens. ShowAppLinks hides it again whenever the list reloads.
    /// </summary>
    [SerializeField] private GameObject _Confirmation;
    [SerializeField] private GameObject _Input;
    [SerializeField] private GameObject _Warning;
    [SerializeField] private GameObject _Preloader;

    /// <summary>
    /// Pool key whose spawned objects must carry an AppLinkEntry component.
    /// </summary>
    [SerializeField] private string _PoolKey;

    private SpriteLibrary _spriteLibrary;
    private ObjectPoolManager _objectPoolManager;
    private UserDataManager _userDataManager;
    private TongitsWarsApiManager _tongitsWarsApi;
    private SerializedEvent _onPopupAction = new SerializedEvent();

    private PopupEventData _popupEventData = new PopupEventData();
    private PopupParams _popupParams = new PopupParams();
    /// <summary>
    /// Every entry is spawned at this position; sibling order, not position, lays out the list.
    /// </summary>
    private Vector3 _spawnPos = Vector3.zero;

    /// <summary>
    /// ShowAppLinks and OnLinkClick use the user-data, pool and API managers, so this must run
    /// before Show.
    /// </summary>
    public override void LinkExternalManagers() {
        if (_spriteLibrary == null) { _spriteLibrary = SpriteLibrary.Instance; }
        if (_objectPoolManager == null) { _objectPoolManager = ObjectPoolManager.Instance; }
        if (_userDataManager == null) { _userDataManager = UserDataManager.Instance; }
        if (_tongitsWarsApi == null) { _tongitsWarsApi = TongitsWarsApiManager.Instance; }
    }

    public override void Hide(string serializedParams) {
        if (!string.IsNullOrEmpty(serializedParams)) {
        }
    }

    public override void Show(string popupKey, string serializedParams, UnityEngine.Events.UnityAction<string, string> onPopupAction) {
        _popupKey = popupKey;

        if (!string.IsNullOrEmpty(serializedParams)) {
            // Params missing from this JSON keep earlier values; for this popup, parameters also
            // trigger the app-link fetch through SetFields.
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            SetFields();
            SetButtons();

            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        if (onPopupAction != null) {
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        if (_SetOnTop) { transform.SetAsLastSibling(); }
    }

    protected override void SetButtons() {
        if (_ButtonCaption1 != null) { _ButtonCaption1.text = _popupParams.ButtonLabel1; }
        if (_ButtonCaption2 != null) { _ButtonCaption2.text = _popupParams.ButtonLabel2; }
        if (_ButtonCaption3 != null) { _ButtonCaption3.text = _popupParams.ButtonLabel3; }

        if (_ButtonContainer1 != null) { _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1)); }
        if (_ButtonContainer2 != null) { _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2)); }
        if (_ButtonContainer3 != null) { _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3)); }
    }

    protected override void SetFields() {
        if (_Title != null) { _Title.text = _popupParams.Title; }
        if (_Content != null) { _Content.text = _popupParams.Content; }
        if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey)) { _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey); }

        // Every Show with parameters refetches the list from the API.
        ShowAppLinks();
    }

    private void ShowAppLinks() {
        string userId = _userDataManager.GetUserProfile().AcctId;

        // The confirmation panel closes and the preloader shows before the request, so a reload
        // after a successful link returns to the list view.
        _Confirmation.SetActive(false);
        _Preloader.SetActive(true);
        // Removes the previous entries so that repeated loads do not duplicate rows.
        _objectPoolManager.ClearObjectPool(_PoolKey);
        _tongitsWarsApi.GetAppLinks(() => {

            // The parameterless overload supplies the list that the request just loaded.
            foreach (TongitsWarsApiManager.AppLinksData data in _tongitsWarsApi.GetAppLinks()) {
                GameObject entry = _objectPoolManager.Spawn(_PoolKey, _spawnPos, string.Empty, false);
                
                if (entry != null) {
                    AppLinkEntry appLinkEntry = entry.GetComponent<AppLinkEntry>();
                    // An empty AppId on the returned user link is treated as not linked.
                    TongitsWarsApiManager.UserAppLinksData userLink = _tongitsWarsApi.GetUserAppLink(data.AppId);
                    bool linked = !string.IsNullOrEmpty(userLink.AppId);

                    // Status is chosen in two steps. A linked entry with status "1" shows
                    // "LINKED", a linked entry with any other status shows "VERIFYING", and an
                    // unlinked entry shows an empty string. Account is filled only when linked.
                    appLinkEntry.ShowEntry(JsonUtility.ToJson(new AppLinkEntry.AppLinkEntryParams() {
                        Data = data.AppId,
                        IconUrl = data.IconUrl,
                        LinkDescription = data.Description,
                        RegisterDescription = "No " + data.AppName + " account yet?",
                        Account = (linked) ? userLink.ExternalId : string.Empty,
                        Status = (linked) ? (userLink.Status == "1") ? "LINKED" : "VERIFYING" : string.Empty,
                        IsLinked = linked
                    }), OnAppLinkAction);

                    // Moving each entry to the end keeps rows in the order the API returned them.
                    entry.transform.SetAsLastSibling();
                }
            }

            _Preloader.SetActive(false);
        }, (string status) => {
            // On failure the preloader is hidden and the list stays empty after the earlier clear.
            _Preloader.SetActive(false);
            TraceLog("GET APP LINKS ERROR : " + status);
        });
    }

    private void OnAppLinkAction(AppLinkEntry.ResponseEventData responseEventData) {
        // The entry sends back the app id it received as Data, and that id finds the app's full
        // record here.
        TongitsWarsApiManager.AppLinksData data = _tongitsWarsApi.GetAppLink(responseEventData.Data);

        // An empty AppId means the lookup found nothing, so the action is ignored.
        if (!string.IsNullOrEmpty(data.AppId)) {
            switch (responseEventData.Action) {
                case AppLinkEntry.Actions.LINK:
                    // OnLinkClick reads this stored app id later, so it must hold the id while the
                    // confirmation panel is open.
                    _popupEventData.Data = data.AppId;
                    // A category of "1" shows the external-id input and warning; any other
                    // category hides them.
                    LinkApp(data.Category == "1", data.IconUrl, data.IntegrationInfo);
                    break;
                case AppLinkEntry.Actions.REGISTER: RegisterApp(data.TargetUrl); break;
            }
        }
    }

    private void LinkApp(bool showInput, string iconUrl, string prompt) {
        _Confirmation.SetActive(true);
        _Input.SetActive(showInput);
        _Warning.SetActive(showInput);
        _ExternalId.text = string.Empty;
        _Prompt.text = prompt;
        
        if (!string.IsNullOrEmpty(iconUrl)) {
            _AppLinkIcon.LoadFromURL(iconUrl, string.Empty);
        }
    }

    private void RegisterApp(string targetUrl) {
        // This overwrites the stored app id with the URL, and the REGISTER event carries that URL
        // to the callback.
        _popupEventData.Data = targetUrl;
        OnPopupAction(Actions.REGISTER.ToString());
    }

    /// <summary>
    /// Works only after a LINK action has stored the app id in _popupEventData.Data.
    /// </summary>
    public void OnLinkClick() {
        TongitsWarsApiManager.AppLinksData data = _tongitsWarsApi.GetAppLink(_popupEventData.Data);

        if (data.Category == "1") {
            // A blank external id does nothing, leaving the panel open.
            if (!string.IsNullOrEmpty(_ExternalId.text)) {
                _Preloader.SetActive(true);
                string userId = _userDataManager.GetUserProfile().AcctId;
                _tongitsWarsApi.SetAppLink(data.AppId, _ExternalId.text, () => {
                    // Success reloads the list, which also hides the confirmation panel and shows
                    // the new link state.
                    ShowAppLinks();
                }, (string status) => {
                    _Preloader.SetActive(false);
                    TraceLog("SET APP LINKS ERROR : " + status);
                });
            }
        }
        else {
            // For categories other than "1" there is no id to submit, so confirming sends the user
            // to registration instead.
            RegisterApp(data.TargetUrl);
        }
    }

    /// <summary>
    /// Called directly by RegisterApp as well as by popup buttons, so Data may hold a target URL or
    /// the original Data from Show.
    /// </summary>
    public override void OnPopupAction(string popupAction) {
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));
        if (_AutoHideOnButtonClick) { AutoHide(); }
    }
}
