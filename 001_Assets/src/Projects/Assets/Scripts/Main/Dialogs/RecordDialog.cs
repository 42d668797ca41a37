/*
 * Shows a single record value in a modal. SetParams merges the JSON into the stored params, then
 * copies the title, subtitle, record and both button captions into the UI; an empty string leaves
 * the dialog unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using com.mirifen.fw.core;

public class RecordDialog : BaseModalDialog
{
    // Serializable Class defining Record Details
    [Serializable]
    public class RecordDialogParams
    {
        public string Title;
        public string SubTitle;
        public string Record;
        public ButtonActionParams ButtonAction1;
        public ButtonActionParams ButtonAction2;

        public RecordDialogParams()
        {
            Title = string.Empty;
            // These defaults are what appears when the JSON omits SubTitle or Record.
            SubTitle = "1";
            Record = "0";
            ButtonAction1 = new ButtonActionParams();
            ButtonAction2 = new ButtonActionParams();
        }
    }

    // UI Text Fields
    [SerializeField] private TextMeshProUGUI _Record;                             // Record to be displayed

    // Record Dialog Params
    private RecordDialogParams _recordDialogParams = new RecordDialogParams();

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
    }

    public override void SetParams(string serializedParams)
    {
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _recordDialogParams);
            _TextTitle.text = _recordDialogParams.Title;
            // The subtitle goes into the shared message label.
            _TextMessage.text = _recordDialogParams.SubTitle;
            _Record.text = _recordDialogParams.Record;
            // Both captions are written without a null check, so _ButtonCaption1 and
            // _ButtonCaption2 must be assigned.
            _ButtonCaption1.text = _recordDialogParams.ButtonAction1.Caption;
            _ButtonCaption2.text = _recordDialogParams.ButtonAction2.Caption;
        }
    }

    public override string GetParams()
    {
        return string.Empty;
    }
}
