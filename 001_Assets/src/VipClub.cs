/*
 * Fills a VIP club panel from the user's profile and the game's membership data. It shows the
 * current and next tiers, VIP points, points still needed, progress text, tier icons and names,
 * and the upgrade price. Show links the singleton managers and does all of this in one pass.
 * ConfirmUpgrade only reveals the confirmation panel, which the next Show hides again. For VIP
 * members the four tier toggles light up cumulatively up to their tier, and only non-VIP users see
 * the upgrade button.
 */
#region NameSpaces
using UnityEngine;
using UnityEngine.UI;
using JalraNix;
using TMPro;
#endregion

public class VipClub : MonoActorBase
{
    #region Serialized Unity Fields
    [SerializeField] private Image _CurrentTierIcon = null;
    [SerializeField] private Image _NextTierIcon = null;
    [SerializeField] private Image _UpgradeTierIcon = null;
    [SerializeField] private TextMeshProUGUI _CurrentTierName = null;
    [SerializeField] private TextMeshProUGUI _NextTierName = null;
    [SerializeField] private TextMeshProUGUI _VipPoints = null;
    [SerializeField] private TextMeshProUGUI _NextTierPoints = null;
    [SerializeField] private TextMeshProUGUI _TierProgress = null;
    [SerializeField] private TextMeshProUGUI _UpgradeTierName = null;
    [SerializeField] private TextMeshProUGUI _UpgradePrice = null;
    [SerializeField] private TextMeshProUGUI _ConfirmPrice = null;
    [SerializeField] private Toggle _Tier1 = null;
    [SerializeField] private Toggle _Tier2 = null;
    [SerializeField] private Toggle _Tier3 = null;
    [SerializeField] private Toggle _Tier4 = null;
    [SerializeField] private GameObject _UpgradeButton = null;
    [SerializeField] private GameObject _NextTier = null;
    [SerializeField] private GameObject _CurrentTierGlow = null;
    [SerializeField] private GameObject _NextTierGlow = null;
    [SerializeField] private GameObject _ConfirmUpgrade = null;
    #endregion

    #region Private Properties
    private SpriteLibrary _spriteLibrary;
    private GameDataManager _gameDataManager;
    private UserDataManager _userDataManager;
    #endregion

    #region Private Methods
    private void LinkExternalManagers()
    {
        if (_spriteLibrary == null)
            _spriteLibrary = SpriteLibrary.Instance;

        if(_userDataManager == null)
            _userDataManager = UserDataManager.Instance;

        if (_gameDataManager == null)
            _gameDataManager = GameDataManager.Instance;
    }
    #endregion

    #region Event Handlers
    public void Show()
    {
        // Safety check
        LinkExternalManagers();

        // Extract player data
        UserProfile userProfile = _userDataManager.GetUserProfile();
        UserStats userStats = userProfile.GetUserStats();

        int membershipID = userProfile.Membership;
        bool isVIP = _gameDataManager.IsMembershipVIP(membershipID);
        GameMembership membership = _gameDataManager.GameMemberships.GetData(membershipID);
        GameMembership nextMembership = _gameDataManager.GetNextMembershipTier(membershipID, userStats.VipPoints);

        GameProduct vipClubUpgrade = _gameDataManager.GetProductByCode("vipclub");

        int currentVIPPoints = userStats.VipPoints;
        int tierPoints = nextMembership.RequiredPoints;
        // Clamped at zero. With 5000 required and 3200 held, 1800 are needed; with 6000 held, 0.
        int pointsNeeded = tierPoints - currentVIPPoints > 0 ? tierPoints - currentVIPPoints : 0;

        // Set infomation
        _VipPoints.text = currentVIPPoints.ToString("N0");
        _NextTierPoints.text = pointsNeeded.ToString("N0");
        // Reuses the formatted points, giving text such as "3,200/5,000".
        _TierProgress.text = _VipPoints.text + "/" + tierPoints.ToString("N0");

        // Set images
        _CurrentTierIcon.sprite = _spriteLibrary.GetSpriteByKey(membership.Thumbnail + "_BIG");
        _NextTierIcon.sprite = _spriteLibrary.GetSpriteByKey(nextMembership.Thumbnail + "_BIG");
        _UpgradeTierIcon.sprite = _spriteLibrary.GetSpriteByKey(nextMembership.Thumbnail + "_BIG");

        _CurrentTierName.text = membership.Name;
        _NextTierName.text = nextMembership.Name;
        _UpgradeTierName.text = nextMembership.Name + " Upgrade";

        // The glow marks a tier whose number is 4.
        _CurrentTierGlow.SetActive(_gameDataManager.GetMembershipTier(membership.MembershipId) == 4);
        _NextTierGlow.SetActive(_gameDataManager.GetMembershipTier(nextMembership.MembershipId) == 4);

        // The custom format prints a dollar sign, a space and two decimals, so 4.99 becomes "$
        // 4.99".
        _UpgradePrice.text = vipClubUpgrade.Price.ToString("$ 0.00");
        _ConfirmPrice.text = _UpgradePrice.text;

        if(isVIP)
        {
            int currentMemberTier = _gameDataManager.GetMembershipTier(membershipID);

            // Cumulative: a member at tier 2 gets Tier1 and Tier2 on and Tier3 and Tier4 off. For
            // non-VIP users the toggles are not touched and keep their previous state.
            _Tier4.isOn = currentMemberTier >= 4 ? true : false;
            _Tier3.isOn = currentMemberTier >= 3 ? true : false;
            _Tier2.isOn = currentMemberTier >= 2 ? true : false;
            _Tier1.isOn = currentMemberTier >= 1 ? true : false;
        }

        _UpgradeButton.SetActive(!isVIP);
        // When the next tier returned is the current membership itself, the next-tier section is
        // hidden.
        _NextTier.SetActive(membership.MembershipId == nextMembership.MembershipId ? false : true);
        // Every Show starts with the confirmation panel closed.
        _ConfirmUpgrade.SetActive(false);
    }

    public void ConfirmUpgrade()
    {
        _ConfirmUpgrade.SetActive(true);
    }
    #endregion
}
