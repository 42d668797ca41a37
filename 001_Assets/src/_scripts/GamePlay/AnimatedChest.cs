/*
 * Drives a chest's Animator and its rays effect. SetChestContents writes the text and clears the
 * Reveal flag. OpenChest either forces the open animation or, only when click-to-open is enabled,
 * plays the opening animation, with Reveal optionally set first; CloseChest returns the chest to
 * idle. Animator parameters are set inside one-frame coroutines, and the rays are switched on or
 * off after an optional delay through Invoke.
 */
#region Namespaces/Using Directives

using System.Collections;

using TMPEx = TMPro.TextMeshProUGUI;

using UnityEngine;

#endregion

public class AnimatedChest : MonoBehaviour
{
    #region Fields/Variables/Constants

    [SerializeField] private bool _ClickToOpen = false;
    [SerializeField] private Animator _ChestAnimator = null;
    [SerializeField] private TMPEx _tmText = null;
    [SerializeField] private GameObject _Rays = null;

    #endregion

    #region Class Methods

    public void SetChestContents(string contentText = "")
    {
        _tmText.text = contentText;
        // Resetting Reveal here means a later open shows the contents only if it asks for reveal
        // again.
        _ChestAnimator.SetBool("Reveal", false);
    }

    public string GetChestContents()
    {
        return (_tmText.text);
    }

    public void OpenChest(bool forceOpen = false, bool revealContent = false)
    {
        // A forced open ignores _ClickToOpen and never sets Reveal.
        if (forceOpen == true)
        {
            StartCoroutine("AnimateChestForceOpen");
        }
        else if (_ClickToOpen == true)
        {
            StartCoroutine(AnimateChestOpen(revealContent));
        }
    }

    public void SetFX(bool show = true, float startDelay = 0f)
    {
        if (show == true)
        {
            Invoke("ShowRays", startDelay);
        }
        else
        {
            Invoke("HideRays", startDelay);
        }
    }

    void ShowRays()
    {
        _Rays.SetActive(true);
    }

    void HideRays()
    {
        _Rays.SetActive(false);
    }

    public void CloseChest()
    {
        StartCoroutine("AnimateChestIdle");
    }

    #endregion

    #region Class Methods/Utilities

    private IEnumerator AnimateChestOpen(bool revealContent)
    {
        // Reveal is set before the trigger, so both are in place when the Animator next evaluates.
        if (revealContent == true)
        {
            _ChestAnimator.SetBool("Reveal", true);
        }
        _ChestAnimator.SetTrigger("Opening 0");
        yield return null;
    }

    private IEnumerator AnimateChestForceOpen()
    {
        _ChestAnimator.SetTrigger("Open 0");
        yield return null;
    }

    private IEnumerator AnimateChestIdle()
    {
        _ChestAnimator.SetTrigger("Idle 0");
        yield return null;
    }

    #endregion
}
