/*
 * Toggles the splash screen's buttons to match the connection state. Show activates the screen
 * with the version text and exit control. OnOnline, OnOffline and OnNewVersion then pick which of
 * retry, download, login and play-offline are visible, and HideControls hides all four. Play
 * offline stays available in each of the three states, while login appears only in the online
 * state.
 */
using UnityEngine;

public class SplashScreenController : MonoBehaviour 
{
	#region SERIALIZED FIELDS
	[SerializeField] private GameObject _PlayOfflineButton = null;
	[SerializeField] private GameObject _LoginButton = null;
	[SerializeField] private GameObject _RetryButton = null;
	[SerializeField] private GameObject _DownloadButton = null;
	[SerializeField] private GameObject _ExitGame = null;
	[SerializeField] private TMPro.TextMeshProUGUI _AppVersion = null;
	#endregion

	public bool IsScreenActive()
	{
		return gameObject.activeInHierarchy;
	}

	public void Show(string appVersion)
	{
		gameObject.SetActive(true);
		_AppVersion.text = appVersion;
		_ExitGame.SetActive(true);
	}
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	#region STATE ACTIONS
	public void OnOnline()
	{
		// set status
		_RetryButton.SetActive(false);
		_DownloadButton.SetActive(false);
		// actions
		_PlayOfflineButton.SetActive(true);
		_LoginButton.SetActive(true);
	}
	public void OnOffline()
	{
		// set status
		_RetryButton.SetActive(true);
		_DownloadButton.SetActive(false);
		// actions
		_LoginButton.SetActive(false);
		_PlayOfflineButton.SetActive(true);
	}
	/// <summary>
	/// Retry is hidden and download shown, so a new-version state offers only the download or
	/// offline play.
	/// </summary>
	public void OnNewVersion()
	{
		// set status
		_RetryButton.SetActive(false);
		// actions
		_LoginButton.SetActive(false);
		_PlayOfflineButton.SetActive(true);
		_DownloadButton.SetActive(true);
	}
	public void HideControls()
	{
		_RetryButton.SetActive(false);
		_DownloadButton.SetActive(false);
		_PlayOfflineButton.SetActive(false);
		_LoginButton.SetActive(false);
	}
	#endregion
}
