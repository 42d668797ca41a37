/*
 * Drives one shop product tile. ShowEntry merges a JSON string into a cached ProductEntryData,
 * shows the icon, name and price, and registers one listener. OnShopItemAction maps an action
 * string through SerializedEvent to an Actions value and sends it, with the product id, to that
 * listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;

public class ProductEntry : MonoActorBase
{
    #region NESTED_CLASSES

    /// <summary>
    /// This payload is sent to the listener: Action says what was requested, and the inherited Data
    /// carries the product id.
    /// </summary>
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
    /// This is the shape expected in the JSON given to ShowEntry; JsonUtility fills only the fields
    /// whose names match the JSON keys.
    /// </summary>
    [ Serializable ]
    public class ProductEntryData
    {
        public string ProductId;
        public string IconKey;
        public string Name;
        public string Price;

        public ProductEntryData()
        {
            ProductId = string.Empty;
            IconKey = string.Empty;
            Name = string.Empty;
            Price = string.Empty;
        }
    }

    private class ProductEntryEvent : UnityEvent<ResponseEventData> {}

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
    private Image _ProductIcon = null;
    [ SerializeField ] 
    private Image _PriceIcon = null;
    [ SerializeField ] 
    private TextMeshProUGUI _ProductName = null;
    [ SerializeField ] 
    private TextMeshProUGUI _ProductPrice = null;

    private SpriteLibrary _spriteLibrary = null;

    /// <summary>
    /// This persists across calls because FromJsonOverwrite replaces only the fields present in the
    /// JSON. For example, a Price of "100" stays if the next JSON has no Price key.
    /// </summary>
    private ProductEntryData _productEntryData = new ProductEntryData();
    private ProductEntryEvent _onProductAction = new ProductEntryEvent();
    /// <summary>
    /// One instance is reused for every invocation, so a listener that keeps the reference will see
    /// it change on the next action.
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

    public void ShowEntry ( string serializedParams,
                            UnityAction<ResponseEventData> onProductAction )
    {
        // Only the exact empty string skips the update, and the cached data and widgets then keep
        // whatever the last call set.
        if ( serializedParams != string.Empty )
        {
            JsonUtility.FromJsonOverwrite( serializedParams, _productEntryData );

            LinkExternalManagers();
        
            if ( _ProductIcon != null )
            {
                _ProductIcon.sprite = _spriteLibrary.GetSpriteByKey( _productEntryData.IconKey );
            }
            if ( _ProductName != null )
            {
                _ProductName.text = _productEntryData.Name;
            }
            if ( _ProductPrice != null )
            {
                _ProductPrice.text = _productEntryData.Price;
            }
        }

        // A null callback leaves the earlier listener in place. A non-null one replaces all
        // listeners, so at most one is attached.
        if ( onProductAction != null )
        {
            _onProductAction.RemoveAllListeners();
            _onProductAction.AddListener( onProductAction );
        }
    }

    public void OnShopItemAction ( string action )
    {
        _responseData.Action = SerializedEvent.GetSerializedAction<Actions>( action );
        // The product id is read when the action fires, so it reflects the most recent non-empty
        // ShowEntry; before any data arrives it is empty.
        _responseData.Data = _productEntryData.ProductId;

        _onProductAction.Invoke( _responseData );
    }

    #endregion // PUBLIC_METHODS

} // ProductEntry
