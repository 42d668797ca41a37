using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

using JalraNix.Utilities;

namespace JalraNix.Addons
{
    /// <summary>
    /// Singleton bridge to Unity IAP. Each purchase or initialization request replaces the previous
    /// callback, so only the most recent caller hears the result. Results can arrive later, through
    /// the IStoreListener methods.
    /// </summary>
    public class UnityPurchaseManager : MonoSingletonBase<UnityPurchaseManager>, IStoreListener
    {
        [System.Serializable]
        public class PurchaseReceipt
        {
            /// <summary>
            /// The field names Store, TransactionID and Payload match the keys in a Unity IAP
            /// receipt's JSON, so FromJsonOverwrite can fill them. PurchaserId and ProductCode are
            /// not read from the receipt.
            /// </summary>
            public string PurchaserId;
            public string ProductCode;
            public string Store;
            public string TransactionID;
            public string Payload;

            public PurchaseReceipt()
            {
                PurchaserId = System.String.Empty;
                ProductCode = System.String.Empty;
                Store = System.String.Empty;
                TransactionID = System.String.Empty;
                Payload = System.String.Empty;
            }
        }

        [System.Serializable]
        public class ResponseEventData: PurchaseReceipt
        {
            /// <summary>
            /// EventCode tells which operation produced the event, not its outcome. Callers must
            /// read IsSuccessful for the outcome.
            /// </summary>
            public PurchaseEventCodes EventCode;
            public bool IsSuccessful;
            public string Status;
            public string Details;

            public ResponseEventData()
            {
                EventCode = PurchaseEventCodes.DEFAULT;
                IsSuccessful = false;
                Status = System.String.Empty;
                Details = System.String.Empty;
            }
        }

        /// <summary>
        /// Purchase failures are also reported with PURCHASE_SUCCESS and IsSuccessful set to false.
        /// </summary>
        public enum PurchaseEventCodes
        {
            DEFAULT = 0,
            INIT_PRODUCT,
            PURCHASE_SUCCESS,
        }

        public enum ReceiptValidationCodes
        {
            VALID_RECEIPT = 0,
            INVALID_RECEIPT,
            UNKNOWN_RECEIPT
        }

        /// <summary>
        /// Concrete event type for the callbacks.
        /// </summary>
        private class UnityPurchaseEvent : UnityEvent<ResponseEventData> {}

        #region Constants

        // Google Play Identifier
        [SerializeField] private string _GooglePlayIdentifier = "com.example.tongitswars.gp";
        // Apple App Store Identifier
        [SerializeField] private string _AppleStoreIdentifier = "com.example.tongitswars.ios";

        // Holds the subprodut Ids of the subscriptions
        [SerializeField] private string[] _ProductCodes;

        // Product subproducts with little difference for identification purposes
        [SerializeField] private string _ProductIdConsumable = "consumable";
        /// <summary>
        /// Every Buy* id below is passed to WithID, which matches a product's id. Products are
        /// registered under the bare entries of _ProductCodes, so each of these must equal one of
        /// those entries to be found.
        /// </summary>
        [SerializeField] private string _ProductIdNonConsumable = "nonconsumable";
        [SerializeField] private string _ProductIdSubscription = "subscription";
        // Apple premium identifiers
        [SerializeField] private string _ProductIdConsumableApple = "com.example.games.products.consumable";
        [SerializeField] private string _ProductIdNonConsumableApple = "com.example.games.products.nonconsumable";
        [SerializeField] private string _ProductIdSubscriptionApple = "com.example.games.products.subscription";
        // Google premium identifiers
        [SerializeField] private string _ProductIdConsumableGoogle = "com.example.games.products.consumable";
        [SerializeField] private string _ProductIdNonConsumableGoogle = "com.example.games.products.nonconsumable";
        [SerializeField] private string _ProductIdSubscriptionGoogle = "com.example.games.products.subscription";

        #endregion Constants

        #region Member variables

        /// <summary>
        /// Static, so a controller obtained once stays visible to IsInitialized on any instance.
        /// </summary>
        private static IStoreController _storeController;         // The Unity Purchasing system.
        private static IExtensionProvider _storeExtensionProvider; // The store-specific Purchasing subsystems.

