/*
 * Wraps Unity Ads in one persistent object that shows plain and rewarded ads and turns each show
 * result into a success or failure callback. Instance returns the existing manager or creates one,
 * and Awake keeps the first manager and destroys later copies. Start initializes the ad service
 * with the configured game id. Each show method replaces the stored listeners before showing, so
 * only the latest caller's callbacks run when the result arrives.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using com.mirifen.fw.core;
using UnityEngine.UI;

public class UnityAdsManager : MonoBehaviour {
	public static UnityAdsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// AddComponent runs Awake at once, and Awake stores the new component as
				// _instance.
				_instance = new GameObject("UnityAdsManager").AddComponent<UnityAdsManager>();
			}
			return _instance;
		}
	}
	private static UnityAdsManager _instance = null;

	[SerializeField]
	private bool _IsTestMode = false;

	[SerializeField]
	private string _AndroidGameId = "YOUR_UNITY_ADS_GAME_ID";

	[SerializeField]
	private string _DefaultAdZoneId = "rewardedVideo";

	private UnityEvent _onAdsSuccess;
	private UnityEvent _onAdsFailure;
	private UnityEvent _onRewardedAdsSuccess;
	private UnityEvent _onRewardedAdsFailure;

	#region Life Cycle

	void Awake()
	{
		// A second manager, such as one placed in a later scene, destroys its own object so the
		// first one survives scene loads.
		if (_instance)
		{
			DestroyImmediate(this.gameObject);
		}
		else
		{
			_instance = this;
			DontDestroyOnLoad(this.gameObject);
		}

		InitManager();
	}

	// Use this for initialization
	void Start () {
		string id = null;
		id = _AndroidGameId;
		// Initialization is skipped when the platform lacks ads support or the service is already
		// initialized.
		if (Advertisement.isSupported && !Advertisement.isInitialized && id != null)
		{
			Advertisement.Initialize(id, _IsTestMode);
		}
	}

	#endregion

	#region local function

	private void InitManager()
	{
		_onAdsSuccess = new UnityEvent();
		_onAdsFailure = new UnityEvent();
		_onRewardedAdsSuccess = new UnityEvent();
		_onRewardedAdsFailure = new UnityEvent();
	}

	/// <summary>
	/// A null or empty id falls back to the serialized default, so "" gives "rewardedVideo" unless
	/// the inspector value was changed.
	/// </summary>
	private string GetDefaultAdZoneId(string adZoneId)
	{
		return string.IsNullOrEmpty(adZoneId) ? _DefaultAdZoneId : adZoneId;
	}

	#endregion

	#region public function

	/// <summary>
	/// Show rewarded ads function.
	/// </summary>
	/// <param name="onRewardedAdsSuccess">On rewarded ads success.</param>
	/// <param name="onRewardedAdsFailure">On rewarded ads failure.</param>
	public void ShowRewardedAds(UnityAction onRewardedAdsSuccess, UnityAction onRewardedAdsFailure, string adZoneId)
	{
		// Listeners are swapped before showing, so a second call made before the first ad finishes
		// sends the first ad's result to the second caller.
		_onRewardedAdsSuccess.RemoveAllListeners();
		_onRewardedAdsSuccess.AddListener(onRewardedAdsSuccess);
		_onRewardedAdsFailure.RemoveAllListeners();
		_onRewardedAdsFailure.AddListener(onRewardedAdsFailure);

		ShowOptions option = new ShowOptions();
		option.resultCallback = RewardedAdsCallback;
		string zoneId = GetDefaultAdZoneId(adZoneId);
		// When no ad is ready, the failure callback runs synchronously, before this method
		// returns.
		if (Advertisement.IsReady(zoneId))
		{
			Advertisement.Show(zoneId, option);
		}
		else
		{
			_onRewardedAdsFailure.Invoke();
		}
	}

	/// <summary>
	/// This uses the same zone fallback as ShowRewardedAds.
	/// </summary>
	public bool IsRewardedAdsAvailable(string adZoneId)
	{
		string zoneId = GetDefaultAdZoneId(adZoneId);
		return Advertisement.IsReady(zoneId);
	}

	/// <summary>
	/// Shows ads.
	/// </summary>
	/// <param name="onAdsSuccess">On ads success.</param>
	/// <param name="onAdsFailure">On ads failure.</param>
	public void ShowAds(UnityAction onAdsSuccess, UnityAction onAdsFailure)
	{
		_onAdsSuccess.RemoveAllListeners();
		_onAdsSuccess.AddListener(onAdsSuccess);
		_onAdsFailure.RemoveAllListeners();
		_onAdsFailure.AddListener(onAdsFailure);

		ShowOptions option = new ShowOptions();
		option.resultCallback = AdsCallback;
		if (Advertisement.IsReady())
		{
			// A null zone and the parameterless IsReady use the service's default placement, not
			// _DefaultAdZoneId.
			Advertisement.Show(null, option);
		} 
		else 
		{
			_onAdsFailure.Invoke();
		}
	}

	private void AdsCallback(ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Failed:
		case ShowResult.Skipped:
			_onAdsFailure.Invoke();
			break;
		case ShowResult.Finished:
			_onAdsSuccess.Invoke();
			break;
		}
	}

	private void RewardedAdsCallback(ShowResult result)
	{
		switch (result)
		{
		// A skipped ad counts as a failure, so success only follows a finished view.
		case ShowResult.Failed:
		case ShowResult.Skipped:
			_onRewardedAdsFailure.Invoke();
			break;
		case ShowResult.Finished:
			_onRewardedAdsSuccess.Invoke();
			break;
		}
	}
	#endregion
}
