/*
 * Fills and opens the confirmation view for a VIP product. Show writes the name, total and price,
 * lights the icon glow only when isUnlimited is true, and activates the object last; Hide
 * deactivates it. None of the four widgets is null-checked, so each must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalraNix;

public class ShopConfirmVip : MonoActorBase
{
    #region PRIVATE_MEMBERS

    [ SerializeField ]
    private TextMeshProUGUI _ProductName = null;
    [ SerializeField ]
    private TextMeshProUGUI _TotalValue = null;
    [ SerializeField ]
    private TextMeshProUGUI _Price = null;
    [ SerializeField ]
    private GameObject _IconGlow = null;

    #endregion // PRIVATE_MEMBERS

    #region PUBLIC_METHODS

    public void Show ( string productName, 
                       string totalValue, 
                       string price,
                       bool isUnlimited )
    {
        _ProductName.text = productName;
        _TotalValue.text = totalValue;
        _Price.text = price;

        _IconGlow.SetActive( isUnlimited );

        this.gameObject.SetActive( true );
    }

    public void Hide ()
    {
        this.gameObject.SetActive( false );
    }

    #endregion // PUBLIC_METHODS

} // ShopConfirmVip