        private string _purchaserId;                             // ID for the product purchaser

        private UnityPurchaseEvent _onInitialize;                // Holds the event to be dispatched once IAP service have been initialized
        private UnityPurchaseEvent _onPurchase;                  // Holds the event to be disptacher once IAP transaction has completed

        #endregion Member variables

        #region Initialization

        /// <summary>
        /// Creates the events. This must run before any public call, or invoking _onInitialize or
        /// _onPurchase dereferences null.
        /// </summary>
        protected override void InitSingleton()
        {
            // Initialize manager
            InitManager();
        }

        public override void LinkExternalManagers()
        {
            // Does nothing
        }

        private void InitManager()
        {
            // Create events
            _onInitialize = new UnityPurchaseEvent();
            _onPurchase = new UnityPurchaseEvent();

            // Init values
            _purchaserId = string.Empty;
        }

        #endregion Initialization

        #region Unity IAP Initialization

        /// <summary>
        /// Initializes Unity IAP if it has not been initialized yet and calls an event to process once Unity IAP have been intiialized
        /// </summary>
        /// <param name="onInitialize"></param>
        public void InitializeProducts(UnityAction<ResponseEventData> onInitialize)
        {
            // A null callback keeps whatever listener is already registered. A non-null one
            // replaces it.
            if (onInitialize != null)
            {
                _onInitialize.RemoveAllListeners();
                _onInitialize.AddListener(onInitialize);
            }

            // Initialize Unity IAP
            if (IsInitialized() == true)
            {
                // When already initialized, the callback runs synchronously, before this method
                // returns.
                _onInitialize.Invoke(new ResponseEventData
                {
                    EventCode = PurchaseEventCodes.INIT_PRODUCT,
                    IsSuccessful = true,
                });
            }
            else
            {
                // Otherwise the result arrives later through OnInitialized or OnInitializeFailed.
                StartCoroutine(CoInitializeProducts());
            }
        }

        /// <summary>
        /// Initialization is requested on the frame after InitializeProducts is called.
        /// </summary>
        private IEnumerator CoInitializeProducts()
        {
            // Waits one frame before initiliazing Unity IAP
            yield return null;

            // Create a builder, first passing in a suite of Unity provided stores.
            var _builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Each code is registered as Consumable under its bare id, with store-specific ids
            // formed as identifier + "." + code. For example, identifier "a.b" and code "gems"
            // give "a.b.gems". An empty array registers no products.
            foreach (string _productCode in _ProductCodes)
            {
                _builder.AddProduct(_productCode, ProductType.Consumable, new IDs()
                {
                    { _AppleStoreIdentifier + "." + _productCode, AppleAppStore.Name },
                    { _GooglePlayIdentifier + "." + _productCode, GooglePlay.Name },
                });
            }

            // Kick off the remainder of the set-up with an asynchrounous call, passing ourselves as the IStoreListener
            UnityPurchasing.Initialize(this, _builder);
        }

        /// <summary>
        /// Gets the localized price of the specified product code
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public float GetLocalizedPrice(string productCode)
        {
            // Returns 0 when IAP is not initialized or no product matches.
            float _currPrice = 0f;
            if (IsInitialized() == false)
            {
                return _currPrice;
            }
            foreach(Product _productDetail in _storeController.products.all)
            {
                // Substring match: the first product in collection order whose store-specific id
                // contains productCode wins. For example, "gems1" also matches "x.gems10".
                if (_productDetail.definition.storeSpecificId.IndexOf(productCode) >= 0)
                {
                    _currPrice = (float)_productDetail.metadata.localizedPrice;
                    break;
                }
            }
            return _currPrice;
        }

        /// <summary>
        /// Gets the currency code of the specified product code
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public string GetLocalizedCurrencyCode(string productCode)
        {
            // Returns an empty string when IAP is not initialized or no product matches. Matching
            // follows the same substring rule as GetLocalizedPrice.
            string _currCode = string.Empty;
            if (IsInitialized() == false)
            {
                return _currCode;
            }
            foreach (Product _productDetail in _storeController.products.all)
            {
                if (_productDetail.definition.storeSpecificId.IndexOf(productCode) >= 0)
                {
                    _currCode = _productDetail.metadata.isoCurrencyCode;
                    break;
                }
            }
            return _currCode;
        }

