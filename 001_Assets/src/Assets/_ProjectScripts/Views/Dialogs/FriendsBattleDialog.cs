/*
 * Shows a friends-battle summary in a modal dialog. SetParams merges JSON into a kept params
 * object, writes the title, message, online-buddy and invitation counts and two button captions,
 * and shows or hides the icon according to its key. The counts are strings and appear exactly as
 * sent. GetParams returns an empty string.
 */
using UnityEngine;
using com.mirifen.fw.core;
using TMPro;

public class FriendsBattleDialog : BaseModalDialog
{
    #region Private Inspector Fields

    #endregion

    [SerializeField] private TextMeshProUGUI _TotalOnlineBuddies;
    [SerializeField] private TextMeshProUGUI _TotalInvitations;

    #region Public Methods

    /// <summary>
    /// Constructor defaults make missing JSON fields read as empty strings, so an absent IconKey
    /// hides the icon.
    /// </summary>
    private FriendsBattleDialogParams _friendsBattleDialogParams = new FriendsBattleDialogParams();

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
        
    }

    public override void SetParams(string serializedParams)
    {
        if (serializedParams != string.Empty)
        {
            // Only the fields present in the JSON are replaced, and the rest keep their earlier
            // values.
            JsonUtility.FromJsonOverwrite(serializedParams, _friendsBattleDialogParams);

            _TextTitle.text = _friendsBattleDialogParams.Title;
            _TextMessage.text = _friendsBattleDialogParams.Message;
            _TotalOnlineBuddies.text = _friendsBattleDialogParams.TotalOnlineBuddies;
            _TotalInvitations.text = _friendsBattleDialogParams.TotalInvitations;

            if (_ImageIcon != null)
            {
                // An empty key hides the icon. A non-empty key shows it, but the sprite changes
                // only when a sprite library is set; otherwise the previous sprite stays visible.
                if (_friendsBattleDialogParams.IconKey != string.Empty)
                {
                    _ImageIcon.gameObject.SetActive(true);

                    if (_SpriteLibrary != null)
                    {
                        _ImageIcon.sprite = _SpriteLibrary.GetSpriteByKey(_friendsBattleDialogParams.IconKey);
                    }
                }
                else
                {
                    _ImageIcon.gameObject.SetActive(false);
                }
            }




            _ButtonCaption1.text = _friendsBattleDialogParams.ButtonAction1.Caption;
            _ButtonCaption2.text = _friendsBattleDialogParams.ButtonAction2.Caption;
        }
    }
    public override string GetParams()
    {
        return string.Empty;
    }
    #endregion

    #region Data Structs

    [System.Serializable]
    public class FriendsBattleDialogParams
    {
        public string Title;
        public string Message;
        public string IconKey;
        public string TotalOnlineBuddies;
        public string TotalInvitations;

        //Buttons
        public ButtonActionParams ButtonAction1;
        public ButtonActionParams ButtonAction2;

        public FriendsBattleDialogParams()
        {
            TotalOnlineBuddies = string.Empty;
            TotalInvitations = string.Empty;

            Title = string.Empty;
            Message = string.Empty;
            IconKey = string.Empty;
            ButtonAction1 = new ButtonActionParams();
            ButtonAction2 = new ButtonActionParams();

        }
    }

    #endregion 
}
