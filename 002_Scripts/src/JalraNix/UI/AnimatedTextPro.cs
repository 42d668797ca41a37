/*
 * Shows a change in a number on a TextMeshPro label. It either counts through a TweenValueTextPro,
 * with an optional icon pulse and sound, or writes the final value at once. OnTweenComplete stops
 * the sound, turns off the icon tween and raises the serialized completion event.
 */
using UnityEngine;
using UnityEngine.Events; 

namespace JalraNix.UI
{
    public class AnimatedTextPro : MonoActorBase 
    {
        //-----------------------------------------------------------------

        #region Private Vars

        [SerializeField]
        private TweenScaleUI _IconTweener;

        [SerializeField]
        private TweenValueTextPro _TextTweener;
        
        [SerializeField]
        private TMPro.TextMeshProUGUI _TextValue;

        [SerializeField]
        private AudioSource _AudioSource;

        [SerializeField]
        private bool _TweenIconOnUpdate;
        
        [SerializeField]
        private bool _PlaySoundFX;

        [SerializeField]
        UnityEvent _OnTweenComplete;

        #endregion 
        
        //-----------------------------------------------------------------

        #region Public Methods

        public void UpdateValue(float valueFrom, float valueTo, bool animate = true)
        {
            if(_IconTweener != null)
            {
                // The icon tween runs only when both the serialized flag and animate are true;
                // otherwise it is switched off.
                _IconTweener.enabled = _TweenIconOnUpdate && animate ;
            }

            if (animate && _TextTweener != null)
            {
                _TextTweener.FromValue = valueFrom;
                _TextTweener.ToValue = valueTo;
                _TextTweener.StartTween();   
            }
            else if(_TextValue != null)
            {
                // Also reached when animate is true but no text tweener is set. "N0" rounds to a
                // whole number with group separators in the current culture, so 1234.6 becomes
                // "1,235" in en-US.
                _TextValue.text = valueTo.ToString("N0");
            }

            if (_AudioSource != null && animate)
            {
                _AudioSource.Play();
            }
        }
        
        public void OnTweenComplete()
        {
            if(_AudioSource != null)
            {
                _AudioSource.Stop();
            }

            if(_IconTweener != null)
            {
                _IconTweener.enabled = false;
            } 

            _OnTweenComplete.Invoke();
        }
        
        #endregion
    }
}
