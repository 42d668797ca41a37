/*
 * Displays one inventory row. ShowEntry overwrites a reused params object from JSON, resolves the
 * numeric item id through the game data manager, and fills the icon, the name and an "x N"
 * quantity from the looked-up item. The caller's callback becomes the only listener of a private
 * event. OnItemAction fires that event with a reused response that holds the item id string and
 * the parsed action.
 */
using JalraNix;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class ItemEntry : MonoActorBase
{
    #region Enumerators
    public enum Actions
    {
        DEFAULT,
        ITEM_SELECT,
        BUY_ITEM,
        USE_ITEM
    }
    #endregion

    #region Inspector Variables
    [SerializeField] private Image _ItemIcon = null;
    [SerializeField] private TextMeshProUGUI _ItemName = null;
    [SerializeField] private TextMeshProUGUI _Quantity = null;    
    #endregion

    #region Local Variables    
    private ItemEntryParams _itemEntryParams = new ItemEntryParams();
    private ItemEvent _onItemAction = new ItemEvent();
    private ResponseEventData _responseData = new ResponseEventData();    
    #endregion

    #region External Manager Data
    private SpriteLibrary _spriteLibrary = null;
    private GameDataManager _gameDataManager = null;
    #endregion    

    #region Internal Data Class
    [Serializable]
    public class ItemEntryParams
    {
        public string ItemId;
        public int Quantity;

        public ItemEntryParams()
        {
            ItemId = string.Empty;
            Quantity = 0;
        }
    }

    private class ItemEvent : UnityEvent<ResponseEventData> { }

    [Serializable]
    public class ResponseEventData : ActorEventBase
    {        
        public Actions Action = Actions.DEFAULT;
    }
    #endregion

    #region Setup External Managers
    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
            _spriteLibrary = SpriteLibrary.Instance;

        if (_gameDataManager == null)
            _gameDataManager = GameDataManager.Instance;
    }

    #endregion

    #region Business Logic
    public void ShowEntry(string serializedParams, UnityAction<ResponseEventData> onItemAction)
    {
        LinkExternalManagers();

        if (serializedParams != string.Empty)
        {
            // Fields absent from the JSON keep their earlier values. ItemId must be an integer
            // string here, because Convert.ToInt32 throws on text such as "" or "abc".
            JsonUtility.FromJsonOverwrite(serializedParams, _itemEntryParams);

            GameItem gameItem = _gameDataManager.GameItems.GetData(Convert.ToInt32(_itemEntryParams.ItemId));

            // If the id has no matching game item, the row keeps its previous visuals and its
            // previous Data.
            if(gameItem != null)
            {
                if (_ItemIcon != null)
                    _ItemIcon.sprite = _spriteLibrary.GetSpriteByKey(gameItem.Thumbnail);

                if (_ItemName != null)
                    _ItemName.text = gameItem.ItemName;

                if (_Quantity != null)
                    _Quantity.text = "x " + _itemEntryParams.Quantity.ToString();
                
                // The id string is kept as Data so the listener can look the item up again.
                _responseData.Data = _itemEntryParams.ItemId;
            }            
        }
        // The callback replaces rather than adds, so a pooled row reused by a new owner reports
        // only to the latest callback. A null callback keeps the old listener.
        if (onItemAction != null)
        {
            _onItemAction.RemoveAllListeners();
            _onItemAction.AddListener(onItemAction);
        }
    }
    #endregion

    #region Response to Events
    public void OnItemAction (string action)
    {
        // The action string from the UI overwrites Action on the shared response; Data stays as
        // set by the last ShowEntry.
        _responseData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
        _onItemAction?.Invoke(_responseData);
    }
    #endregion
}
