/*
 * Gameplay dialog with two boxes. One is a selection box listing sidekick products in profile
 * slots, and the other is a consultation box showing one chosen sidekick with a message. Show sets
 * the mode: fight mode shows Exit and a Fight button, and challenge mode shows Challenge and a
 * Fold button. Show then opens the consultation box directly if a sidekick id is given, or fills
 * the slots and opens the selection box. OnConsultClick reports the chosen product id as SIDEKICK,
 * and ShowSidekickConsultation switches boxes. OnResponse reports FIGHT, FOLD or CHALLENGE and
 * closes the dialog. Every event goes through one reused ResponseData object to the single
 * listener given to Show.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using JalraNix;

/// <summary> 
/// SidekickScreen - Gameplay dialog for Sidekick Selection, Fight/Fold and Challenge
/// </summary>

public class SidekickScreen : MonoActorBase
{
    /// <summary>
    /// Values are grouped by range: 99 for the main action, 100–101 for sidekick actions (QUICK_BUY
    /// is 101), 102–103 for fight or fold (FOLD is 103), and 104 for challenge.
    /// </summary>
    public enum Actions
    {
        DEFAULT = 0,
        //main actions
        SIDEKICK = 99,

        //sidekick actions
        USE_SIDEKICK = 100,
        QUICK_BUY,

        //fightfold actions
        FIGHT = 102,
        FOLD,

        //challenge actions
        CHALLENGE = 104,
    }

    /// <summary>
    /// Data carries a sidekick product id written as a string, and "0" means no sidekick chosen.
    /// </summary>
    public class ResponseData : ActorEventBase
    {
        public Actions Action;
        public ResponseData()
        {
            Action = Actions.DEFAULT;
        }
    }

    private class SidekickEvent : UnityEvent<ResponseData> { }

    /// <summary>
    /// One slot set up in the inspector. InitSidekicks and GetSidekickProfileByCode both treat
    /// slots 0–1 as sidekick1, 2–3 as sidekick2 and 4–6 as sidekick3, so the array needs at least
    /// seven entries.
    /// </summary>
    [Serializable]
    private class SidekickProfile
    {
        public int SidekickId;
        public TextMeshProUGUI Name;
        public TextMeshProUGUI Alias;
        public TextMeshProUGUI Accuracy;
        public TextMeshProUGUI Price;
        public Image Avatar;
        public string PositiveFight;
        public string NegativeFight;
        public string PositiveChallenge;
        public string NegativeChallenge;
        public SidekickProfile()
        {
            SidekickId = 0;
            Name = null;
            Alias = null;
            Accuracy = null;
            Price = null;
            Avatar = null;
            PositiveFight = string.Empty;
            NegativeFight = string.Empty;
            PositiveChallenge = string.Empty;
            NegativeChallenge = string.Empty;
        }
    }

    [SerializeField] private TextMeshProUGUI _TextTitle;
    [SerializeField] private TextMeshProUGUI _TextMessage;
    [SerializeField] private SidekickProfile[] _SidekickProfiles;
    [SerializeField] private GameObject[] _SelectionBoxes;

    [SerializeField] private GameObject _SelectionBox;
    [SerializeField] private GameObject _ConsultationBox;

    //alternate components after sidekick selection
    [SerializeField] private Image _SidekickAvatar;
    [SerializeField] private TextMeshProUGUI _SidekickName;
    [SerializeField] private TextMeshProUGUI _SidekickAlias;
    [SerializeField] private TextMeshProUGUI _SidekickAccuracy;
    [SerializeField] private TextMeshProUGUI _SidekickMessage;
    [SerializeField] private TextMeshProUGUI _FightButtonLabel;
    [SerializeField] private GameObject _FightButtonGlow;
    [SerializeField] private GameObject _ExitButton;
    [SerializeField] private GameObject _ChallengeButton;

    /// <summary>
    /// True means fight mode, false means challenge mode. The flag decides the buttons, the labels
    /// and which message pair is used.
    /// </summary>
    private bool _isFight = false;
    private bool _mustFight;
    /// <summary>
    /// Product id of the chosen sidekick; 0 means none has been picked yet.
    /// </summary>
    private int _selectedSidekick;
    private UserDataManager _userDataManager;
    private GameDataManager _gameDataManager;
    private SpriteLibrary _spriteLibrary;
    private SidekickEvent _onSidekickAction = new SidekickEvent();
    /// <summary>
    /// The same instance is passed on every invoke, so a listener that keeps a reference will see
    /// later values written over it.
    /// </summary>
    private ResponseData _responseData = new ResponseData();

    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null) { _spriteLibrary = SpriteLibrary.Instance; }
        if (_gameDataManager == null) { _gameDataManager = GameDataManager.Instance; }
        if (_userDataManager == null) { _userDataManager = UserDataManager.Instance; }
    }

    public void Show(string title, bool isFight, bool mustFight, UnityAction<ResponseData> onSidekickAction, int selectedSidekick)
    {
        LinkExternalManagers();

        // Passing a null callback keeps the listener that was registered before.
        if (null != onSidekickAction)
        {
            _onSidekickAction.RemoveAllListeners();
            _onSidekickAction.AddListener(onSidekickAction);
        }

        string warning = "You can consult a Sidekick before ";

        _isFight = isFight;
        _mustFight = mustFight;

        _TextTitle.text = title;
        _TextMessage.text = (_isFight) ? warning + "Fighting :" : warning + "Challenging :";

        _ExitButton.SetActive(_isFight);
        _ChallengeButton.SetActive(!_isFight);

        _FightButtonLabel.text = (_isFight) ? "Fight" : "Fold";
        _FightButtonGlow.SetActive(false);

        _responseData.Reset();

        // A positive id skips selection and goes straight to consultation; zero or a negative id
        // shows the selection box.
        if (selectedSidekick > 0)
        {
            _selectedSidekick = selectedSidekick;
            ShowConsultation();
        }
        else
        {
            InitSidekicks();

            _selectedSidekick = 0;
            // Until a sidekick is raised, the response reports "0" as its data.
            _responseData.Data = _selectedSidekick.ToString();

            _SelectionBox.SetActive(true);
            _ConsultationBox.SetActive(false);
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Button index 2 maps to "sidekick2", 3 to "sidekick3", and any other value to "sidekick1". If
    /// no product has that code, nothing is stored or raised. This method does not switch boxes
    /// itself.
    /// </summary>
    public void OnConsultClick(int sidekick)
    {
        string prodCode = string.Empty;
        switch (sidekick)
        {
            case 2:
                prodCode = "sidekick2";
                break;
            case 3:
                prodCode = "sidekick3";
                break;
            default:
                prodCode = "sidekick1";
                break;
        }

        var product = _gameDataManager.GetProductByCode(prodCode);
        if (null != product)
        {
            _selectedSidekick = product.ProdId;
            RaiseSidekickEvent(Actions.SIDEKICK, product.ProdId);
        }
    }

    /// <summary>
    /// "ACTION1" gives FIGHT in fight mode and FOLD in challenge mode, "ACTION2" gives CHALLENGE,
    /// and any other string falls back to FOLD. The event is raised before the dialog hides.
    /// </summary>
    public void OnResponse(string response)
    {
        var action = Actions.FOLD;

        switch (response)
        {
            case "ACTION1":
                action = (_isFight) ? Actions.FIGHT : Actions.FOLD;
                break;
            case "ACTION2":
                action = Actions.CHALLENGE; //Challenge
                break;
        }

        RaiseSidekickEvent(action, _selectedSidekick);

        gameObject.SetActive(false);
    }

    private void RaiseSidekickEvent(Actions action, int data)
    {
        _responseData.Action = action;
        _responseData.Data = data.ToString();
        _onSidekickAction.Invoke(_responseData);
    }

    /// <summary>
    /// The id is stored even when it is zero or negative, but only a positive id opens the
    /// consultation box.
    /// </summary>
    public void ShowSidekickConsultation(int sidekickId)
    {
        _selectedSidekick = sidekickId;
        if (sidekickId > 0)
        {
            _selectedSidekick = sidekickId;
            ShowConsultation();
        }
    }

    private void ShowConsultation()
    {
        // The lookup uses the product id, not the code. If no product matches, neither box
        // changes.
        var product = _gameDataManager.GameProducts.GetData(_selectedSidekick);
        if (null != product)
        {
            _SidekickAvatar.sprite = _spriteLibrary.GetSpriteByKey(product.Thumbnail);
            _SidekickName.text = product.ProdName;
            _SidekickAlias.text = product.Description;
            // A ValueBonus of 85 is shown as "85%".
            _SidekickAccuracy.text = product.ValueBonus.ToString("N0") + "%";
            _SidekickMessage.text = GetSidekickMessage(product.Thumbnail, product.ProdCode, product.ValueBonus);
            _TextMessage.text = string.Empty;

            _SelectionBox.SetActive(false);
            _ConsultationBox.SetActive(true);
        }
    }

    /// <summary>
    /// ValueBonus serves as accuracy and sets the odds that the message is positive, and a positive
    /// message is only possible when _mustFight is true.
    /// </summary>
    private string GetSidekickMessage(string sidekickType, string sidekickCode, int accuracy)
    {
        string message = string.Empty;
        var sidekick = GetSidekickProfileByCode(sidekickCode);

        bool isPositive = false;

        // At 90 or above, the result always equals _mustFight.
        if (accuracy >= 90)
        {
            isPositive = _mustFight;
        }
        else if (accuracy >= 75)
        {
            // Random.Range with ints excludes the upper bound, so this rolls 1–5 and keeps
            // _mustFight on 1–4, a 4 in 5 chance.
            isPositive = (UnityEngine.Random.Range(1, 6) <= 4) ? _mustFight : false;
        }
        else
        {
            // Rolls 1–4 and keeps _mustFight on 1–3, a 3 in 4 chance.
            isPositive = (UnityEngine.Random.Range(1, 5) <= 3) ? _mustFight : false;
        }

        if (_isFight)
        {
            message = (isPositive) ? sidekick.PositiveFight : sidekick.NegativeFight;
        }
        else
        {
            message = (isPositive) ? sidekick.PositiveChallenge : sidekick.NegativeChallenge;
        }

        // The Fight button only glows in fight mode when the message is positive.
        _FightButtonGlow.SetActive(_isFight && isPositive);

        return message;
    }

    /// <summary>
    /// Generic codes pick a random slot from their group on each call. Range(1,3) gives 1 or 2, so
    /// each of the two slots has a 1 in 2 chance, and sidekick3 picks one of three slots. Each "sk"
    /// code maps to one fixed slot, and any other code, including "sk101", gets slot 0.
    /// </summary>
    private SidekickProfile GetSidekickProfileByCode(string sidekickCode)
    {
        SidekickProfile profile = _SidekickProfiles[0];

        int messageV = 0;

        switch (sidekickCode)
        {
            case "sidekick1": //Sidekick1
                messageV = UnityEngine.Random.Range(1, 3);
                profile = (messageV == 1) ? _SidekickProfiles[0] : _SidekickProfiles[1];
                break;
            case "sidekick2": //Sidekick2
                messageV = UnityEngine.Random.Range(1, 3);
                profile = (messageV == 1) ? _SidekickProfiles[2] : _SidekickProfiles[3];
                break;
            case "sidekick3": //Sidekick3
                messageV = UnityEngine.Random.Range(1, 4);
                profile = (messageV == 1) ? _SidekickProfiles[4] : (messageV == 2) ? _SidekickProfiles[5] : _SidekickProfiles[6];
                break;

            case "sk303":
                profile = _SidekickProfiles[6];
                break;
            case "sk302":
                profile = _SidekickProfiles[5];
                break;
            case "sk301":
                profile = _SidekickProfiles[4];
                break;
            case "sk202":
                profile = _SidekickProfiles[3];
                break;
            case "sk201":
                profile = _SidekickProfiles[2];
                break;
            case "sk102":
                profile = _SidekickProfiles[1];
                break;
            default:
                profile = _SidekickProfiles[0];
                break;
        }

        return profile;
    }

    /// <summary>
    /// Slots 0–1 and any index past 6 are filled from "sidekick1", 2–3 from "sidekick2" and 4–6
    /// from "sidekick3", so slots in one group show the same product. A slot whose product is not
    /// found keeps its previous contents.
    /// </summary>
    private void InitSidekicks()
    {
        int total = _SidekickProfiles.Length;

        for (int i = 0; i < total; i++)
        {
            var prodCode = "sidekick1";
            switch (i)
            {
                case 2:
                case 3:
                    prodCode = "sidekick2";
                    break;
                case 4:
                case 5:
                case 6:
                    prodCode = "sidekick3";
                    break;
                default:
                    prodCode = "sidekick1";
                    break;
            }

            var data = _gameDataManager.GetProductByCode(prodCode);
            if (null != data)
            {
                var profile = _SidekickProfiles[i];

                profile.SidekickId = data.ProdId;
                profile.Name.text = data.ProdName;
                // The description is shown with an "a.k.a. " prefix here, while the consultation
                // box shows it without the prefix.
                profile.Alias.text = "a.k.a. " + data.Description;
                profile.Accuracy.text = data.ValueBonus.ToString("N0") + "%";
                profile.Price.text = data.Price.ToString("N0");
                profile.Avatar.sprite = _spriteLibrary.GetSpriteByKey(data.Thumbnail);
            }
        }
    }

}
