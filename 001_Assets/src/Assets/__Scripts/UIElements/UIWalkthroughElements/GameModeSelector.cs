/*
 * Shows a game mode tile that can be locked: locking shows the padlock and draws the icon at half
 * opacity, and unlocking restores it to opaque white.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameModeSelector : MonoBehaviour
{
	public GameObject 		_Padlock;
	public Image			_Icon;
	public TextMeshProUGUI	_Title;
	public TextMeshProUGUI	_SubTitle;

	public void Lock()
	{
		SetLock(true);
	}

	public void Unlock()
	{
		SetLock(false);
	}

	private void SetLock(bool lockMode = true)
	{
		_Padlock.SetActive(lockMode);

		if (lockMode)
		{
			_Icon.color = new Color(1f, 1f, 1f, 0.5f);
		}
		else
		{
			_Icon.color = new Color(1f, 1f, 1f, 1.0f);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Show with no argument opens the tile unlocked.
	/// </summary>
	public void Show(bool lockMode = false)
	{
		gameObject.SetActive(true);
		SetLock(lockMode);
	}
}
