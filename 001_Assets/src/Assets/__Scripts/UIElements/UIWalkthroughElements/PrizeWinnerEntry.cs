/*
 * Shows one prize winner row: an avatar with a caller-supplied default sprite, the prize, the date
 * won, and a gold or chips icon. Show activates the row, fills it and keeps the account id, which
 * OnPrizeWinnerAction sends with the parsed action.
 */
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using TMPro;

public class PrizeWinnerEntry : MonoActorBase
{
    [SerializeField] private PlayerAvatar _PlayerAvatar = null;
    [SerializeField] private TextMeshProUGUI _Prize = null;
    [SerializeField] private TextMeshProUGUI _DateWon = null;
    [SerializeField] private GameObject _GoldIcon = null;
    [SerializeField] private GameObject _ChipsIcon = null;

    private PrizeWinnerEvent _onPrizeWinnerAction = new PrizeWinnerEvent();
    private ResponseEventData _responseData = new ResponseEventData();

    [System.Serializable]
    public class ResponseEventData : ActorEventBase
    {
        public Actions Action;
        public ResponseEventData()
        {
            Action = Actions.DEFAULT;
        }
    }

    public enum Actions
    {
        DEFAULT,
        VIEW_PROFILE
    }

    private class PrizeWinnerEvent : UnityEvent<ResponseEventData>{}

    public void Show(Sprite defaultAvatar, string acctId, string avatar, string name, string prize, string dateWon, bool isGold, UnityAction<ResponseEventData> onPrizeWinnerAction)
    {
        this.gameObject.SetActive(true);
        _PlayerAvatar.SetPlayer(defaultAvatar, name, avatar);
        _Prize.text = prize;
        _DateWon.text = dateWon;
        // Exactly one icon is shown: isGold true shows gold and hides chips, and false does the
        // reverse.
        _GoldIcon.SetActive(isGold);
        _ChipsIcon.SetActive(!isGold);

        // Listeners are cleared only when a new callback is given, so a null callback keeps the
        // listener from an earlier Show.
        if (onPrizeWinnerAction != null)
        {
            _onPrizeWinnerAction.RemoveAllListeners();
            _onPrizeWinnerAction.AddListener(onPrizeWinnerAction);
        }

        // The account id is the Data that every action reports, even if Show had no callback.
        _responseData.Data = acctId;
    }

    public void OnPrizeWinnerAction(string action)
    {
        _responseData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
        // The shared response object is reused, so only Action changes between presses on the same
        // row.
        _onPrizeWinnerAction.Invoke(_responseData);
    }
} //End of class PrizeWinnerEntry