        #endregion Unity IAP Initialization

        #region Buy functions

        // Buy consumable function for any platform
        public void BuyConsumable(UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
            BuyProductCode(_ProductIdConsumable, onPurchase, purchaserId);
        }

        // Buy non-consumable function for any platform
        public void BuyNonConsumable(UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
           BuyProductCode(_ProductIdNonConsumable, onPurchase, purchaserId);
        }

        // Buy subscription function for specified platform
        public void BuySubscription(UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
           BuyProductCode(_ProductIdSubscription, onPurchase, purchaserId);
        }

        // Buy consumable function for Apple App Store payments
        public void BuyAppleConsumable(UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
            BuyProductCode(_ProductIdConsumableApple, onPurchase, purchaserId);
        }

        // Buy non-consumable function for Apple App Store payments
        public void BuyAppleNonConsumable(UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
            BuyProductCode(_ProductIdNonConsumableApple, onPurchase, purchaserId);
        }

        // Buy subscription function for Apple App Store payments
        public void BuyAppleSubscription(UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
            BuyProductCode(_ProductIdSubscriptionApple, onPurchase, purchaserId);
        }

        // Buy consumable function for Google Play Store payments
        public void BuyGoogleConsumable(UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
            BuyProductCode(_ProductIdConsumableGoogle, onPurchase, purchaserId);
        }

        // Buy non-consumable function for Google Play Store payments
        public void BuyGoogleNonConsumable(UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
            BuyProductCode(_ProductIdNonConsumableGoogle, onPurchase, purchaserId);
        }

        // Buy subscription function for Google Play Store payments
        public void BuyGoogleSubscription(UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
            BuyProductCode(_ProductIdSubscriptionGoogle, onPurchase, purchaserId);
        }

        /// <summary>
        /// Buys a product based on the supplied product code and calls an event once it has been successfully initiated
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="onPurchase"></param>
        public void BuyProductCode(string productCode, UnityAction<ResponseEventData> onPurchase, string purchaserId = "")
        {
            // Reset purchase listeners and add supplied listener
            _onPurchase.RemoveAllListeners();
            // Listeners are cleared even when onPurchase is null, so passing null silences any
            // earlier purchase callback.
            if (onPurchase != null)
            {
                _onPurchase.AddListener(onPurchase);
            }

            // Store purchaser id
            _purchaserId = purchaserId;

            // Initiate product buy
            string _statusMessage = String.Empty;
            // This block covers only the synchronous part of the purchase. The asynchronous result
            // comes through ProcessPurchase or OnPurchaseFailed.
            try
            {
                // Buy the specified product if Unity IAP has been initialized already
                if (IsInitialized() == true)
                {
                    // Look up the wanted product by searching products collection
                    Product _product = _storeController.products.WithID(productCode);
                    if (_product != null && _product.availableToPurchase)
                    {
                        TraceLog(String.Format("Purchasing product asychronously: '{0}'", _product.definition.id));
                        // Asynchronously purchase the product. 
                        // The result of this request will be sent in the coresponding events
                        _storeController.InitiatePurchase(_product);
                    }
                    else
                    {
                        _statusMessage = "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase";
                    }
                }
                else
                {
                    _statusMessage = "BuyProductID FAIL. Not initialized.";
                }
            }
            catch (Exception _ex)
            {
                _statusMessage = "BuyProductID: FAIL. Exception during purchase. " + _ex;
            }

            // Check if there are immediate status messages to be dispatched
            if (!String.IsNullOrEmpty(_statusMessage))
            {
                TraceLog(_statusMessage);
                // Immediate failures (not initialized, unknown or unavailable product, exception)
                // are delivered synchronously with IsSuccessful false and no ProductCode.
                _onPurchase.Invoke(new ResponseEventData
                {
                    PurchaserId = _purchaserId,
                    EventCode = PurchaseEventCodes.PURCHASE_SUCCESS,
                    IsSuccessful = false,
                    Status = _statusMessage,
                });
            }
        }

        #endregion Buy functions

        #region Restore functions

