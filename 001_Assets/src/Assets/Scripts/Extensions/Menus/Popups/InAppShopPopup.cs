#if !UNITY_WEBGL || UNITY_EDITOR
using Facebook.Unity;
#endif
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalraNix;
using JalraNix.UI;
using JalraNix.Addons;
using JalraNix.Utilities;

/// <summary>
/// In app shop
/// A popup component
/// </summary>
public class InAppShopPopup : PopupBase
{
	#region InspectorVars
	[SerializeField] private Image _Icon;
	[SerializeField] private TextMeshProUGUI _Title;
	[SerializeField] private TextMeshProUGUI _Content;
	[SerializeField] private TextMeshProUGUI _ButtonCaption1;
	[SerializeField] private TextMeshProUGUI _ButtonCaption2;
	[SerializeField] private TextMeshProUGUI _ButtonCaption3;
	[SerializeField] private GameObject _ButtonContainer1;
	[SerializeField] private GameObject _ButtonContainer2;
	[SerializeField] private GameObject _ButtonContainer3;
	[SerializeField] private Toggle[] _TabButtons;
	[SerializeField] private AnimatedTextPro _GameUnits;
	[SerializeField] private AnimatedTextPro _GameCurrency;
	[SerializeField] private Image _VipIcon;
	[SerializeField] private Slider _VipProgress;
	[SerializeField] private TextMeshProUGUI _VipPoints;
	[SerializeField] private GameObject _CurrencyProductsPanel;
	[SerializeField] private GameObject _VipProductsPanel;
	[SerializeField] private GameObject _FreeGoldPanel;
	[SerializeField] private ShopConfirmCurrency _ShopConfirmCurrency;
	[SerializeField] private ShopConfirmVip _ShopConfirmVip;
	#endregion
	#region SharedVars
	[SerializeField] private string _CurrencyPoolKey = "SHOP_CURRENCY";
	[SerializeField] private string _VipPoolKey = "SHOP_VIP";
	#endregion
	#region StateVars
	private int _membership = 0;
	private int _storeId = 0;
	#endregion
	#region Structures
	[System.Serializable]
	public class PopupParams : PopupParamsBase
	{
		public bool ShowFreeGold;

		public PopupParams() : base()
		{
			this.ShowFreeGold = false;
		}
	}
	[System.Serializable]
	public class PopupEventData : PopupEventBase
	{
		public Actions Action;

		public PopupEventData() : base()
		{
			this.Action = Actions.INIT;
		}
	}
	public enum Actions
	{
		INIT,
		ORDER_PRODUCT,
		VIP_BENEFITS,
		FREE_GOLD,
		EXIT = 99
	}
	#endregion
	#region LocalVars
	private SpriteLibrary _spriteLibrary;
	private ObjectPoolManager _objectPoolManager;
	private GameDataManager _gameDataManager;
	private UserDataManager _userDataManager;
	private UnityPurchaseManager _unityPurchaseManager;
	private SerializedEvent _onPopupAction = new SerializedEvent();
	private PopupEventData _popupEventData = new PopupEventData();
	private PopupParams _popupParams = new PopupParams();
	#endregion

	public override void LinkExternalManagers()
	{
		// Link sprite sheet library
		if (_spriteLibrary == null)
		{
			_spriteLibrary = SpriteLibrary.Instance;
		}
		// Link object pool manager
		if (_objectPoolManager == null)
		{
			_objectPoolManager = ObjectPoolManager.Instance;
		}
		// Link game data manager
		if (_gameDataManager == null)
		{
			_gameDataManager = GameDataManager.Instance;
		}
		// Link user data manager
		if (_userDataManager == null)
		{
			_userDataManager = UserDataManager.Instance;
		}
		// Link unity purchase manager
		if (_unityPurchaseManager == null)
		{
			_unityPurchaseManager = UnityPurchaseManager.Instance;
		}
	}

	public override void Hide(string serializedParams)
	{
		// Check if params has values or custom handling to do
		if (!string.IsNullOrEmpty(serializedParams))
		{
		}
	}

