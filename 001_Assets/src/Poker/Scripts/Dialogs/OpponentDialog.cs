/*
 * Fills a modal dialog with one opponent's profile: SetParams reads JSON params, parses their
 * Message as an opponent id, looks that opponent up in the game data, and copies its avatar and
 * text fields into the labels.
 */
using UnityEngine;
using TMPro;
using System;
using com.mirifen.fw.core;

public class OpponentDialog : BaseModalDialog
{
    [SerializeField]
    private TextMeshProUGUI _ShortName;
    [SerializeField]
    private TextMeshProUGUI _FullName;
    [SerializeField]
    private TextMeshProUGUI _AkaName;
    [SerializeField]
    private TextMeshProUGUI _Location;
    [SerializeField]
    private TextMeshProUGUI _BackgroundInfo;

    private ModalDialogParams _modalDialogParams = new ModalDialogParams();

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
    }

    public override string GetParams()
    {
        return string.Empty;
    }

    public override void SetParams(string serializedParams)
    {
        if ( serializedParams != string.Empty )
        {
            // FromJsonOverwrite only replaces fields present in the JSON, so keys that are left
            // out keep values from an earlier call.
            JsonUtility.FromJsonOverwrite(serializedParams, _modalDialogParams);

            // Message must hold a decimal integer, for example "7"; Convert.ToInt32 throws on text
            // such as "abc".
            GameOpponent opponent = GameDataManager.Instance.GameOpponents.GetData(Convert.ToInt32(_modalDialogParams.Message));

            _TextTitle.text = _modalDialogParams.Title;

            // If either is null, the icon and the five profile labels keep their previous text;
            // the title and caption still update.
            if (_SpriteLibrary != null && opponent != null)
            {
                _ImageIcon.sprite = _SpriteLibrary.GetSpriteByKey(opponent.AvatarKey);
                _ShortName.text = opponent.ShortName;
                _FullName.text = opponent.FullName;
                _AkaName.text = opponent.AkaName;
                _Location.text = opponent.Location;
                _BackgroundInfo.text = opponent.Description;
            }

            _ButtonCaption1.text = _modalDialogParams.ButtonAction1.Caption;
        }
    }
}
