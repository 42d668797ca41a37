using UnityEngine;
using UnityEngine.Events;
	
namespace com.mirifen.fw.core
{
	/// <summary>
	/// Serialized to JSON by GetParams and sent with each relayed tween event.
	/// </summary>
	[System.Serializable]
	public class TweenParams
	{
		public float FromValue;
		public float ToValue;
		public float CurrentValue;
		public int TweenUniqueId;
		public string TweenEventId;

		public TweenParams() 
		{
			FromValue = 0f;
			ToValue = 0f;
			CurrentValue = 0f;
			TweenUniqueId = 0;	
			TweenEventId = string.Empty;
		}
	}


	/// <summary>
	/// Base tween class which implements common
	/// functions for setting and running a type of
	/// tween on a specifed GameObject.
	/// 
	/// Sample use:
	/// public class LabelTween : BaseObjectTween {
	/// 	protected override void InitTween() {
	///			... Initialize tween settings
	///		}
	///	
	/// 	protected override void TweenStart(bool reverse = false) {
	///			... implement tween code
	///		}
	///	}
	/// 
	/// The tween is activated through the RunTween() method.
	/// </summary>
	public abstract class BaseObjectTween : BaseSerializableObject
	{
		/// <summary>
		/// Overwritten with a random value on every start when StartDelayRange is not zero.
		/// </summary>
		public float StartDelay = 0f;
		public float Duration = 1f;
		public Vector2 StartDelayRange = Vector2.zero;

		public LeanTweenType TweenEaseType = LeanTweenType.easeInOutQuad;
		public TweenType TweenMode = TweenType.ONCE;
		public bool DeactivateOnComplete = false;
		public bool AutoStart = true;
		public string TweenEventId = string.Empty;
		public bool _SendOnUpdateEvent;
		public bool _SendOnCompleteEvent;

		[SerializeField]
		private UnityEvent _OnTweenComplete;

		protected TweenParams _tweenParams = new TweenParams();
		private bool _pingPong = false;


		/// <summary>
		/// Stop the tween when a GameObject
		/// is deactivated.
		/// </summary>
		private void OnDisable()
		{
			// Stops only tweens that auto-started, matching OnEnable.
			AutoStopTween();
		}


		/// <summary>
		/// Starts the tween for a GameObject which has
		/// <Object>AutoStart flag</Object> setting to True.
		/// </summary>
		private void OnEnable()
		{
			// InitTween runs on every enable, but the tween starts only with AutoStart.
			AutoStartTween();
		}
	
		
		/// <summary>
		/// Restart the tween from the beginning.
		/// Useful when a Gameobject is reactivated so that the tween is applied to the
		/// Gameobject again.
		/// </summary>
		/// <param name="reverse">Restart the tween in reverse order.</param>
		public void RestartTween(bool reverse = false)
		{
			InitTween();
			StartTween(reverse);
		}


		/// <summary>
		/// Starts the tween.
		/// </summary>
		/// <param name="reverse">Indicate True to start the Tween in reverse, else start in forward direction.</param>
		public void StartTween(bool reverse = false)
		{
			// A zero range keeps the fixed StartDelay. Otherwise a new delay is picked each start,
			// for example between 0.5 and 1.5 for a range of (0.5, 1.5).
			if (StartDelayRange != Vector2.zero) 
			{
				StartDelay = Random.Range(StartDelayRange.x, StartDelayRange.y);
			}

			TweenStart(reverse);
		}


		/// <summary>
		/// Stop an overridden Tween.
		/// </summary>
		public void StopTween() 
		{
			TweenStop();
		}

		
		/// <summary>
		/// Initializes the tween for starting.
		/// </summary>
		protected virtual void TweenStart(bool reverse = false)
		{
			// Implement on base classes this method is called
			// when the Tween starts
		}
		
		
		/// <summary>
		/// Event which triggers when a tween stops.
		/// </summary>
		protected virtual void TweenStop()
		{
			// Implement on base classes this method is called
			// when the Tween stops
		}
	
	
		/// <summary>
		/// Performs an initialization of the tween variables.
		/// </summary>
		protected virtual void InitTween()
		{	
			// Implement in derived class
		}


