/*
 * Fills a level-up modal from a JSON payload. SetParams merges the JSON into a kept params object,
 * then copies its texts into the inherited title, message and button captions and into the level
 * and bonus labels. It also turns on one unlock slot per icon key. Commands are ignored and
 * GetParams returns an empty string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.mirifen.fw.core;

using TMPro;

using ButtonActionParams = com.mirifen.fw.core.ButtonActionParams;

public class LevelUpDialog : BaseModalDialog
{
    #region Fields

    [SerializeField]
    private TextMeshProUGUI _LevelId;

    [SerializeField]
    private TextMeshProUGUI _Bonus;

    [SerializeField]
    private UnlockItemEntry[] _UnlockItems;

    /// <summary>
    /// Kept across calls, so a field missing from a later payload keeps its last value or the
    /// constructor default (level "1", bonus "0").
    /// </summary>
    private LevelUpDialogParams _levelUpDialogParams = new LevelUpDialogParams();

    #endregion

    #region Commands

    public override void ExecuteCmd(string cmd, string serializedParams)
    {

    }

    public override void SetParams(string serializedParams)
    {
        // An empty payload leaves every label and slot as it was.
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _levelUpDialogParams);
            
            _TextTitle.text = _levelUpDialogParams.Title;
            _TextMessage.text = _levelUpDialogParams.SubTitle;

            _LevelId.text = _levelUpDialogParams.LevelId;
            _Bonus.text = _levelUpDialogParams.Bonus;

            //Show/Hide unlock item icons
            foreach (UnlockItemEntry unlockItem in _UnlockItems)
                unlockItem.ItemObj.SetActive(false);

            // Every slot is hidden first so slots from an earlier call don't stay visible. Keys
            // then fill slots from index 0, and keys past the slot count are skipped. Example: 3
            // slots and 5 keys show slots 0 to 2; 2 keys show slots 0 and 1 and leave slot 2
            // hidden.
            int sectionCount = 0;
            int sectionThreshold = _UnlockItems.Length;
            foreach (string unlockItemIconKey in _levelUpDialogParams.UnlockItemIconKeys)
            {
                if (sectionCount < sectionThreshold)
                {
                    _UnlockItems[sectionCount].Thumbnail.sprite = _SpriteLibrary.GetSpriteByKey(unlockItemIconKey);
                    _UnlockItems[sectionCount].ItemObj.SetActive(true);
                }

                sectionCount++;
            }

            _ButtonCaption1.text = _levelUpDialogParams.ButtonAction1.Caption;
            _ButtonCaption2.text = _levelUpDialogParams.ButtonAction2.Caption;
        }
    }

    public override string GetParams()
    {
        return string.Empty;
    }

    #endregion

    [Serializable]
    public class UnlockItemEntry
    {
        public GameObject ItemObj;
        public Image Thumbnail;

        public UnlockItemEntry()
        {
            ItemObj = null;
            Thumbnail = null;
        }
    }

    [Serializable]
    public class LevelUpDialogParams
    {
        public string Title;

        public string LevelId;
        public string Bonus;
        public string SubTitle;

        public List<string> UnlockItemIconKeys;

        public ButtonActionParams ButtonAction1;
        public ButtonActionParams ButtonAction2;

        public LevelUpDialogParams()
        {
            Title = string.Empty;

            LevelId = "1";
            Bonus = "0";
            SubTitle = "Chips Blast";

            UnlockItemIconKeys = new List<string>();

            ButtonAction1 = new ButtonActionParams();
            ButtonAction2 = new ButtonActionParams();
        }
    }

}
