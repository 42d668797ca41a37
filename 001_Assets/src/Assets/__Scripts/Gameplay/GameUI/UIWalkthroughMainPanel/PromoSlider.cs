/*
 * Manages a rotating promo slide area. ShowSlides activates the object, resets the slide pointer
 * and image list and releases pooled slides. RotateSlides cycles through _dynamicImages on a
 * timer, and image clicks are forwarded through _onSliderAction.
 */
using UnityEngine;
using JalraNix;
using JalraNix.UI;
using System.Collections;
using System.Collections.Generic;

public class PromoSlider : JalraNix.MonoActorBase
{
	[SerializeField] string	_PoolKey;
	[SerializeField] float	_SlideInterval = 5.0f;

	private ObjectPoolManager		_objectPoolManager;
	private GameDataManager			_gameDataManager;
	private int						_slidePtr = 0;
	private SerializedEvent 		_onSliderAction = new SerializedEvent();

	private List<DynamicImage> 		_dynamicImages = new List<DynamicImage>();

	private void LinkExternalManagers()
	{
		if (_objectPoolManager == null)
		{
			_objectPoolManager = ObjectPoolManager.Instance;
		}
		if (_gameDataManager == null)
		{
			_gameDataManager = GameDataManager.Instance;
		}
	}

	public void ShowSlides(UnityEngine.Events.UnityAction<string, string> onSliderAction)
	{
		// Show Slider
		this.gameObject.SetActive(true);

		_slidePtr = 0;
		_dynamicImages.Clear();

		// HideAllSlides clears the pool only when the pool manager is already linked.
		HideAllSlides();
		LinkExternalManagers();
	}

	private void OnImageAction(DynamicImage.ResponseEventData responseEventData)
	{
		// Only CLICK actions are forwarded, tagged "PROMO_SLIDER" together with the image's own
		// data string.
		if (responseEventData.Action == DynamicImage.Actions.CLICK)
		{
			_onSliderAction.Invoke("PROMO_SLIDER", responseEventData.Data);
		}
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	private void HideAllSlides()
	{
		// Release resources
		if(_objectPoolManager != null)
		{
			_objectPoolManager.ClearObjectPool(_PoolKey);
		}
	}

	// Compute slide positions
	private IEnumerator RotateSlides()
	{
		int slideCount = _dynamicImages.Count;
		if (slideCount > 0)
		{
			// Wraps the pointer: with 3 slides, a pointer of 3 goes back to 0.
			if (_slidePtr >= slideCount)
			{
				_slidePtr = 0;
			}

			DynamicImage dynamicImage = _dynamicImages[_slidePtr];
			// A slide that has not loaded is not raised, but the pointer still moves past it.
			if(dynamicImage.IsLoaded())
			{
				// Set as foremost
				dynamicImage.SetOnTop();
			}

			// Move to next slide
			_slidePtr++;
		}

		yield return new WaitForSeconds(_SlideInterval);
		// Each pass waits _SlideInterval seconds and then starts a fresh copy of itself by name,
		// so the loop runs until it is stopped or the object is disabled.
		StartCoroutine("RotateSlides");
	}
}
