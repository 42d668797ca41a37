/*
 * Shows one received message with its sender. When the user replies, the screen hides and hands
 * the stored message id to the caller's listener.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using JalraNix;

public class ReadMessageScreen : MonoBehaviour
{
	[SerializeField] private PlayerAvatar _SenderAvatar;
	[SerializeField] private GameObject _AvatarGlow;
	[SerializeField] private GameObject _ReplyButton;
	[SerializeField] private TextMeshProUGUI _SentDate;
	[SerializeField] private TextMeshProUGUI _Message;

	/// <summary>
	/// Kept so that OnReply can report which message is being answered.
	/// </summary>
	private string _messageId;

	private StringUnityEvent _onReplyMessage = new StringUnityEvent();

	#region PUBLIC METHODS

	public void Show(string messageId, Sprite defaultSprite, int senderId, string senderName, string senderAvatar, bool glowAvatar, string sentDate, string message, UnityAction<string> onReplyMessage)
	{
		_messageId = messageId;
		_SenderAvatar.SetPlayer(defaultSprite, senderName, senderAvatar);

		_AvatarGlow.SetActive(glowAvatar);
		_SentDate.text = sentDate;
		_Message.text = message;

		// Hide Reply button for anonymous/System players
		_ReplyButton.SetActive(senderId > 0);

		// Passing null keeps the previous listener.
		if (onReplyMessage != null) {
			_onReplyMessage.RemoveAllListeners();
			_onReplyMessage.AddListener(onReplyMessage);
		}

		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnRead()
	{
		Hide();
	}

	public void OnReply()
	{
		// The screen hides first, and then the listener receives the message id.
		Hide();
		_onReplyMessage.Invoke(_messageId);
	}

	#endregion
}
