/*
 * Drives an inbox panel with three tabbed sections. Showing it clears every tab, turns the first
 * one on and refreshes the unread counters. Selecting the first tab rebuilds the mail list from
 * pooled entry objects filled from the user data manager. Clicking an entry opens a read view with
 * the sender's name, avatar sprite and send date. Reading, replying and link requests all go to
 * one caller-supplied listener through a single reused event data object. Show links the singleton
 * managers, so it must run before UpdateInboxCounters or any tab selection.
 */
#region NameSpaces
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JalraNix;
using JalraNix.Utilities;
using TMPro;
#endregion

public class UserInboxScreen : MonoActorBase
{
    #region Types

    // Event dispatching object
    private class UserInboxEvent : UnityEvent<ResponseEventData> { };
    public enum Actions { DEFAULT, READ_MESSAGE, REPLY_MESSAGE, GO_TO_URL };

    [System.Serializable]
    public class ResponseEventData : ActorEventBase
    {
        /// <summary>
        /// Which action is being reported; the inherited Data carries the message id for read and
        /// reply, or the URL for GO_TO_URL.
        /// </summary>
        public Actions Action;

        public ResponseEventData()
        {
            Action = Actions.DEFAULT;
        }
    }
    #endregion

    #region Serialized Unity Fields
    [SerializeField] private Toggle[] _TabButtons = null;
    [SerializeField] private GameObject _MessagesPanel = null;
    [SerializeField] private GameObject _GiftsPanel = null;
    [SerializeField] private GameObject _MorePanel = null;
    [SerializeField] private ReadMessageScreen _ReadMessageScreen = null;
    [SerializeField] private InboxCounter _MessagesCounter = null;
    [SerializeField] private InboxCounter _GiftsCounter = null;
    /// <summary>
    /// The same key is used to spawn entries and to clear them, so both calls act on one pool.
    /// </summary>
    [SerializeField] private string _InboxPoolKey = null;
    #endregion

    #region Private Variables
    private SpriteLibrary _spriteLibrary;
    private ObjectPoolManager _objectPoolManager;
    private UserDataManager _userDataManager;
    private UserInboxEvent _onInboxAction = new UserInboxEvent();
    /// <summary>
    /// One instance is reused for every dispatch, so a listener that keeps the reference will see
    /// it overwritten by the next action.
    /// </summary>
    private ResponseEventData _responseEventData = new ResponseEventData();
    #endregion

    #region Private Methods
    /// <summary>
    /// Each manager is fetched only while still null, so repeated Show calls do not query the
    /// singletons again.
    /// </summary>
    private void LinkExternalManagers()
    {
        if (_objectPoolManager == null)
            _objectPoolManager = ObjectPoolManager.Instance;

        if (_spriteLibrary == null)
            _spriteLibrary = SpriteLibrary.Instance;

        if(_userDataManager == null)
            _userDataManager = UserDataManager.Instance;
    }
    #endregion

    #region Public Methods
    public void Show(UnityAction<ResponseEventData> onInboxAction)
    {
        LinkExternalManagers();
        gameObject.SetActive(true);
        // Opening the inbox always starts on the list, not on a message left open last time.
        _ReadMessageScreen.Hide();
        // Turning every toggle off first makes setting the first toggle on below a real change, so
        // Unity raises its value-changed event even if it was already on.
        DisableTabButtons();

        // A null callback keeps whatever listener a previous Show registered.
        if (onInboxAction != null)
        {
            // Reset events
            _onInboxAction.RemoveAllListeners();
            _onInboxAction.AddListener(onInboxAction);
        }

        // Index 0 is the messages tab in OnTabSelect.
        _TabButtons[0].isOn = true;
        UpdateInboxCounters();
    }

