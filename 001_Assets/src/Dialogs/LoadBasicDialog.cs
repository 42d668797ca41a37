/*
 * Fills a modal from a JSON payload in SetParams: two players' names and icons, an optional hitter
 * icon, a bet chip icon and value, a round count and a summary. Each payload is merged into one
 * kept params object, and GetParams serializes that object back to JSON. The caller therefore gets
 * the merged state rather than just the last payload. Commands are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.mirifen.fw.core;

using TMPro;

using ButtonActionParams = com.mirifen.fw.core.ButtonActionParams;

public class LoadBasicDialog : BaseModalDialog
{
    #region Fields

    [SerializeField]
    private Image _P2Icon;
    [SerializeField]
    private Image _P3Icon;
    [SerializeField]
    private Image _BetIcon;
    [SerializeField]
    private Image _HitterIcon;

    [SerializeField]
    private TextMeshProUGUI _P2Name;
    [SerializeField]
    private TextMeshProUGUI _P3Name;
    [SerializeField]
    private TextMeshProUGUI _Summary;
    [SerializeField]
    private TextMeshProUGUI _BetChipValue;
    [SerializeField]
    private TextMeshProUGUI _RoundsPlayed;

    /// <summary>
    /// Survives between calls, so fields a later payload omits keep the value from an earlier call
    /// or the empty-string default.
    /// </summary>
    private LoadBasicDialogParams _loadBasicDialogParams = new LoadBasicDialogParams();

    #endregion

    #region Commands

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
    }

    public override void SetParams(string serializedParams)
    {
        // An empty payload changes nothing.
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _loadBasicDialogParams);

            _TextTitle.text = _loadBasicDialogParams.Title;
            _TextMessage.text = _loadBasicDialogParams.Prompt;
            _P2Name.text = _loadBasicDialogParams.P2Name;
            _P3Name.text = _loadBasicDialogParams.P3Name;
            _Summary.text = _loadBasicDialogParams.Summary;
            _BetChipValue.text = _loadBasicDialogParams.BetChipValue;
            _RoundsPlayed.text = _loadBasicDialogParams.RoundsPlayed;

            // Without a sprite library every icon keeps its current sprite, and the hitter icon
            // also keeps its current visibility.
            if (_SpriteLibrary != null)
            {
                _P2Icon.sprite = _SpriteLibrary.GetSpriteByKey(_loadBasicDialogParams.P2PicKey);
                _P3Icon.sprite = _SpriteLibrary.GetSpriteByKey(_loadBasicDialogParams.P3PicKey);
                _BetIcon.sprite = _SpriteLibrary.GetSpriteByKey(_loadBasicDialogParams.BetChipKey);

                // An empty hitter key hides the icon instead of looking up a sprite; any other key
                // shows it and loads the sprite.
                if (_loadBasicDialogParams.HitterPicKey != string.Empty)
                {
                    _HitterIcon.gameObject.SetActive(true);
                    _HitterIcon.sprite = _SpriteLibrary.GetSpriteByKey(_loadBasicDialogParams.HitterPicKey);
                }
                else
                {
                    _HitterIcon.gameObject.SetActive(false);
                }
            }

            _ButtonCaption1.text = _loadBasicDialogParams.ButtonAction1.Caption;
            _ButtonCaption2.text = _loadBasicDialogParams.ButtonAction2.Caption;
        }
    }

    public override string GetParams()
    {
        // Returns the merged state, including fields carried over from earlier SetParams calls,
        // not only the latest payload.
        return JsonUtility.ToJson(_loadBasicDialogParams);
    }

    #endregion

    [Serializable]
    public class LoadBasicDialogParams
    {
        public string Title;

        public string P2PicKey;
        public string P3PicKey;
        public string HitterPicKey;

        public string P2Name;
        public string P3Name;

        public string Summary;

        public string Prompt;

        public string BetChipKey;
        public string BetChipValue;
        public string RoundsPlayed;

        public ButtonActionParams ButtonAction1;
        public ButtonActionParams ButtonAction2;

        /// <summary>
        /// Because every key starts empty, a fresh dialog hides the hitter icon unless a payload
        /// sets HitterPicKey.
        /// </summary>
        public LoadBasicDialogParams()
        {
            Title = string.Empty;

            P2PicKey = string.Empty;
            P3PicKey = string.Empty;
            HitterPicKey = string.Empty;

            P2Name = string.Empty;
            P3Name = string.Empty;

            Summary = string.Empty;

            Prompt = string.Empty;

            BetChipKey = string.Empty;
            BetChipValue = string.Empty;
            RoundsPlayed = string.Empty;

            ButtonAction1 = new ButtonActionParams();
            ButtonAction2 = new ButtonActionParams();
        }
    }

}
