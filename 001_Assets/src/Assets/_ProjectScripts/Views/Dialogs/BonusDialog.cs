/*
 * Shows a bonus award in a modal dialog. SetParams merges JSON into a kept params object and
 * drives the title, the amount text, one of two backdrops, a guide arrow, a multiplier label and
 * an extra line whose text depends on the bonus type and the VIP flag. GetParams returns an empty
 * string rather than the merged state.
 */
using UnityEngine;
using com.mirifen.fw.core;
using TMPro;

public class BonusDialog : BaseModalDialog
{
    #region Private Fields

    private BonusDialogParams _bonusDialogParams = new BonusDialogParams();
    #endregion

    #region Private Inspector Fields 
    [SerializeField] private GameObject _Backdrop1;
    [SerializeField] private GameObject _Backdrop2;
    [SerializeField] private GameObject _VIP;
    [SerializeField] private GameObject _ArrowGuide;
    [SerializeField] private TextMeshProUGUI _MegaBonus;
    [SerializeField] private TextMeshProUGUI _Extra;
    #endregion

    #region Public Methods

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
        
    }

	public override void SetParams(string serializedParams)
	{
        if (serializedParams != string.Empty)
        {
            // Fields absent from the JSON keep their values from earlier calls or from the
            // constructor defaults.
            JsonUtility.FromJsonOverwrite(serializedParams, _bonusDialogParams);

            
            _TextTitle.text = _bonusDialogParams.Title;
            // Bonus is a string and is shown as given, so "500" becomes "500 chips".
            _TextMessage.text = _bonusDialogParams.Bonus + " chips";
            // BonusType 1 shows only the first backdrop and 2 shows only the second. Any other
            // value, including the default 0, hides both.
            _Backdrop1.SetActive(_bonusDialogParams.BonusType == 1 ? true : false);
            _Backdrop2.SetActive(_bonusDialogParams.BonusType == 2 ? true : false);
            _ArrowGuide.SetActive(_bonusDialogParams.ShowGuide);
            
            if(_bonusDialogParams.BonusMultiplier > 0)
            {
                // This is TextMeshPro rich text, so a multiplier of 3 renders as an x followed by
                // a 3 enlarged by 125%. A zero or negative multiplier clears the label instead.
                _MegaBonus.text = "x<size=+125%>" + _bonusDialogParams.BonusMultiplier.ToString() + "</size>";
            }
            else
            {
                _MegaBonus.text = string.Empty;
            }

            // A non-empty Extra takes priority over the VIP-based hint. In that branch _VIP is not
            // touched, so it keeps the state set by an earlier call.
            if (_bonusDialogParams.Extra != string.Empty)
            {
                _Extra.text = _bonusDialogParams.Extra;
            }
            else
            {
                if (_bonusDialogParams.IsVIP)
                {
                    _VIP.SetActive(true);
                    // The hint appears only for BonusType 1, and other types get an empty line.
                    // VIP players are not told to upgrade.
                    _Extra.text = _bonusDialogParams.BonusType == 1 ? "Level up to increase your bonus!" : string.Empty;
                }
                else
                {
                    _VIP.SetActive(false);
                    _Extra.text = _bonusDialogParams.BonusType == 1 ? "Level up or upgrade to VIP to increase your bonus!" : string.Empty;
                }
            }
            
                

            _ButtonCaption1.text = _bonusDialogParams.ButtonAction1.Caption;
            _ButtonCaption2.text = _bonusDialogParams.ButtonAction2.Caption;
        }
	}

	public override string GetParams()
    {
        return string.Empty;
    }
    #endregion

    #region Data Structs

    [System.Serializable]
    public class BonusDialogParams
    {
        public string Title;
        public string Bonus;
        public int BonusType;
        public int BonusMultiplier;
        public bool IsVIP;
        public bool ShowGuide;
        public string Extra;

        //Buttons
        public ButtonActionParams ButtonAction1;
        public ButtonActionParams ButtonAction2;


        public BonusDialogParams()
        {
            Title = string.Empty;
            Bonus = string.Empty;
            BonusType = 0;
            BonusMultiplier = 0;
            Extra = string.Empty;
            IsVIP = false;
            ShowGuide = false;
            ButtonAction1 = new ButtonActionParams();
            ButtonAction2 = new ButtonActionParams();
        }
    }
    #endregion 

}
