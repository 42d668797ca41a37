/*
 * Fills and opens a prize dialog. isMajor chooses between the major panel with its convert button
 * and the minor panel, and both value texts get the same prize string. isGold chooses between the
 * gold icon and the chip icon. The conversion widget is set as gold in either case.
 */
using UnityEngine;
using JalraNix;
using JalraNix.UI;
using TMPro;

public class ClaimPrize : JalraNix.MonoActorBase
{
	// These customise the dialog, see the Lobby Dialogs prefab for examples
	[SerializeField] TextMeshProUGUI 	_Title;
	[SerializeField] TextMeshProUGUI 	_League;
	[SerializeField] TextMeshProUGUI 	_Rank;
	[SerializeField] GameObject 		_MajorPrize;
	[SerializeField] TextMeshProUGUI 	_MajorPrizeValue;
	[SerializeField] CurrencyWidget		_ConversionValue;
	[SerializeField] GameObject 		_MinorPrize;
	[SerializeField] TextMeshProUGUI 	_MinorPrizeValue;
	[SerializeField] GameObject 		_GoldIcon;
	[SerializeField] GameObject 		_ChipIcon;
	[SerializeField] GameObject 		_ConvertButton;

	public void Show(string title, string league, string rank, string prizeValue, string conversionValue, bool isMajor, bool isGold)
	{
		_Title.text = title;
		_League.text = league;
		_Rank.text = rank;
		_MajorPrize.SetActive(isMajor);
		_MajorPrizeValue.text = prizeValue;
		_ConversionValue.Show(CurrencyWidget.CurrencyTypes.GOLD, conversionValue);
		_ConvertButton.SetActive (isMajor);
		_MinorPrize.SetActive(!isMajor);
		_MinorPrizeValue.text = prizeValue;
		_GoldIcon.SetActive (isGold);
		_ChipIcon.SetActive (!isGold);
		// The object is activated only after every field is set.
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
