/*
 * Forwards a sibling Toggle's value changes to one of two inspector events: _OnToggleOn when it is
 * switched on and _OnToggleOff when it is switched off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace JalraNix.UI
{
    [RequireComponent(typeof(Toggle))]
    public class ToggleEventBinder : MonoBehaviour
    {
        [SerializeField]
        private UnityEvent _OnToggleOn;
        [SerializeField]
        private UnityEvent _OnToggleOff;

        private Toggle _toggle;

        // Use this for initialization
        void OnEnable()
        {
            // The listener is subscribed only while the toggle is not yet cached, so re-enabling
            // the component never adds it twice.
            if (_toggle == null)
            {
                _toggle = this.GetComponent<Toggle>();
                _toggle.onValueChanged.AddListener(this.OnToggle);
            }
        }

        private void OnToggle(bool isOn)
        {
            if (isOn)
            {
                _OnToggleOn.Invoke();
            }
            else
            {
                _OnToggleOff.Invoke();
            }
        }
    }
}