        // Restore purchases previously made by this customer. Some platforms automatically restore purchases.
        // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
        public void RestorePurchases()
        {
            // Ensure Unit IAP has beeen initialized
            if (IsInitialized() == false)
            {
                // If not initialized then we can't support restoring purchases
                TraceLog("RestorePurchases FAIL. Not initialized.");
                // Nothing is reported to any callback here or on unsupported platforms. Only the
                // trace log records it.
                return;
            }

            // We are not reprompting for IAP authentication:
            // App should refresh its view of purchased goods, i.e. entitlements
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // Restored transactions are delivered through ProcessPurchase, which reports them
                // to whatever _onPurchase listener is registered at that time.
                TraceLog("RestorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                IAppleExtensions _apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. 
                _apple.RestoreTransactions((result) => {
                    // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                    // no purchases are available to be restored.
                    TraceLog("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                // Restore is not supported on this platform
                TraceLog("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        #endregion Restore functions

        #region IStoreListener functions

        /// <summary>
        /// Called automatically when Unity IAP have been initialized properly
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="extensions"></param>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Assigning both fields here is what makes IsInitialized return true.
            TraceLog("OnInitialize: SUCCESS");

            // Link 'store controller' and 'extension providers'
            _storeController = controller;
            _storeExtensionProvider = extensions;

            // Dispatch event upon initialization
            _onInitialize.Invoke(new ResponseEventData
            {
                EventCode = PurchaseEventCodes.INIT_PRODUCT,
                IsSuccessful = true,
            });
        }

        /// <summary>
        /// Called automatically when Unity IAP has failed to initialize. Triggered if Products fetching failed.
        /// </summary>
        /// <param name="error"></param>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            TraceLog("OnInitialize: " + error.ToString());

            // Failure uses the same INIT_PRODUCT code as success. Only IsSuccessful and Status
            // distinguish it.
            _onInitialize.Invoke(new ResponseEventData
            {
                EventCode = PurchaseEventCodes.INIT_PRODUCT,
                IsSuccessful = false,
                Status = error.ToString(),
            });
        }

        /// <summary>
        /// Called automatically when Unity IAP has failed to purchase. It is classified into the following categories:
        /// --- Chosen product purchase was successful
        /// --- User cancelled action
        /// --- Listed ItemUnavailable or Duplicated
        /// --- Not listed in the catalog, but has been listed in the application store
        /// </summary>
        /// <param name="product"></param>
        /// <param name="failureReason"></param>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // Failures report the store-specific id as ProductCode. Successful purchases report
            // definition.id.
            TraceLog(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
            _onPurchase.Invoke(new ResponseEventData
            {
                PurchaserId = _purchaserId,
                EventCode = PurchaseEventCodes.PURCHASE_SUCCESS,
                IsSuccessful = false,
                ProductCode = product.definition.storeSpecificId,
                Status = failureReason.ToString()
            });
        }

        /// <summary>
        /// Processs purchased product based on the sepcified product code
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs evtArgs)
        {
            // Create a purchase receipt based on the purchased product's receipt
            PurchaseReceipt _receipt = new PurchaseReceipt();
            // Look for subscription code in the purchased product id
            foreach(string _productCode in _ProductCodes)
            {
                // The receipt is only parsed when the product id contains one of the configured
                // codes (substring match, first code wins). Otherwise _receipt.ProductCode stays
                // empty.
                if (evtArgs.purchasedProduct.definition.id.IndexOf(_productCode) >= 0)
                {
                    // Get product information based on the receipt
                    JsonUtility.FromJsonOverwrite(evtArgs.purchasedProduct.receipt, _receipt);
                    // Update product code
                    _receipt.ProductCode = evtArgs.purchasedProduct.definition.id;
                    // ProductCode is set after FromJsonOverwrite, so the product id is used rather
                    // than anything parsed from the receipt.
                    break;
                }
            }

            // Process purchase if product code is not empty
            if (_receipt.ProductCode != String.Empty)
            {
                string _productCode = _receipt.ProductCode;
                // Validation matches against the product id, not the store-specific id.
                ReceiptValidationCodes _validationCode = ValidateReceipt(evtArgs, _productCode);
                // Let's do some validation and return pass/fail event
                bool _validReceipt = _validationCode == ReceiptValidationCodes.VALID_RECEIPT ? true : false;
                _onPurchase.Invoke(new ResponseEventData
                {
                    PurchaserId = _purchaserId,
                    EventCode = PurchaseEventCodes.PURCHASE_SUCCESS,
                    IsSuccessful = _validReceipt,
                    Status = _validReceipt ? String.Empty : _validationCode.ToString(),
                    ProductCode = _productCode,
                    Store = _receipt.Store,
                    TransactionID = _receipt.TransactionID,
                    Payload = _receipt.Payload,
                });
            }
            
            // Return a flag indicating whether this product has completely been activated or not.
            //
            // PurchaseProcessingResult.Complete means the product receipt is valid and
            // the product has been satisfied by this purchase. IAP Asset for this product will no longer receive updates
            //
            // PurchaseProcessingResult.Pending means the product receipt is valid, but the product
            // has not been completely consumed yet.
            // Pending application callbacks can happen at any time in response to
            // a purchase, especially if the product requires a consumption workflow.
            // Thus also returning control of processing Pending receipts to the application, via the
            // ProcessPurchase callback, enables the application to record the receipts and
            // track satisfied products.
            // ProcessPurchase will be called again with the same receipt if the product remains marked Pending at later startups.
            // This given chance is for when the receipt is not valid yet and you want IAP service to retry in the future.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Validates the purchase receipt. This should be executed after receiving a receipt from IAP provider(Google Play, Apple App Store)
        /// to check if receipt is valid. Obfuscation data is specified for Apple and Google in Unity 2017 and above.
        /// Reference: https://docs.unity3d.com/ScriptReference/Purchasing.Security.AppleTangle.html
        /// Reference: https://docs.unity3d.com/ScriptReference/Purchasing.Security.GooglePlayTangle.html
        /// </summary>
        /// <param name="evtArgs"></param>
        /// <returns></returns>
        private ReceiptValidationCodes ValidateReceipt(PurchaseEventArgs evtArgs, string productCode)
        {
            // Stays INVALID_RECEIPT when the receipt validates but none of its entries contains
            // productCode. UNKNOWN_RECEIPT is used only for IAPSecurityException. Other exception
            // types propagate to ProcessPurchase.
            ReceiptValidationCodes _validationCode = ReceiptValidationCodes.INVALID_RECEIPT;    // The default value for validation code
            // The validator checks signatures with the generated tangle data and compares the
            // bundle id against Application.identifier. That identifier must match the one
            // registered with the store.
            var _validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            try
            {
                IPurchaseReceipt[] _result = _validator.Validate(evtArgs.purchasedProduct.receipt);
                string _msg = string.Empty;
                foreach (IPurchaseReceipt _productReceipt in _result)
                {
                    // Because of the break below, the log lists entries only up to and including
                    // the first matching one.
                    _msg += "[ ProductId: " + _productReceipt.productID + ", PurchaseDate: " + _productReceipt.purchaseDate.DateToStr("yyyy-MM-dd HH:mm:ss") + ", TransactionId: " + _productReceipt.transactionID + " ], ";
                    // Substring match, so a receipt entry passes if its productID merely contains
                    // productCode.
                    if (!String.IsNullOrEmpty(_productReceipt.productID) && _productReceipt.productID.IndexOf(productCode) >= 0)
                    {
                        TraceLog("Receipt is valid. Contents:");
                        _validationCode = ReceiptValidationCodes.VALID_RECEIPT;
                        break;
                    }
                }
                TraceLog(_msg);
            }
            catch (IAPSecurityException)
            {
                TraceLog("Invalid receipt");
                _validationCode = ReceiptValidationCodes.UNKNOWN_RECEIPT;
            }

            return _validationCode;
        }

        #endregion IStoreListener functions

        #region Helper functions

        /// <summary>
        /// Returns true if Unity IAP has been properly initialized
        /// </summary>
        /// <returns></returns>
        public bool IsInitialized()
        {
            // Both are assigned together in OnInitialized. Checking both guards RestorePurchases,
            // which dereferences the extension provider.
            return _storeController != null && _storeExtensionProvider != null;
        }

        #endregion Helper functions
    }
}
