/*
 * Shows an order for one product. SetParams reads JSON into _orderDialogParams, fills the title,
 * name and value, lets SetBackdrop show the backdrop for the category, shows the VIP badge only
 * for VIP orders with a category of 2 or less, and formats an optional multiplier. The action
 * button's caption is set one second later, when Invoke runs ShowButtons by name.
 */
using UnityEngine;
using TMPro;
using com.mirifen.fw.core;

public class OrderDialog : BaseModalDialog
{
    [SerializeField]
    private GameObject _Backdrop1;
    [SerializeField]
    private GameObject _Backdrop2;
    [SerializeField]
    private GameObject _Backdrop4;
    [SerializeField]
    private GameObject _Backdrop5;
    [SerializeField]
    private GameObject _VIP;
    [SerializeField]
    private TextMeshProUGUI _ProductValue;
    [SerializeField]
    private TextMeshProUGUI _Multiplier;

    /// <summary>
    /// JsonUtility needs this to be a plain serializable class with public fields; the JSON keys
    /// must match these field names exactly.
    /// </summary>
    [System.Serializable]
    public class OrderDialogParams
    {
        public string Title;
        public string ProductName;
        public string ProductValue;
        public int Category;
        public int Multiplier;
        public bool IsVIP;
        public ButtonActionParams ButtonAction1;

        public OrderDialogParams()
        {
            Title = string.Empty;
            ProductName = string.Empty;
            ProductValue = string.Empty;
            Category = 0;
            Multiplier = 0;
            IsVIP = false;
            // ButtonAction1 starts non-null, so ShowButtons can read Caption even when the JSON
            // has no ButtonAction1 key.
            ButtonAction1 = new ButtonActionParams();
        }

    }

    private OrderDialogParams _orderDialogParams = new OrderDialogParams();
    public override void ExecuteCmd(string cmd, string serializedParams)
    {
    }

    public override string GetParams()
    {
        return string.Empty;
    }

    public override void SetParams(string serializedParams)
    {
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _orderDialogParams);

            _TextTitle.text = _orderDialogParams.Title;
            _TextMessage.text = _orderDialogParams.ProductName;
            _ProductValue.text = _orderDialogParams.ProductValue;

            SetBackdrop(_orderDialogParams.Category);

            // Category 4 or 5 hides the badge even when IsVIP is true, while 0 or negative values
            // still allow it.
            _VIP.SetActive(_orderDialogParams.IsVIP && _orderDialogParams.Category <= 2);

            if(_orderDialogParams.Multiplier > 0)
            {
                // Multiplier 3 gives "x<size=+125%>3</size>", where the TextMeshPro size tag
                // enlarges only the digits; 0 or less clears the text.
                _Multiplier.text = "x<size=+125%>" + _orderDialogParams.Multiplier.ToString() + "</size>";
            }
            else
            {
                _Multiplier.text = string.Empty;
            }

            // Invoke finds ShowButtons by its string name, so renaming that method silently stops
            // the caption update.
            Invoke("ShowButtons", 1.0f);
        }
    }

    private void SetBackdrop(int category)
    {
        // All four backdrops are hidden first, so only one can stay active; category 3 or any
        // other unmatched number leaves none shown.
        _Backdrop1.SetActive(false);
        _Backdrop2.SetActive(false);
        _Backdrop4.SetActive(false);
        _Backdrop5.SetActive(false);

        switch(category)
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

    private void ShowButtons()
    {
        // Without the null check, the delayed call would throw if no button was assigned in the
        // Inspector.
        if (_ButtonAction1 != null)
        {
            _ButtonAction1.gameObject.SetActive(true);
            _ButtonCaption1.text = _orderDialogParams.ButtonAction1.Caption;
        }
    }
}
