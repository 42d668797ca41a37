/*
 * A settings modal with one sound toggle. SetParams sets the title and, when present, the first
 * button caption from the JSON, and syncs the toggle to the stored sound setting. OnToggleSound
 * writes the toggle's state back through AppSettingsManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using com.mirifen.fw.core;

public class SettingsDialog : BaseModalDialog
{
    // UI Toggle Fields
    [SerializeField] private Toggle _SoundFX;

    // Dialog Params
    private ModalDialogParams _modalDialogParams = new ModalDialogParams();

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
    }

    public override void SetParams(string serializedParams)
    {
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _modalDialogParams);
            _TextTitle.text = _modalDialogParams.Title;

            if (_ButtonAction1 != null)
            {
                _ButtonCaption1.text = _modalDialogParams.ButtonAction1.Caption;
            }

            // The toggle is synced only when non-empty params arrive.
            _SoundFX.isOn = AppSettingsManager.Instance.IsSoundEnabled();
        }
    }

    public override string GetParams()
    {
        return string.Empty;
    }

    /// <summary>
    /// The toggle's on/off state is passed straight to SetMainVolume.
    /// </summary>
    public void OnToggleSound()
    {
        AppSettingsManager.Instance.SetMainVolume(_SoundFX.isOn);
    }
}
