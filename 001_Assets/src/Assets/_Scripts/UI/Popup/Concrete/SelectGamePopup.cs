/*
 * Shows a start-game popup with one of two panels, chosen by whether the user has a saved
 * BASIC-mode game. Show decodes JSON parameters into a reused PopupParams, fills fields and
 * buttons and copies Command and Data into the outgoing event. OnPopupAction then serializes the
 * pressed action for the listener from the latest Show. For a saved game, SetFields shows the
 * opponents, bet chip, rounds played, summary and an optional hitter icon. LinkExternalManagers
 * must run before Show, because SetFields uses all three cached managers.
 */
using JalraNix;
using JalraNix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class SelectGamePopup : PopupBase
{
    // Unity inspector fields
    [SerializeField] private Image _Icon;
    [SerializeField] private Image _P2Icon;
    [SerializeField] private Image _P3Icon;
    [SerializeField] private Image _BetIcon;
    [SerializeField] private Image _HitterIcon;
    [SerializeField] private TextMeshProUGUI _Title;
    [SerializeField] private TextMeshProUGUI _Content;
    [SerializeField] private TextMeshProUGUI _ButtonCaption1;
    [SerializeField] private TextMeshProUGUI _ButtonCaption2;
    [SerializeField] private TextMeshProUGUI _ButtonCaption3;
    [SerializeField] private GameObject _ButtonContainer1;
    [SerializeField] private GameObject _ButtonContainer2;
    [SerializeField] private GameObject _ButtonContainer3;
    [SerializeField] private GameObject _Description;
    [SerializeField] private GameObject _Details;
    [SerializeField] private TextMeshProUGUI _P2Name;
    [SerializeField] private TextMeshProUGUI _P3Name;
    [SerializeField] private TextMeshProUGUI _Summary;
    [SerializeField] private TextMeshProUGUI _BetChipValue;
    [SerializeField] private TextMeshProUGUI _RoundsPlayed;

    // External managers
    private SpriteLibrary _spriteLibrary;
    private UserDataManager _userDataManager;
    private GameDataManager _gameDataManager;

    // Other variables
    private SavedGame       _savedGame;
    private SerializedEvent _onPopupAction      = new SerializedEvent();
    private PopupEventData  _popupEventData     = new PopupEventData();
    private PopupParams     _popupParams        = new PopupParams();

    // Constructor
    public SelectGamePopup()
    {

    }

    // Life-cycle methods
    public override void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
        {
            _spriteLibrary = SpriteLibrary.Instance;
        }

        if (_userDataManager == null)
        {
            _userDataManager = UserDataManager.Instance;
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

    public override void Show(string popupKey, string serializedParams, UnityAction<string, string> onPopupAction)
    {
        _popupKey = popupKey;

        // Decode popup parameters
        if (!string.IsNullOrEmpty(serializedParams))
        {
            // Only fields present in the JSON are written, and omitted ones keep their values from
            // the previous show.
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            SetFields();
            SetButtons();

            // Handle suggested auto actions, if any
            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        // Callback on popup action
        if (onPopupAction != null)
        {
            // Clearing first leaves one listener, the latest caller's; a null callback keeps the
            // previous one.
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        // Set popup on top, if required
        if (_SetOnTop)
        {
            transform.SetAsLastSibling();
        }
    }

    #region Custom helper methods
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
            // A button container is shown only when its label is non-empty.
            _ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
        }
    }

    protected override void SetFields()
    {
        if (_Title != null)
        {
            _Title.text = _popupParams.Title;
        }

        if (_Content != null)
        {
            _Content.text = _popupParams.Content;
        }

        // Handle hustler icon
        if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey))
        {
            _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
        }

        // Only the BASIC mode save is consulted; with none, the description panel replaces the
        // details.
        _savedGame = _userDataManager.GetSavedGame(GameSettings.GameModes.BASIC);
        if (_savedGame == null)
        {
            _Description.SetActive(true);
            _Details.SetActive(false);
        }
        else
        {
            // The bet item is found by the saved BetUnitsId and supplies both the chip name and
            // its thumbnail.
            GameItem betItem = _gameDataManager.GameItems.GetData(_savedGame.BetUnitsId);
            // HitterId 0 yields an empty key, which hides the hitter icon below, while HitterId 3
            // yields "P3".
            string hitterIconKey = _savedGame.HitterId == 0 ? string.Empty : "P" + _savedGame.HitterId.ToString();
            _Description.SetActive(false);
            _Details.SetActive(true);

            // The sprites found under the saved account ids are handed to the library with the
            // keys "P2" and "P3", the same form of key that hitterIconKey takes.
            _spriteLibrary.SetSprite("P2", _spriteLibrary.GetSpriteByKey(_savedGame.P2AcctId));
            _spriteLibrary.SetSprite("P3", _spriteLibrary.GetSpriteByKey(_savedGame.P3AcctId));
            _P2Name.text = _gameDataManager.GetOpponentName(2, _savedGame.P2AcctId);
            _P3Name.text = _gameDataManager.GetOpponentName(3, _savedGame.P3AcctId);
            _Summary.text = _savedGame.FormatSummary();
            _BetChipValue.text = betItem.ItemName;
            // N0 shows the count with digit grouping and no decimals under the current culture.
            _RoundsPlayed.text = _savedGame.RoundsPlayed.ToString("N0");

            _P2Icon.sprite = _spriteLibrary.GetSpriteByKey(_savedGame.P2AcctId);
            _P3Icon.sprite = _spriteLibrary.GetSpriteByKey(_savedGame.P3AcctId);
            _BetIcon.sprite = _spriteLibrary.GetSpriteByKey(betItem.Thumbnail);
            // The hitter icon is switched on and given a sprite only when a hitter id is set, and
            // is switched off otherwise.
            if (!string.IsNullOrEmpty(hitterIconKey))
            {
                _HitterIcon.gameObject.SetActive(true);
                _HitterIcon.sprite = _spriteLibrary.GetSpriteByKey(hitterIconKey);
            }
            else
            {
                _HitterIcon.gameObject.SetActive(false);
            }
        }
    }

    public override void OnPopupAction(string popupAction)
    {
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

        if (_AutoHideOnButtonClick)
        {
            AutoHide();
        }
    }
    #endregion

    #region Serialized classes
    [System.Serializable]
    public class PopupParams : PopupParamsBase
    {
        /// <summary>
        /// Adds nothing to the base parameters, so only base fields such as title, content, icon
        /// key and button labels are read.
        /// </summary>
        public PopupParams()
        {
        }
    }

    [System.Serializable]
    public class PopupEventData : PopupEventBase
    {
        public Actions Action;
        public PopupEventData()
        {
            // A new event stays INIT until OnPopupAction stores the pressed action.
            Action = Actions.INIT;
        }
    }
    #endregion

    #region Standardized enumurations
    // WARNING: Do not modify
    public enum Actions
    {
        /// <summary>
        /// JsonUtility sends enums as integers, so INIT is 0, OFFLINE 1, CREATE 2, CONTINUE 3, SAGA
        /// 4 and EXIT 99.
        /// </summary>
        INIT,
        // Specific actions
        OFFLINE,
        CREATE,
        CONTINUE,
        SAGA,
        EXIT = 99,
    };
    #endregion
}
