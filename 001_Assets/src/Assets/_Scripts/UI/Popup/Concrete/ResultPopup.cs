/*
 * Shows a three-player result screen. Show decodes JSON parameters into a reused PopupParams and
 * fills the title, content, VIP glow, result icon and one result entry per player. It then sets up
 * to three buttons and copies the suggested Command and Data into the outgoing event. A button
 * press reaches OnPopupAction, which records the pressed action, serializes the event and passes
 * it with the popup key to the listener registered by the latest Show. LinkExternalManagers must
 * run before any Show that carries an icon key, because SetFields reads the sprite library it
 * caches.
 */
using JalraNix;
using JalraNix.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
public class ResultPopup : PopupBase
{
    // Unity inspector fields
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
    /// SetFields calls the three entries without null checks, unlike the other fields, so each must
    /// be assigned in the inspector.
    /// </summary>
    [SerializeField] private PlayerResultEntry _P1ResultEntry;
    [SerializeField] private PlayerResultEntry _P2ResultEntry;
    [SerializeField] private PlayerResultEntry _P3ResultEntry;
    [SerializeField] private GameObject _VipGlow;

    // External managers
    private SpriteLibrary _spriteLibrary;

    // Other variables
    private SerializedEvent _onPopupAction         = new SerializedEvent();
    /// <summary>
    /// One event object lives as long as the popup. Show refreshes its Command and Data, and
    /// OnPopupAction sets Action before serializing it, so any field not refreshed carries over
    /// from the previous press.
    /// </summary>
    private PopupEventData  _popupEventData        = new PopupEventData();
    /// <summary>
    /// Reused across shows. FromJsonOverwrite writes only the fields present in the JSON, so a
    /// field that the next JSON omits keeps its earlier value.
    /// </summary>
    private PopupParams     _popupParams           = new PopupParams();

    // Constructor
    public ResultPopup()
    {

    }

    // Life-cycle methods
    public override void LinkExternalManagers()
    {
        // The shared sprite library is looked up once, and later calls keep the cached reference.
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

    public override void Show(string popupKey, string serializedParams, UnityAction<string, string> onPopupAction)
    {
        _popupKey = popupKey;

        // Decode popup parameters
        if (!string.IsNullOrEmpty(serializedParams))
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);

            // Fields and buttons are refreshed only when parameters arrive. An empty string leaves
            // the previous content, Command and Data in place.
            SetFields();
            SetButtons();

            // Handle suggested auto actions, if any
            _popupEventData.Command = _popupParams.Command;
            _popupEventData.Data = _popupParams.Data;
        }

        // Callback on popup action
        if (onPopupAction != null)
        {
            // Clearing first leaves exactly one listener, so an action is reported only to the
            // caller of the latest Show. A null callback keeps the previous listener.
            _onPopupAction.RemoveAllListeners();
            _onPopupAction.AddListener(onPopupAction);
        }

