/*
 * Shows one inbox message row with its text, sender avatar and unread marker. Each action is
 * passed to one listener along with the message's Data string. ShowEntry links the sprite library,
 * fills the row and stores the listener and data. OnInboxAction reports an action using them.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;

public class InboxEntry : JalraNix.MonoActorBase
{
	[SerializeField] TextMeshProUGUI	_Content;
	[SerializeField] PlayerAvatar 		_SenderAvatar;
	[SerializeField] GameObject 		_UnreadMarker;

	private SpriteLibrary				_spriteLibrary;
	private InboxEntryEvent 			_onInboxAction = new InboxEntryEvent();
	private ResponseEventData 			_responseEventData = new ResponseEventData();

	private void LinkExternalManagers()
	{
		if (_spriteLibrary == null)
		{
			_spriteLibrary = SpriteLibrary.Instance;
		}
	}

	// Populates the UI for this row
	public void ShowEntry(InboxEntryParams inboxEntryParams, UnityAction<ResponseEventData> onInboxAction)
	{
		LinkExternalManagers();

		_Content.text = inboxEntryParams.Content;
		_SenderAvatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), inboxEntryParams.Name, inboxEntryParams.Avatar);
		// Set on every call, so a reused row loses its marker when the new message has IsUnread
		// false.
		_UnreadMarker.SetActive(inboxEntryParams.IsUnread);

		// Reset event listeners
		_onInboxAction.RemoveAllListeners();
		// The listeners were cleared just above, so a null callback leaves the row with no
		// listener.
		if (onInboxAction != null)
		{
			_onInboxAction.AddListener(onInboxAction);
		}
		// Whatever action is chosen, this string is what the listener receives as the message's
		// data.
		_responseEventData.Data = inboxEntryParams.Data;
	}

	public void OnInboxAction(string action)
	{
		_responseEventData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
		// The same response object goes out on each press, with only Action changed.
		_onInboxAction.Invoke(_responseEventData);
	}

	[System.Serializable]
	public class ResponseEventData : ActorEventBase
	{
		public Actions Action;

		public ResponseEventData()
		{
			Action = Actions.DEFAULT;
		}
	}

	private class InboxEntryEvent : UnityEvent<ResponseEventData> {}

	public enum Actions
	{
		DEFAULT,
		READ_MESSAGE,
		VIEW_PROFILE
	}

	[System.Serializable]
	public class InboxEntryParams
	{
		public string Data;
		public string Name;
		public string Avatar;
		public string Content;
		public bool IsUnread;

		public InboxEntryParams()
		{
			Data 		= string.Empty;
			Name 		= string.Empty;
			Avatar 		= string.Empty;
			Content 	= string.Empty;
			IsUnread 	= false;
		}
	}
}
