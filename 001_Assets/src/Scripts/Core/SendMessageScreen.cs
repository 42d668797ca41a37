/*
 * Compose screen for private messages, with a rate limit kept in this instance's fields. Show
 * records the recipient and opens only when IsOkToSend allows; otherwise it shows a wait error and
 * stays hidden. OnSendMessage hands non-empty, cleaned text to the listener and stamps the send
 * time and recipient.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JalraNix;
using JalraNix.Utilities;

public class SendMessageScreen : MonoActorBase
{
	[SerializeField] private PlayerAvatar _RecipientAvatar;
	[SerializeField] private InputField _MessageInput;

	private SpriteLibrary _spriteLibrary;
	private NotificationManager _notificationManager;
	/// <summary>
	/// The default value is never read, because IsOkToSend uses it only after a first send has set
	/// _lastRecipientId.
	/// </summary>
	private DateTime _lastSentDate = new DateTime();
	private string _recipientId = string.Empty;
	private string _lastRecipientId = string.Empty;

	private StringUnityEvent _onSendMessage = new StringUnityEvent();

	#region INTERNAL METHODS

	private void LinkExternalManagers()
	{
		if (_spriteLibrary == null) 
            _spriteLibrary = SpriteLibrary.Instance;

		if (_notificationManager == null) 
            _notificationManager = NotificationManager.Instance;
	}
	#endregion

	#region PUBLIC METHODS

	public void Show(InboxEntry.InboxEntryParams messageData, UnityAction<string> onSendMessage)
	{
		LinkExternalManagers();
		// Set before the check because IsOkToSend compares it with the last recipient.
		_recipientId = messageData.Data;

		if (IsOkToSend()) 
		{
			_RecipientAvatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), messageData.Name, messageData.Avatar);
			_MessageInput.text = string.Empty;

			if (onSendMessage != null) 
			{
				_onSendMessage.RemoveAllListeners();
				_onSendMessage.AddListener(onSendMessage);
			}

			gameObject.SetActive(true);
		} 
		else 
		{
			_notificationManager.ShowError(NotificationManager.ErrorCodes.SEND_MESSAGE_WAIT);
			gameObject.SetActive(false);
		}
	}

	private bool IsOkToSend()
	{
		bool okToSend = false;

		if (_lastRecipientId != string.Empty) {
			long minElapsed = DateTimeUtils.GetTimeDiff(_lastSentDate, DateTime.Now, DateTimeUtils.TimeIntervals.MINUTES);

			// The same recipient needs more than 15 minutes since the last send, and another
			// recipient more than 5. For example, 10 minutes after messaging A, A is refused and B
			// is allowed.
			if ((_lastRecipientId == _recipientId && minElapsed > 15) || (_lastRecipientId != _recipientId && minElapsed > 5)) {
				okToSend = true;
			}
		} else {
			okToSend = true;
		}

		return okToSend;
	}


	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnSendMessage()
	{
		// Empty input is ignored and the screen stays open. Because the timer is stamped only
		// here, opening and closing the screen without sending does not restart the wait.
		if (_MessageInput.text != string.Empty) 
		{
			_onSendMessage.Invoke(StringUtils.CleanForDbEntry(_MessageInput.text));
			_lastSentDate = DateTime.Now;
			_lastRecipientId = _recipientId;
			Hide();
		}
	}

	#endregion
}