        // Set popup on top, if required
        if (_SetOnTop)
        {
            // As the last sibling, the popup is drawn after, and so above, the other children of
            // its parent.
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
            // A container is visible only when its label is non-empty. For example, ButtonLabel2
            // sent as an empty string hides the second button while its caption is still written.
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

        if (_VipGlow != null)
        {
            _VipGlow.SetActive(_popupParams.IsVIP);
        }

        // Handle result icon
        if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey))
        {
            // With an empty IconKey the sprite is left untouched, so the icon from the previous
            // show or the prefab stays.
            _Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
        }

        // Handle player results
        _P1ResultEntry.Show(
                _popupParams.P1ResultDetails.IconKey,
                _popupParams.P1ResultDetails.ChipIconKey,
                _popupParams.P1ResultDetails.Name,
                _popupParams.P1ResultDetails.EndResult,
                _popupParams.P1ResultDetails.WinnerTitle,
                _popupParams.P1ResultDetails.Winnings,
                _popupParams.P1ResultDetails.Score,
                _popupParams.P1ResultDetails.BaseScore,
                _popupParams.P1ResultDetails.HandsValue,
                _popupParams.P1ResultDetails.IsWinner,
                _popupParams.P1ResultDetails.IsBurned,
                _popupParams.P1ResultDetails.IsTwoHits);
        // Each entry receives its player's twelve values in the same fixed order. Winnings, scores
        // and hand value arrive as preformatted strings, so no number formatting happens here.
        _P2ResultEntry.Show(
                _popupParams.P2ResultDetails.IconKey,
                _popupParams.P2ResultDetails.ChipIconKey,
                _popupParams.P2ResultDetails.Name,
                _popupParams.P2ResultDetails.EndResult,
                _popupParams.P2ResultDetails.WinnerTitle,
                _popupParams.P2ResultDetails.Winnings,
                _popupParams.P2ResultDetails.Score,
                _popupParams.P2ResultDetails.BaseScore,
                _popupParams.P2ResultDetails.HandsValue,
                _popupParams.P2ResultDetails.IsWinner,
                _popupParams.P2ResultDetails.IsBurned,
                _popupParams.P2ResultDetails.IsTwoHits);
        _P3ResultEntry.Show(
                _popupParams.P3ResultDetails.IconKey,
                _popupParams.P3ResultDetails.ChipIconKey,
                _popupParams.P3ResultDetails.Name,
                _popupParams.P3ResultDetails.EndResult,
                _popupParams.P3ResultDetails.WinnerTitle,
                _popupParams.P3ResultDetails.Winnings,
                _popupParams.P3ResultDetails.Score,
                _popupParams.P3ResultDetails.BaseScore,
                _popupParams.P3ResultDetails.HandsValue,
                _popupParams.P3ResultDetails.IsWinner,
                _popupParams.P3ResultDetails.IsBurned,
                _popupParams.P3ResultDetails.IsTwoHits);
    }

    public override void OnPopupAction(string popupAction)
    {
        // The action string is mapped to Actions, and the whole event is serialized together with
        // the Command and Data from the last Show. The listener is invoked before any auto-hide.
        _popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);
        _onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

        if (_AutoHideOnButtonClick)
        {
            AutoHide();
        }
    }
    #endregion

    #region Serialized classes
    /// <summary>
    /// One player's row as it arrives in JSON. The constructor gives every string an empty value,
    /// so a field the JSON omits shows as blank text.
    /// </summary>
    [Serializable]
    public class PlayerResultDetails
    {
        public string IconKey;
        public string ChipIconKey;
        public string Name;
        public string EndResult;
        public string WinnerTitle;
        public string Winnings;
        public string Score;
        public string BaseScore;
        public string HandsValue;
        public bool IsWinner;
        public bool IsBurned;
        public bool IsTwoHits;
        public PlayerResultDetails()
        {
            IconKey = String.Empty;
            ChipIconKey = String.Empty;
            Name = String.Empty;
            EndResult = String.Empty;
            WinnerTitle = String.Empty;
            Winnings = String.Empty;
            Score = String.Empty;
            BaseScore = String.Empty;
            HandsValue = String.Empty;
            IsWinner = false;
            IsBurned = false;
            IsTwoHits = false;
        }
    }

    [Serializable]
    public class PopupParams : PopupParamsBase
    {
        public bool IsVIP;
        public PlayerResultDetails P1ResultDetails;
        public PlayerResultDetails P2ResultDetails;
        public PlayerResultDetails P3ResultDetails;

        /// <summary>
        /// Creating the three detail objects up front lets SetFields read them even when the JSON
        /// has no entry for a player.
        /// </summary>
        public PopupParams()
        {
            IsVIP = false;
            P1ResultDetails = new PlayerResultDetails();
            P2ResultDetails = new PlayerResultDetails();
            P3ResultDetails = new PlayerResultDetails();
        }
    }

    [Serializable]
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
        /// JsonUtility writes enums as their integer values, so a listener receives INIT as 0, QUIT
        /// as 1, PAYOUT as 2 and PLAY as 3; reordering changes what each number means.
        /// </summary>
        INIT,
        QUIT,
        PAYOUT,
        PLAY,
    };
    #endregion
}
