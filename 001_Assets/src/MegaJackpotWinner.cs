/*
 * Shows a jackpot winner's avatar, prize text and date, and passes tapped actions such as viewing
 * the profile, sending an invitation or sending a message to a listener. Show stores acctId in the
 * event's Data field, so every action carries the winner's account.
 */
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using TMPro;

public class MegaJackpotWinner : MonoActorBase
{
    [SerializeField] private PlayerAvatar _PlayerAvatar = null;
    [SerializeField] private TextMeshProUGUI _JackpotPrize = null;
    [SerializeField] private TextMeshProUGUI _DateWon = null;

    private JackpotWinnerEvent _onJackpotWinnerAction = new JackpotWinnerEvent();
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
        VIEW_PROFILE,
        SEND_INVITATION,
        SEND_MESSAGE
    }

    private class JackpotWinnerEvent : UnityEvent<ResponseEventData>{}

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void Show(Sprite defaultAvatar, string acctId, string facebookId, string firstName, string jackpotPrize, string dateWon, UnityAction<ResponseEventData> onJackpotWinnerAction)
    {
        this.gameObject.SetActive(true);
        _PlayerAvatar.SetPlayer(defaultAvatar, firstName, facebookId);
        _JackpotPrize.text = jackpotPrize;
        _DateWon.text = dateWon;

        // A null callback keeps whatever listener an earlier Show registered.
        if(onJackpotWinnerAction != null)
        {
            _onJackpotWinnerAction.RemoveAllListeners();
            _onJackpotWinnerAction.AddListener(onJackpotWinnerAction);
        }

        _responseData.Data = acctId;
    }
    
    public void OnJackpotWinnerAction(string action)
    {
        // The action string is converted through SerializedEvent, and the same _responseData
        // instance is sent on every call.
        _responseData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
        _onJackpotWinnerAction.Invoke(_responseData);
    }
} //End of class MegaJackpotWinner
