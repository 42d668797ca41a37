/*
 * Shows a player's winnings: the optional buy-in chips and the chips won animate between two
 * values, and rounds won is plain text.
 */
using UnityEngine;
using TMPro;
using JalraNix;
using JalraNix.UI;
using JalraNix.Utilities;

public class WinningsInfo : JalraNix.MonoActorBase {

	[SerializeField] GameObject 		_buyinChips;
	[SerializeField] TweenValueTextPro	_BuyinChipsTweener;
	[SerializeField] TweenValueTextPro	_ChipsWonTweener;
	[SerializeField]TextMeshProUGUI		_RoundsWon;

	public void Reset(bool hideBuyin)
	{
		// Visibility is set before the tweens because UpdateBuyinChips animates only while the
		// buy-in object is active; Reset(true) hides it, so that tween is skipped.
		SetBuyinChips(!hideBuyin);
		UpdateBuyinChips(0, 0);
		UpdateChipsWon(0, 0);
		UpdateRoundsWon(0);
	}

	public void SetBuyinChips(bool show = true)
	{
		_buyinChips.SetActive(show);
	}

	public void UpdateBuyinChips(float fromValue, float toValue)
	{
		if (_buyinChips.activeSelf)
		{
			_BuyinChipsTweener.FromValue = fromValue;
			_BuyinChipsTweener.ToValue = toValue;
			_BuyinChipsTweener.StartTween();
		}
	}

	public void UpdateChipsWon(float fromValue, float toValue)
	{
		_ChipsWonTweener.FromValue = fromValue;
		_ChipsWonTweener.ToValue = toValue;
		_ChipsWonTweener.StartTween();
	}

	public void UpdateRoundsWon(float value)
	{
		_RoundsWon.text = value.ToString();
	}
}
