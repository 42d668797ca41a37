using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using JalraNix;


namespace JalraNix.UI
{
	/// <summary>
	/// A spot on screen that can can be clicked, which invokes an event
	/// </summary>
	public class ClickSpot : MonoActorBase, IPointerClickHandler
	{
		#region Properties

		/// Uninteractive Dropdown instance that checks if its unclickable
		private Dropdown _UninteractiveDropdown;
		
		/// Uninteractive Toggle instance that checks if its unclickable
		private Toggle _UninterativeToggle;

		/// Uninteractive Button instance that checks if its unclickable
		private Button _UninterativeButton;

		/// Uninteractive Slider instance that checks if its unclickable
		private Slider _UninteractiveSlider;
		
		/// On Click event
		public UnityEvent OnClick;

		#endregion

		#region Initializers

		/// <summary>
		/// Initialize resources upon awake
		/// </summary>
		private void Awake()
		{
			// Check if the ClickSpot has an uniterative component attached that gets sent ON_CLICK events while disabled.
			// This allows the selectable to go respond to clicks even though it is visibly inactive.
			_UninteractiveDropdown = transform.GetComponent(typeof(Dropdown)) as Dropdown;
			// Each lookup yields null when that component is not on this object.
			_UninterativeToggle = transform.GetComponent(typeof(Toggle)) as Toggle;
			_UninterativeButton = transform.GetComponent(typeof(Button)) as Button;
			_UninteractiveSlider = transform.GetComponent(typeof(Slider)) as Slider;
			
			// With none of the four components present this only logs, and OnPointerClick can then
			// never fire OnClick.
			if (_UninteractiveDropdown == null
                && _UninterativeToggle == null
                && _UninterativeButton == null
                && _UninteractiveSlider == null)
			{
				AppDebug.LogError(transform.name + " doesn't have any uniteractable UI attached! Please attach a Dropdown, Toggle, Slider or Button component.", string.Empty);
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Raises the pointer click event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnPointerClick(PointerEventData eventData)
		{
			// Fire clicked event for disabled components

			// Is the dropdown disabled?
			bool isUninteracting = false;
			// The checks run in order and each overwrites the flag, so with several selectables
			// the last one present decides: slider, then button, then toggle, then dropdown.
			if (_UninteractiveDropdown != null)
				isUninteracting = !_UninteractiveDropdown.IsInteractable();

			//Is the toggle uninteractable?
			if (_UninterativeToggle != null)
				isUninteracting = !_UninterativeToggle.IsInteractable();

			//Is the button uninteractable?
			if (_UninterativeButton != null)
				isUninteracting = !_UninterativeButton.IsInteractable();

			//Is the slider uninteractable?
			if (_UninteractiveSlider != null)
				isUninteracting = !_UninteractiveSlider.IsInteractable();
			
			// OnClick fires only for a non-interactable control; clicks on an interactable one are
			// left to that control.
			if (isUninteracting)
				OnClick.Invoke();
		}

		#endregion
	}
}
