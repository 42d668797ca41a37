/*
 * Shows one gift row: the gift's value from the item data, the sender's avatar and an online glow.
 * Every action is reported with the sender's account and the gift's data id. The sprite library
 * and game data manager are fetched on the first ShowEntry and reused. OnGiftAction relies on the
 * ids and listener that ShowEntry stored.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using JalraNix;
using JalraNix.UI;

public class GiftEntry : JalraNix.MonoActorBase
{
	[SerializeField] TextMeshProUGUI	_GiftValue;
	[SerializeField] PlayerAvatar 		_SenderAvatar;
	[SerializeField] GameObject 		_AvatarGlow;

	private SpriteLibrary				_spriteLibrary;
	private GameDataManager				_gameDataManager;
	private GiftEntryEvent 				_onGiftAction = new GiftEntryEvent();
	private ResponseEventData 			_responseEventData = new ResponseEventData();

	private void LinkExternalManagers()
	{
		if (_spriteLibrary == null)
		{
			_spriteLibrary = SpriteLibrary.Instance;
		}
		if (_gameDataManager == null)
		{
			_gameDataManager = GameDataManager.Instance;
		}
	}

	// Populates the UI for this row
	public void ShowEntry(GiftEntryParams giftEntryParams, UnityAction<ResponseEventData> onGiftAction)
	{
		LinkExternalManagers();

		// ItemId must be a decimal integer string; Convert.ToInt32 throws on the empty default or
		// on non-numeric text.
		GameItem giftItem = _gameDataManager.GameItems.GetData(System.Convert.ToInt32(giftEntryParams.ItemId));
		// An unknown item shows a blank value; N0 groups digits with no decimals, e.g. 25000 shows
		// as "25,000" in an en-US culture.
		_GiftValue.text = (giftItem != null) ? giftItem.BonusUnits.ToString("N0") : string.Empty;
		_SenderAvatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), giftEntryParams.Name, giftEntryParams.Avatar);
		// The glow follows IsOnline on every call, so a reused row drops the glow of its previous
		// sender.
		_AvatarGlow.SetActive(giftEntryParams.IsOnline);

		// Reset event listeners
		_onGiftAction.RemoveAllListeners();
		if (onGiftAction != null)
		{
			_onGiftAction.AddListener(onGiftAction);
		}
		// Command holds the sender's account and Data holds the gift record id, so the listener
		// gets both for either action.
		_responseEventData.Command = giftEntryParams.AcctId;
		_responseEventData.Data = giftEntryParams.DataId;
	}

	public void OnGiftAction(string action)
	{
		_responseEventData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
		_onGiftAction.Invoke(_responseEventData);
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

	private class GiftEntryEvent : UnityEvent<ResponseEventData> {}

	public enum Actions
	{
		DEFAULT,
		COLLECT_GIFT,
		GIFT_BACK
	}

	public class GiftEntryParams
	{
		public string DataId;
		public string ItemId;
		public string AcctId;
		public string Name;
		public string Avatar;
		public bool IsOnline;

		public GiftEntryParams()
		{
			DataId 		= string.Empty;
			ItemId 		= string.Empty;
			AcctId 		= string.Empty;
			Name 		= string.Empty;
			Avatar 		= string.Empty;
			IsOnline 	= false;
		}
	}
}
