/*
 * Fills a modal battle-invitation dialog from a JSON string. SetParams merges the JSON into one
 * long-lived params object, then copies its values into the title, prompt, bet value, player
 * avatar, chip icon and three button captions, and may play a sound. GetParams serializes that
 * same object back, so it returns the merged state of every SetParams call so far, including
 * PlayerId, which no widget shows.
 */
using UnityEngine;
using com.mirifen.fw.core;
using TMPro;

public class BattleInvitationDialog : BaseModalDialog
{
    #region Private Fields

    /// <summary>
    /// Kept for the dialog's lifetime. Its constructor defaults mean fields missing from incoming
    /// JSON read as empty strings, false, or fresh button params instead of null.
    /// </summary>
    private BattleInvitationDialogParams _battleInvitationDialogParams = new BattleInvitationDialogParams();

    #endregion

    #region Private Inspector Fields

    [SerializeField] private AudioSource _AudioSource;
    [SerializeField] private PlayerAvatar _PlayerAvatar;
    [SerializeField] private TextMeshProUGUI _BetChipValue;

    #endregion

    #region Public Methods

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
        
    }

    public override void SetParams(string serializedParams)
    {
        if (serializedParams != string.Empty)
        {
            // FromJsonOverwrite replaces only the fields named in the JSON, so a call carrying
            // just {"Prompt":"Play?"} changes the prompt and keeps the title and captions from the
            // previous call.
            JsonUtility.FromJsonOverwrite(serializedParams, _battleInvitationDialogParams);

            _TextTitle.text = _battleInvitationDialogParams.Title;
            _TextMessage.text = _battleInvitationDialogParams.Prompt;
            _BetChipValue.text = _battleInvitationDialogParams.BetChipValue;

            // Without a sprite library, neither the avatar nor the chip icon is touched, so both
            // keep whatever they showed before.
            if (_SpriteLibrary != null)
            {
                _PlayerAvatar.SetPlayer(_SpriteLibrary.GetSpriteByKey("DEFAULT"), _battleInvitationDialogParams.PlayerName, _battleInvitationDialogParams.Avatar, null);
                _ImageIcon.sprite = _SpriteLibrary.GetSpriteByKey(_battleInvitationDialogParams.BetChipKey);
            }

            // The sound plays on every SetParams call where PlaySound is true, not only on the
            // first one.
            if (_battleInvitationDialogParams.PlaySound) _AudioSource.Play();


            _ButtonCaption1.text = _battleInvitationDialogParams.ButtonAction1.Caption;
            _ButtonCaption2.text = _battleInvitationDialogParams.ButtonAction2.Caption;
            _ButtonCaption3.text = _battleInvitationDialogParams.ButtonAction3.Caption;

        }
    }
    public override string GetParams()
    {
        return JsonUtility.ToJson(_battleInvitationDialogParams);
    }


    #endregion

    #region Data Structs

    [System.Serializable]
    public class BattleInvitationDialogParams
    {
        public string Title;
        public string PlayerId;
        public string Avatar;
        public string PlayerName;
        public string Prompt;

        public string BetChipKey;
        public string BetChipValue;
        public bool PlaySound;

        //Buttons
        public ButtonActionParams ButtonAction1;
        public ButtonActionParams ButtonAction2;
        public ButtonActionParams ButtonAction3;

        public BattleInvitationDialogParams()
        {
            Title = string.Empty;
            PlayerId = string.Empty;
            Avatar = string.Empty;
            PlayerName = string.Empty;
            Prompt = string.Empty;

            BetChipKey = string.Empty;
            BetChipValue = string.Empty;
            PlaySound = false;

            ButtonAction1 = new ButtonActionParams();
            ButtonAction2 = new ButtonActionParams();
            ButtonAction3 = new ButtonActionParams();
        }
    }

    #endregion
}