	public override void Show(string popupKey, string serializedParams, UnityEngine.Events.UnityAction<string, string> onPopupAction)
	{
		// Tag popup key
		_popupKey = popupKey;

		_popupEventData.Data = string.Empty;

		// Check if params has values or custom handling to do
		if (!string.IsNullOrEmpty(serializedParams)) 
		{
			JsonUtility.FromJsonOverwrite(serializedParams, _popupParams);
			SetFields();
			SetButtons();
			_popupEventData.Command = _popupParams.Command;
		}

		// Link response method
		_onPopupAction.RemoveAllListeners();
		if (onPopupAction != null) 
		{
			_onPopupAction.AddListener(onPopupAction);
		}

		// Bring popup on top
		if (_SetOnTop) 
		{
			this.transform.SetAsLastSibling();
		}
	}

	protected override void SetButtons()
	{
		if (_ButtonCaption1 != null) 
		{
			_ButtonCaption1.text = _popupParams.ButtonLabel1;
		}
		if (_ButtonCaption2 != null) 
		{
			_ButtonCaption2.text = _popupParams.ButtonLabel2;
		}
		if (_ButtonCaption3 != null) 
		{
			_ButtonCaption3.text = _popupParams.ButtonLabel3;
		}

		if (_ButtonContainer1 != null)
		{
			_ButtonContainer1.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel1));
		}
		if (_ButtonContainer2 != null)
		{
			_ButtonContainer2.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel2));
		}
		if (_ButtonContainer3 != null)
		{
			_ButtonContainer3.SetActive(!string.IsNullOrEmpty(_popupParams.ButtonLabel3));
		}
	}

	protected override void SetFields()
	{
		UserProfile userProfile = _userDataManager.GetUserProfile();
		UserStats userStats = userProfile.GetUserStats();
		int tabId = Convert.ToInt32(_popupParams.Data);

		_storeId = Convert.ToInt32(_popupParams.Command);
		_membership = userProfile.Membership;
		if (_Title != null) 
		{
			_Title.text = _popupParams.Title;
		}
		if (_Content != null) 
		{
			_Content.text = _popupParams.Content;
		}
		if (_Icon != null && !string.IsNullOrEmpty(_popupParams.IconKey)) 
		{
			_Icon.sprite = _spriteLibrary.GetSpriteByKey(_popupParams.IconKey);
		}

		_ShopConfirmCurrency.Hide();
		_ShopConfirmVip.Hide();
		ClearPanels();
		DisableTabButtons();

		switch (tabId) 
		{
			case 1:
				_TabButtons[1].isOn = true;		
			break;
			case 3:
				_TabButtons[2].isOn = true;		
			break;
			default:
				_TabButtons[0].isOn = true;		
			break;
		}
		_GameUnits.UpdateValue(userStats.GameUnits, userStats.GameUnits, false);
		_GameCurrency.UpdateValue(userStats.GameCurrency, userStats.GameCurrency, false);		
		SetVipStatus(userStats);

		_FreeGoldPanel.SetActive(_popupParams.ShowFreeGold);
	}
	private void SetVipStatus(UserStats userStats)
	{
		GameMembership nextMembership = _gameDataManager.GetNextMembershipTier(_membership, userStats.VipPoints);
		int currPoints = userStats.VipPoints;
		int nextPoints = nextMembership.RequiredPoints;

		_VipIcon.sprite = _spriteLibrary.GetSpriteByKey(_gameDataManager.GetVipIconKey(_membership));
		_VipProgress.value = _gameDataManager.GetVipProgress(_membership, userStats.VipPoints);
		_VipPoints.text = currPoints.ToString("N0") + " / " + nextPoints.ToString("N0");
	}
	private void ClearPanels()
	{
		_objectPoolManager.ClearObjectPool(_CurrencyPoolKey);
	}
	private void DisableTabButtons()
	{
		foreach (Toggle tabButton in _TabButtons) 
		{
			tabButton.isOn = false;
		}
	}
	public void OnTabSelect(string tabId)
	{
		int tabIndex = Convert.ToInt32(tabId);

		if (_TabButtons[tabIndex].isOn) 
		{	
			_CurrencyProductsPanel.SetActive(false);
			_VipProductsPanel.SetActive(false);

			switch (tabIndex) 
			{
				case 0:
					SetCurrencies(2, _storeId);
				break;
				case 1:
					SetCurrencies(1, 1);
				break;
				case 2:
					SetVips();
				break;
			}
		}

		_popupEventData.Data = string.Empty;
	}
	private void SetCurrencies(int category, int storeId)
	{
		List<GameProduct> productList = _gameDataManager.GetProductsByCategorySorted(category, storeId);
		_objectPoolManager.ClearObjectPool(_CurrencyPoolKey);

		_CurrencyProductsPanel.SetActive(true);
		
		foreach (GameProduct gameProduct in productList) 
		{
			float vipBonusVal = _gameDataManager.GetProductVipBonus(_membership);
			bool isGold = gameProduct.Category == 2 ? true : false;
			float totalPrice = _gameDataManager.GetProductTotalValue(_membership, gameProduct);
			string priceCurrency = isGold ? _unityPurchaseManager.GetLocalizedCurrencyCode(gameProduct.ProdCode).ToUpper() : string.Empty;
			string price = gameProduct.Price.ToString("N0");
			int thumbnailId = (!string.IsNullOrEmpty(gameProduct.Thumbnail) && (gameProduct.Thumbnail != "-")) ? Convert.ToInt32(gameProduct.Thumbnail) : 0;

			if (isGold)
			{
				float localPrice = _unityPurchaseManager.GetLocalizedPrice(gameProduct.ProdCode);
				price = priceCurrency == "PHP" ? localPrice.ToString("N0") : localPrice.ToString("N2");
			}

			GameObject itemObj = _objectPoolManager.Spawn(_CurrencyPoolKey);
			if (itemObj != null) 
			{
				ShopCurrencyEntry shopCurrency = itemObj.GetComponent<ShopCurrencyEntry>();
				if (shopCurrency != null) 
				{
					ShopCurrencyEntry.ShopCurrencyData shopData = new ShopCurrencyEntry.ShopCurrencyData
					{
						ProductId = gameProduct.ProdId.ToString(),
						ProductName = gameProduct.ProdName,
						ProductValue = gameProduct.Value.ToString("N0"),
						ProductBonus = (gameProduct.ValueBonus > 0) ? gameProduct.ValueBonus.ToString("N0") + "%\nmore" : string.Empty,
						TotalValue = isGold ? totalPrice.ToString("N0") : StringUtils.ShortHandValue(totalPrice, true, false),
						VipIconKey = _gameDataManager.GetVipIconKey(_membership),
						VipBonus = "+" + vipBonusVal.ToString("N0") + "%",
						ThumbnailId = thumbnailId,
						Price = price,
						PriceCurrency = isGold ? priceCurrency : string.Empty,
						PromoLabel = gameProduct.PromoText,
						PromoType = _gameDataManager.GetProductPromoType(gameProduct),
						IsGold = isGold
					};

					shopCurrency.Show(JsonUtility.ToJson(shopData), OnShopCurrencyAction);
					shopCurrency.transform.SetAsLastSibling();
				}
			}
		}
	}

	private void OnShopCurrencyAction(ShopCurrencyEntry.ResponseEventData responseData)
	{
		if (responseData.Action == ShopCurrencyEntry.Actions.BUY) 
		{
			GameProduct gameProduct = _gameDataManager.GameProducts.GetData(Convert.ToInt32(responseData.Data));

			// Check if data is valid
			if (gameProduct != null) 
			{
				_popupEventData.Data = responseData.Data;

				float vipBonusVal = _gameDataManager.GetProductVipBonus(_membership);
				bool isGold = gameProduct.Category == 2 ? true : false;
				float totalPrice = _gameDataManager.GetProductTotalValue(_membership, gameProduct);
				string priceCurrency = isGold ? _unityPurchaseManager.GetLocalizedCurrencyCode(gameProduct.ProdCode).ToUpper() : string.Empty;
				string price = gameProduct.Price.ToString("N0");
				int thumbnailId = (!string.IsNullOrEmpty(gameProduct.Thumbnail) && (gameProduct.Thumbnail != "-")) ? Convert.ToInt32(gameProduct.Thumbnail) : 0;

				if (isGold)
				{
					float localPrice = _unityPurchaseManager.GetLocalizedPrice(gameProduct.ProdCode);
					price = priceCurrency == "PHP" ? localPrice.ToString("N0") : localPrice.ToString("N2");
				}

				_ShopConfirmCurrency.Show(
					gameProduct.ProdName
					, gameProduct.Value.ToString("N0")
					, (gameProduct.ValueBonus > 0) ? "+" + gameProduct.ValueBonus.ToString("N0") + "%" : string.Empty
					, totalPrice.ToString("N0") + " " + (isGold ? "gold coins" : "chips")
					, _spriteLibrary.GetSpriteByKey(_gameDataManager.GetVipIconKey(_membership))
					, "+" + vipBonusVal.ToString("N0") + "%"
					, (gameProduct.MembershipPoints > 0) ? "( +" + gameProduct.MembershipPoints.ToString("N0") + " VIP Points )" : string.Empty
					, price
					, isGold ? priceCurrency : string.Empty
					, isGold
					, thumbnailId
				);
			}
			else 
			{
				_popupEventData.Data = string.Empty;
			}
		}
	}

	private void SetVips()
	{
		List<GameProduct> productList = _gameDataManager.GetVipProductsSorted();
		_objectPoolManager.ClearObjectPool(_VipPoolKey);

		_VipProductsPanel.SetActive(true);
		
		foreach (GameProduct gameProduct in productList) 
		{
			GameObject itemObj = _objectPoolManager.Spawn(_VipPoolKey);
			if (itemObj != null) 
			{
				ShopVipEntry shopVip = itemObj.GetComponent<ShopVipEntry>();
				if (shopVip != null) 
				{
					// check unlimited
					bool isUnlimited = gameProduct.Value == 0;
					string totalLegendDur = isUnlimited ? "UNLIMITED" : gameProduct.Value.ToString() + " DAY";
					
					// append an 's' if value is greater than 1
					if (gameProduct.Value > 1)
					{
						totalLegendDur += "S";
					}

					ShopVipEntry.ShopVipData shopData = new ShopVipEntry.ShopVipData
					{
						ProductId = gameProduct.ProdId.ToString(),
						ProductName = gameProduct.Description,
						ProductValue = gameProduct.Description,
						TotalValue = totalLegendDur,
						Price = gameProduct.Price.ToString("N0"),
						PromoLabel = gameProduct.PromoText,
						PromoType = _gameDataManager.GetProductPromoType(gameProduct),
						IsUnlimited = isUnlimited
					};

					shopVip.Show(JsonUtility.ToJson(shopData), OnShopVipAction);
					shopVip.transform.SetAsLastSibling();
				}
			}
		}
	}

	private void OnShopVipAction(ShopVipEntry.ResponseEventData responseData)
	{
		if (responseData.Action == ShopVipEntry.Actions.BUY) 
		{
			GameProduct gameProduct = _gameDataManager.GameProducts.GetData(Convert.ToInt32(responseData.Data));

			// Check if data is valid
			if (gameProduct != null) 
			{
				_popupEventData.Data = responseData.Data;
				bool isUnlimited = gameProduct.Value == 0;
				string totalLegendDur = isUnlimited ? "UNLIMITED" : gameProduct.Value.ToString() + " DAY";
				
				// append an 's' if value is greater than 1
				if (gameProduct.Value > 1)
				{
					totalLegendDur += "S";
				}
				
				_ShopConfirmVip.Show(
					gameProduct.Description
					, totalLegendDur
					, gameProduct.Price.ToString("N0")
					, isUnlimited
				);
			}
			else 
			{
				_popupEventData.Data = string.Empty;
			}
		}
	}

	public override void OnPopupAction(string popupAction)
	{
		// Deserialize action value
		_popupEventData.Action = SerializedEvent.GetSerializedAction<Actions>(popupAction);

		// Calls the method that was defined on Show
		_onPopupAction.Invoke(_popupKey, JsonUtility.ToJson(_popupEventData));

		// Automatically hides the popup after any actions
		if (_AutoHideOnButtonClick) 
		{
			AutoHide();
		}
	}
}
