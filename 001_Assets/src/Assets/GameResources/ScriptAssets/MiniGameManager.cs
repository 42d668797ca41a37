/*
 * Runs three overlay mini-games on one panel: a chest pick that multiplies a chip award, a jar the
 * player breaks by tapping, and a spin game handed to HitterSpin. Each Start or Show method turns
 * the panel on, shows only its own section, and binds the caller's callbacks into reused
 * UnityEvents. Earlier listeners are cleared first, so only the latest callbacks fire. The chest
 * game runs on timed Invoke calls: select fires at the click, the other chests open 3.2 s later
 * and done fires 4.5 s after that. The jar game expects ShowTongJar, then ArmTongJar, then taps
 * through BreakTongJar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using com.mirifen.fw.utilities;
using com.mirifen.fw.core;

// MiniGameManager scripted class
public class MiniGameManager : MonoBehaviour
{
	[SerializeField] private BasicIndexedSpawner _ParticleFxSpawner;
	[SerializeField] private GameObject _MegaBonus;
	[SerializeField] private AnimatedChest[] _animatedChests;
	[SerializeField] private AnimatedTextPro _MegaBonusTweener;
	// Tong Jar
	[SerializeField] private GameObject _TongJar;
	[SerializeField] private GameObject _TongJarTitle;
	[SerializeField] private GameObject _TongJarExit;
	[SerializeField] private GameObject _TongJarChips;
	[SerializeField] private GameObject _TongJarBreakNow;
	[SerializeField] private GameObject _TongJarTap;
	[SerializeField] private GameObject _TongJarInfo;
	[SerializeField] private GameObject _TongJarLock;
	[SerializeField] private GameObject _TongJarChipStack;
	[SerializeField] private RectTransform _TongJarRect;
	[SerializeField] private TextMeshProUGUI _TongJarPrice;
	[SerializeField] private TextMeshProUGUI _TongJarChipsValue;
	[SerializeField] private Animator _TongJarAnimator;
	// Hitter Spin
	[SerializeField] private HitterSpin _HitterSpin;

	private UnityEvent _onMegaBonusSelect, _onMegaBonusDone, _onTongJarBreak, _onTongJarDone, _onCancelHitterSpin;
	/// <summary>
	/// A _chosenChestId of -1 means no chest has been picked yet; the other two ints start at 0.
	/// </summary>
	private int _bonusChips, _multiplierIndex, _chosenChestId = -1;
	private byte[] _bonusMultipliers, _shuffledIndeces;
	/// <summary>
	/// Any of these twelve indices can land in the first chest slots after shuffling, so
	/// bonusMultipliers needs an entry at each of them, and there can be at most twelve chests.
	/// </summary>
	private byte[] _megaBonusIndeces = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
	private bool _tongJarUnlocked, _tongJarArmed, _tongJarBreaking;

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void StartMegaBonus(byte[] bonusMultipliers, int multiplierIndex, int bonusChips, UnityAction onMegaBonusSelect, UnityAction onMegaBonusDone)
	{
		if (_onMegaBonusSelect == null)
		{
			_onMegaBonusSelect = new UnityEvent();
			_onMegaBonusDone = new UnityEvent();
		}
		_onMegaBonusSelect.RemoveAllListeners();
		_onMegaBonusSelect.AddListener(onMegaBonusSelect);
		_onMegaBonusDone.RemoveAllListeners();
		_onMegaBonusDone.AddListener(onMegaBonusDone);
		// The incoming index is 1-based; for example, 3 becomes 2, so _bonusMultipliers[2] is the
		// multiplier actually awarded.
		_multiplierIndex = multiplierIndex - 1;
		_bonusMultipliers = bonusMultipliers;
		_shuffledIndeces = _megaBonusIndeces.ShuffleElements();
		_chosenChestId = -1;
		_MegaBonus.SetActive(true);
		_TongJar.SetActive(false);
		_HitterSpin.Hide();
		gameObject.SetActive(true);
		int l = _animatedChests.Length;
		for (int i = 0; i < l; i++)
		{
			// Chest i shows the multiplier at the i-th shuffled index, which gives a random layout
			// for display only.
			int mult = _bonusMultipliers[_shuffledIndeces[i]];
			_animatedChests[i].SetChestContents("x<size=+125%>" + mult.ToString() + "</size>");
			_animatedChests[i].SetFX(false, 0.0f);
		}
		_bonusChips = bonusChips;
		// The first update shows the base chips without animation.
		StartCoroutine(UpdateMegaBonus(bonusChips, false));
	}

	public void EndMegaBonus()
	{
		gameObject.SetActive(false);
		_MegaBonus.SetActive(false);
	}

	public void OnChestClick(int chestId)
	{
		// Only the first click counts; later clicks are ignored until StartMegaBonus resets the id
		// to -1.
		if (_chosenChestId == -1)
		{
			_chosenChestId = chestId;
			// This must run after _chosenChestId is set. It moves the preset multiplier's label
			// onto the clicked chest, so the pick never changes the award.
			SwapMultiplierIndex();
			_animatedChests[chestId].SetFX(true, 0.35f);
			_animatedChests[chestId].OpenChest(false,false);
			// A multiplier of 5 or more gets the special open sound plus an extra cheer.
			if (_bonusMultipliers[_multiplierIndex] >= 5)
			{
				SoundClipManager.Instance.PlaySound("CHEST_OPEN_SPECIAL", 0.35f);
				SoundClipManager.Instance.PlaySound("CHEST_GOOD_PICK", 0.8f);
            }
			else
			{
				SoundClipManager.Instance.PlaySound("CHEST_OPEN_NORMAL", 0.35f);
			}
			SoundClipManager.Instance.PlaySound("APPLAUSE1", 1.2f);
			SoundClipManager.Instance.PlaySound("APPLAUSE2", 3);
			// For example, 1000 base chips with multiplier 5 passes a delta of 5000, applied after
			// 0.6 s with animation.
			StartCoroutine(UpdateMegaBonus(_bonusChips * _bonusMultipliers[_multiplierIndex], true, 0.6f));
			_onMegaBonusSelect.Invoke();
			// Invoke finds the method by its string name, so renaming RevealChests silently stops
			// the reveal.
			Invoke("RevealChests", 3.2f);
		}
	}

	private IEnumerator UpdateMegaBonus(int deltaValue, bool animate = true, float startDelay = 0.0f)
	{
		yield return new WaitForSeconds(startDelay);
		_MegaBonusTweener.UpdateValue(_bonusChips, deltaValue, animate);
	}

	private void SwapMultiplierIndex()
	{
		int l = _shuffledIndeces.Length;
		int idx = 0;
		// This finds the chest slot showing the awarded index; if no slot has it, idx stays 0 and
		// chest 0's label is swapped. If the player picked that same slot, the swap changes
		// nothing.
		for (int i = 0; i < l; i++)
		{
			if (_shuffledIndeces[i] == _multiplierIndex)
			{
				idx = i;
				break;
			}
		}
		string tmp = _animatedChests[idx].GetChestContents();
		_animatedChests[idx].SetChestContents(_animatedChests[_chosenChestId].GetChestContents());
		_animatedChests[_chosenChestId].SetChestContents(tmp);
	}

	public void RevealChests()
	{
		SoundClipManager.Instance.PlaySound("CHEST_OPEN_ALL", 0);
		int l = _animatedChests.Length;
		for (int i = 0; i < l; i++)
			if (i != _chosenChestId)
				_animatedChests[i].OpenChest(false, true);
		// Done fires 4.5 s after the reveal, which is 7.7 s after the click.
		Invoke("MegaBonusDone", 4.5f);
	}

	private void MegaBonusDone()
	{
		_onMegaBonusDone.Invoke();
	}

	public void OnCancelTongJar()
	{
		_TongJar.SetActive(false);
		Hide();
	}

	public void OnTongJarInfo()
    {
		GameErrorManager.Instance.RaiseInfoEvent(GameErrorManager.InfoCodes.TONG_JAR); 
    }

	public void ShowTongJar(UnityAction onTongJarBreak)
    {
		UserProfile userProfile = UserDataManager.Instance.GetUserProfile();
		UserStats userStats = userProfile.GetUserStats();
		GameProduct prodTongJarPromo = GameDataManager.Instance.GetProductByCode("tongjarpromo");
		GameProduct prodTongJar = GameDataManager.Instance.GetProductByCode("tongjar");
		bool isVIP = GameDataManager.Instance.IsMembershipVIP(userProfile.Membership);
		// The jar is usable once the player's level reaches the item's required level, or at any
		// level for a VIP membership.
		_tongJarUnlocked = userStats.ExpLevel >= GameDataManager.Instance.GetItemByCode("tongjar").RequiredLevel || isVIP;
		_tongJarArmed = false;
		_tongJarBreaking = false;
		_MegaBonus.SetActive(false);
		_TongJar.SetActive(true);
		_HitterSpin.Hide();
		gameObject.SetActive(true);
		if (_onTongJarBreak == null)
        {
			_onTongJarBreak = new UnityEvent();
		}
		_onTongJarBreak.RemoveAllListeners();
		_onTongJarBreak.AddListener(onTongJarBreak);

		SetFields(true);
		// SetFields turned the tap prompt on, but it should only appear once the jar is armed.
		_TongJarTap.SetActive(false);
		_TongJarLock.SetActive(!_tongJarUnlocked);
		// The chip stack and the shaking animation appear only when the jar holds chips.
		_TongJarChipStack.SetActive(userStats.TongJar > 0);
		_TongJarChipsValue.text = userStats.TongJar.ToString("N0") + " chips";
		_TongJarAnimator.SetTrigger(userStats.TongJar > 0 ? "Shaking" : "Idle");

		// The promo price is shown until the promo product has been ordered; after that, the
		// regular price is shown.
		if (!UserDataManager.Instance.DidOrderProduct(prodTongJarPromo.ProdId))
        {
			_TongJarPrice.text = prodTongJarPromo.Price.ToString("N0");
		}
        else
        {
			_TongJarPrice.text = prodTongJar.Price.ToString("N0");
		}
	}

	private void SetFields(bool show = true)
    {
		_TongJarTitle.SetActive(show);
		_TongJarExit.SetActive(show);
		_TongJarChips.SetActive(show);
		_TongJarBreakNow.SetActive(show);
		_TongJarTap.SetActive(show);
		_TongJarInfo.SetActive(show);
	}

	public void OnBreakJarClick()
    {
		if (_tongJarUnlocked)
		{
			_onTongJarBreak.Invoke();
		}
		else
        {
			// The error carries the required level as text for the message.
			GameErrorManager.Instance.RaiseErrorEvent(GameErrorManager.ErrorCodes.TONG_JAR_LOCKED, true, GameDataManager.Instance.GetItemByCode("tongjar").RequiredLevel.ToString()); 
		}
		
	}

	public void ArmTongJar(UnityAction onTongJarDone)
    {
		if (_onTongJarDone == null)
        {
			_onTongJarDone = new UnityEvent();
		}
		_onTongJarDone.RemoveAllListeners();
		_onTongJarDone.AddListener(onTongJarDone);
		// Arming swaps the info, chips and break buttons for the tap prompt; BreakTongJar ignores
		// taps until this is set.
		_tongJarArmed = true;
		_TongJarInfo.SetActive(false);
		_TongJarChips.SetActive(false);
		_TongJarTap.SetActive(true);
		_TongJarBreakNow.SetActive(false);
	}

	public void BreakTongJar()
    {
		if (_tongJarArmed)
        {
			Vector2 localPos;
			// Each tap spawns hit effects at the pointer, converted into the jar rect's local
			// space.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_TongJarRect, Input.mousePosition, Camera.main, out localPos);
			SpawnFX("HIT_JAR", new Vector3(localPos.x, localPos.y, 0.0f));

			// Only the first armed tap starts the break; later taps just add hit effects.
			if (!_tongJarBreaking)
            {
				_tongJarBreaking = true;
				SetFields(false);
				_TongJarAnimator.SetTrigger("Breaking");
				SoundClipManager.Instance.PlaySound("JAR_CRACK", 0);

				// The blast comes 2.5 s into the break and completion at 4.75 s, both by string
				// name.
				Invoke("BlastJar", 2.5f);
				Invoke("OnBreakComplete", 4.75f);
			}
			
		}
		
	}

	private void BlastJar()
    {
		SpawnFX("BLAST_JAR", Vector3.zero);
	}

	private void OnBreakComplete()
    {
		// This hides only the jar section; the panel stays active until EndTongJar or
		// OnCancelTongJar calls Hide.
		_TongJar.SetActive(false);
		_onTongJarDone.Invoke();
	}

	public void EndTongJar()
    {
		_TongJar.SetActive(false);
		Hide();
	}

	private void SpawnFX(string fxKey, Vector3 spawnPos)
	{
		_ParticleFxSpawner.Spawn(fxKey, spawnPos);
	}

	public void ShowHitterSpin(
		byte[] normalMultipliers, byte[] specialMultipliers, int multiplierIndex, int chipsWon, bool isVIP, long freeSpinSecs, int normalPrice, int specialPrice,
		string normalLabel, string specialLabel,
		UnityAction onNormalSpin, UnityAction onNormalSpinDone,
		UnityAction onFreeSpin, UnityAction onFreeSpinDone,
		UnityAction onSpecialSpin, UnityAction onSpecialSpinDone,
		UnityAction onCancelHitterSpin
	)
    {
		gameObject.SetActive(true);
		_MegaBonus.SetActive(false);
		_TongJar.SetActive(false);
		if (_onCancelHitterSpin == null)
		{
			_onCancelHitterSpin = new UnityEvent();
		}
		_onCancelHitterSpin.RemoveAllListeners();
		// Only the cancel callback is kept here; the spin callbacks go straight to HitterSpin.
		_onCancelHitterSpin.AddListener(onCancelHitterSpin);
		_HitterSpin.Show(normalMultipliers, specialMultipliers, multiplierIndex, chipsWon, isVIP, freeSpinSecs, normalPrice, specialPrice, normalLabel, specialLabel, onNormalSpin, onNormalSpinDone, onFreeSpin, onFreeSpinDone, onSpecialSpin, onSpecialSpinDone);
	}

	public void StartNormalSpin()
    {
		_HitterSpin.StartNormalSpin();
	}

	public void StartFreeSpin()
	{
		_HitterSpin.StartFreeSpin();
	}

	public void StartSpecialSpin()
	{
		_HitterSpin.StartSpecialSpin();
	}

	public void EndHitterSpin()
    {
		_HitterSpin.Hide();
		Hide();
	}

	public void OnCancelHitterSpin()
    {
		EndHitterSpin();
		// The panel is hidden before the cancel callback runs.
		_onCancelHitterSpin.Invoke();
	}

	public void FreeSpinInfo()
    {
		_HitterSpin.OnFreeSpinInfoClick();
	}
}
