/*
 * Drives one gold or chip package tile in the shop. Show merges a JSON string into a cached
 * ShopCurrencyData and stores the product id in the reused response payload. It then picks the
 * promo skin, fills the texts and VIP icon, shows the gold or chip stack for the package
 * thumbnail, and replaces the action listener. Later, OnProductAction maps an action string
 * through SerializedEvent and invokes that listener with the payload. The data, payload and event
 * all persist between calls, so a tile can be refilled in place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;

public class ShopCurrencyEntry : MonoActorBase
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
    /// Mirrors the JSON keys read by Show. ThumbnailId starts at 1 and PromoType at 0, so a first
    /// JSON lacking those keys yields thumbnail 1 and the plain promo skin.
    /// </summary>
    [ Serializable ]
    public class ShopCurrencyData
    {
        public string ProductId;
        public string ProductName;
        public string ProductValue;
        public string ProductBonus;
        public string TotalValue;
        public string VipBonus;
        public string VipIconKey;
        public string Price;
        public string PriceCurrency;
        public string PromoLabel;
        public int PromoType;
        public int ThumbnailId;
        public bool IsGold;

        public ShopCurrencyData()
        {
            ProductId = string.Empty;
            ProductName = string.Empty;
            ProductValue = string.Empty;
            ProductBonus = string.Empty;
            TotalValue = string.Empty;
            VipBonus = string.Empty;
            VipIconKey = string.Empty;
            Price = string.Empty;
            PriceCurrency = string.Empty;
            PromoLabel = string.Empty;
            PromoType = 0;
            ThumbnailId = 1;
            IsGold = false;
        }
    }

    private class ShopCurrencyEvent : UnityEvent<ResponseEventData> {}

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

    /// <summary>
    /// After each SetPromoSkin call, exactly one of the four skins is active, with the ribbon added
    /// for types 1 and 2.
    /// </summary>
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
    private GameObject _ProductBonusSkin = null;
    [ SerializeField ] 
    private TextMeshProUGUI _ProductBonus = null;
    [ SerializeField ]
    private GameObject _Vip = null;
    [ SerializeField ]
    private Image _VipIcon = null;
    [ SerializeField ]
    private TextMeshProUGUI _VipBonus = null;
    [ SerializeField ]
    private GameObject _ProductSkin = null;
    [ SerializeField ] 
    private TextMeshProUGUI _ProductValue = null;
    [ SerializeField ] 
    private TextMeshProUGUI _TotalValue = null;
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

    private SpriteLibrary _spriteLibrary = null;
    /// <summary>
    /// Persists across Show calls, because FromJsonOverwrite leaves fields missing from the JSON at
    /// their previous values.
    /// </summary>
    private ShopCurrencyData _shopCurrencyData = new ShopCurrencyData();
    private ShopCurrencyEvent _onProductAction = new ShopCurrencyEvent();
    /// <summary>
    /// Its Data is set in Show rather than when the action fires. An action fired before any
    /// non-empty Show therefore carries the base class's initial Data.
    /// </summary>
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
        // An exact empty string skips the whole refresh and keeps the old data and product id, but
        // the listener below is still replaced.
        if ( serializedParams != string.Empty )
        {
            // This must come before the VIP icon lookup, which uses _spriteLibrary without a null
            // check.
            LinkExternalManagers();

            JsonUtility.FromJsonOverwrite( serializedParams, _shopCurrencyData );
            _responseData.Data = _shopCurrencyData.ProductId;

            // This runs after the overwrite because it reads PromoType and PromoLabel from the
            // freshly merged data.
            SetPromoSkin();

            _ProductName.text = _shopCurrencyData.ProductName;
            _ProductBonus.text = _shopCurrencyData.ProductBonus;
            // The bonus badge shows only when ProductBonus is non-empty: "+10%" shows it, while ""
            // or a key never supplied hides it. _ProductSkin below applies the same test.
            _ProductBonusSkin.SetActive( string.IsNullOrEmpty( _shopCurrencyData.ProductBonus ) == false );

            _VipIcon.sprite = _spriteLibrary.GetSpriteByKey( _shopCurrencyData.VipIconKey );
            _VipBonus.text = _shopCurrencyData.VipBonus;

            // Both stacks are hidden before one is shown, so switching a reused tile between gold
            // and chips leaves no leftover graphic.
            _GoldStack.Hide();
            _ChipStack.Hide();

            if ( _shopCurrencyData.IsGold == true )
            {
                _GoldStack.Show( _shopCurrencyData.ThumbnailId );
            }
            else
            {
                _ChipStack.Show( _shopCurrencyData.ThumbnailId );
            }

            _ProductSkin.SetActive( string.IsNullOrEmpty( _shopCurrencyData.ProductBonus ) == false );

            _ProductValue.text = _shopCurrencyData.ProductValue;
            _TotalValue.text = _shopCurrencyData.TotalValue;
            
            // The price icon appears only for chip packages, the same rule the confirmation view
            // applies.
            _PriceIcon.SetActive( _shopCurrencyData.IsGold == false );
            _Price.text = _shopCurrencyData.Price;
            _PriceCurrency.text = _shopCurrencyData.PriceCurrency;
        }

        // Listeners are always cleared, so passing null detaches the previous callback and later
        // actions reach no one.
        _onProductAction.RemoveAllListeners();

        if ( onProductAction != null )
        {
            _onProductAction.AddListener( onProductAction );
        }
    }

    /// <summary>
    /// Maps PromoType to skins after switching all five objects off. Types 1 and 2 show their own
    /// skin plus the ribbon, 99 shows the X skin without a ribbon, and any other value, such as 0
    /// or 3, falls back to the plain skin.
    /// </summary>
    void SetPromoSkin()
    {
        _Promo0Skin.SetActive( false );
        _Promo1Skin.SetActive( false );
        _Promo2Skin.SetActive( false );
        _PromoXSkin.SetActive( false );
        _PromoRibbon.SetActive( false );

        switch ( _shopCurrencyData.PromoType )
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
        
        _PromoLabel.text = _shopCurrencyData.PromoLabel;
    }

    public void OnProductAction ( string action )
    {
        // Show already stored the product id, so only the action changes here, and the listener
        // receives the same payload object every time.
        _responseData.Action = SerializedEvent.GetSerializedAction<Actions>( action );

        _onProductAction.Invoke( _responseData );
    }

    #endregion // PUBLIC_METHODS

} // ShopCurrencyEntry
