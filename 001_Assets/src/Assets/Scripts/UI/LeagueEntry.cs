/*
 * Shows one league row from a JSON string and reports button presses to a single listener supplied
 * by the caller. ShowEntry overwrites the stored parameters from the JSON and fills the title and
 * buy-in. It then picks which of the Join and Play buttons to show, keeps the tournament id in a
 * reusable response object and replaces the listener. OnLeagueAction turns an action name into an
 * Actions value and invokes the listener with that response. ShowEntry must run first, or the
 * action carries no id and reaches no listener.
 */
#region Namespaces
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using JalraNix;
#endregion

public class LeagueEntry : MonoActorBase
{
    #region Enumerators
    public enum Actions
    {
        DEFAULT,
        SHOW_PRIZE,
        JOIN,
        PLAY
    }
    #endregion

    #region Internal Data Class(es)
    [System.Serializable]
    public class LeagueEntryParams
    {
        public string TournamentId;
        public string Title;
        public string Buyin;
        public bool IsJoined;
        public bool IsJoinable;

        public LeagueEntryParams()
        {
            TournamentId = string.Empty;
            Title = string.Empty;
            Buyin = string.Empty;
            IsJoined = false;
            IsJoinable = false;
        }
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

    private class LeagueEntryEvent : UnityEvent<ResponseEventData> { }
    #endregion

    #region Serialized Unity Fields
    [SerializeField] private TextMeshProUGUI _Title = null;
    [SerializeField] private TextMeshProUGUI _Buyin = null;
    [SerializeField] private GameObject _JoinButton = null;
    [SerializeField] private GameObject _PlayButton = null;
    #endregion

    #region Private Variables
    private LeagueEntryParams _leagueEntryParams = new LeagueEntryParams();
    private LeagueEntryEvent _onLeagueAction = new LeagueEntryEvent();
    private ResponseEventData _responseEventData = new ResponseEventData();
    #endregion

    #region Business Logic
    public void ShowEntry(string serializedParams, UnityAction<ResponseEventData> onLeagueAction)
    {
        if (!string.IsNullOrEmpty(serializedParams))
        {
            // FromJsonOverwrite writes only the keys present in the JSON onto the existing object,
            // so a key missing from a later string keeps its value from the previous call.
            JsonUtility.FromJsonOverwrite(serializedParams, _leagueEntryParams);

            _Title.text = _leagueEntryParams.Title;
            _Buyin.text = _leagueEntryParams.Buyin;
            // With IsJoinable=true and IsJoined=false, Join shows and Play hides; the reverse
            // holds once joined. When not joinable, neither button shows.
            _JoinButton.SetActive(_leagueEntryParams.IsJoinable && !_leagueEntryParams.IsJoined);
            _PlayButton.SetActive(_leagueEntryParams.IsJoinable && _leagueEntryParams.IsJoined);

            // An empty or null string skips this block, so the previous tournament id stays in the
            // response.
            _responseEventData.Data = _leagueEntryParams.TournamentId;
        }

        // The listener is replaced even when the JSON was empty, and a null callback leaves none,
        // so OnLeagueAction then notifies nobody.
        _onLeagueAction.RemoveAllListeners();

        if (onLeagueAction != null)
        {
            _onLeagueAction.AddListener(onLeagueAction);
        }
    }
    #endregion

    #region Response to Events
    public void OnLeagueAction(string action)
    {
        // The one response object is reused on every press, so a listener that keeps it sees later
        // actions overwrite it.
        _responseEventData.Action = SerializedEvent.GetSerializedAction<Actions>(action);
        TraceLog("League Action: " + _responseEventData.Action + " TournamentId=" + _responseEventData.Data);
        _onLeagueAction.Invoke(_responseEventData);
    }
    #endregion
}
