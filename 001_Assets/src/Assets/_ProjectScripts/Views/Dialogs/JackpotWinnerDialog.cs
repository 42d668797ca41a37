/*
 * Announces a jackpot win in a modal dialog. SetParams merges JSON into a kept params object and
 * writes the title and the prize amount. SetJackpot then picks one of two backdrop-and-name pairs
 * by jackpot type. GetParams returns an empty string.
 */
using UnityEngine;
using com.mirifen.fw.core;
using TMPro;

public class JackpotWinnerDialog : BaseModalDialog
{
    #region Private Fields

    private JackpotWinnerDialogParams _jackpotWinnerDialogParams = new JackpotWinnerDialogParams();

    #endregion

    #region Private Inspector Fields
    [SerializeField] private GameObject _Backdrop1;
    [SerializeField] private GameObject _Backdrop2;
    [SerializeField] private TextMeshProUGUI _JackpotName1;
    [SerializeField] private TextMeshProUGUI _JackpotName2;

    [SerializeField] private TextMeshProUGUI _JackpotPrice;

    #endregion

    #region Public Methods

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
        
    }

    public override void SetParams(string serializedParams)
    {
        if (serializedParams != string.Empty)
        {
            // Fields missing from the JSON keep their earlier values, so JackpotType stays 0,
            // which shows no pair, until a call sends it.
            JsonUtility.FromJsonOverwrite(serializedParams, _jackpotWinnerDialogParams);

            _TextTitle.text = _jackpotWinnerDialogParams.Title;

            // The N0 format adds group separators and no decimals in the current culture, so
            // 1234567 becomes "1,234,567 chips" under an English culture.
            _JackpotPrice.text = _jackpotWinnerDialogParams.JackpotPrize.ToString("N0") + " chips";
            SetJackpot( _jackpotWinnerDialogParams.JackpotType, _jackpotWinnerDialogParams.JackpotName );

            _ButtonCaption1.text = _jackpotWinnerDialogParams.ButtonAction1.Caption;
            _ButtonCaption2.text = _jackpotWinnerDialogParams.ButtonAction2.Caption;
        }
    }

	/// <summary>
	/// Both pairs are cleared first, so a later call with a different type does not leave the
	/// earlier backdrop or name showing. Type 1 fills the first pair and type 2 the second. Any
	/// other type leaves both hidden and blank.
	/// </summary>
	private void SetJackpot(int jackpotType, string jackpotName) 
    {
        _Backdrop1.SetActive(false);
        _Backdrop2.SetActive(false);

        _JackpotName1.text = string.Empty;
        _JackpotName2.text = string.Empty;

        switch (jackpotType)
        {
            case 1:
                _Backdrop1.SetActive(true);
                _JackpotName1.text = jackpotName;
                break;
            case 2:
                _Backdrop2.SetActive(true);
                _JackpotName2.text = jackpotName;
                break;
            default:
                break;
        }
    }

	public override string GetParams()
    {
        return string.Empty;
    }
    #endregion

    #region Data Structs

    [System.Serializable]
    public class JackpotWinnerDialogParams
    {
        public string Title;
        public string JackpotName;
        public int JackpotPrize;
        public int JackpotType;

        //Buttons
        public ButtonActionParams ButtonAction1;
        public ButtonActionParams ButtonAction2;

        public JackpotWinnerDialogParams()
        {
            Title = string.Empty;
            JackpotName = string.Empty;
            JackpotPrize = 0;
            JackpotType = 0;

            ButtonAction1 = new ButtonActionParams();
            ButtonAction2 = new ButtonActionParams();
        }
    }

    #endregion 
}
