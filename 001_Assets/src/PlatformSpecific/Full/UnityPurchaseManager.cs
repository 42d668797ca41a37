using System.Collections.Generic;
using UnityEngine.Purchasing.Security;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using System;

using com.mirifen.fw.core;
using com.mirifen.fw.core.events;

/// <summary>
/// A persistent singleton that drives Unity IAP through IStoreListener. Products come only from
/// InitializeProducts, and results are reported through the three callbacks supplied there.
/// </summary>
public class UnityPurchaseManager : MonoBehaviour, IStoreListener
{
	//**********************
	// Product ID's as specified in the App Stores!
	// These properties are used internally to reference the purchases placed in the App Stores,
	// This allows one IAP implementation to use multiple Product Id's within the App using different Products.
	//**********************

	// General Product IDs
	private const string			PROD_ID_CONSUMABLE 			= "consumable";
	private const string			PROD_ID_NONCONSUMABLE 		= "nonconsumable";
	private const string			PROD_ID_SUBSCRIPTION 		= "subscription";

	/// <summary>
	/// Serializable is needed for JsonUtility to read and write these public fields.
	/// </summary>
	[Serializable]
	public class PurchaseReceipt
	{
		public string ProductCode;
		public string Store;
		public string TransactionID;
		public string Payload;

		public PurchaseReceipt() 
		{
			ProductCode = string.Empty;
			Store = string.Empty;
			TransactionID = string.Empty;
			Payload = string.Empty;
		}
	}
		
	// Apple App Store specific Product Id's
	private const string 			PROD_ID_APPLE_CONSUMABLE 	= "com.dalvirel.games.products.nonconsumable";	// This product identifier is an example. Update to reflect the asset defined in Apple App Store.
	private const string 			PROD_ID_APPLE_NONCONSUMABLE 	= "com.dalvirel.games.products.nonconsumable";	// This product identifier is an example. Update to reflect the asset defined in Apple App Store.
	private const string 			PROD_ID_APPLE_SUBSCRIPTION 	= "com.dalvirel.games.products.subscription";	// This product identifier is an example. Update to reflect the asset defined in Apple App Store.

	// Google Play Store specific Product Id's
	private const string 		PROD_ID_GOOGLE_CONSUMABLE 	= "com.dalvirel.games.products.nonconsumable";	// This product identifier is an example. Update to reflect the asset defined in Google Play Store.
	private const string 		PROD_ID_GOOGLE_NONCONSUMABLE = "com.dalvirel.games.products.nonconsumable";	// This product identifier is an example. Update to reflect the asset defined in Google Play Store.
	private const string 		PROD_ID_GOOGLE_SUBSCRIPTION 	= "com.dalvirel.games.products.subscription";	// This product identifier is an example. Update to reflect the asset defined in Google Play Store.

	/// <summary>
	/// These are set only in OnInitialized. IsInitialized stays false until both are non-null.
	/// </summary>
	private static 				IExtensionProvider 	_storeExtensionProvider;
	private static 				IStoreController  	_storeController = null;

	[SerializeField]
	private 					string 				_GooglePlayIdentifier 	= "com.dalvirel.tongitswars.gp";
	[SerializeField]
	private 					string 				_AppleStoreIdentifier 	= "com.dalvirel.tongitswars.ios";
	[SerializeField]
	private 					bool 				_DebugEnabled 			= true;

	private List<string>							_productIds;
	private UnityEvent								_onPurchaseInitialized;
	private StringUnityEvent						_onPurchaseSuccess;			
	private StringUnityEvent						_onPurchaseFailure;
	private static 				UnityPurchaseManager 		_instance;


	public static UnityPurchaseManager Instance 
	{
		get 
		{
			if(_instance == null) _instance = new UnityPurchaseManager();
			return _instance;
		}	
	}

	private void Awake()
	{
		// The first Awake claims the singleton and survives scene loads. Later copies destroy
		// their own GameObject.
		if(_instance)
			DestroyImmediate(gameObject);
		else
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}

