/*
 * Keeps the app's sound switch, locale and remotely configured options in one place. The sound
 * choice is saved in AppPrefs under _SfxKey. The decor theme and break-time rounds start from
 * inspector values and are replaced once a remote config fetch returns usable values.
 * LinkExternalManagers must run before ReloadSettings, LoadLiveData or the remote-config getters,
 * because those use the linked managers. The sponsor-video and WebGL tournament checks read the
 * remote config again on every call.
 */
using UnityEngine;
using JalraNix;
using JalraNix.Addons;

public class AppSettingsManager : MonoSingletonBase<AppSettingsManager>
{
  //PRIVATE VARIABLES
  [SerializeField] LocalizationManager.LanguageCodes _Locale;
  [SerializeField] string _SfxKey = "CFG_SFX";
  [SerializeField] int _BreakTimeRounds;

  private LocalizationManager _localizationManager;
  private FirebaseRemoteConfigManager _firebaseRemoteConfigManager;

  [SerializeField] public string _AppWebsiteUrl = string.Empty;
  [SerializeField] public string _AppPrivacyUrl = string.Empty;
  [SerializeField] public string _AppFacebookPageUrl = string.Empty;
  [SerializeField] public string _AppTwitterUrl = string.Empty;

  [SerializeField] public string _PlayStoreUrl = "https://play.google.com/store/apps/details?id=APP_PACKAGE_ID";
  [SerializeField] public string _AppStoreUrl = "https://itunes.apple.com/app/tongitswars/idAPP_STORE_ID";

  [SerializeField] private string _DecorsTheme = "DEFAULT";

  protected override void InitSingleton()
  {
  }

  public override void LinkExternalManagers()
  {
    if (_localizationManager == null)
    {
      _localizationManager = LocalizationManager.Instance;
    }

    if (_firebaseRemoteConfigManager == null)
    {
      _firebaseRemoteConfigManager = FirebaseRemoteConfigManager.Instance;
    }
  }

  public void ReloadSettings()
  {
    // A missing pref defaults to 1, so sound starts enabled on first launch. SetMainVolume also
    // writes the value back.
    SetMainVolume((AppPrefs.GetInt(_SfxKey, 1) == 1)); // load saved SFX settings

    if (_localizationManager != null)
    {
      // Skipped until LinkExternalManagers has linked the manager, so the serialized locale
      // applies only after linking.
      _localizationManager.SetLocale(_Locale); // enforce pre-defined setting
    }
  }

  public void LoadLiveData()
  {
    // OnConfigFetched runs as the fetch callback and applies the fetched values.
    _firebaseRemoteConfigManager.FetchConfig(OnConfigFetched);
  }

  private void OnConfigFetched()
  {
    // SET DECORS
    string decorsTheme = _firebaseRemoteConfigManager.GetValue("cfg_decors_theme");
    // A missing or empty value keeps the current theme. A fetched "classic" is stored as
    // "CLASSIC".
    if (!string.IsNullOrEmpty(decorsTheme))
    {
      _DecorsTheme = decorsTheme.ToUpper();
    }

    string breaksTimeRounds = _firebaseRemoteConfigManager.GetValue("cfg_breaktime_rounds");
    if (!string.IsNullOrEmpty(breaksTimeRounds))
    {
      int breakTimeRounds = System.Convert.ToInt32(breaksTimeRounds);
      // Values of zero or less are ignored, so "0" keeps the inspector value. Non-numeric text
      // makes Convert.ToInt32 throw.
      if (breakTimeRounds > 0)
      {
        _BreakTimeRounds = breakTimeRounds;
      }
    }
  }

  public void SetMainVolume(bool enableSound = true)
  {
    // Pausing and zeroing the AudioListener together mutes all audio. Saving the pref keeps
    // IsSoundEnabled and ReloadSettings consistent with it.
    AudioListener.pause = (enableSound) ? false : true;
    AudioListener.volume = (enableSound) ? 1f : 0f;
    AppPrefs.SetInt(_SfxKey, (enableSound) ? 1 : 0);
  }

  public bool IsSoundEnabled()
  {
    return (AppPrefs.GetInt(_SfxKey, 1) == 1) ? true : false;
  }

  public int GetBreakTimeRounds()
  {
    return _BreakTimeRounds;
  }

  public string GetDecorsTheme()
  {
    return _DecorsTheme;
  }
  public bool UseRewardedSponsorVideos()
  {
    bool useRewarded = false;

    string configVal = _firebaseRemoteConfigManager.GetValue("cfg_sponsor_video_type");
    // The match ignores case, so "rewarded" also returns true. A missing key returns false.
    if(!string.IsNullOrEmpty(configVal) && configVal.ToUpper() == "REWARDED")
    {
      useRewarded = true;
    }

    return useRewarded;
  }

  public bool IsTournamentEnabledForWebGL()
  {
    bool isEnabled = true;

    string configVal = _firebaseRemoteConfigManager.GetValue("cfg_tournament_webgl_enabled");
    // Only an explicit "false", in any case, disables tournaments. A missing or other value leaves
    // them enabled.
    if (!string.IsNullOrEmpty(configVal) && configVal.ToUpper() == "FALSE")
    {
      isEnabled = false;
    }

    return isEnabled;
  }

}
