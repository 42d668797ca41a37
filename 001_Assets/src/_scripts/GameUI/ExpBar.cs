/*
 * Shows the player's experience level, a progress bar and a rollout with next-level details, plus
 * a one-time tap guide. The guide appears only while the exp bar has never been tapped, the
 * profile has been tapped, the bar rolls down and the player is online; both tap flags are kept in
 * PlayerPrefs. ToggleRollout opens the rollout above or below the bar depending on its mode, and
 * it records the tap once the profile step is done.
 */
#region Namespaces/Using Directives

using TMPEx = TMPro.TextMeshProUGUI;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#endregion

public class ExpBar : MonoBehaviour
{
    #region Enums
    public enum RollUpModes
    {
        NONE,
        ROLL_UP,
        ROLL_DOWN,
    }

    #endregion

    #region Fields/Variables/Constants

    [SerializeField] private TMPEx _ExpLevel = null;
    [SerializeField] private Slider _ExpValue = null;
    [SerializeField] private GameObject _RollOut = null;
    [SerializeField] private TMPEx _ExpLevelNext = null;
    [SerializeField] private TMPEx _ExpProgress = null;
    [SerializeField] private GameObject _TapExpGuide = null;
    [SerializeField] private UnityEvent _OnExpBarTapped = null;
    [SerializeField] private RollUpModes _RollUpMode = RollUpModes.ROLL_DOWN;

    private RectTransform _rolloutRect = null;

    #endregion

    #region Properties

    /// <summary>
    /// Set from outside; ShowGuide reads it, so a change shows at the next Start or UpdateExp call.
    /// </summary>
    public bool _IsOnline { get; set; }

    #endregion

    #region Class Methods (Mono Behaviours)

    void Awake()
    {
        // Cached once because ToggleRollout repositions the rollout every time it opens.
        _rolloutRect = _RollOut.GetComponent<RectTransform>();
    }

    void Start()
    {
        ShowGuide();
    }

    #endregion

    #region Class Methods

    public void UpdateExp(int expLevel, int expLevelNext, int expValue, int expValueNext, float progress, bool animate = true)
    {
        _ExpLevel.text = expLevel.ToString();
        _ExpLevelNext.text = "Next Level: " + expLevelNext.ToString();
        _ExpProgress.text = expValue.ToString("N0") + " / " + expValueNext.ToString("N0");
        // Progress above 1 is capped, e.g. 1.25 shows as a full bar.
        _ExpValue.value = progress > 1f ? 1f : progress;
        ShowGuide();
    }

    void ShowGuide()
    {
        if (_TapExpGuide != null)
        {
            _TapExpGuide.SetActive(PlayerPrefs.GetInt("ExpTapped", 0) == 0
            && PlayerPrefs.GetInt("ProfileTapped", 0) == 1
            && _RollUpMode == RollUpModes.ROLL_DOWN
            && _IsOnline == true);
        }
    }

    public void HideGuide()
    {
        if (_TapExpGuide != null)
        {
            _TapExpGuide.SetActive(false);
        }
    }

    public void SetExpBarTapped()
    {
        PlayerPrefs.SetInt("ExpTapped", 1);
    }

    public void ToggleRollout()
    {
        if (_RollUpMode != RollUpModes.NONE)
        {
            if (_RollOut.activeInHierarchy)
            {
                _RollOut.SetActive(false);
            }
            else
            {
                var anchoredPos = _rolloutRect.anchoredPosition;
                // The y offset keeps its size but takes its sign from the mode: ROLL_UP makes it
                // positive and ROLL_DOWN negative, e.g. 80 or -80 becomes -80 under ROLL_DOWN.
                anchoredPos.y = _RollUpMode == RollUpModes.ROLL_UP ? Mathf.Abs(anchoredPos.y) : Mathf.Abs(anchoredPos.y) * -1f;
                _rolloutRect.anchoredPosition = anchoredPos;

                _RollOut.SetActive(true);

                if (_TapExpGuide != null)
                {
                    _TapExpGuide.SetActive(false);
                }

                // Each opening after the profile has been tapped sets the exp flag and fires the
                // tap event.
                if (PlayerPrefs.GetInt("ProfileTapped", 0) == 1)
                {
                    PlayerPrefs.SetInt("ExpTapped", 1);
                    _OnExpBarTapped.Invoke();
                }
            }
        }
    }

    #endregion
}
