/*
 * Drives a prize wheel through a pre-spin tween, an animator spin and a final rotation to a target
 * slot. Show resets the rotation and tweens and fills the slot labels with multipliers or prize
 * strings. StartSpin plays the scale and position tweens, and after their combined duration
 * AnimateSpin triggers the animator and schedules the rotation and the completion callback. The
 * timed steps run through Invoke by method name, so those method names must stay unchanged.
 */
using UnityEngine;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using TMPro;

public class SpinWheel : MonoActorBase {

    [SerializeField] private Transform _WheelBase = null;
    [SerializeField] private Animator _SpinWheelAnimator = null;
    [SerializeField] private TweenRotateCenterUI _PivotTweener = null;
    [SerializeField] private TweenScaleUI _ScaleTweener = null;
    [SerializeField] private TweenPositionUI _PositionTweener = null;
    [SerializeField] private TextMeshProUGUI[] _TextMultipliers = null;
    [SerializeField] private TweenScaleUI[] _TextScaleTweeners = null;
    [SerializeField] private int _WheelDivision = 30;
	[SerializeField] private float _SpinDuration = 12.0f;
		
	/// <summary>
	/// Slot index used for the rotation and as the index into _TextScaleTweeners, so it must be a
	/// valid index there.
	/// </summary>
	private int _targetPosition = 1;
    private UnityEvent _onSpinComplete = new UnityEvent();

    public void Show(byte[] bonusMultipliers)
    {
        this.gameObject.SetActive(true);
        Reset();
        SetMultipliers(bonusMultipliers);
    }

    public void Show(string[] prizes)
    {
        this.gameObject.SetActive(true);
        Reset();
        SetPrizes(prizes);
    }

    private void Reset()
    {
        _PivotTweener.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
        if(_PositionTweener != null) _PositionTweener.StartTween(true);
        if(_ScaleTweener != null) _ScaleTweener.StartTween(true);
        ResetTextScales();
    }

    public void Hide()
    {
        ResetTextScales();
        this.gameObject.SetActive(false);
    }

    public void StartSpin(int targetPosition = 0, UnityAction onSpinComplete = null)
    {
        if(onSpinComplete != null)
        {
            _onSpinComplete.RemoveAllListeners();
            _onSpinComplete.AddListener(onSpinComplete);
        }

        _targetPosition = targetPosition;

        if(_ScaleTweener != null) _ScaleTweener.StartTween();
        if(_PositionTweener != null) _PositionTweener.StartTween();
        
        // Example: with position and scale tweeners of 0.5 and 0.3 seconds, AnimateSpin runs after
        // 0.8 seconds. With only the position tweener it waits that tweener's duration, and with
        // no tweeners or only the scale tweener it waits 0.1 seconds.
        if(_ScaleTweener != null && _PositionTweener != null) Invoke("AnimateSpin", _PositionTweener._Duration + _ScaleTweener._Duration);
        else Invoke("AnimateSpin", _PositionTweener != null ? _PositionTweener._Duration : 0.1f);
    }

    private void SetMultipliers(byte[] bonusMultipliers)
    {
        int length = bonusMultipliers.Length;
        // A byte of 5 becomes "x5". The array must not be longer than _TextMultipliers.
        for(int i=0;i<length;i++)_TextMultipliers[i].text = "x"+bonusMultipliers[i].ToString();
    }
    
    private void SetPrizes(string[] prizes)
    {
        int length = prizes.Length;
        for(int i=0;i<length;i++)_TextMultipliers[i].text = prizes[i];
    }

    private void ResetTextScales()
    {
        foreach(TweenScaleUI textTweener in _TextScaleTweeners)
        {
            textTweener.StopTween();
        }
    }

    public float GetPreSpinDuration()
    {
        // Must stay in step with the delay computed in StartSpin.
        if(_ScaleTweener != null && _PositionTweener != null) return _PositionTweener._Duration + _ScaleTweener._Duration;
        else return _PositionTweener != null ? _PositionTweener._Duration : 0.1f;
    }

    private void AnimateSpin()
    {
        _SpinWheelAnimator.SetTrigger("Spinning");
        // Both delays count from the trigger: the rotation starts after 4 seconds and completion
        // fires after _SpinDuration, 12 seconds by default.
        Invoke("RotateToTargetPosition", 4.0f);
        Invoke("OnSpinComplete", _SpinDuration);
    }
    
    public void ResetSpin()
    {
        ResetTextScales();
    }

    public void StopSpin()
    {
        _SpinWheelAnimator.SetTrigger("Idle");
    }

    private void RotateToTargetPosition()
    {
        // The pivot is zeroed first so every rotation starts from the same angle. The target is
        // the slot times _WheelDivision, so slot 3 with 30 gives 90, and zero or negative slots
        // give 0.
        _PivotTweener.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
        _PivotTweener.RotateTo = _targetPosition > 0 ? _targetPosition * _WheelDivision : 0;
        _PivotTweener.StartTween();
    }

    private void OnSpinComplete()
    {
        // Scales the winning slot's label, then notifies the listener set by StartSpin.
        _TextScaleTweeners[_targetPosition].StartTween();
        _onSpinComplete.Invoke();
    }
}
