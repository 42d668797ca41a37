/*
 * Runs a collapsible chat panel: it pools message entries into a container, counts unread messages
 * while collapsed and forwards typed text to ChatManager. Show links the singleton managers and
 * expands the panel. Expand and Collapse swap the handle buttons, modal skin and inbox counter and
 * play the panel tween, and both do nothing while the object is inactive. NewMessage applies the
 * message limit, spawns and fills a ChatEntry, then schedules a delayed scroll. Show must run
 * before the other calls, because the manager fields stay null until linked.
 */
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;

public class ChatPanel : MonoActorBase
{

    [SerializeField] private Transform _MessageContainer = null;
    [SerializeField] private GameObject _Handle = null;
    [SerializeField] private GameObject _Collapse = null;
    [SerializeField] private GameObject _Expand = null;
    [SerializeField] private GameObject _ModalSkin = null;
    [SerializeField] private AudioSource _AudioSource = null;
    [SerializeField] private InboxCounter _InboxCounter = null;
    [SerializeField] private TweenPositionUI _PanelTweener = null;
    [SerializeField] private UnityEngine.UI.InputField _TextInput = null;
    [SerializeField] private UnityEngine.UI.Scrollbar _ScrollbarV = null;

    [SerializeField] private int _MaxMessages = 100;
    [SerializeField] private string _ChatPoolKey = "ChatPoolKey";

    private int _totalUnread = 0;
    /// <summary>
    /// Starts true so the first Show plays the expand tween.
    /// </summary>
    private bool _isCollapsed = true;
    
    private ObjectPoolManager _objectPoolManager = null;
    private SpriteLibrary _spriteLibrary = null;
    private ChatManager _chatManager = null;

    private void OnDestroy()
    {
        _chatManager.UnlinkChatPanel();
    }

    private void LinkExternalManagers()
    {
        if (_objectPoolManager == null) _objectPoolManager = ObjectPoolManager.Instance;
        if (_spriteLibrary == null) _spriteLibrary = SpriteLibrary.Instance;
        if (_chatManager == null) _chatManager = ChatManager.Instance;
    }

    public void Show(bool showHandle = true)
    {
        LinkExternalManagers();
        this.gameObject.SetActive(true);
        _Handle.SetActive(showHandle);
        _ModalSkin.SetActive(false);
        Expand(showHandle);
    }

    public void ClearMessages()
    {
        // Clears only while the panel is active in the hierarchy. On an inactive panel the pool
        // and counter stay as they are.
        if(this.gameObject.activeInHierarchy)
        {
            _objectPoolManager.ClearObjectPool(_ChatPoolKey);
            UpdateInboxCounter(0);
        }
    }
    
    private void UpdateInboxCounter(int value)
    {
        _totalUnread = value;
        _InboxCounter.UpdateCounter(_totalUnread);
    }

    public void Hide()
    {
        // Collapse and ClearMessages run before deactivation because both check that the object is
        // active. _isCollapsed is set again in case Collapse was skipped on an already inactive
        // panel.
        Collapse();
        ClearMessages();
        _isCollapsed = true;
        this.gameObject.SetActive(false);
    }

    public void Toggle()
    {
        if(_isCollapsed) Expand();
        else Collapse();
    }

    public void OnSendMessage()
    {
        string message = _TextInput.text;

        // Only an exactly empty field is skipped, so whitespace-only text is still sent.
        if(message != string.Empty)
        {
            _chatManager.SendPublicMessage(message);
            _TextInput.text = string.Empty;
        }
    }

    public void NewMessage(string senderName, string senderAvatar, string message, bool isFromSender)
    {
        // Runs before spawning, so the limit is checked against the entries already in the
        // container.
        CheckMessages();

        GameObject messageEntry = _objectPoolManager.Spawn(_ChatPoolKey);
        if(messageEntry != null)
        {
            ChatEntry chatEntry = messageEntry.GetComponent<ChatEntry>();
            if(chatEntry != null) {
                ChatEntry.ChatEntryParams chatParams = new ChatEntry.ChatEntryParams();
                // DataId is the container's child count at this point minus one; with four
                // children it becomes "3". Name is left empty.
                chatParams.DataId = (_MessageContainer.childCount - 1).ToString();
                chatParams.Name = string.Empty;
                chatParams.Avatar = senderAvatar;
                chatParams.Content = StringUtils.CleanForDbEntry(message);
                chatParams.IsPlayerMessage = isFromSender;

                chatEntry.ShowEntry(JsonUtility.ToJson(chatParams), null);
                chatEntry.transform.SetAsLastSibling();
                _AudioSource.Play();
                // The unread count grows only while collapsed.
                if(_isCollapsed) UpdateInboxCounter(_totalUnread+1);
                ScrollToBottom();
            }
        }
    }

    private void ScrollToBottom()
    {
        // AutoScroll is called by name through Invoke 0.2 seconds later, so renaming that method
        // breaks scrolling without a compile error.
        Invoke("AutoScroll", 0.2f);
    }

    private void AutoScroll()
    {
        _ScrollbarV.value = 0f;

    }

    private void CheckMessages()
    {
		// At or above _MaxMessages children (100 by default), the child at index 1 is deactivated
		// rather than destroyed, and index 0 is never touched.
		if(_MessageContainer.childCount >= _MaxMessages) _MessageContainer.GetChild(1).gameObject.SetActive(false);
    }

    private void Expand(bool showHandle = true)
    {
        if(this.gameObject.activeSelf)
        {
            // The tween plays only on a change from collapsed to expanded, so repeated Expand
            // calls do not replay it.
            if(_isCollapsed) _PanelTweener.StartTween();
            _isCollapsed = false;
            _Handle.SetActive(showHandle);
            _Expand.SetActive(false);
            _Collapse.SetActive(true);
            _ModalSkin.SetActive(showHandle);
            _InboxCounter.UpdateCounter(0);
            ScrollToBottom();
        }
    }

    public void Collapse(int inboxCounter = 0)
    {
        if(this.gameObject.activeSelf)
        {
            _isCollapsed = true;
            _Handle.SetActive(true);
            _Expand.SetActive(true);
            _Collapse.SetActive(false);
            _ModalSkin.SetActive(false);
            _InboxCounter.UpdateCounter(inboxCounter);
            // Unlike Expand, Collapse plays its tween even when the panel is already collapsed.
            _PanelTweener.StartTween(true);
        }
    }
}