		/// <summary>
		/// Perform initialization of the BaseSerializable object.
		/// </summary>
		protected override void InitObject() 
		{
			// Implement on deried class			
		}

	
		/// <summary>
		/// Executes the command for the BaseSerializable object.
		/// </summary>
		/// <param name="cmd">Command to be executed</param>
		/// <param name="serializedParams">Serialized (JSON)  script variables </param>
		public override void ExecuteCmd(string cmd, string serializedParams)
		{
			// Execute external commands based on the specified cmd
		}

	
		/// <summary>
		/// Sets the parameters of the BaseSerializable object..
		/// </summary>
		/// <param name="serializedParams">Serialized (JSON) script variables </param>
		public override void SetParams(string serializedParams)
		{
			if (serializedParams != string.Empty) 
			{
			}
		}


		/// <summary>
		/// Gets the parameters of the BaseSerializable object.
		/// </summary>
		public override string GetParams()
		{
			// CurrentValue here changes only while update events are hooked, so with
			// _SendOnUpdateEvent off it keeps its last value.
			return JsonUtility.ToJson(_tweenParams);
		}


		/// <summary>
		/// Auto start tween if AutoStart variable is True
		/// </summary>
		private void AutoStartTween() 
		{
			InitTween();
			if (AutoStart) {
				StartTween();
			}
		}
	
	
		/// <summary>
		/// Auto stop tween if AutoStart variable is True.
		/// </summary>
		private void AutoStopTween() {
			if (AutoStart) {
				StopTween();
			}				
		}


		/// <summary>
		/// Restarts the the tween based on PINGPONG or LOOP mode.
		/// </summary>
		private void LoopTween() 
		{
			if (TweenMode == TweenType.LOOP) {
				StartTween(false);
			} else if (TweenMode == TweenType.PINGPONG) {
				// _pingPong starts false, so after a forward start the runs go reverse, forward,
				// reverse and so on.
				_pingPong = ! _pingPong;
				StartTween(_pingPong);
			}
		}

		
		/// <summary>
		/// Create a listener for LeanTween event functions: 
		/// 		Perform a Tween Update (OnUpdate)
		/// 		Perform a Tween Complete (OnComplete)
		/// </summary>
		/// <param name="ltDescr">Lean Tween Description object</param>
		protected void SetEventHandlers(LTDescr ltDescr) 
		{
			// Event raised when Tween has been updated.
			if (_SendOnUpdateEvent)
				ltDescr.setOnUpdate(OnTweenUpdate);
			
			// Event raised when Tween has completed.
			ltDescr.setOnComplete(OnTweenComplete);			
		}


		/// <summary>
		/// Event handler raised when a tween has started.
		/// </summary>
		protected void OnTweenStart() 
		{
			RelayCmd("EVT_TWEEN_START", GetParams());
		}

		
		/// <summary>
		/// Event handler raised when a tween has been updated.
		/// </summary>
		/// <param name="val">Tween value</param>
		protected void OnTweenUpdate(float val) 
		{
			_tweenParams.CurrentValue = val;
			RelayCmd("EVT_TWEEN_UPDATE", GetParams());
		}


		/// <summary>
		/// Event handler raised when a tween has been completed.
		/// </summary>
		protected void OnTweenComplete() 
		{
			
			if (_SendOnCompleteEvent)
				RelayCmd("EVT_TWEEN_COMPLETE", GetParams());
			
			// Order matters: the completion event fires, then the loop restarts, then the object
			// may be deactivated. Deactivating calls OnDisable, which stops the tween when
			// AutoStart is set.
			_OnTweenComplete.Invoke();

			// Handle loop tween			
			LoopTween();
				
			// Deactivate game object when tween has completed
			if (DeactivateOnComplete)
				this.gameObject.SetActive(false);
		}	
		
		
		/// <summary>
		/// Cancel a specified tween.
		/// </summary>
		/// <param name="uniqueId">Tween Unique identifier</param>
		protected void CancelTween(int uniqueId) 
		{
			// An id of 0 means no tween is running, so nothing is cancelled. The stored id is
			// reset to 0 before cancelling.
			if (uniqueId != 0)
			{
				_tweenParams.TweenUniqueId = 0;
				LeanTween.cancel(this.gameObject, uniqueId);
			}
		}	
	}
}
