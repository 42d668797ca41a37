/*
 * Runs a pick-a-chest bonus round. Show labels each chest with a multiplier in shuffled order. The
 * first OnChestClick swaps labels so the clicked chest holds the multiplier chosen by the caller.
 * Timed Invoke calls then award the multiplied chips, open the other chests and raise the
 * completion callback. Show must run before any click, because the click path reads the arrays it
 * sets.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;
using TMPro;

public class ChestBonusScreen : MonoActorBase
{
	#region COMPONENT VARIABLES
	[SerializeField] AnimatedChest[] _AnimatedChests;
	[SerializeField] AnimatedTextPro _TotalBonusTweener;
	#endregion

	#region CLASS VARIABLES
	GameDataManager _gameDataManager;
	SoundClipManager _soundClipManager;

	// Event Handlers
	UnityEvent _onSelect = new UnityEvent();
	UnityEvent _onComplete = new UnityEvent();

	int _bonusChips;
	int _multiplierIndex;
	/// <summary>
	/// -1 means no chest has been picked yet. The first click sets it, and later clicks are ignored
	/// until Show resets it.
	/// </summary>
	int _chosenChestId = -1;
	byte[] _bonusMultipliers;
	byte[] _shuffledIndeces;

	/// <summary>
	/// Indices 0 to 11 into the multiplier array. The labelling loop reads only as many of them as
	/// there are chests.
	/// </summary>
	byte[] _megaBonusIndeces = new byte[]
	{
		0,
		1,
		2,
		3,
		4,
		5,
		6,
		7,
		8,
		9,
		10,
		11
	};

	#endregion

	#region MANAGER METHODS
	private void LinkExternalManagers()
   {
      if (_soundClipManager == null)
      {
         _soundClipManager = SoundClipManager.Instance;
      }

      if (_gameDataManager == null)
      {
         _gameDataManager = GameDataManager.Instance;
      }
   }
	#endregion

	#region MAIN METHODS
	public void Show(byte[] bonusMultipliers, int multiplierIndex, int bonusChips, UnityAction onSelect, UnityAction onComplete)
	{
		LinkExternalManagers();

		_onSelect.RemoveAllListeners();
		if (onSelect != null)
		{
			_onSelect.AddListener(onSelect);
		}

		_onComplete.RemoveAllListeners();
		if (onComplete != null)
		{
			_onComplete.AddListener(onComplete);
		}

		// Callers pass a 1-based index, which is stored 0-based.
		_multiplierIndex = multiplierIndex - 1;
		_bonusMultipliers = bonusMultipliers;
		_shuffledIndeces = CollectionUtils.ShuffleElements(_megaBonusIndeces);
		_chosenChestId = -1;

		gameObject.SetActive(true);
		int myLen = _AnimatedChests.Length;
		for (int i = 0; i < myLen; i++)
		{
			// Chest i shows the multiplier at the i-th shuffled index. For example, a shuffle
			// starting [3, 0] labels chest 0 with the multiplier at index 3 and chest 1 with the
			// one at index 0.
			int myIndex = _bonusMultipliers[_shuffledIndeces[i]];
			string myContents = "x<size=+125%>" + myIndex.ToString() + "</size>";
			_AnimatedChests[i].SetChestContents(myContents);
			_AnimatedChests[i].SetFX(false, 0.0f);
		}

		_bonusChips = bonusChips;
		UpdateTotalBonus(_bonusChips, false);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnChestClick(int chestId)
	{
		if (_chosenChestId == -1)
		{
			_chosenChestId = chestId;
			SwapMultiplierIndex();
			_onSelect.Invoke();

			_AnimatedChests[chestId].SetFX(true, 0.35f);
			_AnimatedChests[chestId].OpenChest(false);

			// The swap has already moved the chosen multiplier into this chest. Values of 5 or
			// more get the extra sounds.
			if (_bonusMultipliers[_multiplierIndex] >= 5)
			{
				_soundClipManager.PlaySound("CHEST_OPEN_SPECIAL", 0.35f);
				_soundClipManager.PlaySound("CHEST_GOOD_PICK", 0.8f);
			}
			else
			{
				_soundClipManager.PlaySound("CHEST_OPEN_NORMAL", 0.35f);
			}
			_soundClipManager.PlaySound("APPLAUSE1", 1.2f);
			_soundClipManager.PlaySound("APPLAUSE2", 3.0f);

			// Method names are looked up as strings, so renaming AwardBonus, RevealChests or
			// MegaBonusDone breaks these calls. The timeline is the award at 1.0 s, the reveal at
			// 3.2 s, and completion 4.5 s after the reveal.
			Invoke("AwardBonus", 1.0f);
			Invoke("RevealChests", 3.2f);
		}
	}

	private void AwardBonus()
	{
		// For example, 1000 chips at x3 gives 3000, passed as the delta alongside the base amount.
		int myBonus = _bonusChips * _bonusMultipliers[_multiplierIndex];
		UpdateTotalBonus(myBonus, true, 0.6f);
	}

	private void UpdateTotalBonus(int deltaValue, bool animate = true, float startDelay = 0.0f)
	{
		_TotalBonusTweener.UpdateValue(_bonusChips, deltaValue, animate);
	}

	/// <summary>
	/// Finds the chest whose shuffled index equals the chosen multiplier index and swaps its label
	/// with the clicked chest's. The clicked chest then shows that multiplier, and the other labels
	/// are kept. For example, with the index at position 1 and chest 4 clicked, chests 1 and 4
	/// trade labels. If nothing matches, chest 0 is used.
	/// </summary>
	private void SwapMultiplierIndex()
	{
		int myLen = _shuffledIndeces.Length;
		int myIndex = 0;
		for (int i = 0; i < myLen; i++)
		{
			if (_shuffledIndeces[i] == _multiplierIndex)
			{
				myIndex = i;
				break;
			}
		}

		string mySwapVal = _AnimatedChests[myIndex].GetChestContents();
		_AnimatedChests[myIndex].SetChestContents(_AnimatedChests[_chosenChestId].GetChestContents());
		_AnimatedChests[_chosenChestId].SetChestContents(mySwapVal);
	}

	public void RevealChests()
	{
		_soundClipManager.PlaySound("CHEST_OPEN_ALL", 0.0f);
		int myLen = _AnimatedChests.Length;
		for (int i = 0; i < myLen; i++)
		{
			if (i != _chosenChestId)
			{
				_AnimatedChests[i].OpenChest(false, true);
			}
		}

		Invoke("MegaBonusDone", 4.5f);
	}

	private void MegaBonusDone()
	{
		_onComplete.Invoke();
	}
	#endregion
}
