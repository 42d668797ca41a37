/*
 * Shows one selectable buddy row in an invite list and reports its selection state. ShowEntry
 * loads InviteEntryParams from JSON. When IsEnabled is false, the avatar glows, the toggle cannot
 * be used and the hot spot is shown, and OnErrorMessage reveals the error text. Select, Unselect
 * and GetData then work on the toggle, and GetData returns the DataId and whether the toggle is
 * on.
 */
using UnityEngine;
using UnityEngine.UI;
using JalraNix;
using TMPro;

public class InviteEntry : MonoActorBase
{
    [SerializeField] private PlayerAvatar _BuddyAvatar = null;
    [SerializeField] private Toggle _Toggle = null;
    [SerializeField] private TextMeshProUGUI _ErrorMessage = null;
    [SerializeField] private GameObject _Error = null;
    [SerializeField] private GameObject _HotSpot = null;

    private SpriteLibrary _spriteLibrary = null;
    /// <summary>
    /// Reused between calls. FromJsonOverwrite keeps any field that is absent from a new payload.
    /// </summary>
    private InviteEntryParams _inviteEntryParams = new InviteEntryParams();
    private InviteEntryAction _inviteEntryAction = new InviteEntryAction();

    public class InviteEntryParams
    {
        public string DataId;
        public string Name;
        public string Avatar;
        public string Title;
        public string Content;
        public string ErrorMessage;
        public bool IsEnabled;

        public InviteEntryParams()
        {
            DataId = string.Empty;
            Name = string.Empty;
            Avatar = string.Empty;
            Title = string.Empty;
            Content = string.Empty;
            ErrorMessage = string.Empty;
            IsEnabled = false;
        }
    }

    public class InviteEntryAction
    {
        public string DataId;
        public string ActionData;
        public string ActionType;
        public bool IsSelected;

        public InviteEntryAction()
        {
            DataId = string.Empty;
            ActionData = string.Empty;
            ActionType = string.Empty;
            IsSelected = false;
        }
    }
    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null) _spriteLibrary = SpriteLibrary.Instance;
    }

    public void ShowEntry(string serializedParams)
    {
        LinkExternalManagers();
        // An empty string leaves the row unchanged.
        if(serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _inviteEntryParams);
            _BuddyAvatar.SetPlayer(_spriteLibrary.GetSpriteByKey("DEFAULT"), _inviteEntryParams.Name, _inviteEntryParams.Avatar);
            _BuddyAvatar.SetBorderGlow(!_inviteEntryParams.IsEnabled);
            _Error.SetActive(false);
            _ErrorMessage.text = _inviteEntryParams.ErrorMessage;
            _Toggle.interactable = _inviteEntryParams.IsEnabled;
            // Every ShowEntry starts the row unselected and keeps the error hidden until
            // OnErrorMessage is called.
            _Toggle.isOn = false;
            _HotSpot.SetActive(!_inviteEntryParams.IsEnabled);
        }
    }

    public void OnErrorMessage()
    {
        _Error.SetActive(true);
    }

    public void Select()
    {
        // Turns on only enabled rows. A disabled row stays off, so a select-all loop cannot pick
        // it.
        _Toggle.isOn = _inviteEntryParams.IsEnabled;
    }

    public void Unselect()
    {
        _Toggle.isOn = false;
    }
    
    /// <summary>
    /// Returns the same InviteEntryAction instance on every call, overwritten in place, so results
    /// kept from earlier calls on this entry show only the latest values.
    /// </summary>
    public InviteEntryAction GetData()
    {
        _inviteEntryAction.DataId = _inviteEntryParams.DataId;
        _inviteEntryAction.ActionData = string.Empty;
        _inviteEntryAction.ActionType = string.Empty;
        _inviteEntryAction.IsSelected = _Toggle.isOn;
        return _inviteEntryAction;
    }
} //End of class InviteEntry
