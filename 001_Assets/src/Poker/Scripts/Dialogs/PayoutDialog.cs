/*
 * Shows the end-of-round payout table for three players. SetParams merges JSON into
 * _payoutDialogParams, then writes each player's icon and name, the seven row headings, and a
 * value and a score for every row and player. It also writes both pot amounts, marks the winner
 * named by WinnerId, and sets three button captions. GetParams serializes the same merged params
 * back to JSON, so whatever SetParams last received, combined with any earlier fields, is what it
 * returns. Each non-empty SetParams call also writes a PlayerPrefs flag as a side effect.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using com.mirifen.fw.core;
using JalraNix.Utilities;

public class PayoutDialog : BaseModalDialog
{
    /// <summary>
    /// Avatar images, one per seat; their sprites come from P1PicKey to P3PicKey through the
    /// inherited sprite library.
    /// </summary>
    [SerializeField]
    private Image _Player1Icon;
    [SerializeField]
    private Image _Player2Icon;
    [SerializeField]
    private Image _Player3Icon;

    /// <summary>
    /// Player names, copied as given with no formatting.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _Player1Name;
    [SerializeField]
    private TextMeshProUGUI _Player2Name;
    [SerializeField]
    private TextMeshProUGUI _Player3Name;

    /// <summary>
    /// Row headings shared by all three players; their text comes from the *Text params.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _NormalLabel;
    [SerializeField]
    private TextMeshProUGUI _TongitsLabel;
    [SerializeField]
    private TextMeshProUGUI _SecretsLabel;
    [SerializeField]
    private TextMeshProUGUI _BonusLabel;
    [SerializeField]
    private TextMeshProUGUI _BurnedLabel;
    [SerializeField]
    private TextMeshProUGUI _FightLabel;
    [SerializeField]
    private TextMeshProUGUI _DeltaLabel;

    /// <summary>
    /// Player 1's row cells; each Value label takes FormatInt output and each Score label takes
    /// IntToCurrency output.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _P1NormalValue;
    [SerializeField]
    private TextMeshProUGUI _P1NormalScore;
    [SerializeField]
    private TextMeshProUGUI _P1TongitsValue;
    [SerializeField]
    private TextMeshProUGUI _P1TongitsScore;
    [SerializeField]
    private TextMeshProUGUI _P1SecretsValue;
    [SerializeField]
    private TextMeshProUGUI _P1SecretsScore;
    [SerializeField]
    private TextMeshProUGUI _P1BonusValue;
    [SerializeField]
    private TextMeshProUGUI _P1BonusScore;
    [SerializeField]
    private TextMeshProUGUI _P1BurnedValue;
    [SerializeField]
    private TextMeshProUGUI _P1BurnedScore;
    [SerializeField]
    private TextMeshProUGUI _P1FightValue;
    [SerializeField]
    private TextMeshProUGUI _P1FightScore;
    [SerializeField]
    private TextMeshProUGUI _P1DeltaValue;
    [SerializeField]
    private TextMeshProUGUI _P1DeltaScore;

    /// <summary>
    /// Player 2's cells, with the same layout and formatting as player 1.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _P2NormalValue;
    [SerializeField]
    private TextMeshProUGUI _P2NormalScore;
    [SerializeField]
    private TextMeshProUGUI _P2TongitsValue;
    [SerializeField]
    private TextMeshProUGUI _P2TongitsScore;
    [SerializeField]
    private TextMeshProUGUI _P2SecretsValue;
    [SerializeField]
    private TextMeshProUGUI _P2SecretsScore;
    [SerializeField]
    private TextMeshProUGUI _P2BonusValue;
    [SerializeField]
    private TextMeshProUGUI _P2BonusScore;
    [SerializeField]
    private TextMeshProUGUI _P2BurnedValue;
    [SerializeField]
    private TextMeshProUGUI _P2BurnedScore;
    [SerializeField]
    private TextMeshProUGUI _P2FightValue;
    [SerializeField]
    private TextMeshProUGUI _P2FightScore;
    [SerializeField]
    private TextMeshProUGUI _P2DeltaValue;
    [SerializeField]
    private TextMeshProUGUI _P2DeltaScore;

    /// <summary>
    /// Player 3's cells, with the same layout and formatting as player 1.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _P3NormalValue;
    [SerializeField]
    private TextMeshProUGUI _P3NormalScore;
    [SerializeField]
    private TextMeshProUGUI _P3TongitsValue;
    [SerializeField]
    private TextMeshProUGUI _P3TongitsScore;
    [SerializeField]
    private TextMeshProUGUI _P3SecretsValue;
    [SerializeField]
    private TextMeshProUGUI _P3SecretsScore;
    [SerializeField]
    private TextMeshProUGUI _P3BonusValue;
    [SerializeField]
    private TextMeshProUGUI _P3BonusScore;
    [SerializeField]
    private TextMeshProUGUI _P3BurnedValue;
    [SerializeField]
    private TextMeshProUGUI _P3BurnedScore;
    [SerializeField]
    private TextMeshProUGUI _P3FightValue;
    [SerializeField]
    private TextMeshProUGUI _P3FightScore;
    [SerializeField]
    private TextMeshProUGUI _P3DeltaValue;
    [SerializeField]
    private TextMeshProUGUI _P3DeltaScore;

    /// <summary>
    /// Winner marker for seat 1; the text is always written, but the marker and glow appear only
    /// when WinnerId is 1.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _P1WinnerText;
    [SerializeField]
    private GameObject _P1Winner;
    [SerializeField]
    private GameObject _P1Glow;

    /// <summary>
    /// Winner marker for seat 2, active only when WinnerId is 2.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _P2WinnerText;
    [SerializeField]
    private GameObject _P2Winner;
    [SerializeField]
    private GameObject _P2Glow;

    /// <summary>
    /// Winner marker for seat 3, active only when WinnerId is 3.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _P3WinnerText;
    [SerializeField]
    private GameObject _P3Winner;
    [SerializeField]
    private GameObject _P3Glow;

    /// <summary>
    /// Pot totals, shown with FormatInt and not tied to any seat.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _HitterPotValue;
    [SerializeField]
    private TextMeshProUGUI _KillerPotValue;
    

    /// <summary>
    /// A flat field list keeps the type directly serializable by JsonUtility; every key in the
    /// incoming JSON must match one of these names exactly, or it is ignored.
    /// </summary>
    [System.Serializable]
    public class PayoutDialogParams
    {
        public string Title;
        public string P1PicKey;
        public string P2PicKey;
        public string P3PicKey;
        public string P1Name;
        public string P2Name;
        public string P3Name;
        /// <summary>
        /// Row headings, shared across players.
        /// </summary>
        public string NormalText;
        public string TongitsText;
        public string BonusText;
        public string SecretsText;
        public string BurnedText;
        public string FightText;
        public string DeltaText;
        /// <summary>
        /// Per-player ints named P{seat}{Row}Value and P{seat}{Row}Score; SetParams maps them to
        /// labels by name, not by position, so the Bonus and Secrets order here need not match the
        /// label fields.
        /// </summary>
        public int P1NormalValue;
        public int P1TongitsValue;
        public int P1BonusValue;
        public int P1SecretsValue;
        public int P1BurnedValue;
        public int P1FightValue;
        public int P1DeltaValue;
        public int P1NormalScore;
        public int P1TongitsScore;
        public int P1BonusScore;
        public int P1SecretsScore;
        public int P1BurnedScore;
        public int P1FightScore;
        public int P1DeltaScore;
        public int P2NormalValue;
        public int P2TongitsValue;
        public int P2BonusValue;
        public int P2SecretsValue;
        public int P2BurnedValue;
        public int P2FightValue;
        public int P2DeltaValue;
        public int P2NormalScore;
        public int P2TongitsScore;
        public int P2BonusScore;
        public int P2SecretsScore;
        public int P2BurnedScore;
        public int P2FightScore;
        public int P2DeltaScore;
        public int P3NormalValue;
        public int P3TongitsValue;
        public int P3BonusValue;
        public int P3SecretsValue;
        public int P3BurnedValue;
        public int P3FightValue;
        public int P3DeltaValue;
        public int P3NormalScore;
        public int P3TongitsScore;
        public int P3BonusScore;
        public int P3SecretsScore;
        public int P3BurnedScore;
        public int P3FightScore;
        public int P3DeltaScore;
        /// <summary>
        /// Pot amounts shown below the table.
        /// </summary>
        public int HitterPot;
        public int KillerPot;
        /// <summary>
        /// WinnerId 1 to 3 selects a seat; the default 0, or any other number, shows no winner.
        /// </summary>
        public int WinnerId;
        /// <summary>
        /// Shared details text, copied to all three winner labels.
        /// </summary>
        public string WinnerDetails;
        /// <summary>
        /// One action per button; SetParams reads only their Caption.
        /// </summary>
        public ButtonActionParams ButtonAction1;
        public ButtonActionParams ButtonAction2;
        public ButtonActionParams ButtonAction3;

        /// <summary>
        /// Defaults of empty strings, zeros and non-null button actions mean that a sparse JSON on
        /// the first call still leaves every field readable without null checks.
        /// </summary>
        public PayoutDialogParams()
        {
            Title = string.Empty;
            P1PicKey = string.Empty;
            P2PicKey = string.Empty;
            P3PicKey = string.Empty;
            P1Name = string.Empty;
            P2Name = string.Empty;
            P3Name = string.Empty;
            NormalText = string.Empty;
            TongitsText = string.Empty;
            BonusText = string.Empty;
            SecretsText = string.Empty;
            BurnedText = string.Empty;
            FightText = string.Empty;
            DeltaText = string.Empty;
            P1NormalValue = 0;
            P1TongitsValue = 0;
            P1BonusValue = 0;
            P1SecretsValue = 0;
            P1BurnedValue = 0;
            P1FightValue = 0;
            P1DeltaValue = 0;
            P1NormalScore = 0;
            P1TongitsScore = 0;
            P1BonusScore = 0;
            P1SecretsScore = 0;
            P1BurnedScore = 0;
            P1FightScore = 0;
            P1DeltaScore = 0;
            P2NormalValue = 0;
            P2TongitsValue = 0;
            P2BonusValue = 0;
            P2SecretsValue = 0;
            P2BurnedValue = 0;
            P2FightValue = 0;
            P2DeltaValue = 0;
            P2NormalScore = 0;
            P2TongitsScore = 0;
            P2BonusScore = 0;
            P2SecretsScore = 0;
            P2BurnedScore = 0;
            P2FightScore = 0;
            P2DeltaScore = 0;
            P3NormalValue = 0;
            P3TongitsValue = 0;
            P3BonusValue = 0;
            P3SecretsValue = 0;
            P3BurnedValue = 0;
            P3FightValue = 0;
            P3DeltaValue = 0;
            P3NormalScore = 0;
            P3TongitsScore = 0;
            P3BonusScore = 0;
            P3SecretsScore = 0;
            P3BurnedScore = 0;
            P3FightScore = 0;
            P3DeltaScore = 0;
            HitterPot = 0;
            KillerPot = 0;
            WinnerId = 0;
            WinnerDetails = string.Empty;
            ButtonAction1 = new ButtonActionParams();
            ButtonAction2 = new ButtonActionParams();
            ButtonAction3 = new ButtonActionParams();
        }

    }

    /// <summary>
    /// Kept for the dialog's lifetime; each SetParams overlays new keys on the values already here
    /// rather than starting from defaults.
    /// </summary>
    private PayoutDialogParams _payoutDialogParams = new PayoutDialogParams();
    /// <summary>
    /// Commands are ignored; all display changes go through SetParams.
    /// </summary>
    public override void ExecuteCmd(string cmd, string serializedParams)
    {
        
    }

    public override void SetParams(string serializedParams)
    {
        // An empty string leaves every label, marker and the PlayerPrefs flag untouched.
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _payoutDialogParams);

            _TextTitle.text = _payoutDialogParams.Title;

            // With no sprite library assigned, the three icons keep whatever sprite they already
            // had.
            if (_SpriteLibrary != null)
            {
                _Player1Icon.sprite = _SpriteLibrary.GetSpriteByKey(_payoutDialogParams.P1PicKey);
                _Player2Icon.sprite = _SpriteLibrary.GetSpriteByKey(_payoutDialogParams.P2PicKey);
                _Player3Icon.sprite = _SpriteLibrary.GetSpriteByKey(_payoutDialogParams.P3PicKey);
            }

            _Player1Name.text = _payoutDialogParams.P1Name;
            _Player2Name.text = _payoutDialogParams.P2Name;
            _Player3Name.text = _payoutDialogParams.P3Name;
            _NormalLabel.text = _payoutDialogParams.NormalText;
            _TongitsLabel.text = _payoutDialogParams.TongitsText;
            _BonusLabel.text = _payoutDialogParams.BonusText;
            _SecretsLabel.text = _payoutDialogParams.SecretsText;
            _BurnedLabel.text = _payoutDialogParams.BurnedText;
            _FightLabel.text = _payoutDialogParams.FightText;
            _DeltaLabel.text = _payoutDialogParams.DeltaText;

            // Seven value cells per player are formatted with FormatInt, while the matching score
            // cells use IntToCurrency, so the two columns can be restyled independently.
            _P1NormalValue.text = StringUtils.FormatInt(_payoutDialogParams.P1NormalValue);
            _P1TongitsValue.text = StringUtils.FormatInt(_payoutDialogParams.P1TongitsValue);
            _P1BonusValue.text = StringUtils.FormatInt(_payoutDialogParams.P1BonusValue);
            _P1SecretsValue.text = StringUtils.FormatInt(_payoutDialogParams.P1SecretsValue);
            _P1BurnedValue.text = StringUtils.FormatInt(_payoutDialogParams.P1BurnedValue);
            _P1FightValue.text = StringUtils.FormatInt(_payoutDialogParams.P1FightValue);
            _P1DeltaValue.text = StringUtils.FormatInt(_payoutDialogParams.P1DeltaValue);

            // The "+" argument is passed to every score cell, the same for all 21 of them.
            _P1NormalScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P1NormalScore, "+");
            _P1TongitsScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P1TongitsScore, "+");
            _P1BonusScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P1BonusScore, "+");
            _P1SecretsScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P1SecretsScore, "+");
            _P1BurnedScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P1BurnedScore, "+");
            _P1FightScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P1FightScore, "+");
            _P1DeltaScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P1DeltaScore, "+");

            _P2NormalValue.text = StringUtils.FormatInt(_payoutDialogParams.P2NormalValue);
            _P2TongitsValue.text = StringUtils.FormatInt(_payoutDialogParams.P2TongitsValue);
            _P2BonusValue.text = StringUtils.FormatInt(_payoutDialogParams.P2BonusValue);
            _P2SecretsValue.text = StringUtils.FormatInt(_payoutDialogParams.P2SecretsValue);
            _P2BurnedValue.text = StringUtils.FormatInt(_payoutDialogParams.P2BurnedValue);
            _P2FightValue.text = StringUtils.FormatInt(_payoutDialogParams.P2FightValue);
            _P2DeltaValue.text = StringUtils.FormatInt(_payoutDialogParams.P2DeltaValue);

            _P2NormalScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P2NormalScore, "+");
            _P2TongitsScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P2TongitsScore, "+");
            _P2BonusScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P2BonusScore, "+");
            _P2SecretsScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P2SecretsScore, "+");
            _P2BurnedScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P2BurnedScore,"+");
            _P2FightScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P2FightScore, "+");
            _P2DeltaScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P2DeltaScore, "+");

            _P3NormalValue.text = StringUtils.FormatInt(_payoutDialogParams.P3NormalValue);
            _P3TongitsValue.text = StringUtils.FormatInt(_payoutDialogParams.P3TongitsValue);
            _P3BonusValue.text = StringUtils.FormatInt(_payoutDialogParams.P3BonusValue);
            _P3SecretsValue.text = StringUtils.FormatInt(_payoutDialogParams.P3SecretsValue);
            _P3BurnedValue.text = StringUtils.FormatInt(_payoutDialogParams.P3BurnedValue);
            _P3FightValue.text = StringUtils.FormatInt(_payoutDialogParams.P3FightValue);
            _P3DeltaValue.text = StringUtils.FormatInt(_payoutDialogParams.P3DeltaValue);

            _P3NormalScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P3NormalScore, "+");
            _P3TongitsScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P3TongitsScore, "+");
            _P3BonusScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P3BonusScore, "+");
            _P3SecretsScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P3SecretsScore, "+");
            _P3BurnedScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P3BurnedScore, "+");
            _P3FightScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P3FightScore, "+");
            _P3DeltaScore.text = StringUtils.IntToCurrency(_payoutDialogParams.P3DeltaScore, "+");

            // Pots use the value formatter, not the currency one used for scores.
            _HitterPotValue.text = StringUtils.FormatInt(_payoutDialogParams.HitterPot);
            _KillerPotValue.text = StringUtils.FormatInt(_payoutDialogParams.KillerPot);

            // WinnerDetails goes into all three seats, and only SetActive decides which one is
            // seen; for example, WinnerId 2 activates _P2Winner and _P2Glow and deactivates the
            // markers for seats 1 and 3.
            _P1WinnerText.text = _payoutDialogParams.WinnerDetails;
            _P1Winner.SetActive(_payoutDialogParams.WinnerId == 1);
            _P1Glow.SetActive(_payoutDialogParams.WinnerId == 1);

            _P2WinnerText.text = _payoutDialogParams.WinnerDetails;
            _P2Winner.SetActive(_payoutDialogParams.WinnerId == 2);
            _P2Glow.SetActive(_payoutDialogParams.WinnerId == 2);

            _P3WinnerText.text = _payoutDialogParams.WinnerDetails;
            _P3Winner.SetActive(_payoutDialogParams.WinnerId == 3);
            _P3Glow.SetActive(_payoutDialogParams.WinnerId == 3);

            // Stores 1 under "PayoutTapped" in PlayerPrefs every time non-empty params are
            // applied, whether or not any button is pressed.
            PlayerPrefs.SetInt("PayoutTapped",1);
            
            // Captions for all three buttons are set; a button action missing from the JSON keeps
            // its earlier caption or its default.
            _ButtonCaption1.text = _payoutDialogParams.ButtonAction1.Caption;
            _ButtonCaption2.text = _payoutDialogParams.ButtonAction2.Caption;
            _ButtonCaption3.text = _payoutDialogParams.ButtonAction3.Caption;
        }
    }

    /// <summary>
    /// Unlike the opponent and order dialogs, which return an empty string, this returns the full
    /// merged state as JSON; passing it to SetParams on another PayoutDialog reproduces the same
    /// table and writes the PlayerPrefs flag again.
    /// </summary>
    public override string GetParams()
    {
        return JsonUtility.ToJson(_payoutDialogParams);
    }
}
