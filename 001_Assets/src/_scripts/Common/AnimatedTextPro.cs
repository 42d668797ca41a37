/*
 * Shows a number on a TextMeshPro label. It either animates the number between two values through
 * a TweenValueTextPro, with an optional icon tween and sound, or writes the final value at once;
 * OnTweenComplete then stops the sound, disables the icon tweener and raises the serialized event.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class AnimatedTextPro : MonoBehaviour
{
    [SerializeField]
    private TweenScaleUI        _IconTweener;
    [SerializeField]
    private TweenValueTextPro   _TextTweener;
    [SerializeField]
    private TextMeshProUGUI     _TextValue;
    [SerializeField]
    private AudioSource         _AudioSource;
    [SerializeField]
    private bool                _TweenIconOnUpdate;
    [SerializeField]
    private bool                _PlaySoundFX;
    [SerializeField]
    private UnityEvent          _OnTweenComplete;

    public void UpdateValue(float valueFrom, float valueTo, bool animate = true)
    {
        // The icon animates only when both the serialized flag and the animate argument are true;
        // in every other case it is switched off.
        _IconTweener.enabled = _TweenIconOnUpdate && animate;
        if (animate)
        {
            _TextTweener.FromValue = valueFrom;
            _TextTweener.ToValue = valueTo;
            _TextTweener.StartTween();
        }
        else if (_TextValue != null)
        {
            _TextValue.text = valueTo.ToString("N0");
        }
        if (_AudioSource != null && animate)
        {
            _AudioSource.Play();
        }
    }

    public void OnTweenComplete()
    {
        if (_AudioSource != null)
        {
            _AudioSource.Stop();
        }
        _IconTweener.enabled = false;
        _OnTweenComplete.Invoke();
    }
}
