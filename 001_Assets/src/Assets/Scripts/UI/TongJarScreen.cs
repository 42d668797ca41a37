/*
 * Runs the jar-breaking screen. Show recomputes the unlock state from the player's level or VIP
 * membership, fills in the chip total and price, and stores the break-request and cancel
 * callbacks. A Break Now click raises the request callback when the jar is unlocked, or shows a
 * locked error with the required level. ArmTongJar switches the screen to a tap prompt. Taps on
 * the jar play hit effects, and the first one starts a timed break animation that ends by hiding
 * the screen and raising the done callback.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;

using JalraNix;
using JalraNix.Utilities;


/// <summary>
/// TongJarScreen Override class.
/// 
/// GAME CODE: TWUI
/// </summary>
public class TongJarScreen : MonoActorBase
{
    [SerializeField]
    private GameObject _JarTitle;
    [SerializeField]
    private GameObject _JarExit;
    [SerializeField]
    private GameObject _JarChips;
    [SerializeField]
    private GameObject _JarBreakNow;
    [SerializeField]
    private GameObject _JarTap;
    [SerializeField]
    private GameObject _JarInfo;
    [SerializeField]
    private GameObject _JarLock;
    [SerializeField]
    private GameObject _JarChipStack;

    [SerializeField]
    private RectTransform _JarRect;

    [SerializeField]
    private TextMeshProUGUI _JarPrice;
    [SerializeField]
    private TextMeshProUGUI _JarChipsValue;

    [SerializeField]
    private Animator _JarAnimator;

    private UnityEvent _onBreakJarRequest = new UnityEvent();
    private UnityEvent _onTongJarDone = new UnityEvent();
    private UnityEvent _onTongJarCancel = new UnityEvent();


    /// <summary>
    /// All three flags are reset on each Show; arming sets _tongJarArmed, and the first tap sets
    /// _tongJarBreaking, so later taps only add hit effects.
    /// </summary>
    private bool _tongJarUnlocked = false;
    private bool _tongJarArmed = false;
    private bool _tongJarBreaking = false;

    private NotificationManager _notificationManager;
    private UserDataManager _userDataManager;
    private GameDataManager _gameDataManager;
    private ParticleFxManager _particleFxManager;
    private SoundClipManager _soundClipManager;


    private void LinkExternalManagers()
    {
        if (_soundClipManager == null) _soundClipManager = SoundClipManager.Instance;
        if (_notificationManager == null) _notificationManager = NotificationManager.Instance;
        if (_gameDataManager == null) _gameDataManager = GameDataManager.Instance;
        if (_userDataManager == null) _userDataManager = UserDataManager.Instance;
        if (_particleFxManager == null) _particleFxManager = ParticleFxManager.Instance;
    }
    

    // SHOW SCREEN
    public void Show(UnityAction onBreakJarRequest, UnityAction onCancel)
    {
        LinkExternalManagers();

        UserProfile userProfile = _userDataManager.GetUserProfile();
        UserStats user_stats = userProfile.GetUserStats();

        GameProduct gameProductPromoJar = _gameDataManager.GetProductByCode("tongjarpromo");
        GameProduct gameProductTongJar = _gameDataManager.GetProductByCode("tongjar");
        bool isVIP = _gameDataManager.IsMembershipVIP(userProfile.Membership);

        // VIP members are unlocked at any level; for others the level must reach the item's
        // requirement, e.g. level 10 with a requirement of 10 passes.
        _tongJarUnlocked = (user_stats.ExpLevel >= _gameDataManager.GetItemByCode("tongjar").RequiredLevel || isVIP);
        _tongJarArmed = false;
        _tongJarBreaking = false;

        gameObject.SetActive(true);
        

        _onBreakJarRequest.RemoveAllListeners();
        _onBreakJarRequest.AddListener(onBreakJarRequest);

        // With a null onCancel, the listener registered by an earlier Show stays in place.
        if (onCancel != null)
        {
            _onTongJarCancel.RemoveAllListeners();
            _onTongJarCancel.AddListener(onCancel);
        }
        

        SetFields();
        // SetFields turned the tap prompt on, so it is hidden again until the jar is armed.
        _JarTap.SetActive(false);
        _JarLock.SetActive(!_tongJarUnlocked);

        _JarChipStack.SetActive(user_stats.TongJar > 0);
        // N0 adds group separators and no decimals, so 12345 reads as 12,345 chips in an English
        // culture.
        _JarChipsValue.text = user_stats.TongJar.ToString("N0") + " chips";

        // The Shaking trigger marks a non-empty jar.
        if (user_stats.TongJar > 0)
            _JarAnimator.SetTrigger("Shaking");
        else
            _JarAnimator.SetTrigger("Idle");


        if ((gameProductTongJar != null) && (gameProductPromoJar != null))
        {
            // The promo price applies until the player has ordered the promo product; after that
            // the regular price is shown.
            if (!_userDataManager.DidOrderProduct(gameProductPromoJar.ProdId)) _JarPrice.text = gameProductPromoJar.Price.ToString("N0");
            else _JarPrice.text = gameProductTongJar.Price.ToString("N0");
        }
        else
        {
            // Fallback text when either product is missing from the game data.
            _JarPrice.text = "5";
        }
    }

    // HIDE SCREEN
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // SET FIELDS
    private void SetFields(bool show = true)
    {
        _JarTitle.SetActive(show);
        _JarExit.SetActive(show);
        _JarChips.SetActive(show);
        _JarBreakNow.SetActive(show);
        _JarTap.SetActive(show);
        _JarInfo.SetActive(show);
    }

    public void OnTongJarInfoClick()
    {
        _notificationManager.ShowInfo(NotificationManager.InfoCodes.TONG_JAR);
    }

    // BREAK JAR
    public void OnBreakJarClick()
    {
        if (_tongJarUnlocked)
        {
            _onBreakJarRequest.Invoke();
        }
        else
        {
            // The required level is passed as text to fill in the error message.
            string level_at = _gameDataManager.GetItemByCode("tongjar").RequiredLevel.ToString();
            _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.TONG_JAR_LOCKED, true, level_at);
        }
    }

    // ARM TONG JAR
    public void ArmTongJar(UnityAction onTongJarDone)
    {
        // Replaces any earlier done listener; the screen then waits for taps on the jar.
        _onTongJarDone.RemoveAllListeners();
        _onTongJarDone.AddListener(onTongJarDone);

        _tongJarArmed = true;

        _JarInfo.SetActive(false);
        _JarChips.SetActive(false);
        _JarTap.SetActive(true);
        _JarBreakNow.SetActive(false);
    }

    // BREAK TONG JAR
    public void BreakTongJar()
    {
        // Taps before ArmTongJar do nothing.
        if (_tongJarArmed)
        {
            Vector2 localPointerPosition;
            // Converts the pointer's screen position into the jar rectangle's local space, so the
            // hit effect spawns where the player tapped.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_JarRect, Input.mousePosition, Camera.main,
                out localPointerPosition);

            SpawnFX("HIT_JAR", new Vector3(localPointerPosition.x, localPointerPosition.y, 0f));

            // Only the first tap starts the sequence; repeated taps just spawn hit effects.
            if (!_tongJarBreaking)
            {
                _tongJarBreaking = true;

                SetFields(false);
                _JarAnimator.SetTrigger("Breaking");

                _soundClipManager.PlaySound("JAR_CRACK");

                // The blast fires at 2.5 seconds and completion follows 2.25 seconds later, at
                // 4.75.
                Invoke("BlastJar", 2.5f);
                Invoke("OnBreakComplete", 4.75f);
            }
        }
    }

    private void BlastJar()
    {
        // The blast spawns at the local origin rather than at the tap position.
        SpawnFX("BLAST_JAR", Vector3.zero);
    }

    private void OnBreakComplete()
    {
        // The screen is deactivated before the done listener runs, unlike OnCancel, which raises
        // its listener first.
        gameObject.SetActive(false);
        _onTongJarDone.Invoke();
    }

    public void OnCancel()
    {
        _onTongJarCancel.Invoke();
        Hide();
    }

    public void EndTongJar()
    {
        // Hides the screen without raising any listener.
        Hide();
    }

    private void SpawnFX(string fxKey, Vector3 spawnPos)
    {
        _particleFxManager.SpawnFX(fxKey, spawnPos);
    }
}
