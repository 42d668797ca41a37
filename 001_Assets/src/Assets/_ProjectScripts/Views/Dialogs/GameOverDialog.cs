/*
 * Shows a game-over result in a modal dialog with up to three player slots. SetParams merges JSON
 * into a kept params object and writes the title, the prompt and the names of slots two and three.
 * It then sets the three slot icons from fixed library keys and toggles each slot's avatar by its
 * Show flag. GetParams serializes the merged object back to JSON.
 */
using UnityEngine;
using com.mirifen.fw.core;
using UnityEngine.UI;
using TMPro;

public class GameOverDialog : BaseModalDialog
{
    #region Private Fields

    private GameOverDialogParams _gameOverDialogParams = new GameOverDialogParams();

    #endregion

    #region Private Inspector Fields

    [SerializeField] private Image _P1Icon;
    [SerializeField] private Image _P2Icon;
    [SerializeField] private Image _P3Icon;

    [SerializeField] private TextMeshProUGUI _P2Name;
    /// <summary>
    /// Slot one has no name label, so the params carry no P1Name.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _P3Name;

    [SerializeField] private GameObject _P1Avatar;
    [SerializeField] private GameObject _P2Avatar;
    [SerializeField] private GameObject _P3Avatar;

    #endregion

    #region Public Methods

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
        
    }

    public override void SetParams(string serializedParams)
    {
        if (serializedParams != string.Empty)
        {
            // Fields missing from the JSON keep their earlier values. A first call without ShowP1
            // leaves slot one hidden, because the default is false.
            JsonUtility.FromJsonOverwrite(serializedParams, _gameOverDialogParams);

            _TextTitle.text = _gameOverDialogParams.Title;
            _TextMessage.text = _gameOverDialogParams.Prompt;
            _P2Name.text = _gameOverDialogParams.P2Name;
            _P3Name.text = _gameOverDialogParams.P3Name;

            if (_SpriteLibrary != null)
            {
                // The icons use fixed keys rather than values from the JSON, so they are the same
                // on every call. They are skipped when no library is set.
                _P1Icon.sprite = _SpriteLibrary.GetSpriteByKey("P1");
                _P2Icon.sprite = _SpriteLibrary.GetSpriteByKey("P2");
                _P3Icon.sprite = _SpriteLibrary.GetSpriteByKey("P3");
            }


            _P1Avatar.SetActive(_gameOverDialogParams.ShowP1);
            _P2Avatar.SetActive(_gameOverDialogParams.ShowP2);
            _P3Avatar.SetActive(_gameOverDialogParams.ShowP3);

            _ButtonCaption1.text = _gameOverDialogParams.ButtonAction1.Caption;
        }
    }

    public override string GetParams()
    {
        return JsonUtility.ToJson(_gameOverDialogParams);
    }

    #endregion

    #region Data Structs

    [System.Serializable]
    public class GameOverDialogParams
    {
        public string Title;
        public string P2Name;
        public string P3Name;
        public string Prompt;
       
        public bool ShowP1;
        public bool ShowP2;
        public bool ShowP3;

       
        //Buttons
        public ButtonActionParams ButtonAction1;

        public GameOverDialogParams()
        {
            Title = string.Empty;
            P2Name = string.Empty;
            P3Name = string.Empty;
            Prompt = string.Empty;

            ShowP1 = false;
            ShowP2 = false;
            ShowP3 = false;

            ButtonAction1 = new ButtonActionParams();
        }
    }

    #endregion
}
