/*
 * Confirms sending a gift. It shows the recipient's avatar and the item's sprite and caption, and
 * OnSendGift runs the caller's action and then hides the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using JalraNix;

public class SendGiftScreen : MonoActorBase
{
	[SerializeField] private PlayerAvatar _RecipientAvatar;
	[SerializeField] private Image _ItemIcon;
	[SerializeField] private TextMeshProUGUI _ItemCaption;

	private SpriteLibrary _spriteLibrary;

	#region EVENTS / DELEGATES

	private UnityEvent _onSendGift = new UnityEvent();

	#endregion

	#region INTERNAL METHODS

	private void LinkExternalManagers()
	{
		if (_spriteLibrary == null)
            _spriteLibrary = SpriteLibrary.Instance;
	}

	public void Show(GameItem giftItem, string recipientName, string recipientAvatar, UnityAction onSendGift)
	{
		LinkExternalManagers();

		_RecipientAvatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), recipientName, recipientAvatar);

		// The item's Thumbnail doubles as its sprite library key.
		_ItemIcon.sprite = _spriteLibrary.GetSpriteByKey(giftItem.Thumbnail);
		_ItemCaption.text = giftItem.Description;

		// Passing null keeps the previous listener.
		if (onSendGift != null) {
			_onSendGift.RemoveAllListeners();
			_onSendGift.AddListener(onSendGift);
		}

		gameObject.SetActive(true);
	}
	#endregion

	#region PUBLIC METHODS

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnSendGift()
	{
		// The listener runs before the screen hides.
		_onSendGift.Invoke();
		Hide();
	}
	#endregion
}
