/*
 * Shows a profile card for one game opponent. Show merges JSON parameters into a reused params
 * object, then SetFields looks the opponent up by the numeric id in Data and fills the title,
 * content and profile texts, and SetButtons captions and toggles up to three buttons. Presses
 * return through OnPopupAction as JSON to the callback registered in Show. LinkExternalManagers
 * must cache the sprite library and game data manager before Show receives parameters, since
 * SetFields reads both.
 */
using System;
using JalraNix;
using JalraNix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class OpponentProfilePopup : PopupBase
{
    #region Public Enums
    public enum Actions
    {
        INIT,
        /// <summary>
        /// EXIT is pinned to 5, and JsonUtility writes enums as integers, so a listener reading the
        /// event JSON sees 5 for EXIT and 0 for INIT.
        /// </summary>
        EXIT = 5,
    }
    #endregion

    #region Public Structs
    [Serializable]
    public class PopupParams : PopupParamsBase
    {
    }
    #endregion
    
    #region Private Structs
    [Serializable]
    public class PopupEventData : PopupEventBase
    {
        public Actions Action;

        public PopupEventData()
        {
            Action = Actions.INIT;
        }
    }
    #endregion
    
    #region SerializedFields
    [SerializeField] private Image _Icon;
    [SerializeField] private TextMeshProUGUI _Title;
    [SerializeField] private TextMeshProUGUI _Content;
    [SerializeField] private TextMeshProUGUI _ButtonCaption1;
    [SerializeField] private TextMeshProUGUI _ButtonCaption2;
    [SerializeField] private TextMeshProUGUI _ButtonCaption3;
    [SerializeField] private GameObject _ButtonContainer1;
    [SerializeField] private GameObject _ButtonContainer2;
    [SerializeField] private GameObject _ButtonContainer3;
    [SerializeField] private TextMeshProUGUI _ShortName;
    [SerializeField] private TextMeshProUGUI _FullName;
    [SerializeField] private TextMeshProUGUI _AkaName;
    [SerializeField] private TextMeshProUGUI _Location;
    [SerializeField] private TextMeshProUGUI _BackgroundInfo;
    #endregion
    

    #region Private Fields
    private SpriteLibrary _spriteLibrary;
    private GameDataManager _gameDataManager;
    private SerializedEvent _onPopupAction = new SerializedEvent();
    /// <summary>
    /// One reused instance: Show copies Command and Data into it, and each button press only
    /// overwrites Action before serializing it.
    /// </summary>
    private PopupEventData _popupEventData = new PopupEventData();
    /// <summary>
    /// Kept across calls; FromJsonOverwrite replaces only keys present in the JSON, so a key left
    /// out of a later Show keeps its earlier value.
    /// </summary>
    private PopupParams _popupParams = new PopupParams();
    #endregion

    public OpponentProfilePopup() {}
    
    #region Public API
    public override void LinkExternalManagers()
    {
        // Each singleton is looked up once and kept, so repeated calls leave fields that are
        // already set unchanged.
        if (_spriteLibrary == null)
        {
            _spriteLibrary = SpriteLibrary.Instance;
        }
        
        if (_gameDataManager == null)
        {
            _gameDataManager = GameDataManager.Instance;
        }
    }
    
    public override void Hide(string serializedParams)
    {
        if (!string.IsNullOrEmpty(serializedParams))
        {
        }
    }
    
    public override void Show(string popupKey, string serializedParams, UnityEngine.Events.UnityAction<string, string> onPopupAction)
    {
        _popupKey = popupKey;
        // With a null or empty string none of this runs, so the widgets and the Command and Data
        // sent with later events stay as the previous Show left them.
        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);
            SetFields();
            SetButtons();
            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        if (onPopupAction != null)
        {
            // Listeners are cleared before the new callback is added; a null callback skips this
            // block and leaves earlier listeners in place.
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }
        
        if (_SetOnTop)
        {
            // Moving to the last sibling makes Unity UI draw this popup above its siblings.
            transform.SetAsLastSibling();
        }
    }
    #endregion

    #region Protected API
    protected override void SetButtons()
    {
        if (_ButtonCaption1 != null)
        {
            _ButtonCaption1.text = _popupParams.ButtonLabel1;
        }
        if (_ButtonCaption2 != null)
        {
            _ButtonCaption2.text = _popupParams.ButtonLabel2;
        }
        if (_ButtonCaption3 != null)
        {
            _ButtonCaption3.text = _popupParams.ButtonLabel3;
        }
        // A container is shown only for a non-empty label; labels "OK", "" and null show only the
        // first button.
        if (_ButtonContainer1 != null)
        {
            _ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1));
        }
        if (_ButtonContainer2 != null)
        {
            _ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2));
        }
        if (_ButtonContainer3 != null)
        {
            _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
        }
    }
    
    protected override void SetFields()
    {
        // Data goes through Convert.ToInt32, so a null value yields id 0 and a value that cannot
        // be converted throws before any text is set.
        var gameOpponent = _gameDataManager.GameOpponents.GetData(Convert.ToInt32(_popupParams.Data));
        
        if (_Title != null)
        {
            _Title.text = _popupParams.Title;
        }
        
        if (_Content != null)
        {
            _Content.text = _popupParams.Content;
        }
        
        // When the lookup returns null, the icon and profile texts keep what the previous opponent
        // showed; only title and content change.
        if (gameOpponent != null)
        {
            _Icon.sprite = _spriteLibrary.GetSpriteByKey(gameOpponent.AvatarKey);
            _ShortName.text = gameOpponent.ShortName;
            _FullName.text = gameOpponent.FullName;
            _AkaName.text = gameOpponent.AkaName;
            _Location.text = gameOpponent.Location;
            _BackgroundInfo.text = gameOpponent.Description;
        }
    }
    
    public override void OnPopupAction(string popupAction)
    {
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        // The event is sent before AutoHide is called, so the listener receives the press even
        // when auto-hide is on.
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));
        if (_AutoHideOnButtonClick)
        {
            AutoHide();
        }
    }
    #endregion
}
