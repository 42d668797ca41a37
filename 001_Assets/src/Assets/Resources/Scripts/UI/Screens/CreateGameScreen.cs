/*
 * Walks the player through creating a game in up to three steps: pick a bet chip, view or edit
 * rule settings, then confirm. Show caches the bet items and the caller's GameSettings and
 * restarts on the first chip. SetGameSettings writes the controls into that same object before
 * confirmation and again on create, so Create from any step uses the current controls. Every
 * button handler defers its work by BTN_DELAY through Invoke, and results leave only through the
 * inspector-assigned OnCreateGame and OnCancel events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JalraNix;
using TMPro;

public class CreateGameScreen : MonoActorBase
{
	#region COMPONENT VARIABLES
	/// <summary>
	/// Matched to _betAmountItems by position, so there must be at least as many selectors as bet
	/// items.
	/// </summary>
	[SerializeField] BetChipSelector[] _ChipSelectors;
	[SerializeField] TextMeshProUGUI _Title;
	[SerializeField] TextMeshProUGUI _SubTitle;

	[SerializeField] GameObject _BetSelection;
	[SerializeField] GameObject _CustomSettings;
	[SerializeField] GameObject _ConfirmSettings;

	[SerializeField] GameObject _BackButton;
	[SerializeField] GameObject _SettingsButton;
	[SerializeField] GameObject _ConfirmButton;
	[SerializeField] GameObject _CreateButton;

	[SerializeField] Dropdown _DeckType;
	[SerializeField] Dropdown _FightMode;
	[SerializeField] Dropdown _ChallengeMode;
	[SerializeField] Dropdown _BonusCards;
	[SerializeField] Toggle _IncludeDroppedMelds;
	[SerializeField] Toggle _SapawMandatory;

	[SerializeField] Image _ConfirmBetIcon;
	[SerializeField] TextMeshProUGUI _ConfirmBetAmount;
	[SerializeField] TextMeshProUGUI _ConfirmDeckType;
	[SerializeField] TextMeshProUGUI _ConfirmFightMode;
	[SerializeField] TextMeshProUGUI _ConfirmChallengeMode;
	[SerializeField] TextMeshProUGUI _ConfirmBonusCards;
	[SerializeField] TextMeshProUGUI _ConfirmIncludeDroppedMelds;
	[SerializeField] TextMeshProUGUI _ConfirmSapawMode;
	#endregion

	#region INSPECTOR VARIABLES
	[SerializeField] UnityEvent OnCreateGame;
	[SerializeField] UnityEvent OnCancel;
	#endregion

	#region CLASS VARIABLES
	/// <summary>
	/// Seconds each button waits before acting.
	/// </summary>
	const float BTN_DELAY = 0.2f;

	List<GameDataManager.BetAmountItem> _betAmountItems;
	/// <summary>
	/// The caller's object. This screen writes its choices straight into it.
	/// </summary>
	GameSettings _gameSettings;

	int _selectedChip;
	int _expLevel;
	bool _isVIP;

	SpriteLibrary _spriteLibrary;
	GameDataManager _gameDataManager;
   NotificationManager _notificationManager;
   #endregion
   
	#region MANAGER METHODS
	private void LinkExternalManagers()
	{
		if (_spriteLibrary == null)
		{
			_spriteLibrary = SpriteLibrary.Instance;
		}

		if (_gameDataManager == null)
		{
			_gameDataManager = GameDataManager.Instance;
		}

		if (_notificationManager == null)
		{
			_notificationManager = NotificationManager.Instance;
		}
	}
	#endregion

	#region MAIN METHODS
	public void Show(GameSettings gameSettings, int expLevel, bool isVIP)
	{
		LinkExternalManagers();

		_Title.text = gameSettings.GetGameMode();
		_betAmountItems = _gameDataManager.GetBetAmountItems();

		_gameSettings = gameSettings;
		_expLevel = expLevel;
		_isVIP = isVIP;
		// Every Show starts again on the first chip.
		_selectedChip = 0;

		ShowChipSelection();
		PopulateDeckType();
		gameObject.SetActive(true);
	}

	private void ShowChipSelection()
	{
		_SubTitle.text = "Select Bet Amount";

		_BackButton.SetActive(false);
		_SettingsButton.SetActive(true);
		_ConfirmButton.SetActive(false);
		_CreateButton.SetActive(true);

		SetChipSelectors();
		_BetSelection.SetActive(true);
		_CustomSettings.SetActive(false);
		_ConfirmSettings.SetActive(false);
	}

	private void ShowGameCustomization()
	{
		_SubTitle.text = "Custom Settings";

		_BackButton.SetActive(true);
		_SettingsButton.SetActive(false);
		_ConfirmButton.SetActive(true);
		_CreateButton.SetActive(true);


		_BetSelection.SetActive(false);
		_CustomSettings.SetActive(true);
		_ConfirmSettings.SetActive(false);

		// Settings can be changed only by VIP players or in practice games. Otherwise the controls
		// are shown but cannot be edited.
		SetGameCustomizable(_isVIP || _gameSettings.IsPracticeGame());
	}

	private void ShowConfirmSettings()
	{
		_SubTitle.text = "Confirm Settings";
		// Settings are written first because the confirmation labels read them back from
		// _gameSettings.
		SetGameSettings();
		SetConfirmationFields();

		_BackButton.SetActive(true);
		_SettingsButton.SetActive(false);
		_ConfirmButton.SetActive(false);
		_CreateButton.SetActive(true);

		_BetSelection.SetActive(false);
		_CustomSettings.SetActive(false);
		_ConfirmSettings.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnBackClick()
	{
		// nameof keeps the Invoke target in step if a handler is renamed.
		Invoke(nameof(OnBack), BTN_DELAY);
	}

	private void OnBack()
	{
		ShowChipSelection();
	}

	public void OnSettingsClick()
	{
		Invoke(nameof(OnGameSettings), BTN_DELAY);
	}

	private void OnGameSettings()
	{
		ShowGameCustomization();
	}

	public void OnConfirmClick()
	{
		Invoke(nameof(OnConfirmSettings), BTN_DELAY);
	}

	private void OnConfirmSettings()
	{
		ShowConfirmSettings();
	}

	public void OnCreateClick()
	{
		Invoke(nameof(OnCreate), BTN_DELAY);
	}

	private void OnCreate()
   {
		// Reads the controls even if the settings step was never opened, so their current values
		// apply.
		SetGameSettings();
		OnCreateGame.Invoke();
	}

	public void OnCancelClick()
	{
		Invoke(nameof(OnExit), BTN_DELAY);
	}

	private void OnExit()
	{
		OnCancel.Invoke();
	}

	/// <summary>
	/// Keys come from UI button events. Unknown keys, here and in OnClickSpot, are only logged.
	/// </summary>
	public void OnInfoClick(string infoKey)
	{
		switch (infoKey)
		{
			case "DECK_TYPE":
				_notificationManager.ShowInfo(NotificationManager.InfoCodes.DECK_TYPE);
				break;

			case "FIGHT_MODE":
				_notificationManager.ShowInfo(NotificationManager.InfoCodes.FIGHT_MODE);
				break;

			case "CHALLENGE_MODE":
				_notificationManager.ShowInfo(NotificationManager.InfoCodes.CHALLENGE_MODE);
				break;

			case "BONUS_CARDS":
				_notificationManager.ShowInfo(NotificationManager.InfoCodes.BONUS_CARDS);
				break;

			case "SAPAW_MODE":
				_notificationManager.ShowInfo(NotificationManager.InfoCodes.SAPAW_MODE);
				break;

			default:
				TraceLog("INFO:" + infoKey);
				break;
		}
	}

	public void OnClickSpot(string spotKey)
	{
		switch (spotKey)
		{
			case "NON_VIP":
                _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.SETTINGS_VIP_ONLY,
                                                      true);
				break;

			default:
				TraceLog("SPOT:" + spotKey);
				break;
		}
	}

   public void OnChipClick(int chipId)
   {
      bool isPracticeGame = _gameSettings.IsPracticeGame();
      BetChipSelector myChip = _ChipSelectors[chipId];
      // Disabled chips lead to one of three messages. Practice games get an alert. Chips that are
      // not level-locked but still disabled get a VIP-only or multiplayer-only error. Level-locked
      // chips show the required level.
      if (myChip.IsChipEnabled())
      {
         _selectedChip = chipId;
         myChip.SelectChip();
      }       
      else
      {
			string myError = string.Empty;
         if (isPracticeGame)
         {
            _notificationManager.ShowAlert("Online Only", "Sorry, this chip can only be used on <color=#FFFFFF>Online Mode</color>. You need to Level Up to unlock it", "Ok", null, false);
         }
         else if (!myChip.IsChipLocked())
         {
            if (myChip.IsVipOnly())
            {
               _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.CHIP_VIP_ONLY,
                                          true, myError);
            }
            else
            {
               _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.CHIP_MULTI_ONLY,
                                          true, myError);
            }
         }
         else
         {
            // For example, a chip needing level 20 shown to a non-VIP player gives "20" followed
            // by the VIP upgrade line.
            myError = _betAmountItems[chipId].RequiredLevel.ToString();
            myError += !_isVIP ? "\n\nYou can unlock it now by upgrading to a VIP membership" : string.Empty;
            _notificationManager.ShowServerError(SmartFoxManager.ServerResultCodes.CHIP_LOCKED,
                                          true, myError);
         }
      }
   }
   #endregion
	
	#region CREATE GAME METHODS
	private void SetChipSelectors()
	{
		int myIndex = 0;

		bool isPracticeGame = _gameSettings.IsPracticeGame();
		bool isMultiplayerGame = _gameSettings.IsMultiplayerGame();
		foreach (GameDataManager.BetAmountItem myObj in _betAmountItems)
		{
			bool myIsEnabled = false;
			bool myExceedsLvl = true;
			bool myBonusChipsVisible = true;

			// For each tier, myExceedsLvl marks a chip above the player's level,
			// myBonusChipsVisible controls the bonus-chip display, and myIsEnabled decides whether
			// the chip can be picked. Tiers with no case stay disabled, marked over level, with
			// bonus chips visible.
			bool myHasLevel = _expLevel >= myObj.RequiredLevel;
			switch (myObj.Tier)
			{
				// Tier 1 is enabled by the level, by VIP, or in any practice game.
				case 1:
					myBonusChipsVisible = false;
					if (myHasLevel || _isVIP || isPracticeGame)
					{
						myExceedsLvl = false;
						myIsEnabled = true;
					}
					break;

				// Tier 2 is enabled with the level in multiplayer, or for VIP in any non-practice
				// game. For example, a non-VIP player with the level in a practice game sees it
				// unlocked but disabled.
				case 2:
					if (myHasLevel || _isVIP)
					{
						myExceedsLvl = false;
					}

					if (_isVIP || isMultiplayerGame)
					{
						myBonusChipsVisible = false;
					}

					if ((myHasLevel && isMultiplayerGame) || (_isVIP && !isPracticeGame))
					{
						myIsEnabled = true;
					}
					break;

				// Tier 3 is enabled only in multiplayer, with the level or VIP.
				case 3:
					myBonusChipsVisible = false;
					if (myHasLevel || _isVIP)
					{
						myExceedsLvl = false;
					}

					if (isMultiplayerGame)
					{
						if (myHasLevel || _isVIP)
						{
							myIsEnabled = true;
						}
					}
					break;

				// Tier 4 is enabled only for VIP in multiplayer. The level alone clears the
				// over-level mark but never enables it.
				case 4:
					if (myHasLevel || _isVIP)
					{
						myExceedsLvl = false;
					}

					if (_isVIP)
					{
						myBonusChipsVisible = false;
					}

					if (isMultiplayerGame && _isVIP)
					{
						myIsEnabled = true;
					}
					break;
			}

			if (myIsEnabled)
			{
				_ChipSelectors[myIndex].EnableChip(myExceedsLvl, myBonusChipsVisible);
			}
			else
			{
				_ChipSelectors[myIndex].DisableChip(myExceedsLvl, myBonusChipsVisible);
			}
			_ChipSelectors[myIndex].UnSelectChip();

			// Next in the array selector
			myIndex++;
		}

		// The remembered chip is reselected after every selector was unselected in the loop.
		_ChipSelectors[_selectedChip].SelectChip();
	}

	private void SetGameCustomizable(bool isCustomizable = false)
	{
		_DeckType.interactable = isCustomizable;
		_FightMode.interactable = isCustomizable;
		_ChallengeMode.interactable = isCustomizable;
		_BonusCards.interactable = isCustomizable;
		_IncludeDroppedMelds.interactable = isCustomizable;
		_SapawMandatory.interactable = isCustomizable;
	}

	private void PopulateDeckType()
	{
		_DeckType.options.Clear();
		// With a single option the dropdown index is 0, which SetGameSettings maps to STANDARD.
		_DeckType.options.Add(new Dropdown.OptionData() { text = "Standard Deck (52 cards)" });
	}

	private void SetGameSettings()
	{
		_gameSettings.BetUnitsId = _betAmountItems[_selectedChip].ItemId;
		// Dropdown indices map by position, so any value other than 0 gives JOKERS or TWO_DOWN.
		_gameSettings.DeckType = _DeckType.value == 0 ? GameSettings.DeckTypes.STANDARD : GameSettings.DeckTypes.JOKERS;
		_gameSettings.FightMode = _FightMode.value == 0 ? GameSettings.FightModes.ONE_DOWN : GameSettings.FightModes.TWO_DOWN;
		// Challenge and bonus-card indices outside 0 to 2 leave the previous value in
		// _gameSettings.
		switch (_ChallengeMode.value)
		{
			case 0:
				_gameSettings.ChallengeMode = GameSettings.ChallengeModes.SECRETS;
				break;

			case 1:
				_gameSettings.ChallengeMode = GameSettings.ChallengeModes.NDNC;
				break;

			case 2:
				_gameSettings.ChallengeMode = GameSettings.ChallengeModes.ANYONE;
				break;
		}

		switch (_BonusCards.value)
		{
			case 0:
				_gameSettings.BonusCard = GameSettings.BonusCards.NONE;
				break;

			case 1:
				_gameSettings.BonusCard = GameSettings.BonusCards.ACES;
				break;

			case 2:
				_gameSettings.BonusCard = GameSettings.BonusCards.KINGS;
				break;
		}

		_gameSettings.PayDroppedBonusCards = _IncludeDroppedMelds.isOn;
		// The toggle is inverted: when it is on, Sapaw is optional.
		_gameSettings.SapawMandatory = !_SapawMandatory.isOn;

		// Battle Mode reverts to VERSUS
		if (_gameSettings.GameMode == GameSettings.GameModes.BATTLE)
		{
			_gameSettings.GameType = GameSettings.GameTypes.SINGLE_PLAYER;
			_gameSettings.GameMode = GameSettings.GameModes.VERSUS;
		}
	}

	private void SetConfirmationFields()
	{
		// The bet icon and label come from the game item whose id is the selected chip's ItemId.
		GameItem myItem = _gameDataManager.GameItems.GetData(_betAmountItems[_selectedChip].ItemId);

		_ConfirmBetIcon.sprite = _spriteLibrary.GetSpriteByKey(myItem.Thumbnail);
		_ConfirmBetAmount.text = myItem.ItemName;

		_ConfirmDeckType.text = _gameSettings.DeckType == GameSettings.DeckTypes.STANDARD ? "Standard Deck (52 cards)" : "Jokers Deck (54-card)";
		_ConfirmFightMode.text = _gameSettings.FightMode == GameSettings.FightModes.ONE_DOWN ? "1 Dropped Meld" : "2 Dropped Melds";
		// Any challenge mode other than SECRETS or NDNC reads as Anyone, and any bonus card other
		// than ACES or KINGS reads as None.
		_ConfirmChallengeMode.text = _gameSettings.ChallengeMode == GameSettings.ChallengeModes.SECRETS ? "Secret Melds can Challenge" : _gameSettings.ChallengeMode == GameSettings.ChallengeModes.NDNC ? "No Drop, No Challenge" : "Anyone can Challenge";
		_ConfirmBonusCards.text = _gameSettings.BonusCard == GameSettings.BonusCards.ACES ? "Aces" : _gameSettings.BonusCard == GameSettings.BonusCards.KINGS ? "Kings" : "None";
		_ConfirmIncludeDroppedMelds.text = _gameSettings.PayDroppedBonusCards ? "Include Dropped Melds" : "Exclude Dropped Melds";
		_ConfirmSapawMode.text = _gameSettings.SapawMandatory ? "Sapaw is Mandatory" : "Sapaw is Optional";
	}
	#endregion
}
