/*
 * Shows an order card. Show merges JSON parameters into a reused params object and writes the
 * title and content. SetFields then picks a category backdrop, product value, VIP badge, icon and
 * a localized multiplier line, and SetButtons captions and toggles up to three buttons. Presses
 * return through OnPopupAction as JSON carrying the stored Command, Data and chosen action.
 * LinkExternalManagers must run before parameters arrive, because SetFields reads the sprite
 * library and localization manager.
 */
using System;
using JalraNix;
using JalraNix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class OrderPopup : PopupBase
{
    #region Public Enums
    public enum Actions
    {
        INIT,
        COLLECT = 1,
        /// <summary>
        /// Values are explicit, and JsonUtility writes enums as integers, so COLLECT is sent as 1
        /// and EXIT as 2.
        /// </summary>
        EXIT = 2,
    }
    #endregion

    #region Public Structs
    [Serializable]
    public class PopupParams : PopupParamsBase
    {
        public string ProductValue;
        public int Category;
        public int Multiplier;
        public bool IsVIP;

        /// <summary>
        /// These defaults hold until a Show supplies the keys: Category 0 shows no backdrop and
        /// Multiplier 0 leaves the multiplier text empty.
        /// </summary>
        public PopupParams()
        {
            ProductValue = string.Empty;
            Category = 0;
            Multiplier = 0;
            IsVIP = false;
        }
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
    [SerializeField] private TextMeshProUGUI _ProductValue;
    [SerializeField] private TextMeshProUGUI _Multiplier;
    [SerializeField] private TextMeshProUGUI _ButtonCaption1;
    [SerializeField] private TextMeshProUGUI _ButtonCaption2;
    [SerializeField] private TextMeshProUGUI _ButtonCaption3;
    [SerializeField] private GameObject _ButtonContainer1;
    [SerializeField] private GameObject _ButtonContainer2;
    [SerializeField] private GameObject _ButtonContainer3;
    [SerializeField] private GameObject _Backdrop1;
    [SerializeField] private GameObject _Backdrop2;
    [SerializeField] private GameObject _Backdrop4;
    [SerializeField] private GameObject _Backdrop5;
    [SerializeField] private GameObject _VIP;
    #endregion
    

    #region Private Fields
    private SpriteLibrary _spriteLibrary;
    private LocalizationManager _localizationManager;
    private SerializedEvent _onPopupAction = new SerializedEvent();
    private PopupEventData _popupEventData = new PopupEventData();
    /// <summary>
    /// Reused across Show calls; FromJsonOverwrite replaces only keys present in the JSON, so an
    /// omitted key such as IsVIP keeps its last value.
    /// </summary>
    private PopupParams _popupParams = new PopupParams();
    #endregion

    public OrderPopup() {}
    
    #region Public API
    public override void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
        {
            _spriteLibrary = SpriteLibrary.Instance;
        }
        
        if (_localizationManager == null)
        {
            _localizationManager = LocalizationManager.Instance;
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
        // A null or empty string skips every widget update, leaving the previous order on screen
        // and the previous Command and Data in later events.
        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);
            // Title and content are written here rather than in SetFields, and unconditionally, so
            // both widgets must be assigned in the inspector.
            _Title.text = _popupParams.Title;
            _Content.text = _popupParams.Content;
            SetFields();
            SetButtons();
            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        if (onPopupAction != null)
        {
            // Listeners are cleared before the new callback is added; a null callback leaves
            // earlier listeners registered.
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }
        
        if (_SetOnTop)
        {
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
        // Each container's visibility follows its label: an empty or null label hides that button.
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
        SetBackdrop(_popupParams.Category);
        _ProductValue.text = _popupParams.ProductValue;
        // The badge needs IsVIP and a category of 2 or less: IsVIP with Category 1 shows it, with
        // Category 4 hides it, and Category 0 also passes.
        _VIP.SetActive(_popupParams.IsVIP && _popupParams.Category <= 2);
        if (_Icon != null)
        {
            // An empty IconKey keeps the sprite already on the image.
            if (!string.IsNullOrEmpty(_popupParams.IconKey))
            {
                _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
            }    
        }

        var localized = string.Empty;
        // With Multiplier 3, the placeholders of the localized LBL_MULTIPLIER pattern are filled
        // with "3" and the result passes through TextStyles.Format. A value of 0 or less writes an
        // empty string, clearing any earlier text.
        if (_popupParams.Multiplier > 0)
        {
            localized = string.Format(_localizationManager.GetLocalizedString("LBL_MULTIPLIER"), _popupParams.Multiplier.ToString());
            localized = TextStyles.Format(localized);    
        }
        _Multiplier.text = localized;
    }

    private void SetBackdrop(int category)
    {
        // All four backdrops are hidden first so at most one stays on; category 0, 3 or any value
        // outside 1, 2, 4 and 5 leaves every backdrop hidden.
        _Backdrop1.SetActive(false);
        _Backdrop2.SetActive(false);
        _Backdrop4.SetActive(false);
        _Backdrop5.SetActive(false);
            
        switch (category)
        {
            case 1:
                _Backdrop1.SetActive(true);
                break;
            case 2:
                _Backdrop2.SetActive(true);
                break;
            case 4:
                _Backdrop4.SetActive(true);
                break;
            case 5:
                _Backdrop5.SetActive(true);
                break;
        }
    }
    
    public override void OnPopupAction(string popupAction)
    {
        // Action is set from the pressed string. The whole event object, with Command and Data
        // copied at Show, is then serialized and sent before AutoHide is considered.
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));
        if (_AutoHideOnButtonClick)
        {
            AutoHide();
        }
    }
    #endregion
}