		// Initialize manager
		InitManager();
	}

	private void TraceMessage(string message)
	{
		if(_DebugEnabled)
			AppDebug.Log(message, transform.name);
	}

	private void InitManager()
	{
		_productIds		= new List<string>();
		_onPurchaseInitialized = new UnityEvent();
		_onPurchaseSuccess = new StringUnityEvent();
		_onPurchaseFailure = new StringUnityEvent();
	}

    /// <summary>
    /// Initialize product purchases
    /// </summary>
    public void InitializeProducts(List<string> productIds, UnityAction onPurchaseInitialized, UnityAction<string> onPurchaseSuccess, UnityAction<string> onPurchaseFailure)
	{
		// Once initialized, later calls change nothing. The first call's products and listeners
		// stay in force.
		if (IsInitialized()) return;

		// A copy, so changes the caller makes to its list later do not affect matching in
		// ProcessPurchase.
		_productIds = new List<string>(productIds);

		// Clearing first keeps repeated calls, made before initialization completes, from stacking
		// duplicate callbacks.
		_onPurchaseInitialized.RemoveAllListeners();
		_onPurchaseSuccess.RemoveAllListeners();
		_onPurchaseFailure.RemoveAllListeners();
		_onPurchaseInitialized.AddListener (onPurchaseInitialized);
		_onPurchaseSuccess.AddListener (onPurchaseSuccess);
		_onPurchaseFailure.AddListener (onPurchaseFailure);

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Setup configuration to use the App Specific Product ID
		foreach(string id in _productIds)
		{
			// Every product is registered as Consumable. The store-specific id is the store
			// identifier plus "." plus id; for id "gold", Google Play uses _GooglePlayIdentifier +
			// ".gold".
			builder.AddProduct(
				id, 
				ProductType.Consumable, 
				new IDs() {
					{_AppleStoreIdentifier + "." + id, AppleAppStore.Name},{_GooglePlayIdentifier + "." + id, GooglePlay.Name},
				}
			);
		}

		// kick start the IAP system
		UnityPurchasing.Initialize (this, builder);
	}

	/// <summary>
	/// Works only if "consumable" was among the ids passed to InitializeProducts. Otherwise WithID
	/// returns null and the attempt is only logged.
	/// </summary>
	public void BuyConsumable()
	{
		BuyProductID(PROD_ID_CONSUMABLE); 
	}

	public void BuyNonConsumable()
	{
		BuyProductID(PROD_ID_NONCONSUMABLE); 
	}

	public void BuySubscription()
	{
		BuyProductID(PROD_ID_SUBSCRIPTION); 
	}

	public void BuyProductID(string productId)
	{
		// Exceptions are logged, not rethrown, and the failure callback is not invoked on this
		// path.
		try
		{
			if (IsInitialized())
			{
				Product product = _storeController.products.WithID(productId);
				
				if (product != null && product.availableToPurchase)
				{
					TraceMessage(string.Format("Purchasing product asychronously: '{0}'", product.definition.id)); 
					// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
					_storeController.InitiatePurchase(product);
				}
				else
				{
					TraceMessage("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			else
			{
				TraceMessage("BuyProductID FAIL. Not initialized.");
			}
		}
		catch (Exception e)
		{
			TraceMessage("BuyProductID: FAIL. Exception during purchase. " + e);
		}
	}
	#region RestorePurchases
	
	// Restore Apple platform purchases
	public void RestorePurchases()
	{
		if (IsInitialized()==false)
		{
			TraceMessage("RestorePurchases FAIL. Not initialized.");
			return;
		}
		
		// Restoring runs only on iOS and macOS players. Restored purchases come back through
		// ProcessPurchase.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
		    Application.platform == RuntimePlatform.OSXPlayer)
		{
			TraceMessage("RestorePurchases started ...");
			
			// Fetch the Apple store-specific subsystem (or handle).
			var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();   
			// Begin the asynchronous process of restoring purchases
			apple.RestoreTransactions((result) => {
				TraceMessage("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				// The first phase of restoration. If no more responses are received on ProcessPurchase then 
				// no purchases are available to be restored.
			});
		}
		else
		{
			TraceMessage("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
	
	#endregion
		

	public bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return _storeController != null && _storeExtensionProvider != null;
	}

	//**********************
	// IStoreListener callbacks required by Unity IAP
	//**********************
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// The Unity IAP subsystems are up and running now that the controller and extension provider are set.
		TraceMessage("OnInitialized: PASS");
		_storeController 		= controller;
		_storeExtensionProvider = extensions;
		// The initialized callback fires only on success. OnInitializeFailed invokes no callback.
		_onPurchaseInitialized.Invoke();
	}
	// Initialization of the purchasing system failed.
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		TraceMessage("OnInitializeFailed InitializationFailureReason:" + error);
	}
	// Purchase was not successful. One of many reasons possible.
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		TraceMessage(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		// Listeners receive the enum name of the reason, for example "UserCancelled".
		_onPurchaseFailure.Invoke(failureReason.ToString());
	}

	// A purchase has completed in the store; report the receipt of a known product.
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// ProductCode stays empty unless the purchased id is in _productIds. In that case no
		// success callback fires.
		PurchaseReceipt 	receipt = new PurchaseReceipt();

		foreach(string id in _productIds)
		{
			if (args.purchasedProduct.definition.id == id)
			{
				// Read the receipt info
				JsonUtility.FromJsonOverwrite(args.purchasedProduct.receipt,receipt);
				receipt.ProductCode = args.purchasedProduct.definition.id;

				break;
			}
		}

		if (receipt.ProductCode != string.Empty)
		{
			_onPurchaseSuccess.Invoke(JsonUtility.ToJson(receipt));
		}

		// Return a flag indicating whether this product has completely been received, or if the application needs 
		// to be reminded of this purchase at next app launch.
		return PurchaseProcessingResult.Complete;
	}

}
