/*
 * Drives one VIP product tile in the same way as the currency tile. Show merges JSON into a cached
 * ShopVipData, records the product id in the reused payload, sets the promo skin and texts, and
 * replaces the listener. OnProductAction then sends the mapped action along with that id. This
 * tile has no currency stack or VIP icon; instead, an icon glow marks unlimited products.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;

public class ShopVipEntry : MonoActorBase
{
    #region NESTED_CLASSES

    [ Serializable ]
    public class ResponseEventData : ActorEventBase
    {
        public Actions Action;
        
        public ResponseEventData()
        {
            Action = Actions.DEFAULT;
        }

    } // ResponseEventData

    /// <summary>
    /// Mirrors the JSON keys. PromoType defaults to 0, which both selects the plain skin and hides
    /// the product value.
    /// </summary>
    [ Serializable ]
    public class ShopVipData
    {
        public string ProductId;
        public string ProductName;
        public string ProductValue;
        public string TotalValue;
        public string Price;
        public string PromoLabel;
        public int PromoType;
        public bool IsUnlimited;

        public ShopVipData()
        {
            ProductId = string.Empty;
            ProductName = string.Empty;
            ProductValue = string.Empty;
            TotalValue = string.Empty;
            Price = string.Empty;
            PromoLabel = string.Empty;
            PromoType = 0;
            IsUnlimited = false;
        }
    }

    private class ShopVipEvent : UnityEvent<ResponseEventData> {}

    #endregion // NESTED_CLASSES

    #region PUBLIC_ENUMS

    public enum Actions
    {
        DEFAULT = 0,
        BUY = 1,
        EXIT = 2
    };

    #endregion // PUBLIC_ENUMS

    #region PRIVATE_MEMBERS

    [ SerializeField ] 
    private GameObject _Promo0Skin = null;
    [ SerializeField ] 
    private GameObject _Promo1Skin = null;
    [ SerializeField ] 
    private GameObject _Promo2Skin = null;
    [ SerializeField ] 
    private GameObject _PromoXSkin = null;
    [ SerializeField ] 
    private GameObject _PromoRibbon = null;
    [ SerializeField ] 
    private TextMeshProUGUI _PromoLabel = null;
    [ SerializeField ] 
    private TextMeshProUGUI _ProductName = null;
    [ SerializeField ] 
    private GameObject _ProductSkin = null;
    [ SerializeField ] 
    private TextMeshProUGUI _ProductValue = null;
    [ SerializeField ] 
    private TextMeshProUGUI _TotalValue = null;
    [ SerializeField ]
    private GameObject _IconGlow = null;
    [ SerializeField ]
    private GameObject _PriceIcon = null;
    [ SerializeField ] 
    private TextMeshProUGUI _Price = null;

    private SpriteLibrary _spriteLibrary = null;
    /// <summary>
    /// Persists across Show calls, so keys absent from a later JSON keep their earlier values.
    /// </summary>
    private ShopVipData _shopVipData = new ShopVipData();
    private ShopVipEvent _onProductAction = new ShopVipEvent();
    private ResponseEventData _responseData = new ResponseEventData();

    #endregion // PRIVATE_MEMBERS

    #region PRIVATE_METHODS

    private void LinkExternalManagers()
    {
        if ( _spriteLibrary == null )
        {
            _spriteLibrary = MonoSingletonBase<SpriteLibrary>.Instance;
        }
    }

    #endregion // PRIVATE_METHODS

    #region PUBLIC_METHODS

    public void Show ( string serializedParams,
                       UnityAction<ResponseEventData> onProductAction )
    {
        // Only the exact empty string skips the refresh; the listener is replaced either way.
        if ( serializedParams != string.Empty )
        {
            LinkExternalManagers();

            JsonUtility.FromJsonOverwrite( serializedParams, _shopVipData );
            // The id is stored here rather than when the action fires, so actions report the
            // product most recently shown.
            _responseData.Data = _shopVipData.ProductId;

            SetPromoSkin();

            _ProductName.text = _shopVipData.ProductName;
            // The product value shows only for a positive PromoType: 1, 2 or 99 show it, while 0
            // or a negative value blank it.
            _ProductValue.text = _shopVipData.PromoType > 0 ? _shopVipData.ProductValue : string.Empty;
            _TotalValue.text = _shopVipData.TotalValue;
            // The glow follows IsUnlimited, which is false unless the JSON sets it.
            _IconGlow.SetActive( _shopVipData.IsUnlimited );

            _Price.text = _shopVipData.Price;
        }

        // Listeners are cleared unconditionally, so a null callback leaves the tile with no
        // listener.
        _onProductAction.RemoveAllListeners();

        if ( onProductAction != null )
        {
            _onProductAction.AddListener( onProductAction );
        }
    }

    /// <summary>
    /// Uses the same mapping as the currency tile after switching all five objects off: 1 and 2 get
    /// their skin plus the ribbon, 99 gets the X skin alone, and any other value gets the plain
    /// skin.
    /// </summary>
    void SetPromoSkin()
    {
        _Promo0Skin.SetActive( false );
        _Promo1Skin.SetActive( false );
        _Promo2Skin.SetActive( false );
        _PromoXSkin.SetActive( false );
        _PromoRibbon.SetActive( false );

        switch ( _shopVipData.PromoType )
        {
            case 1:
            {
                _Promo1Skin.SetActive( true );
                _PromoRibbon.SetActive( true );
                break;
            }
            case 2:
            {
                _Promo2Skin.SetActive( true );
                _PromoRibbon.SetActive( true );
                break;
            }
            case 99:
            {
                _PromoXSkin.SetActive( true );
                break;
            }
            default:
            {
                _Promo0Skin.SetActive( true );
                break;
            }
        }
        
        _PromoLabel.text = _shopVipData.PromoLabel;
    }

    /// <summary>
    /// The single payload is reused, and only Action is updated before the listener is called.
    /// </summary>
    public void OnProductAction ( string action )
    {
        _responseData.Action = SerializedEvent.GetSerializedAction<Actions>( action );

        _onProductAction.Invoke( _responseData );
    }

    #endregion // PUBLIC_METHODS

} // ShopVipEntry
