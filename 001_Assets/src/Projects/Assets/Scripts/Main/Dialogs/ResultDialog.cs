/*
 * Shows the end-of-round results for three player slots from a JSON string. SetParams merges the
 * JSON into the stored params and reads the current user's membership to get a score factor, which
 * is applied only to slot 1's EXP. It marks a slot as burned when its details contain "Burn",
 * formats winnings and EXP, and flags the winner slot by WinnerId. GetParams hands the merged
 * params back as JSON.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using com.mirifen.fw.core;
using JalraNix.Utilities;

public class ResultDialog : BaseModalDialog
{
    /// <summary>
    /// Fields come in P1 to P3 triples, one per slot; slot 1 is the only one that gets the
    /// membership multiplier and VIP badge.
    /// </summary>
    [Serializable]
    public class ResultDialogParams
    {
        public string Title;
        public string P1PicKey;
        public string P2PicKey;
        public string P3PicKey;
        public string P1Name;
        public string P2Name;
        public string P3Name;
        public string P1Details;
        public string P2Details;
        public string P3Details;
        public int P1Winnings;
        public int P2Winnings;
        public int P3Winnings;
        public int P1Score;
        public int P2Score;
        public int P3Score;
        public int P1HandsValue;
        public int P2HandsValue;
        public int P3HandsValue;
        /// <summary>
        /// 1, 2 or 3 marks that slot as winner; any other value shows no winner.
        /// </summary>
        public int WinnerId;
        /// <summary>
        /// The same text is written to all three winner labels; only the winner's label object is
        /// made visible.
        /// </summary>
        public string WinnerDetails;
        public ButtonActionParams ButtonAction1;
        public ButtonActionParams ButtonAction2;
        public ButtonActionParams ButtonAction3;

        public ResultDialogParams()
        {
            Title = string.Empty;
            P1PicKey = string.Empty;
            P2PicKey = string.Empty;
            P3PicKey = string.Empty;
            P1Name = string.Empty;
            P2Name = string.Empty;
            P3Name = string.Empty;
            P1Details = string.Empty;
            P2Details = string.Empty;
            P3Details = string.Empty;
            P1Winnings = 0;
            P2Winnings = 0;
            P3Winnings = 0;
            P1Score = 0;
            P2Score = 0;
            P3Score = 0;
            P1HandsValue = 0;
            P2HandsValue = 0;
            P3HandsValue = 0;
            WinnerId = 0;
            WinnerDetails = string.Empty;
            ButtonAction1 = new ButtonActionParams();
            ButtonAction2 = new ButtonActionParams();
            ButtonAction3 = new ButtonActionParams();
        }
    }

    [SerializeField] private Image _P1Icon;
    [SerializeField] private Image _P2Icon;
    [SerializeField] private Image _P3Icon;
    [SerializeField] private TextMeshProUGUI _P1Name;
    [SerializeField] private TextMeshProUGUI _P2Name;
    [SerializeField] private TextMeshProUGUI _P3Name;
    [SerializeField] private TextMeshProUGUI _P1Details;
    [SerializeField] private TextMeshProUGUI _P2Details;
    [SerializeField] private TextMeshProUGUI _P3Details;
    [SerializeField] private TextMeshProUGUI _P1HandsValue;
    [SerializeField] private TextMeshProUGUI _P2HandsValue;
    [SerializeField] private TextMeshProUGUI _P3HandsValue;
    [SerializeField] private TextMeshProUGUI _P1Winnings;
    [SerializeField] private TextMeshProUGUI _P2Winnings;
    [SerializeField] private TextMeshProUGUI _P3Winnings;
    [SerializeField] private TextMeshProUGUI _P1Score;
    [SerializeField] private TextMeshProUGUI _P2Score;
    [SerializeField] private TextMeshProUGUI _P3Score;
    [SerializeField] private TextMeshProUGUI _P1ScoreBonus;
    [SerializeField] private TextMeshProUGUI _P1WinnerText;
    [SerializeField] private GameObject _P1Winner;
    [SerializeField] private GameObject _P1Burned;
    [SerializeField] private GameObject _P1Glow;
    [SerializeField] private TextMeshProUGUI _P2WinnerText;
    [SerializeField] private GameObject _P2Winner;
    [SerializeField] private GameObject _P2Burned;
    [SerializeField] private GameObject _P2Glow;
    [SerializeField] private TextMeshProUGUI _P3WinnerText;
    [SerializeField] private GameObject _P3Winner;
    [SerializeField] private GameObject _P3Burned;
    [SerializeField] private GameObject _P3Glow;
    [SerializeField] private GameObject _P1VipBonus;

    /// <summary>
    /// Reused across calls, so fields missing from a later JSON keep earlier values, and GetParams
    /// returns this merged state.
    /// </summary>
    private ResultDialogParams _resultDialogParams = new ResultDialogParams();

    public override void ExecuteCmd(string cmd, string serializedParams)
    {
    }

    public override void SetParams(string serializedParams)
    {
        float scoreFactor;
        string details;
        bool playerBurned;

        // An empty string leaves all labels unchanged.
        if (serializedParams != string.Empty)
        {
            JsonUtility.FromJsonOverwrite(serializedParams, _resultDialogParams);

            // Membership is read from the user profile, not from the params.
            int membershipId = UserDataManager.Instance.GetUserProfile().Membership;
            // The factor is looked up only when P1Score is positive; otherwise it is 0, so the
            // bonus label reads "x 0" and slot 1 earns 0 EXP.
            scoreFactor = _resultDialogParams.P1Score > 0 ? GameDataManager.Instance.GameMemberships.GetData(membershipId).ScoreFactor : 0;
            // VIP status decides only whether the bonus badge shows; it does not change the
            // factor.
            bool isVipMember = GameDataManager.Instance.IsMembershipVIP(membershipId);

            _TextTitle.text = _resultDialogParams.Title;

            _P1Name.text = _resultDialogParams.P1Name;
            _P2Name.text = _resultDialogParams.P2Name;
            _P3Name.text = _resultDialogParams.P3Name;
            
            // Case-sensitive substring test. Example: details "Burned" clear the details text and
            // show the burned marker instead.
            playerBurned = (_resultDialogParams.P1Details.IndexOf("Burn") >= 0);
            _P1Details.text = playerBurned ? string.Empty : _resultDialogParams.P1Details;
            _P1Burned.SetActive(playerBurned);
            playerBurned = (_resultDialogParams.P2Details.IndexOf("Burn") >= 0);
            _P2Details.text = playerBurned ? string.Empty : _resultDialogParams.P2Details;
            _P2Burned.SetActive(playerBurned);
            playerBurned = (_resultDialogParams.P3Details.IndexOf("Burn") >= 0);
            _P3Details.text = playerBurned ? string.Empty : _resultDialogParams.P3Details;
            _P3Burned.SetActive(playerBurned);

            _P1HandsValue.text = _resultDialogParams.P1HandsValue.ToString();
            _P2HandsValue.text = _resultDialogParams.P2HandsValue.ToString();
            _P3HandsValue.text = _resultDialogParams.P3HandsValue.ToString();

            // Winnings labels are optional in the prefab and skipped when unassigned.
            if (_P1Winnings != null)
            {
                _P1Winnings.text = StringUtils.FormatInt(_resultDialogParams.P1Winnings);
            }
            if (_P2Winnings != null)
            {
                _P2Winnings.text = StringUtils.FormatInt(_resultDialogParams.P2Winnings);
            }
            if (_P3Winnings != null)
            {
                _P3Winnings.text = StringUtils.FormatInt(_resultDialogParams.P3Winnings);
            }

            // The factor is formatted with the current culture; a factor of 1.5 shows as "x 1.5".
            details = "x " + scoreFactor.ToString();
            _P1ScoreBonus.text = details;
            _P1VipBonus.SetActive(isVipMember);

            // Rounded up before formatting. Example: P1Score 10 with factor 1.25 gives 12.5, which
            // becomes 13.
            details = StringUtils.IntToCurrency((int)Mathf.Ceil(_resultDialogParams.P1Score * scoreFactor), "+");
            if (_P1Score != null)
            {
                // An empty formatted value is shown as "0 EXP"; otherwise " EXP" is appended.
                _P1Score.text = details == string.Empty ? "0 EXP" : details + " EXP";
            }
            // Slots 2 and 3 show their raw score with no multiplier.
            details = StringUtils.IntToCurrency(_resultDialogParams.P2Score, "+");
            if (_P2Score != null)
            {
                _P2Score.text = details == string.Empty ? "0 EXP" : details + " EXP";
            }
            details = StringUtils.IntToCurrency(_resultDialogParams.P3Score, "+");
            if (_P3Score != null)
            {
                _P3Score.text = details == string.Empty ? "0 EXP" : details + " EXP";
            }
            
            _P1WinnerText.text = _resultDialogParams.WinnerDetails;
            // The winner flag and its glow are switched together, so the non-winning slots have
            // both turned off.
            _P1Winner.SetActive((_resultDialogParams.WinnerId == 1));
            _P1Glow.SetActive((_resultDialogParams.WinnerId == 1));
            
            _P2WinnerText.text = _resultDialogParams.WinnerDetails;
            _P2Winner.SetActive((_resultDialogParams.WinnerId == 2));
            _P2Glow.SetActive((_resultDialogParams.WinnerId == 2));

            _P3WinnerText.text = _resultDialogParams.WinnerDetails;
            _P3Winner.SetActive((_resultDialogParams.WinnerId == 3));
            _P3Glow.SetActive((_resultDialogParams.WinnerId == 3));

            // Icons are set only when a sprite library is present; otherwise they keep their
            // current sprites.
            if (_SpriteLibrary != null)
            {
                _P1Icon.sprite = _SpriteLibrary.GetSpriteByKey(_resultDialogParams.P1PicKey);
                _P2Icon.sprite = _SpriteLibrary.GetSpriteByKey(_resultDialogParams.P2PicKey);
                _P3Icon.sprite = _SpriteLibrary.GetSpriteByKey(_resultDialogParams.P3PicKey);
            }

            // All three captions are written without null checks, so the three caption labels must
            // be assigned.
            _ButtonCaption1.text = _resultDialogParams.ButtonAction1.Caption;
            _ButtonCaption2.text = _resultDialogParams.ButtonAction2.Caption;
            _ButtonCaption3.text = _resultDialogParams.ButtonAction3.Caption;
        }
    }

    public override string GetParams()
    {
        return JsonUtility.ToJson(_resultDialogParams);
    }
}
