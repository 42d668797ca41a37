/*
 * Displays a currency amount with the icon for its type. Show writes the value, turns every
 * assigned icon off, turns on the one for the given type, then activates the widget; Hide
 * deactivates it. The text and each icon are optional, so null references are skipped.
 */
#region Namespaces/Using Directives

using JalraNix;

using TMPEx = TMPro.TextMeshProUGUI;

using UnityEngine;

#endregion

public class CurrencyWidget : MonoActorBase
{
    #region Enums

    public enum CurrencyTypes
    {
        FIAT,
        GOLD,
        CHIP,
        TICKET,
    }

    #endregion

    #region Inspector Variables

    [SerializeField] private GameObject _FiatIcon = null;
    [SerializeField] private GameObject _GoldIcon = null;
    [SerializeField] private GameObject _ChipIcon = null;
    [SerializeField] private GameObject _TicketIcon = null;
    [SerializeField] private TMPEx _Value = null;

    #endregion

    #region Class Methods

    public void Show(CurrencyTypes currencyType, string value)
    {
        if (_Value != null)
        {
            _Value.text = value;
        }

        // Clearing every icon first leaves at most one icon on after the switch.
        if (_FiatIcon != null)
        {
            _FiatIcon.SetActive(false);
        }

        if (_GoldIcon != null)
        {
            _GoldIcon.SetActive(false);
        }

        if (_ChipIcon != null)
        {
            _ChipIcon.SetActive(false);
        }

        if (_TicketIcon != null)
        {
            _TicketIcon.SetActive(false);
        }

        // A type with no case leaves all icons off, but the widget is still shown.
        switch (currencyType)
        {
            case CurrencyTypes.FIAT:

                if (_FiatIcon != null)
                {
                    _FiatIcon.SetActive(true);
                }
                break;

            case CurrencyTypes.GOLD:

                if (_GoldIcon != null)
                {
                    _GoldIcon.SetActive(true);
                }
                break;

            case CurrencyTypes.CHIP:

                if (_ChipIcon != null)
                {
                    _ChipIcon.SetActive(true);
                }
                break;

            case CurrencyTypes.TICKET:

                if (_TicketIcon != null)
                {
                    _TicketIcon.SetActive(true);
                }
                break;
        }

        // Activated last, once the text and icons are already set.
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    #endregion
}
