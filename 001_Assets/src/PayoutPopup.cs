/*
 * Shows a payout table for exactly three players. Show merges JSON parameters into a reused params
 * object. SetFields writes the title, content, icon, seven category row captions and two pot
 * values, then hands each player's values and scores to one PlayerPayoutEntry; SetButtons captions
 * and toggles up to three buttons. Each SetFields run also stores 1 under the PayoutTapped key.
 * Presses return through OnPopupAction as JSON with the Command and Data stored at Show plus the
 * chosen action. LinkExternalManagers must cache the sprite library first, since SetFields uses it
 * when an icon key is given.
 */
using System;
using JalraNix;
using JalraNix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PayoutPopup : PopupBase
{
    #region Public Enums
    public enum Actions
    {
        INIT,
        QUIT,
        PLAY,
        /// <summary>
        /// No explicit values, so JsonUtility writes INIT as 0, QUIT 1, PLAY 2 and BACK 3;
        /// inserting a member earlier shifts the numbers a listener receives.
        /// </summary>
        BACK,
    }
    #endregion
    
    #region Public Structs
    /// <summary>
    /// One player's row: each category has a Value and a Score string shown as given, plus the
    /// name, icon key, winner title and winner flag.
    /// </summary>
    [Serializable]
    public class PlayerPayoutDetails
    {
        public string          IconKey;
        public string          Name;
        public string     NormalValue;
        public string    TongitsValue;
        public string      BonusValue;
        public string    SecretsValue;
        public string     BurnedValue;
        public string      FightValue;
        public string      DeltaValue;
        public string     NormalScore;
        public string    TongitsScore;
        public string      BonusScore;
        public string    SecretsScore;
        public string     BurnedScore;
        public string      FightScore;
        public string      DeltaScore;
        public string  WinnerTittle;
        public bool    IsWinner;

        /// <summary>
        /// Strings start empty, so any key missing from the first JSON stays an empty string rather
        /// than null.
        /// </summary>
        public PlayerPayoutDetails()
        {
            IconKey = string.Empty;
            Name = string.Empty;
            NormalValue = string.Empty;
            TongitsValue = string.Empty;
            BonusValue = string.Empty;
            SecretsValue = string.Empty;
            BurnedValue = string.Empty;
            FightValue = string.Empty;
            DeltaValue = string.Empty;
            NormalScore = string.Empty;
            TongitsScore = string.Empty;
            BonusScore = string.Empty;
            SecretsScore = string.Empty;
            BurnedScore = string.Empty;
            FightScore = string.Empty;
            DeltaScore = string.Empty;
            WinnerTittle = string.Empty;
            IsWinner = false;
        }
    }
    
    [Serializable]
    public class PopupParams : PopupParamsBase
    {
        /// <summary>
        /// Row captions for the seven categories; SetFields copies each to its own label widget
        /// without formatting.
        /// </summary>
        public string NormalText;
        public string TongitsText;
        public string BonusText;
        public string SecretsText;
        public string BurnedText;
        public string FightText;
        public string DeltaText;

        /// <summary>
        /// Pot amounts arrive already as strings and are shown as given.
        /// </summary>
        public string HitterPot;
        public string KillerPot;

        /// <summary>
        /// Fixed slots for three players; each feeds the serialized entry with the same number, so
        /// P1 goes to _P1PayoutEntry, and so on.
        /// </summary>
        public PlayerPayoutDetails P1PayoutDetails;
        public PlayerPayoutDetails P2PayoutDetails;
        public PlayerPayoutDetails P3PayoutDetails;
        
        public PopupParams()
        {
            NormalText = string.Empty;
            TongitsText = string.Empty;
            BonusText = string.Empty;
            SecretsText = string.Empty;
            BurnedText = string.Empty;
            FightText = string.Empty;
            DeltaText = string.Empty;
            HitterPot = string.Empty;
            KillerPot = string.Empty;
            // The details objects are created up front so SetFields can read their fields even
            // when the JSON carries no player data.
            P1PayoutDetails = new PlayerPayoutDetails();
            P2PayoutDetails = new PlayerPayoutDetails();
            P3PayoutDetails = new PlayerPayoutDetails();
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
    [SerializeField] private TextMeshProUGUI _ButtonCaption1;
    [SerializeField] private TextMeshProUGUI _ButtonCaption2;
    [SerializeField] private TextMeshProUGUI _ButtonCaption3;
    [SerializeField] private GameObject _ButtonContainer1;
    [SerializeField] private GameObject _ButtonContainer2;
    [SerializeField] private GameObject _ButtonContainer3;

    /// <summary>
    /// Unlike title, content and icon, these are written unconditionally in SetFields, so each must
    /// be assigned in the inspector.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _NormalLabel;
    [SerializeField] private TextMeshProUGUI _TongitsLabel;
    [SerializeField] private TextMeshProUGUI _SecretsLabel;
    [SerializeField] private TextMeshProUGUI _BonusLabel;
    [SerializeField] private TextMeshProUGUI _BurnedLabel;
    [SerializeField] private TextMeshProUGUI _FightLabel;
    [SerializeField] private TextMeshProUGUI _DeltaLabel;
    
    /// <summary>
    /// Each entry receives one player's details through its Show method, called from SetFields.
    /// </summary>
    [SerializeField] private PlayerPayoutEntry _P1PayoutEntry;
    [SerializeField] private PlayerPayoutEntry _P2PayoutEntry;
    [SerializeField] private PlayerPayoutEntry _P3PayoutEntry;

    [SerializeField] private TextMeshProUGUI _HitterPotValue;
    [SerializeField] private TextMeshProUGUI _KillerPotValue;
    #endregion
    

    #region Private Fields
    private SpriteLibrary _spriteLibrary;
    private SerializedEvent _onPopupAction = new SerializedEvent();
    private PopupEventData _popupEventData = new PopupEventData();
    /// <summary>
    /// Reused across Show calls; FromJsonOverwrite replaces only keys present in the JSON, so a
    /// caption or pot omitted later keeps its previous value.
    /// </summary>
    private PopupParams _popupParams = new PopupParams();
    #endregion

    public PayoutPopup() {}
    
    #region Public API
    public override void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
        {
            _spriteLibrary = SpriteLibrary.Instance;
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
        // A null or empty string skips all widget updates and the PayoutTapped write, and leaves
        // the previous Command and Data for later events.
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
            // Listeners are cleared before the new callback is added; a null callback leaves
            // earlier listeners registered.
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
        // Each container is shown only when its label is non-empty; labels "Play", "" and "Quit"
        // hide just the middle button.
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
        if (_Title != null)
        {
            _Title.text = _popupParams.Title;
        }
        
        if (_Content != null)
        {
            _Content.text = _popupParams.Content;
        }
        
        // The icon changes only when the widget exists and IconKey is non-empty; otherwise the
        // previous sprite stays.
        if (_Icon != null)
        {
            if (!string.IsNullOrEmpty(_popupParams.IconKey))
            {
                _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
            }    
        }

        // Each label takes its matching caption field directly; no localization or formatting
        // happens here.
        _NormalLabel.text = _popupParams.NormalText;
        _TongitsLabel.text = _popupParams.TongitsText;
        _BonusLabel.text = _popupParams.BonusText;
        _SecretsLabel.text = _popupParams.SecretsText;
        _BurnedLabel.text = _popupParams.BurnedText; 
        _FightLabel.text = _popupParams.FightText;
        _DeltaLabel.text = _popupParams.DeltaText;

        _HitterPotValue.text = _popupParams.HitterPot;
        _KillerPotValue.text = _popupParams.KillerPot;

        // Arguments go in a fixed order: icon key, name, winner title and winner flag. Then come
        // value and score pairs for Normal, Tongits, Secrets, Bonus, Burned, Fight and Delta.
        // Secrets comes before Bonus here, unlike the field order in PlayerPayoutDetails, so the
        // argument list, not the field list, sets the order.
        _P1PayoutEntry.Show(
            _popupParams.P1PayoutDetails.IconKey,
            _popupParams.P1PayoutDetails.Name,
            _popupParams.P1PayoutDetails.WinnerTittle,
            _popupParams.P1PayoutDetails.IsWinner,
            _popupParams.P1PayoutDetails.NormalValue,
            _popupParams.P1PayoutDetails.NormalScore,
            _popupParams.P1PayoutDetails.TongitsValue,
            _popupParams.P1PayoutDetails.TongitsScore,
            _popupParams.P1PayoutDetails.SecretsValue,
            _popupParams.P1PayoutDetails.SecretsScore,
            _popupParams.P1PayoutDetails.BonusValue,
            _popupParams.P1PayoutDetails.BonusScore,
            _popupParams.P1PayoutDetails.BurnedValue,
            _popupParams.P1PayoutDetails.BurnedScore,
            _popupParams.P1PayoutDetails.FightValue,
            _popupParams.P1PayoutDetails.FightScore,
            _popupParams.P1PayoutDetails.DeltaValue,
            _popupParams.P1PayoutDetails.DeltaScore
            );
        
        // Same argument order as for player one, reading P2PayoutDetails.
        _P2PayoutEntry.Show(
            _popupParams.P2PayoutDetails.IconKey,
            _popupParams.P2PayoutDetails.Name,
            _popupParams.P2PayoutDetails.WinnerTittle,
            _popupParams.P2PayoutDetails.IsWinner,
            _popupParams.P2PayoutDetails.NormalValue,
            _popupParams.P2PayoutDetails.NormalScore,
            _popupParams.P2PayoutDetails.TongitsValue,
            _popupParams.P2PayoutDetails.TongitsScore,
            _popupParams.P2PayoutDetails.SecretsValue,
            _popupParams.P2PayoutDetails.SecretsScore,
            _popupParams.P2PayoutDetails.BonusValue,
            _popupParams.P2PayoutDetails.BonusScore,
            _popupParams.P2PayoutDetails.BurnedValue,
            _popupParams.P2PayoutDetails.BurnedScore,
            _popupParams.P2PayoutDetails.FightValue,
            _popupParams.P2PayoutDetails.FightScore,
            _popupParams.P2PayoutDetails.DeltaValue,
            _popupParams.P2PayoutDetails.DeltaScore
        );
        
        // Same order again, for the third player.
        _P3PayoutEntry.Show(
            _popupParams.P3PayoutDetails.IconKey,
            _popupParams.P3PayoutDetails.Name,
            _popupParams.P3PayoutDetails.WinnerTittle,
            _popupParams.P3PayoutDetails.IsWinner,
            _popupParams.P3PayoutDetails.NormalValue,
            _popupParams.P3PayoutDetails.NormalScore,
            _popupParams.P3PayoutDetails.TongitsValue,
            _popupParams.P3PayoutDetails.TongitsScore,
            _popupParams.P3PayoutDetails.SecretsValue,
            _popupParams.P3PayoutDetails.SecretsScore,
            _popupParams.P3PayoutDetails.BonusValue,
            _popupParams.P3PayoutDetails.BonusScore,
            _popupParams.P3PayoutDetails.BurnedValue,
            _popupParams.P3PayoutDetails.BurnedScore,
            _popupParams.P3PayoutDetails.FightValue,
            _popupParams.P3PayoutDetails.FightScore,
            _popupParams.P3PayoutDetails.DeltaValue,
            _popupParams.P3PayoutDetails.DeltaScore
        );

        // Writes 1 under PayoutTapped on every Show that carries parameters, since SetFields runs
        // only then; a Show with empty parameters leaves the key untouched.
        AppPrefs.SetInt("PayoutTapped", 1);
    }
    
    public override void OnPopupAction(string popupAction)
    {
        // Action is set from the pressed string. The reused event object, still holding the
        // Command and Data from Show, is then serialized and sent before AutoHide is considered.
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));
        if (_AutoHideOnButtonClick)
        {
            AutoHide();
        }
    }
    #endregion
}