    public void UpdateInboxCounters()
    {
        _MessagesCounter.UpdateCounter(_userDataManager.GetTotalUnreadMessages(UserMessage.MessageTypes.MAIL));
        // The gifts counter is always set to zero here.
        _GiftsCounter.UpdateCounter(0);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void ClearMessages()
    {
        _objectPoolManager.ClearObjectPool(_InboxPoolKey);
    }

    private void DisableTabButtons()
    {
        foreach(Toggle tabButton in _TabButtons)
        {
            tabButton.isOn = false;
        }
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// tabId is a number in text form. 0 shows messages, 1 gifts and 2 more. Convert.ToInt32 throws
    /// on non-numeric text, and an index outside _TabButtons throws too. Work happens only when
    /// that toggle is on, so the off event from the tab being left changes nothing. Example: "1"
    /// activates only the gifts panel and does not rebuild the list.
    /// </summary>
    public void OnTabSelect(string tabId)
    {
        // Cast tabId to index
        int tabIndex = System.Convert.ToInt32(tabId);

        if (_TabButtons[tabIndex].isOn)
        {
            _MessagesPanel.SetActive(tabIndex == 0 ? true : false);
            _GiftsPanel.SetActive(tabIndex == 1 ? true : false);
            _MorePanel.SetActive(tabIndex == 2 ? true : false);

            if(tabIndex == 0)
                PopulateUserInbox();
        }
    }

    private void PopulateUserInbox()
    {
        // Emptying the pool first keeps a second selection of the tab from duplicating entries.
        ClearMessages();
        List<UserMessage> userMessages = _userDataManager.GetMessagesByType(UserMessage.MessageTypes.MAIL, true);

        foreach (UserMessage userMessage in userMessages)
        {
            // A started coroutine runs up to its first yield at once, so each entry is spawned and
            // appended in list order before the next message is handled.
            StartCoroutine(CoCreateInboxEntry(userMessage));
        }
    }

    private IEnumerator CoCreateInboxEntry(UserMessage userMessage)
    {
        // A failed spawn, or a clone without an InboxEntry, is skipped without any report.
        GameObject goClone = _objectPoolManager.Spawn(_InboxPoolKey, Vector3.zero, string.Empty, false);

        if (goClone != null)
        {
            InboxEntry inboxEntry = goClone.GetComponent<InboxEntry>();

            if(inboxEntry != null)
            {
                // The id travels as text in Data and OnReadMessage converts it back. An entry
                // counts as unread when Status equals 1.
                inboxEntry.ShowEntry(
                    new InboxEntry.InboxEntryParams()
                    {
                        Data = userMessage.Id.ToString(),
                        Name = _userDataManager.GetSenderName(userMessage.SenderId),
                        Avatar = _userDataManager.GetSenderAvatar(userMessage.SenderId),
                        Content = userMessage.Content,
                        IsUnread = userMessage.Status == 1
                    },
                    OnReadMessage
                );

                // Moving the entry to the end keeps the display order the same as the message
                // list.
                inboxEntry.transform.SetAsLastSibling();
            }
        }
        yield return null;
    }

    /// <summary>
    /// An id that no longer matches a stored message gives null, and then nothing is shown or
    /// dispatched.
    /// </summary>
    private void OnReadMessage(InboxEntry.ResponseEventData responseData)
    {
        // Cast back to Id
        int messageId = System.Convert.ToInt32(responseData.Data);
        UserMessage userMessage = _userDataManager.UserMessages.GetData(messageId);

        // Is this a valid message?
        if (userMessage != null)
        {
            string senderAvatar = _userDataManager.GetSenderAvatar(userMessage.SenderId);
            // The sender's avatar key is used as the sprite key only when it equals "TW"; any
            // other sender gets the "DEFAULT" sprite.
            Sprite avatarSprite = _spriteLibrary.GetSpriteByKey(senderAvatar == "TW" ? senderAvatar : "DEFAULT");

            _ReadMessageScreen.Show(
                userMessage.Id.ToString(),
                avatarSprite,
                userMessage.SenderId,
                _userDataManager.GetSenderName(userMessage.SenderId),
                senderAvatar,
                senderAvatar == "TW",
                DateTimeUtils.DateToStr(userMessage.SendDate, "dd MMM yyyy HH:mm:ss") + " UTC",
                userMessage.Content,
                OnReplyMessage
            );

            // Dispatch event
            RaiseInboxAction(Actions.READ_MESSAGE, responseData.Data);
        }
    }

    /// <summary>
    /// Receives the message id from the read screen and forwards it as a reply action.
    /// </summary>
    private void OnReplyMessage(string messageId)
    {
        // Dispatch event
        RaiseInboxAction(Actions.REPLY_MESSAGE, messageId);
    }

    public void GoToURL(string targetURL)
    {
        // Dispatch event
        RaiseInboxAction(Actions.GO_TO_URL, targetURL);
    }
    #endregion

    #region Event Dispatchers
    /// <summary>
    /// Overwrites both fields of the shared object, then invokes. If Show never added a listener,
    /// the invoke reaches no one.
    /// </summary>
    private void RaiseInboxAction(Actions action, string data)
    {
        _responseEventData.Action = action;
        _responseEventData.Data = data;

        _onInboxAction.Invoke(_responseEventData);
    }
    #endregion
}
