/*
 * Displays one chat message with a sender avatar, laid out either as the player's own message or
 * as someone else's, and reports button actions to a caller-supplied listener. ShowEntry fills
 * _chatEntryParams from JSON and replaces the listener. OnChatAction later turns an action string
 * into a ResponseEventData tagged with the DataId from the last ShowEntry.
 */
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.Utilities;
using TMPro;

public class ChatEntry : MonoActorBase
{
    [SerializeField] private TextMeshProUGUI _TextMessage = null;
    [SerializeField] private PlayerAvatar _SenderAvatar = null;
    [SerializeField] private GameObject _SepLeftAligned = null;
    [SerializeField] private GameObject _SepRightAligned = null;

    private SpriteLibrary _spriteLibrary = null;
    /// <summary>
    /// Reused across ShowEntry calls. FromJsonOverwrite replaces only the fields present in the
    /// JSON, so keys missing from a later payload keep their previous values.
    /// </summary>
    private ChatEntryParams _chatEntryParams = new ChatEntryParams();
    private ChatEntryEvent _onChatAction = new ChatEntryEvent();
    /// <summary>
    /// The same instance is sent on every OnChatAction, so listeners receive the same object each
    /// time and should copy whatever they keep.
    /// </summary>
    private ResponseEventData _responseData = new ResponseEventData();

    [System.Serializable]
    public class ChatEntryParams
    {
        public string DataId;
        public string Name;
        public string Avatar;
        public string Content;
        public bool IsPlayerMessage;
        public ChatEntryParams()
        {
            DataId = string.Empty;
            Name = string.Empty;
            Avatar = string.Empty;
            Content = string.Empty;
            IsPlayerMessage = false;
        }
    }

    [System.Serializable]
    public class ResponseEventData : ActorEventBase
    {
        public Actions Action;
        public string DataId;
        public string ActionData;
        public ResponseEventData()
        {
            Action = Actions.DEFAULT;
            DataId = string.Empty;
            ActionData = string.Empty;
        }
    }

    public enum Actions
    {
        DEFAULT
    }

    private class ChatEntryEvent : UnityEvent<ResponseEventData>{}

    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null) _spriteLibrary = SpriteLibrary.Instance;
    }

    public void ShowEntry(string serializedParams, UnityAction<ResponseEventData> onChatAction)
    {
        LinkExternalManagers();
        // An empty string leaves the displayed content unchanged, but the listener below is still
        // replaced.
        if (serializedParams != string.Empty) 
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _chatEntryParams);
            // Only the exact key "TW" is looked up as a sprite. Any other avatar value falls back
            // to DEFAULT, while the raw value is still passed as the third argument.
            string setAvatar = _chatEntryParams.Avatar == "TW" ? _chatEntryParams.Avatar : "DEFAULT";
            _SenderAvatar.SetPlayer(_spriteLibrary.GetSpriteByKey(setAvatar), _chatEntryParams.Name, _chatEntryParams.Avatar);
            _TextMessage.text = _chatEntryParams.Content;

            // Sibling order and alignment together put the player's own text first at bottom-right
            // and other messages last at bottom-left. The matching separator follows the same
            // flag.
            if(_chatEntryParams.IsPlayerMessage)
            {
                _TextMessage.transform.SetAsFirstSibling();
                _TextMessage.alignment = TextAlignmentOptions.BottomRight;
            }
            else
            {
                _TextMessage.transform.SetAsLastSibling();
                _TextMessage.alignment = TextAlignmentOptions.BottomLeft;
            }

            _SepLeftAligned.SetActive(!_chatEntryParams.IsPlayerMessage);
            _SepRightAligned.SetActive(_chatEntryParams.IsPlayerMessage);
        }

        // Clearing first means a null callback leaves the entry with no listener, rather than
        // keeping an earlier one.
        _onChatAction.RemoveAllListeners();

        if(onChatAction != null)
        {
            _onChatAction.AddListener(onChatAction);
        }
    }

    public void OnChatAction(string action)
    {
        // The action string is converted to Actions through SerializedEvent. ActionData is always
        // sent empty.
        _responseData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
        _responseData.DataId = _chatEntryParams.DataId;
        _responseData.ActionData = string.Empty;
        _onChatAction.Invoke(_responseData);
    }
} //End of class ChatEntry
