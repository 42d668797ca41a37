/*
 * Raises OnClick when the pointer clicks a Dropdown, Toggle, Button or Slider that is currently
 * not interactable, so a disabled control can still respond to clicks.
 */
using com.mirifen.fw.core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickSpot : MonoBehaviour, IPointerClickHandler {
    private Dropdown _UninteractiveDropdown;
    private Toggle _UninterativeToggle;
    private Button _UninterativeButton;
    private Slider _UninteractiveSlider;

    public UnityEngine.Events.UnityEvent OnClick;

    // Use this for initialization
    private void Awake() {
        _UninteractiveDropdown = transform.GetComponent(typeof(Dropdown)) as Dropdown;
        _UninterativeToggle = transform.GetComponent(typeof(Toggle)) as Toggle;
        _UninterativeButton = transform.GetComponent(typeof(Button)) as Button;
        _UninteractiveSlider = transform.GetComponent(typeof(Slider)) as Slider;

        // Without one of these controls OnClick can never fire, so the missing setup is logged.
        if (_UninteractiveDropdown == null && _UninterativeToggle == null && _UninterativeButton == null && _UninteractiveSlider == null) {
            AppDebug.LogError(transform.name + " doesn't have any uniteractable UI attached! Please attach a Dropdown, Toggle, Slider or Button component.", string.Empty);
        }
    }

    /// <summary>
    /// Components are cached in Awake, so controls added later are ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        // Each check overwrites this flag, so with several controls attached only the last one
        // found decides, in the order Dropdown, Toggle, Button, Slider. For example, an
        // interactable Slider blocks the event even when the Button is disabled.
        bool canClick = false;

        // Check if Dropdown is interactable
        if (_UninteractiveDropdown != null) {
            canClick = !_UninteractiveDropdown.IsInteractable();
        }

        // Check if Toggle is interactable
        if (_UninterativeToggle != null) {
            canClick = !_UninterativeToggle.IsInteractable();
        }

        // Check if Button is interactable
        if (_UninterativeButton != null) {
            canClick = !_UninterativeButton.IsInteractable();
        }

        // Check if Slider is interactable
        if (_UninteractiveSlider != null) {
            canClick = !_UninteractiveSlider.IsInteractable();
        }

        // Determines whether to trigger onClick action
        if (canClick) {
            OnClick.Invoke();
        }
    }
}  // end ClickSpot
