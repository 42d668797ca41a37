/*
 * Fills and opens the purchase confirmation view for a gold or chip package. Show writes the
 * supplied product, VIP and price texts, displays the stack graphic for the chosen currency and
 * activates the object; Hide deactivates it. Unlike the shop tiles, nothing here is null-checked,
 * so every widget Show touches must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalraNix;

public class ShopConfirmCurrency : MonoActorBase
{
    #region PRIVATE_MEMBERS

    [ SerializeField ]
    private TextMeshProUGUI _ProductName = null;
    [ SerializeField ]
    private TextMeshProUGUI _ProductValue = null;
    [ SerializeField ]
    private TextMeshProUGUI _TotalValue = null;
    [ SerializeField ]
    private TextMeshProUGUI _ProductBonus = null;
    [ SerializeField ]
    private GameObject _Vip = null;
    [ SerializeField ]
    private Image _VipIcon = null;
    [ SerializeField ]
    private TextMeshProUGUI _VipBonus = null;
    [ SerializeField ]
    private TextMeshProUGUI _VipPoints = null;
    [ SerializeField ]
    private GameObject _PriceIcon = null;
    [ SerializeField ]
    private TextMeshProUGUI _PriceCurrency = null;
    [ SerializeField ]
    private TextMeshProUGUI _Price = null;
    [ SerializeField ]
    private GoldStack _GoldStack = null;
    [ SerializeField ]
    private ChipStack _ChipStack = null;

    #endregion // PRIVATE_MEMBERS

    #region PUBLIC_METHODS

    public void Show ( string productName, 
                       string productValue, 
                       string productBonus, 
                       string totalValue,
                       Sprite vipIcon, 
                       string vipBonus,
                       string vipPoints,
                       string price,
                       string currencyCode,
                       bool isGold,
                       int thumbnailId )
    {
        _ProductName.text = productName;
        _ProductValue.text = productValue;
        _ProductBonus.text = productBonus;
        _TotalValue.text = totalValue;

        _VipIcon.sprite = vipIcon;
        _VipBonus.text = vipBonus;
        _VipPoints.text = vipPoints;

        _Price.text = price;
        _PriceCurrency.text = currencyCode;
        // The price icon appears only for non-gold products.
        _PriceIcon.SetActive( !isGold );

        // Both stacks are hidden first, so only the stack chosen below can remain visible after a
        // previous Show picked the other currency. For example, isGold true with thumbnailId 3
        // leaves the chip stack hidden and shows the gold stack at 3.
        _GoldStack.Hide();
        _ChipStack.Hide();

        if ( isGold == true )
        {
            _GoldStack.Show( thumbnailId );
        }
        else
        {
            _ChipStack.Show( thumbnailId );
        }

        // Activation comes last, so the view appears with the new values already in place.
        this.gameObject.SetActive( true );
    }

    public void Hide ()
    {
        this.gameObject.SetActive( false );
    }

    #endregion // PUBLIC_METHODS

} // ShopConfirmCurrency
