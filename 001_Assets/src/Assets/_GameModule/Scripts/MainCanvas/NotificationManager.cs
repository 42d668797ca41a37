/*
 * Brokers the game's server requests, store purchases, rewarded ads and modal popups from one
 * scene singleton. Each request clears the matching UnityEvent, adds the caller's callback and
 * sends a code with string arguments through the SmartFox manager; OnDataOperation or
 * OnGameOperation later fires that event when the reply arrives, so only the most recent caller of
 * each kind is told. Pending bonuses and then notifications are shown one popup at a time by two
 * coroutines, which restart from each popup's collect or share callback and push
 * NotificationUpdateData deltas to the current update listener. LinkExternalManagers must run
 * before these methods are used. The Show methods serialize a parameter object to JSON and branch
 * on the action the popup reports back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using JalraNix;
using JalraNix.UI;
using JalraNix.Addons;
using JalraNix.Utilities;

/// <summary>
/// Relies on the singleton base to call InitSingleton, which builds most of the events below, and
/// LinkExternalManagers, which fills the manager references.
/// </summary>
public class NotificationManager : MonoSingletonBase<NotificationManager>
{
	/// <summary>
	/// Manager references stay null until LinkExternalManagers runs. Most methods use them without
	/// a check, so calling a request or popup method earlier fails with a NullReferenceException.
	/// </summary>
	private AppFramework			_appFramework;
	private UserDataManager			_userDataManager;
	private GameDataManager			_gameDataManager;
	private SpriteLibrary			_spriteLibrary;
	private LocalizationManager		_localizationManager;
	private PopupWindowManager		_popupWindowManager;
	private FacebookManager			_facebookManager;
	private LocalServer				_localServer;
	private SmartFoxManager			_smartFoxManager;
	private UnityPurchaseManager	_unityPurchaseManager;
	private InGameAdsManager		_inGameAdsManager;
	private FirebaseMessagingManager _firebaseMessageManager;

	/// <summary>
	/// Each event carries only the listener of the latest request of its kind, because every
	/// request method calls RemoveAllListeners before AddListener. If a second request of the same
	/// kind is sent before the first reply arrives, that first reply invokes the second caller's
	/// callback.
	/// </summary>
	private NotificationUpdateEvent	_onNotificationUpdate 	= null;
	private UnityEvent 				_onNotificationComplete = null;
	private UnityEvent 				_onBonusComplete 		= null;
	private UnityEvent				_onUserData				= null;
	private UnityEvent				_onUserNotification		= null;
	private UnityEvent				_onProcessVoucher		= null;
	/// <summary>
	/// Not created in InitSingleton; SendGift builds it the first time it is called.
	/// </summary>
	private UnityEvent				_onSendGift				= null;
	private UnityEvent				_onProcessOrderFailed	= null;
	private IntegerUnityEvent		_onProcessOrder			= null;
	private IntegerUnityEvent		_onSubmitOrder			= null;
	private IntegerUnityEvent		_onInAppPurchase		= null;
	private UnityEvent				_onGameAction			= null;
	private UnityEvent				_onGameActionFailure	= null;
	/// <summary>
	/// Built at field initialization rather than in InitSingleton. SetGamePlayListener only adds to
	/// it and nothing in this class removes listeners, so every registered handler receives every
	/// play-game event.
	/// </summary>
	private PlayGameEvent			_onPlayGame				= new PlayGameEvent();
	/// <summary>
	/// Snapshot taken by the latest CoProcessNotification pass. OnNotificationComplete reads its
	/// Count to choose the delay before the next pass.
	/// </summary>
	private List<UserNotification>	_userNotifications		= null;

	/// <summary>
	/// Chosen by ProcessBonusAndNotifications and read again on every CoProcessNotification pass,
	/// including the passes that OnNotificationComplete restarts, so it holds for the whole chain.
	/// </summary>
	private bool					_priorityNotificationsOnly = false;

	public NotificationManager ()
	{
	}

	/// <summary>
	/// Creates the events the request methods clear and refill. It must run before any of those
	/// methods, because RemoveAllListeners on a null event throws.
	/// </summary>
	protected override void InitSingleton ()
	{
		_userNotifications 		= new List<UserNotification> ();
		_onNotificationComplete	= new UnityEvent ();
		_onBonusComplete		= new UnityEvent ();
		_onNotificationUpdate	= new NotificationUpdateEvent ();
		_onUserData				= new UnityEvent ();
		_onUserNotification		= new UnityEvent ();
		_onProcessVoucher		= new UnityEvent ();
		_onProcessOrderFailed	= new UnityEvent ();
		_onProcessOrder			= new IntegerUnityEvent ();
		_onSubmitOrder			= new IntegerUnityEvent ();
		_onInAppPurchase		= new IntegerUnityEvent ();
		_onGameAction			= new UnityEvent ();
		_onGameActionFailure	= new UnityEvent ();
	}

	/// <summary>
	/// Each reference is fetched only while it is null, so repeated calls do not replace existing
	/// managers.
	/// </summary>
	public override void LinkExternalManagers ()
	{
		if (_appFramework == null) {
			_appFramework = AppFrameworkBase<AppFramework>.Instance;
		}
		if (_userDataManager == null) {
			_userDataManager = UserDataManager.Instance;
		}
		if (_gameDataManager == null) {
			_gameDataManager = GameDataManager.Instance;
		}
		if (_localizationManager == null) {
			_localizationManager = LocalizationManager.Instance;
		}
		if (_popupWindowManager == null) {
			_popupWindowManager = PopupWindowManager.Instance;
		}
		if (_facebookManager == null) {
			_facebookManager = FacebookManager.Instance;
		}
		if (_localServer == null) {
			_localServer = LocalServer.Instance;
		}
		if (_spriteLibrary == null) {
			_spriteLibrary = SpriteLibrary.Instance;
		}
		if (_unityPurchaseManager == null) {
			_unityPurchaseManager = UnityPurchaseManager.Instance;
		}
		if (_inGameAdsManager == null) {
			_inGameAdsManager = InGameAdsManager.Instance;
		}
		// The SmartFox reply callbacks are registered inside the null check, so they are attached
		// only once even if this method runs many times.
		if (_smartFoxManager == null) {
			_smartFoxManager = SmartFoxManager.Instance;
			// All data-operation replies go to OnDataOperation and all game-operation replies go
			// to OnGameOperation; those two methods are the only places the request events fire.
			_smartFoxManager.SetDataOperationCallback (OnDataOperation);
			_smartFoxManager.SetGameOperationCallback (OnGameOperation);
		}
		if (_firebaseMessageManager == null) {
			_firebaseMessageManager = FirebaseMessagingManager.Instance;
			// Each push message makes the framework run its queued Firebase actions; the message
			// itself is not read here.
			_firebaseMessageManager.OnMessageReceived (OnPushMessageReceived);
		}
	}

	/// <summary>
	/// Same as ProcessBonusAndNotifications, with identical arguments and defaults.
	/// </summary>
	public void ProcessAll (UnityAction onComplete, UnityAction<NotificationUpdateData> onUpdate, bool priorityNotificationsOnly = false, float startDelay = 0.2f)
	{
		ProcessBonusAndNotifications (onComplete, onUpdate, priorityNotificationsOnly, startDelay);
	}

	/// <summary>
	/// Runs the bonus queue first and only then the notification queue, because the notification
	/// pass is started from the bonus-complete callback. onComplete fires only after the
	/// notification list is empty. The one onUpdate listener receives deltas from both passes, and
	/// startDelay is used for the first wait of each pass.
	/// </summary>
	public void ProcessBonusAndNotifications (UnityAction onComplete, UnityAction<NotificationUpdateData> onUpdate, bool priorityNotificationsOnly = false, float startDelay = 0.2f)
	{
		// Stored in a field because each restarted notification pass reads it long after this call
		// has returned.
		_priorityNotificationsOnly = priorityNotificationsOnly;
		SetOnNotificationUpdateListener (onUpdate);
		ProcessBonuses (() => ProcessNotifications (onComplete, startDelay), startDelay);
	}

	/// <summary>
	/// Replaces the listener instead of adding to it. A null onUpdate leaves the event with no
	/// listener, so any deltas pushed later are dropped.
	/// </summary>
	private void SetOnNotificationUpdateListener (UnityAction<NotificationUpdateData> onUpdate)
	{
		_onNotificationUpdate.RemoveAllListeners ();
		if (onUpdate != null) {
			_onNotificationUpdate.AddListener (onUpdate);
		}
	}

	/// <summary>
	/// The callback is stored in _onBonusComplete, which CoProcessBonus fires once no further bonus
	/// needs a popup; it may be called many frames later.
	/// </summary>
	private void ProcessBonuses (UnityAction onComplete, float startDelay = 0.2f)
	{
		_onBonusComplete.RemoveAllListeners ();
		if (onComplete != null) {
			_onBonusComplete.AddListener (onComplete);
		}
		StartCoroutine (CoProcessBonus (startDelay));
	}

	/// <summary>
	/// The callback is stored in _onNotificationComplete, which CoProcessNotification fires when it
	/// finds no notification left.
	/// </summary>
	private void ProcessNotifications (UnityAction onComplete, float startDelay = 0.2f)
	{
		_onNotificationComplete.RemoveAllListeners ();
		if (onComplete != null) {
			_onNotificationComplete.AddListener (onComplete);
		}
		StartCoroutine (CoProcessNotification (startDelay));
	}

	/// <summary>
	/// Does nothing when the id is empty or the app is offline. A non-numeric id makes
	/// Convert.ToInt32 throw FormatException. An unknown product id is ignored. IAP products go
	/// through the two-step payment path; every other category becomes a plain server order with
	/// quantity 1.
	/// </summary>
	public void OrderSelectedProduct (string productId, UnityAction<int> onSuccess, bool isQuickBuy = false)
	{
		if (!string.IsNullOrEmpty (productId) && _appFramework.IsOnline ()) {
			int prodId = System.Convert.ToInt32 (productId);
			GameProduct gameProduct = _gameDataManager.GameProducts.GetData (prodId);
			if (gameProduct != null) {
				switch (gameProduct.Category) {
				case (int)GameProduct.Categories.IAP:
					ProcessIAP (prodId, onSuccess);
					break;
				default:
					ProcessOrder (onSuccess, prodId);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Has two stages. First a server PROCESS_ORDER creates a pending order, and its reply calls
	/// ProcessPayment. The caller's onSuccess is kept on _onInAppPurchase and fires only after the
	/// FULFILL_ORDER reply, once the store purchase has gone through.
	/// </summary>
	private void ProcessIAP (int productId, UnityAction<int> onSuccess)
	{
		if (_appFramework.IsOnline ()) {
			_onInAppPurchase.RemoveAllListeners ();
			if (onSuccess != null) {
				_onInAppPurchase.AddListener (onSuccess);
			}
			// The id passed to the lambda is the reply's opData, which OnDataOperation also treats
			// as the product id.
			ProcessOrder ((int id) => ProcessPayment (id), productId);
		}
	}

	/// <summary>
	/// Needs both a catalogue product and a pending order for that product id in user data; if
	/// either is missing, no purchase starts. Products with StoreId 2 are skipped. Mobile builds
	/// buy through Unity IAP under the account id. WebGL and editor builds buy through Facebook and
	/// pass the product id as text, which OnFacebookPurchase parses back as the payload.
	/// </summary>
	private void ProcessPayment (int productId)
	{
		GameProduct gameProduct = _gameDataManager.GameProducts.GetData (productId);
		UserOrder userOrder 	= _userDataManager.GetPendingOrderByProductId (productId);
		string acctId 			= _userDataManager.GetUserProfile ().AcctId;
		if (userOrder != null && gameProduct != null) {
			if (gameProduct.StoreId != 2) {
				if (_appFramework.IsMobile) {
					_unityPurchaseManager.BuyProductCode (gameProduct.ProdCode, OnUnityPurchase, acctId);
				} else if (_appFramework.IsWebGL || _appFramework.IsUnityEditor) {
					_facebookManager.BuyProductByCode (gameProduct.ProdCode, productId.ToString (), OnFacebookPurchase);
				}
			}
		}
	}

	/// <summary>
	/// Turns a store product code into a catalogue product; an unknown code ends the purchase here
	/// without fulfilment.
	/// </summary>
	private void FulfillPurchase (string productCode, string storeName, string transactionReference)
	{
		GameProduct gameProduct = _gameDataManager.GetProductByCode (productCode);
		if (gameProduct != null) {
			FulfillPurchase (gameProduct, storeName, transactionReference);
		}
	}

	/// <summary>
	/// Marks the local pending order COMPLETED before the server answers. It then asks the server
	/// to fulfil it with the store name, order id and transaction reference. The FULFILL_ORDER
	/// reply, handled in OnDataOperation, fires the IAP success listener or shows a failure popup.
	/// With no pending order for the product, nothing is sent.
	/// </summary>
	private void FulfillPurchase (GameProduct gameProduct, string storeName, string transactionReference)
	{
		UserOrder userOrder = _userDataManager.GetPendingOrderByProductId (gameProduct.ProdId);
		if (userOrder != null) {
			userOrder.OrderStatus = "COMPLETED";
			_smartFoxManager.DataOperation (SmartFoxManager.DataOperationCodes.FULFILL_ORDER, storeName, userOrder.Id.ToString (), transactionReference);
			TraceLog ("Payment Complete for Product: " + gameProduct.ProdName);
		}
	}

	/// <summary>
	/// Same as the overload below, but first stores onFailure on _onProcessOrderFailed.
	/// OnDataOperation invokes that listener on a failed PROCESS_ORDER reply before it shows the
	/// error popup.
	/// </summary>
	public void ProcessOrder (UnityAction<int> onSuccess, UnityAction onFailure, int productId, int quantity = 1, bool quickBuy = false)
	{
		_onProcessOrderFailed.RemoveAllListeners ();
		if (onFailure != null) {
			_onProcessOrderFailed.AddListener (onFailure);
		}
		ProcessOrder (onSuccess, productId, quantity, quickBuy);
	}

	/// <summary>
	/// Unlike most requests, this one checks the SmartFox reference and silently does nothing when
	/// it is missing.
	/// </summary>
	public void ProcessOrder (UnityAction<int> onSuccess, int productId, int quantity = 1, bool quickBuy = false)
	{
		if (_smartFoxManager != null) {
			_onProcessOrder.RemoveAllListeners ();
			if (onSuccess != null) {
				_onProcessOrder.AddListener (onSuccess);
			}
			// Arguments go in the order quick-buy flag ("1" or "0"), product id, quantity, all as
			// strings. For example, product 12 with quantity 3 and no quick buy sends "0", "12",
			// "3".
			_smartFoxManager.DataOperation (SmartFoxManager.DataOperationCodes.PROCESS_ORDER, quickBuy ? "1" : "0", productId.ToString (), quantity.ToString ());
		}
	}

	/// <summary>
	/// Sends "PROMO" or "GIFT" as the voucher kind and the code as typed. Failures go through
	/// OnProcessVoucherFailure rather than to a callback.
	/// </summary>
	public void ProcessVoucher (string voucherCode, bool isPromo, UnityAction onSuccess)
	{
		if (_smartFoxManager != null) {
			_onProcessVoucher.RemoveAllListeners ();
			if (onSuccess != null) {
				_onProcessVoucher.AddListener (onSuccess);
			}
			_smartFoxManager.DataOperation (SmartFoxManager.DataOperationCodes.PROCESS_VOUCHER, isPromo ? "PROMO" : "GIFT", voucherCode, string.Empty);
		}
	}

	/// <summary>
	/// A non-empty framework override id replaces the requested account. A request for the player's
	/// own id is then turned into an empty id, and an empty id means the player's own profile. The
	/// server always receives a concrete id, the player's own when the result is empty. For
	/// example, passing the player's own id sets isUser true and sends that id. When offline, an
	/// error popup is shown instead.
	/// </summary>
	public void FetchProfile (PlayerProfilePopup.ProfilePages profilePage, string acctId = "", UnityAction onVipUpgrade = null, UnityAction onBuyItem = null)
	{
		if (_appFramework.IsOnline ()) {
			if (!string.IsNullOrEmpty (_appFramework.GetOverrideProfileId ())) {
				acctId = _appFramework.GetOverrideProfileId ();
			}
			string currentUserId = _userDataManager.GetUserProfile ().AcctId;
			if (currentUserId == acctId) {
				acctId = string.Empty;
			}
			bool isUser = (acctId == string.Empty);
			_onUserData.RemoveAllListeners ();
			// The lambda reads the SmartFox caches when the GET_USER_DATA reply fires, not now, so
			// it shows the freshly received profile, achievements and items.
			_onUserData.AddListener (() => ShowProfile (
				_smartFoxManager.GetUserProfile (), 
                _smartFoxManager.GetUserAchievements (),
                _smartFoxManager.GetUserItems (), 
				profilePage,
				isUser,
				onVipUpgrade, onBuyItem)
			);
			_smartFoxManager.DataOperation (SmartFoxManager.DataOperationCodes.GET_USER_DATA, string.Empty, acctId == string.Empty ? currentUserId : acctId);
		} else {
			ShowError (ErrorCodes.P1_VIEW_UNAVAILABLE, true);
		}
	}

	/// <summary>
	/// Same listener pattern as ProcessOrder. The first argument is fixed at "0" and the quantity
	/// slot carries productValue.
	/// </summary>
	public void SubmitOrder (UnityAction<int> onSuccess, int productId, int productValue = 1)
	{
		if (_smartFoxManager != null) {
			_onSubmitOrder.RemoveAllListeners ();
			if (onSuccess != null) {
				_onSubmitOrder.AddListener (onSuccess);
			}
			_smartFoxManager.DataOperation (SmartFoxManager.DataOperationCodes.SUBMIT_ORDER, "0", productId.ToString (), productValue.ToString ());
		}
	}

	/// <summary>
	/// Queries by the player's own account id. The callback fires only on a successful reply; a
	/// failure is neither reported nor logged here.
	/// </summary>
	public void FetchUserNotifications (UnityAction onComplete)
	{
		_onUserNotification.RemoveAllListeners ();
		if (onComplete != null) {
			_onUserNotification.AddListener (onComplete);
		}
		_smartFoxManager.DataOperation (SmartFoxManager.DataOperationCodes.GET_USER_NOTIFICATIONS, string.Empty, _userDataManager.GetUserProfile ().AcctId);
	}

	/// <summary>
	/// Only guest profiles get the localized prompt to link a Facebook account; other profiles see
	/// nothing.
	/// </summary>
	public void CheckAccountLinkage ()
	{
		if (_userDataManager.GetUserProfile ().IsGuest ()) {
			_appFramework.PromptFacebookLogin (_localizationManager.GetLocalizedString ("FB_UNLINKED_CONTENT"), _localizationManager.GetLocalizedString ("FB_UNLINKED_TITLE"), string.Empty, string.Empty);
		}
	}

	/// <summary>
	/// Message type 1 with reference 0. No callback is kept, so only a failed reply has any visible
	/// effect, through OnSendMessageFailure.
	/// </summary>
	public void SendInGameMail (int recipientId, string content)
	{
		_smartFoxManager.SendMessage (1, recipientId, 0, content);
	}

	/// <summary>
	/// Message type 2 carries the gift's reference id. OnDataOperation fires _onSendGift only for
	/// successful SEND_MESSAGE replies whose OpType is "2".
	/// </summary>
	public void SendGift (int recipientId, int referenceId, UnityAction onSuccess)
	{
		if (_onSendGift == null) {
			_onSendGift = new UnityEvent ();
		}
		_onSendGift.RemoveAllListeners ();
		if (onSuccess != null) {
			_onSendGift.AddListener (onSuccess);
		}
		_smartFoxManager.SendMessage (2, recipientId, referenceId);
	}

	/// <summary>
	/// Routes every data reply by its operation code. Success fires the stored callback for that
	/// kind of request; failure mostly goes to a per-kind handler that shows a popup or only logs.
	/// GET_USER_DATA and GET_USER_NOTIFICATIONS failures are silent, and unknown codes are only
	/// logged.
	/// </summary>
	private void OnDataOperation (SmartFoxManager.ServerResponseData serverResponseData)
	{
		SmartFoxManager.DataOperationCodes opCode = serverResponseData.DataOperationCode;
		bool isSuccessful = (serverResponseData.ResultCode == SmartFoxManager.ServerResultCodes.OPERATION_SUCCESS);
		// An empty OpData becomes 0, and any other value must be numeric or Convert.ToInt32 throws
		// before the switch runs. For example, "42" gives 42 and "" gives 0.
		int opData = string.IsNullOrEmpty (serverResponseData.OpData) ? 0 : System.Convert.ToInt32 (serverResponseData.OpData);

		switch (opCode) {
		case SmartFoxManager.DataOperationCodes.GET_USER_DATA:
			if (isSuccessful) {
				_onUserData.Invoke ();
			}
			break;
		case SmartFoxManager.DataOperationCodes.GET_USER_NOTIFICATIONS:
			if (isSuccessful) {
				_onUserNotification.Invoke ();
			}
			break;
		case SmartFoxManager.DataOperationCodes.PROCESS_VOUCHER:
			if (isSuccessful) {
				_onProcessVoucher.Invoke ();
			} else {
				OnProcessVoucherFailure (serverResponseData.ResultCode);
			}
			break;
		case SmartFoxManager.DataOperationCodes.SUBMIT_ORDER:
			if (isSuccessful) {
				_onSubmitOrder.Invoke (opData);
			} else {
				OnProcessOrderFailure (serverResponseData.ResultCode);
			}
			break;
		case SmartFoxManager.DataOperationCodes.PROCESS_ORDER:
			if (isSuccessful) {
				// opData is used as a product id here. For a VIP-on-demand product, the profile's
				// expiry is set from OpValue before the success listener runs, so that listener
				// already sees the new expiry date.
				GameProduct prepaidProduct = _gameDataManager.GameProducts.GetData (opData);
				if (prepaidProduct.IsVipOnDemand ()) {
					_userDataManager.GetUserProfile ().VipExpiryDate = DateTimeUtils.StrToDate (serverResponseData.OpValue);
				}
				_onProcessOrder.Invoke (opData);
			} else {
				// The failure callback runs before the popup, so the caller can reset its own UI
				// while the error is shown.
				_onProcessOrderFailed.Invoke ();
				OnProcessOrderFailure (serverResponseData.ResultCode);
			}
			break;
		case SmartFoxManager.DataOperationCodes.FULFILL_ORDER:
			if (isSuccessful) {
				_onInAppPurchase.Invoke (opData);
			} else {
				OnProcessOrderFailure (serverResponseData.ResultCode);
			}
			break;
		case SmartFoxManager.DataOperationCodes.SEND_MESSAGE:
			if (isSuccessful) {
				// A successful type-1 mail reply falls through with no callback.
				if (serverResponseData.OpType == "2") {
					_onSendGift.Invoke ();
				}
			} else {
				OnSendMessageFailure (serverResponseData.ResultCode);
			}
			break;
		default:
			TraceLog ("Unhandled Data Operation Event: " + opCode.ToString ());
			break;
		}
	}

	/// <summary>
	/// Only these three result codes reach the player as a popup; any other voucher failure is only
	/// logged.
	/// </summary>
	private void OnProcessVoucherFailure (SmartFoxManager.ServerResultCodes errorCode)
	{
		switch (errorCode) {
		case SmartFoxManager.ServerResultCodes.INVALID_VOUCHER_CODE:
		case SmartFoxManager.ServerResultCodes.USER_BARRED:
		case SmartFoxManager.ServerResultCodes.ACCOUNT_RESTRICTED:
			ShowServerError (errorCode, true);
			break;
		default:
			TraceLog ("Process Voucher Failure: " + errorCode.ToString ());
			break;
		}
	}

	/// <summary>
	/// Maps order failures to popups. Codes not listed are only traced, so the player sees nothing.
	/// </summary>
	private void OnProcessOrderFailure (SmartFoxManager.ServerResultCodes errorCode)
	{
		switch (errorCode) {
		case SmartFoxManager.ServerResultCodes.TONG_JAR_LOCKED:
			// Appends the required level of the item with code "tongjar" as details. For example,
			// level 5 ends the popup text with "unlocks at Level: 5", with the number in white.
			string prereq = _gameDataManager.GetItemByCode ("tongjar").RequiredLevel.ToString ();
			ShowServerError (errorCode, true, prereq);
			break;
		case SmartFoxManager.ServerResultCodes.INSUFFICIENT_GOLD_TO_PURCHASE:
		case SmartFoxManager.ServerResultCodes.INSUFFICIENT_CHIPS_TO_PURCHASE:
		case SmartFoxManager.ServerResultCodes.INSUFFICIENT_ITEMS_TO_PURCHASE:
		case SmartFoxManager.ServerResultCodes.ORDER_CREATION_ERROR:
		case SmartFoxManager.ServerResultCodes.ORDER_PROCESSING_ERROR:
		case SmartFoxManager.ServerResultCodes.TONG_JAR_EMPTY:
		case SmartFoxManager.ServerResultCodes.FREESPIN_VIP_ONLY:
		case SmartFoxManager.ServerResultCodes.FREESPIN_NOT_READY:
		case SmartFoxManager.ServerResultCodes.TOURNAMENT_NOT_STARTED:
		case SmartFoxManager.ServerResultCodes.TOURNAMENT_INACTIVE:
		case SmartFoxManager.ServerResultCodes.ACCOUNT_RESTRICTED:
		case SmartFoxManager.ServerResultCodes.ALREADY_VIP_UNLIMITED:
			ShowServerError (errorCode, true);
			break;
		default:
			TraceLog ("Process Order Failure: " + errorCode.ToString ());
			break;
		}
	}

	/// <summary>
	/// Same split as the order handler: listed codes show a popup and all others are only traced.
	/// </summary>
	private void OnSendMessageFailure (SmartFoxManager.ServerResultCodes errorCode)
	{
		switch (errorCode) {
		case SmartFoxManager.ServerResultCodes.INVALID_MAIL:
		case SmartFoxManager.ServerResultCodes.INVALID_GIFT:
		case SmartFoxManager.ServerResultCodes.NOT_FB_LOGGED_IN:
		case SmartFoxManager.ServerResultCodes.GIFT_ALREADY_SENT:
		case SmartFoxManager.ServerResultCodes.GIFT_LIMIT_REACHED:
		case SmartFoxManager.ServerResultCodes.TONG_JAR_EMPTY:
		case SmartFoxManager.ServerResultCodes.ACCOUNT_RESTRICTED:
			ShowServerError (errorCode, true);
			break;
		default:
			TraceLog ("Process Voucher Failure: " + errorCode.ToString ());
			break;
		}
	}

	private void OnPushMessageReceived ()
	{
		_appFramework.ProcessFirebaseActions ();
	}

	/// <summary>
	/// Only the PURCHASE_SUCCESS event code is handled, and inside it IsSuccessful decides the
	/// path. A failure whose status reads "USERCANCELLED" in any letter case is dropped silently.
	/// Any other failure shows the order-processing popup and is traced and web-logged under
	/// IAP_ERROR with the purchaser, product, store and transaction id.
	/// </summary>
	private void OnUnityPurchase (UnityPurchaseManager.ResponseEventData eventData)
	{
		switch (eventData.EventCode) {
		case UnityPurchaseManager.PurchaseEventCodes.PURCHASE_SUCCESS:
			if (eventData.IsSuccessful) {
				FulfillPurchase (eventData.ProductCode, eventData.Store, eventData.TransactionID);
			} else {
				string status = eventData.Status;
				if (status.ToUpper () != "USERCANCELLED") {
					ShowServerError (SmartFoxManager.ServerResultCodes.ORDER_PROCESSING_ERROR, true);
					TraceLog ("Purchase Manager Failed! Reason:" + status);
					_appFramework.WebLog (string.Format ("AcctId={0}, Reason={1}, ProductCode={2}, Store={3}, RefID={4}", eventData.PurchaserId, status, eventData.ProductCode, eventData.Store, eventData.TransactionID), "IAP_ERROR");
				}
			}
			break;
		}
	}

	/// <summary>
	/// Handles only FB_PAYMENT events. The payload is the product id that ProcessPayment passed in.
	/// A success takes the receipt and fulfils with "PaymentId.PurchaseToken" as the transaction
	/// reference. A failure whose raw JSON contains "CANCEL" in any case is dropped silently; any
	/// other failure shows a popup and web-logs with the literal "NULL" as its reference.
	/// </summary>
	private void OnFacebookPurchase (FacebookResponseData responseData)
	{
		if (responseData.EventCode == FacebookEventCodes.FB_PAYMENT) {
			// A payload that is not numeric makes Convert.ToInt32 throw before either branch runs.
			GameProduct gameProduct = _gameDataManager.GameProducts.GetData (System.Convert.ToInt32 (responseData.Payload));
			string acctId 			= _userDataManager.GetUserProfile ().AcctId;
			string refCode			= "NULL";
			string prodCode			= gameProduct.ProdCode;
			string storeName		= "FacebookStore";
			if (responseData.IsSuccessful) {
				FacebookInAppReceipt receipt = _facebookManager.ExtractInAppReceipt (responseData.RawJson);
				FulfillPurchase (gameProduct, storeName, receipt.PaymentId + "." + receipt.PurchaseToken);
			} else {
				string error = responseData.RawJson;
				if (error.ToUpper ().IndexOf ("CANCEL") < 0) {
					ShowServerError (SmartFoxManager.ServerResultCodes.ORDER_PROCESSING_ERROR, true);
					TraceLog ("Facebook Purchase Failed! Reason:" + error);
					_appFramework.WebLog (string.Format ("AcctId={0}, Reason={1}, ProductCode={2}, Store={3}, RefID={4}", acctId, error, prodCode, storeName, refCode), "IAP_ERROR");
				}
			}
		}
	}

	/// <summary>
	/// Passes both callbacks straight to the ads manager's alternative rewarded flow; nothing is
	/// stored here.
	/// </summary>
	public void ShowAlternativeRewardedVideo (UnityAction onComplete, UnityAction onFailure)
	{
		_inGameAdsManager.ShowAlternativeRewardedAds (onComplete, onFailure);
	}

	/// <summary>
	/// Uses the REWARDED_VIDEO ad type; success and failure go straight to the caller.
	/// </summary>
	public void ShowMediatedRewardedVideo (UnityAction onComplete, UnityAction onFailure)
	{
		_inGameAdsManager.ShowRewardedAds (InGameAdsManager.AdTypes.REWARDED_VIDEO, onComplete, onFailure);
	}

	/// <summary>
	/// Has three outcomes. With no free-chips bonus, it shows the "unavailable" error. If the bonus
	/// is not ready, it shows the "wait" error with waitTime appended in white. If it is ready, a
	/// confirm dialog offers the ad; on confirm, onConfirm runs, then the ad plays, and a finished
	/// ad shows the bonus popup while a failed one shows the failure error.
	/// </summary>
	public void ShowFreeChips (UnityAction onConfirm, UnityAction<NotificationUpdateData> onUpdate, string waitTime)
	{
		UserBonus freeChips = _userDataManager.GetUserBonusByType (GameBonus.GameBonusTypes.FREE_CHIPS);
		if (freeChips != null) {
			if (freeChips.IsReady ()) {
				ShowConfirm ("Free Chips Offer", "Do you want to watch a short video to receive " + (freeChips.BonusUnits).ToString ("N0") + " chips for free?", _localizationManager.GetLocalizedString ("BTN_YES"), _localizationManager.GetLocalizedString ("BTN_NO"),
					() =>	{
						// onConfirm is invoked before the ad starts and must not be null on this
						// path.
						onConfirm.Invoke ();
						_inGameAdsManager.ShowRewardedAds (InGameAdsManager.AdTypes.LOBBY_CHIPS, 
							() => {
								// The update listener is replaced only after the ad has finished,
								// so the deltas from collecting go to this caller's onUpdate.
								SetOnNotificationUpdateListener (onUpdate);
								OnFreeChipsSuccess (freeChips);
							},
							OnFreeChipsFailure);
					});
			} else {
				ShowError (ErrorCodes.FREE_CHIPS_WAIT, true, waitTime);
			}
		} else {
			ShowError (ErrorCodes.FREE_CHIPS_UNAVAILABLE, true);
		}
	}

	/// <summary>
	/// If the offer is null or not ready, onComplete runs at once. Otherwise a chow-treat or
	/// double-up popup picks its ad type and popup key. Accepting plays the ad and shows the bonus
	/// popup; declining reports the banner response and completes. In multiplayer a 10-second
	/// countdown runs alongside, and if it expires it acts like a decline and also hides the popup.
	/// </summary>
	public void ShowChipsOffer (UserBonus chipsOffer, UnityAction onComplete, UnityAction<NotificationUpdateData> onUpdate, bool isMultiplayer)
	{
		bool isShown = false;
		if (chipsOffer != null && chipsOffer.IsReady ()) {
			isShown = true;
			GameBonus gameBonus 					= _gameDataManager.GameBonuses.GetData (chipsOffer.BonusId);
			string popupKey 						= string.Empty;
			string description						= string.Empty;
			string callToAction						= string.Empty;
			InGameAdsManager.AdTypes adType 		= InGameAdsManager.AdTypes.CHOWS_TREAT;
			if (chipsOffer.IsChowTreat ()) {
				adType = InGameAdsManager.AdTypes.CHOWS_TREAT;
				popupKey = "CHOW_TREAT";
				description = "Don't give up, you can do it next time, would you like some free chips?";
				callToAction = "Just watch a short video";
			} else if (chipsOffer.IsDoubleUp ()) {
				adType = InGameAdsManager.AdTypes.CHOWS_MAGIC;
				popupKey = "CHOW_MAGIC";
				description = "WOW! Nice win you got there!\nMy tarsier magic can double your winnings!";
				callToAction = "Just watch a short video";
			}
			if (isMultiplayer) {
				_appFramework.ShowCountdownTimer (10, string.Empty, 
					(string transitionKey, string serializedEvent) => {
						_smartFoxManager.BannerResponse ((int)adType, false, true);
						_popupWindowManager.HidePopup (popupKey);
						onComplete.Invoke ();
					});
			}
			// The amount is formatted with "N0" into the localized LBL_CHIPS_VALUE pattern. For
			// example, 2500 units become "2,500" under an English culture, since N0 follows the
			// current culture's separators.
			ShowChipsOffer (popupKey, gameBonus.Name, description, callToAction, string.Format(_localizationManager.GetLocalizedString ("LBL_CHIPS_VALUE"), chipsOffer.BonusUnits.ToString ("N0")), _localizationManager.GetLocalizedString ("BTN_OK"), _localizationManager.GetLocalizedString ("BTN_NO_THANKS"),
				() => {
					if (isMultiplayer) {
						_appFramework.HideCountdownTimer ();
					}
					// An ad failure here calls onComplete directly with no error popup, unlike the
					// lobby free-chips path.
					_inGameAdsManager.ShowRewardedAds (adType, 
						() => {
							SetOnNotificationUpdateListener (onUpdate);
							OnFreeChipsSuccess (chipsOffer, onComplete);
						}, 
						onComplete);
				}, 
				() => {
					if (isMultiplayer) {
						_appFramework.HideCountdownTimer ();
					}
					_smartFoxManager.BannerResponse ((int)adType, false, true);
					onComplete.Invoke ();
				});
		}
		// Guards the direct completion so that onComplete is not also called here when the popup
		// is shown; in that case the popup callbacks complete it.
		if (!isShown) {
			onComplete.Invoke ();
		}
	}

	/// <summary>
	/// Shows the bonus popup as bonus type 1 with multiplier 0, no referral text and no guide. Its
	/// collect and share actions pass onComplete on to OnBonusComplete. A null onComplete there
	/// resumes the bonus queue, while a non-null one hands control back to the caller instead.
	/// </summary>
	private void OnFreeChipsSuccess (UserBonus freeChips, UnityAction onComplete = null)
	{
		GameBonus gameBonus = _gameDataManager.GameBonuses.GetData (freeChips.BonusId);
		ShowBonus (gameBonus, freeChips.Id, freeChips.BonusUnits, 1, 0, _userDataManager.IsUserVIP (), false, false, string.Empty, () => OnBonusComplete (freeChips.Id, onComplete), () => OnBonusShare (freeChips.Id, onComplete));
	}

	/// <summary>
	/// Shown when the free-chips ad cannot be played.
	/// </summary>
	private void OnFreeChipsFailure ()
	{
		ShowError (ErrorCodes.FREE_CHIPS_FAILURE, true);
		TraceLog ("Free Chips Failure!");
	}

	/// <summary>
	/// Checks availability and readiness like ShowFreeChips. A VIP user skips the ad and onConfirm
	/// runs at once. Everyone else gets a confirm dialog whose "up to" figure is ten times
	/// BonusUnits; for example, 5,000 units is shown as 50,000. Confirming plays the chest ad
	/// through the private overload.
	/// </summary>
	public void ShowTreasureChest (UnityAction onConfirm, string waitTime)
	{
		UserBonus treasureChest = _userDataManager.GetUserBonusByType (GameBonus.GameBonusTypes.TREASURE_CHEST);
		if (treasureChest != null) {
			if (treasureChest.IsReady ()) {
				if (_userDataManager.IsUserVIP ()) {
					onConfirm.Invoke ();
				} else {
					ShowConfirm ("Mega Chest Bonus", "Do you want to watch a short video to unlock your chest and have a chance to receive up to " + (treasureChest.BonusUnits * 10).ToString ("N0") + " chips for free?", _localizationManager.GetLocalizedString ("BTN_UNLOCK"), _localizationManager.GetLocalizedString ("BTN_CANCEL"),
						() => ShowTreasureChest (onConfirm));
				}
			} else {
				ShowError (ErrorCodes.TREASURE_CHEST_WAIT, true, waitTime);
			}
		} else {
			ShowError (ErrorCodes.TREASURE_CHEST_UNAVAILABLE, true);
		}
	}

	/// <summary>
	/// Plays the TREASURE_CHEST ad. onComplete runs only after a finished ad; a failed ad shows the
	/// chest failure error and traces it.
	/// </summary>
	private void ShowTreasureChest (UnityAction onComplete)
	{
		_inGameAdsManager.ShowRewardedAds (InGameAdsManager.AdTypes.TREASURE_CHEST,
			onComplete,
			() => {
				ShowError (ErrorCodes.TREASURE_CHEST_FAILURE, true);
				TraceLog ("Treasure Chest Chips Failure!");
			});
	}

	/// <summary>
	/// The noun is plural for any count other than 1: 1 gives "Ticket?", while 0 and 3 give
	/// "Tickets?". Confirming plays the raffle ad.
	/// </summary>
	public void ShowVideoForRaffle (UnityAction onConfirm, int tickets)
	{
		string title = "Get Raffle Ticket";
		string description = "Do you want to watch a short video to get \n" + tickets.ToString ("N0") + " Raffle ";
		ShowConfirm (title, description + (tickets > 1 ? "Tickets?" : "Ticket?"), _localizationManager.GetLocalizedString ("BTN_YES"), _localizationManager.GetLocalizedString ("BTN_NO"),
			() => ShowRaffleTicketVideo (onConfirm));
	}

	/// <summary>
	/// onComplete runs only after a finished ad; a failed ad shows the no-tickets error.
	/// </summary>
	private void ShowRaffleTicketVideo (UnityAction onComplete)
	{
		_inGameAdsManager.ShowRewardedAds (InGameAdsManager.AdTypes.REWARDED_VIDEO,
			onComplete,
			() => {
				ShowError (ErrorCodes.RAFFLE_NO_TICKETS, true);
				TraceLog ("Raffle Ticket Failure!");
			});
	}

	/// <summary>
	/// onComplete is used for both success and failure, so the caller continues whatever the ad
	/// does. The flag chooses between REWARDED_VIDEO and TOURNAMENT_TIP.
	/// </summary>
	public void ShowTournamentSponsorsVideo (bool showRewardedVideo, UnityAction onComplete)
	{
		_inGameAdsManager.ShowRewardedAds (showRewardedVideo ? InGameAdsManager.AdTypes.REWARDED_VIDEO : InGameAdsManager.AdTypes.TOURNAMENT_TIP, onComplete, onComplete);
	}

	/// <summary>
	/// The game request methods reset this to DEFAULT, and OnGameOperation sets it to the code of
	/// every game reply. A value other than DEFAULT therefore means some reply has come in since
	/// the last reset. PLAY_GAME and the battle acknowledge and done requests do not reset it.
	/// </summary>
	public SmartFoxManager.GameOperationCodes LastGameOperation {
		get;
		set;
	}

	/// <summary>
	/// Adds to the shared play-game event without clearing it, so each call adds one more handler;
	/// a null handler is ignored.
	/// </summary>
	public void SetGamePlayListener (UnityAction<PlayGameData> onPlayGame)
	{
		if (onPlayGame != null) {
			_onPlayGame.AddListener (onPlayGame);
		}
	}

	/// <summary>
	/// Every game request below follows the same pattern: reset LastGameOperation, replace the
	/// success listener, then send. OnGameOperation fires that listener on a successful reply of a
	/// listed code.
	/// </summary>
	public void CreateGame (GameSettings gameSettings, bool isMultiplayer, UnityAction onSuccess)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		// Arguments go in the order operation, multiplayer flag, game actions (none here) and
		// settings.
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.CREATE_GAME, isMultiplayer, null, gameSettings);
	}

	/// <summary>
	/// Always sent as single-player, with the given settings.
	/// </summary>
	public void LoadGame (GameSettings gameSettings, UnityAction onSuccess)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.LOAD_GAME, false, null, gameSettings);
	}

	/// <summary>
	/// Sent with no settings or actions. The reply fires the success listener through the shared
	/// game-operation case.
	/// </summary>
	public void LoadVersus (UnityAction onSuccess)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.LOAD_VERSUS, false);
	}

	/// <summary>
	/// Also replaces the failure listener. OnGameOperation invokes it only for the auto-join tokens
	/// or chips errors; every other failure shows a popup alone.
	/// </summary>
	public void JoinVersus (int betRange, int eventId, UnityAction onSuccess, UnityAction onFailure = null)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		_onGameActionFailure.RemoveAllListeners ();
		if (onFailure != null) {
			_onGameActionFailure.AddListener (onFailure);
		}
		// The bet range and event id go in the two trailing integer slots.
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.JOIN_VERSUS, false, null, null, betRange, eventId);
	}

	/// <summary>
	/// The player index goes in the first integer slot. Both the success and failure listeners are
	/// replaced, with null clearing them.
	/// </summary>
	public void MarkNPC (int player, UnityAction onSuccess = null, UnityAction onFailure = null)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		_onGameActionFailure.RemoveAllListeners ();
		if (onFailure != null) {
			_onGameActionFailure.AddListener (onFailure);
		}
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.NPC_MARK, false, null, null, player);
	}

	/// <summary>
	/// The multiplayer flag is passed through. A successful START_GAME reply always goes to the
	/// success listener, never to the play-game event.
	/// </summary>
	public void StartGame (bool isMultiplayer, UnityAction onSuccess)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.START_GAME, isMultiplayer);
	}

	/// <summary>
	/// Sent as single-player. A successful reply fires the success listener.
	/// </summary>
	public void ContinueGame (UnityAction onSuccess)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.CONTINUE_GAME, false);
	}

	/// <summary>
	/// A successful PROCESS_GAME reply goes to the play-game event instead of onSuccess while the
	/// framework reports a multiplayer game, so onSuccess runs only outside multiplayer.
	/// </summary>
	public void ProcessGame (UnityAction onSuccess)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.PROCESS_GAME, false);
	}

	/// <summary>
	/// Wraps the action in a one-element list and sends it as a single-player play request.
	/// </summary>
	public void RelayGameActionsToServer (GameAction gameAction)
	{
		List<GameAction> gameActions = new List<GameAction> ();
		gameActions.Add (gameAction);
		RelayGameActionsToServer (gameActions);
	}

	/// <summary>
	/// No listener is reset. The PLAY_GAME reply is raised on the play-game event whatever its
	/// result code.
	/// </summary>
	public void RelayGameActionsToServer (List<GameAction> gameActions, bool isMultiplayer = false)
	{
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.PLAY_GAME, isMultiplayer, gameActions);
	}

	/// <summary>
	/// Sent as multiplayer with the lockstep tick in the first integer slot.
	/// </summary>
	public void BattleAcknowledge (int lockStepTick)
	{
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.BATTLE_ACK, true, null, null, lockStepTick);
	}

	/// <summary>
	/// Sent as multiplayer with no payload; the reply is raised on the play-game event.
	/// </summary>
	public void BattleDone ()
	{
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.BATTLE_DONE, true);
	}

	/// <summary>
	/// The success listener here is the internal OnReservePrivateGame, not a caller callback, so a
	/// successful reply only updates local invitation state.
	/// </summary>
	public void ReservePrivateGame (int battleId)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		_onGameAction.AddListener (OnReservePrivateGame);
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.RESERVE_PRIVATE, true, null, null, battleId);
	}

	/// <summary>
	/// Marks just the first ACCEPTED invitation in list 1 as RESERVED, because the loop breaks
	/// after one change. With no invitations, or none accepted, nothing changes.
	/// </summary>
	private void OnReservePrivateGame ()
	{
		if (_userDataManager.UserInvitations.Count () > 0) {
			List<UserInvitation> userInvites = _userDataManager.UserInvitations.GetDataList (1);
			foreach (UserInvitation invitation in userInvites) {
				if (invitation.Status == UserInvitation.InvitationState.ACCEPTED) {
					invitation.Status = UserInvitation.InvitationState.RESERVED;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sent as multiplayer with no payload.
	/// </summary>
	public void JoinGame (UnityAction onSuccess)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.JOIN_GAME, true);
	}

	/// <summary>
	/// The failure listener fires only for the auto-join tokens or chips errors, and the popup is
	/// shown either way.
	/// </summary>
	public void AutoJoinGame (int betRange, UnityAction onSuccess, UnityAction onFailure = null)
	{
		LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
		_onGameAction.RemoveAllListeners ();
		if (onSuccess != null) {
			_onGameAction.AddListener (onSuccess);
		}
		_onGameActionFailure.RemoveAllListeners ();
		if (onFailure != null) {
			_onGameActionFailure.AddListener (onFailure);
		}
		_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.AUTO_JOIN, true, null, null, betRange);
	}

	/// <summary>
	/// The listener is set and the request sent only inside the loader transition callback, so the
	/// join starts after the loader is on screen.
	/// </summary>
	public void JoinPrivateGame (int battleId, UnityAction onSuccess)
	{
		_appFramework.ShowLoaderAndMascot (_localizationManager.GetLocalizedString ("TRANSITION_JOIN_BATTLE"), true,
			(string transitionKey, string serializedEvent) => {
				LastGameOperation = SmartFoxManager.GameOperationCodes.DEFAULT;
				_onGameAction.RemoveAllListeners ();
				if (onSuccess != null) {
					_onGameAction.AddListener (onSuccess);
				}
				_smartFoxManager.GameOperation (SmartFoxManager.GameOperationCodes.JOIN_PRIVATE, true, null, null, battleId);
			});
	}

	/// <summary>
	/// Routes every game reply. The setup operations share one branch: success fires the success
	/// listener or, for a multiplayer PROCESS_GAME, the play-game event, and failure goes through
	/// OnGameActionFailure. Play and battle codes are always raised on the play-game event,
	/// whatever the result code, each with its own short op code string.
	/// </summary>
	private void OnGameOperation (SmartFoxManager.ServerResponseData serverResponseData)
	{
		SmartFoxManager.GameOperationCodes opCode = serverResponseData.GameOperationCode;
		bool isSuccessful = (serverResponseData.ResultCode == SmartFoxManager.ServerResultCodes.OPERATION_SUCCESS);
		// Recorded before the switch, so failed and unhandled replies update it too.
		LastGameOperation = serverResponseData.GameOperationCode;

		switch (opCode) 
		{
		case SmartFoxManager.GameOperationCodes.CREATE_GAME:
		case SmartFoxManager.GameOperationCodes.START_GAME:
		case SmartFoxManager.GameOperationCodes.PROCESS_GAME:
		case SmartFoxManager.GameOperationCodes.CONTINUE_GAME:
		case SmartFoxManager.GameOperationCodes.LOAD_GAME:
		case SmartFoxManager.GameOperationCodes.LOAD_VERSUS:
		case SmartFoxManager.GameOperationCodes.JOIN_VERSUS:
		case SmartFoxManager.GameOperationCodes.JOIN_GAME:
        case SmartFoxManager.GameOperationCodes.AUTO_JOIN:
		case SmartFoxManager.GameOperationCodes.JOIN_PRIVATE:
		case SmartFoxManager.GameOperationCodes.RESERVE_PRIVATE:
			if (isSuccessful) {
				bool isMultiplayer = false;
				// Only PROCESS_GAME can take the multiplayer route. For example, a successful
				// PROCESS_GAME during a multiplayer game raises "GEG" with OpValue, while
				// START_GAME always fires the success listener.
				switch (opCode)
				{
				case SmartFoxManager.GameOperationCodes.PROCESS_GAME:
					isMultiplayer = _appFramework.IsMultiplayer;
					break;
				}
				if (isMultiplayer) {
					RaisePlayGameEvent ("GEG", serverResponseData.OpValue);
				} else {
					_onGameAction.Invoke ();
				}
			} else {
				// For these two codes the caller's failure listener runs first, then the error
				// popup from OnGameActionFailure.
				if (serverResponseData.ResultCode == SmartFoxManager.ServerResultCodes.GAME_AUTOJOIN_TOKENS_ERROR || serverResponseData.ResultCode == SmartFoxManager.ServerResultCodes.GAME_AUTOJOIN_CHIPS_ERROR) {
					_onGameActionFailure.Invoke ();
				}
				OnGameActionFailure (opCode, serverResponseData.ResultCode);
			}
			break;
		case SmartFoxManager.GameOperationCodes.PLAY_GAME:
			RaisePlayGameEvent ("GPG");
			break;
		case SmartFoxManager.GameOperationCodes.BATTLE_WAIT:
			RaisePlayGameEvent ("GBW", serverResponseData.OpValue, serverResponseData.OpStatus);
			break;
		case SmartFoxManager.GameOperationCodes.BATTLE_GETSET:
			RaisePlayGameEvent ("GBS", serverResponseData.OpValue);
			break;
		case SmartFoxManager.GameOperationCodes.BATTLE_NEXT:
			RaisePlayGameEvent ("GBN", serverResponseData.OpValue);
			break;
		case SmartFoxManager.GameOperationCodes.BATTLE_ACTION:
			RaisePlayGameEvent ("GBA", serverResponseData.OpValue);
			break;
		case SmartFoxManager.GameOperationCodes.BATTLE_DONE:
			RaisePlayGameEvent ("GBD", serverResponseData.OpValue);
			break;
		case SmartFoxManager.GameOperationCodes.BATTLE_WIFI:
			RaisePlayGameEvent ("GBF", serverResponseData.OpValue);
			break;
		default:
			TraceLog ("Unhandled GameData Operation Event: " + opCode);
			break;
		}
	}

	/// <summary>
	/// Packs the three strings into a new PlayGameData for each event, so listeners never share an
	/// instance.
	/// </summary>
	private void RaisePlayGameEvent (string opCode, string opValue = "", string opStatus = "")
	{
		if (_onPlayGame != null) {
			_onPlayGame.Invoke (new PlayGameData {
				OpCode = opCode,
				OpValue = opValue,
				OpStatus = opStatus
			});
		}
	}

	/// <summary>
	/// Checks the result code first. If the code is not listed, it falls back to the operation:
	/// START_GAME, PLAY_GAME and CONTINUE_GAME show their own failure text, PROCESS_GAME reports an
	/// out-of-sync game, and JOIN_PRIVATE returns to the main screen. For example, START_GAME
	/// failing with an unlisted code shows the game-start failure popup.
	/// </summary>
	private void OnGameActionFailure (SmartFoxManager.GameOperationCodes opCode, SmartFoxManager.ServerResultCodes resultCode)
	{
		TraceLog ("Game Operation Failed: OpCode=" + opCode + " ResultCode=" + resultCode);
		switch (resultCode) {
		case SmartFoxManager.ServerResultCodes.GAME_CREATE_FAILURE:
		case SmartFoxManager.ServerResultCodes.GAME_AUTOJOIN_FAILURE:
		case SmartFoxManager.ServerResultCodes.GAME_AUTOJOIN_CHIPS_ERROR:
		case SmartFoxManager.ServerResultCodes.GAME_AUTOJOIN_TOKENS_ERROR:
		case SmartFoxManager.ServerResultCodes.GAME_CREATE_CHIPS_ERROR:
		case SmartFoxManager.ServerResultCodes.GAME_CREATE_BATTLE_CHIPS_ERROR:
		case SmartFoxManager.ServerResultCodes.GAME_BATTLE_GAME_UNAVAILABLE:
		case SmartFoxManager.ServerResultCodes.ACCOUNT_RESTRICTED:
		case SmartFoxManager.ServerResultCodes.ACCOUNT_RESTRICTED_BET:
			// The loader is hidden before the popup, since these failures come from requests made
			// while it is showing.
			_appFramework.HideLoader (true);
			ShowServerError (resultCode, true);
			break;
		case SmartFoxManager.ServerResultCodes.GAME_START_FAILURE:
		case SmartFoxManager.ServerResultCodes.GAME_CONTINUE_FAILURE:
		case SmartFoxManager.ServerResultCodes.GAME_PLAY_FAILURE:
			ShowServerError (resultCode, true);
			break;
		case SmartFoxManager.ServerResultCodes.GAME_JOIN_FAILURE:
			_appFramework.HideLoader (true);
			// After acknowledging, the player is sent back to the main screen.
			ShowServerError (resultCode, true, string.Empty, () => _appFramework.LoadMainScreen ());
			break;
		default:
			switch (opCode) {
			case SmartFoxManager.GameOperationCodes.START_GAME:
				ShowServerError (SmartFoxManager.ServerResultCodes.GAME_START_FAILURE, true);
				break;
			case SmartFoxManager.GameOperationCodes.PLAY_GAME:
				ShowServerError (SmartFoxManager.ServerResultCodes.GAME_PLAY_FAILURE, true);
				break;
			case SmartFoxManager.GameOperationCodes.PROCESS_GAME:
				ShowError (ErrorCodes.INVALID_GAME_STATE, true);
				break;
			case SmartFoxManager.GameOperationCodes.CONTINUE_GAME:
				ShowServerError (SmartFoxManager.ServerResultCodes.GAME_CONTINUE_FAILURE, true);
				break;
			case SmartFoxManager.GameOperationCodes.JOIN_PRIVATE:
				_appFramework.HideLoader (true);
				ShowServerError (resultCode, true, string.Empty, () => _appFramework.LoadMainScreen ());
				break;
			default:
				TraceLog ("Unhandled Game Operation Failure: OpCode=" + opCode + " ResultCode=" + resultCode);
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Waits, reloads the list, and shows only the first notification. Its collect or share
	/// callback leads to OnNotificationComplete, which removes it and restarts this coroutine, so
	/// the list is re-read on every pass. When the list comes back empty, the completion event
	/// fires. Each case ends with yield break, so one pass never shows two popups.
	/// </summary>
	private IEnumerator CoProcessNotification (float startDelay = 0.2f)
	{
		yield return new WaitForSeconds (startDelay);
		// Re-fetched on every pass, so removals by OnNotificationComplete and any new server
		// notifications are included.
		_userNotifications = _priorityNotificationsOnly ? _userDataManager.GetPriorityUserNotifications () : _userDataManager.GetAllUserNotifications ();
		if (_userNotifications.Count == 0) {
			_onNotificationComplete.Invoke ();
		} else {
			UserNotification notif = _userNotifications [0];
			int notificationId = notif.Id;
			TraceLog ("Notification Id: " + notif.Id + ", Category=" + notif.Category + ", Group=" + notif.GroupId + ", RefId=" + notif.ReferenceId);
			// GroupId is cast to the notification type; any type not listed falls to
			// ShowNewRecord.
			switch ((UserNotification.NotificationTypes)notif.GroupId) {
			case UserNotification.NotificationTypes.LEVEL_UP:
				// Level-up is one of the few types with a share action; sharing posts to the
				// timeline and then completes the notification the same way collecting does.
				ShowLevelUp (notif.ReferenceId, notificationId, () => OnNotificationComplete (notificationId), () => OnNotificationShare (notificationId));
				yield break;
			case UserNotification.NotificationTypes.HITTER_SPIN:
			case UserNotification.NotificationTypes.TONG_JAR:
			case UserNotification.NotificationTypes.BUY_CHIPS:
			case UserNotification.NotificationTypes.BUY_ITEM:
				// For these four types ReferenceId is the product id shown in the order popup.
				ShowOrderComplete (notif.ReferenceId, notificationId, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.FULFILL_ORDER:
				// For FULFILL_ORDER, ReferenceId is a user order id, and the popup shows that
				// order's product.
				UserOrder userOrder = _userDataManager.UserOrders.GetData (notif.ReferenceId);
				ShowOrderComplete (userOrder.ProductId, notificationId, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.VIP_UPGRADE:
				ShowVipUpgrade (notif.ReferenceId, notif.Id, false, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.VOD_UPGRADE:
				// VIP on demand always shows the basic VIP membership, whatever the reference id
				// holds.
				ShowVipUpgrade (_gameDataManager.GetBasicVipId (), notif.Id, true, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.PROMO_CODE:
				ShowVoucherCodeComplete (notif.ReferenceId, notif.Id, true, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.GIFT_VOUCHER:
				ShowVoucherCodeComplete (notif.ReferenceId, notif.Id, false, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.OFFERWALL_CURRENCY:
				ShowGenericBonus ("Free Gold Coins", notif.ReferenceId, notif.Id, false, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.FREE_CHIPS:
				// A non-empty Details string replaces the default title, and the amount is the
				// referenced prize's chip units.
				ShowGenericBonus(string.IsNullOrEmpty(notif.Details) ? "Free Chips" : notif.Details, _gameDataManager.GamePrizes.GetData(notif.ReferenceId).BonusUnits, notif.Id, true, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.FREE_GOLD:
				ShowGenericBonus (string.IsNullOrEmpty (notif.Details) ? "Free Gold Coins" : notif.Details, _gameDataManager.GamePrizes.GetData (notif.ReferenceId).BonusCurrency, notif.Id, false, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.TOPUP_DEAL:
				// Shown only while a top-up deal is pending; the pending flag is cleared first.
				// Otherwise the notification is completed at once without a popup.
				if (_userDataManager.HasPendingTopupDeal ()) {
					_userDataManager.ClearPendingTopupDealId ();
					ShowSpecialPrize (notif.ReferenceId, notif.Id, () => OnNotificationComplete (notificationId));
				} else {
					OnNotificationComplete (notificationId);
				}
				yield break;
			case UserNotification.NotificationTypes.REFUND_ITEM:
				// For refunds and raffles, ReferenceId itself is the amount shown; the bool picks
				// chips or gold wording.
				ShowGenericBonus ("Item Refund", notif.ReferenceId, notif.Id, false, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.DAILY_RAFFLE:
				ShowGenericBonus ("Daily Raffle", notif.ReferenceId, notif.Id, true, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.WEEKLY_RAFFLE:
				ShowGenericBonus ("Weekly Raffle", notif.ReferenceId, notif.Id, false, () => OnNotificationComplete (notificationId));
				yield break;
			case UserNotification.NotificationTypes.MEGA_JACKPOT:
				ShowJackpotWinner (notif.ReferenceId, notif.Id, () => OnNotificationComplete (notificationId), () => OnNotificationShare (notificationId));
				yield break;
			default:
				ShowNewRecord (notif.Id, notif.GroupId, () => OnNotificationComplete (notificationId), () => OnNotificationShare (notificationId));
				yield break;
			}
		}
	}

	/// <summary>
	/// Shows at most one bonus popup per pass. It walks list 1 in order, sends timer updates for
	/// bonuses that need no popup, and stops at the first processable bonus with a positive amount.
	/// That popup's collect or share restarts this coroutine through OnBonusComplete. When the walk
	/// ends without showing a popup, _onBonusComplete fires.
	/// </summary>
	private IEnumerator CoProcessBonus (float startDelay = 0.2f)
	{
		yield return new WaitForSeconds (startDelay);
		List<UserBonus> userBonuses = _userDataManager.UserBonuses.GetDataList (1);
		bool mustProcess = false;
		// One instance is cleared and reused for each bonus, so the same object is passed on every
		// Invoke and a listener that keeps it will see it cleared on the next iteration.
		NotificationUpdateData updateData = new NotificationUpdateData ();
		bool sendNotificationUpdate = false;
		if (userBonuses.Count == 0) {
			_onBonusComplete.Invoke ();
		} else {
			foreach (UserBonus userBonus in userBonuses) {
				// Bonuses without an interval show bonus type 2; timed bonuses switch to 1.
				int intervalUnits = 2;
				int multiplier = 0;
				GameBonus gameBonus = _gameDataManager.GameBonuses.GetData (userBonus.BonusId);
				mustProcess = false;
				sendNotificationUpdate = false;
				updateData.Clear ();
				TraceLog ("Bonus Name=" + gameBonus.Name + " BonusId=" + userBonus.BonusId + " Status=" + userBonus.Status + " Units=" + userBonus.BonusUnits + " WaitTime:" + DateTimeUtils.GetTimeDiff (userBonus.BonusDate, userBonus.ServerDate, DateTimeUtils.TimeIntervals.SECONDS) + "s");
				// Only bonuses with an interval can be timer-driven; a bonus without one is always
				// shown if it has a positive amount.
				if (gameBonus.Interval > 0) {
					intervalUnits = 1;
					// The mega bonus never shows a popup here. With units banked it reports
					// progress 4 and a timer reset; otherwise it reports its wait time.
					if (userBonus.IsMega ()) {
						if (userBonus.BonusUnits > 0) {
							updateData.MegaBonusProgress = 4;
							updateData.ResetMegaBonusTime = true;
						} else {
							updateData.MegaBonusWaitTime = userBonus.GetWaitTimeSeconds ();
						}
						sendNotificationUpdate = true;
					}
					else {
						// Ready bonuses are shown unless they are one of the four types that are
						// offered through ads elsewhere.
						mustProcess = userBonus.IsReady () && 
							!userBonus.IsFreeChips () &&
							!userBonus.IsHitterSpin () && 
							!userBonus.IsChowTreat() &&
							!userBonus.IsDoubleUp();
						// A daily bonus reports its Status as mega progress, alongside the
						// possible popup.
						if (userBonus.IsDaily ()) {
							updateData.MegaBonusProgress = userBonus.Status;
							sendNotificationUpdate = true;
						} else if (userBonus.IsFreeChips ()) {
							updateData.FreeChipsWaitTime = userBonus.GetWaitTimeSeconds ();
							sendNotificationUpdate = true;
						} else if (userBonus.IsTreasureChest ()) {
							// The chest is shown here only when its status has been overridden.
							// The status is then restored and the units multiplied by the local
							// mega multiplier for that status; for example, 1,000 units with
							// multiplier 3 become 3,000. Otherwise it only reports its timer and
							// marks the chest as ready.
							mustProcess = userBonus.IsStatusOverriden ();
							if (mustProcess) {
								userBonus.RestoreStatus ();
								multiplier = _localServer.GetMegaBonusMultiplier (userBonus.Status);
								userBonus.BonusUnits = userBonus.BonusUnits * multiplier;
							} else {
								updateData.ChestBonusWaitTime = userBonus.GetWaitTimeSeconds ();
								updateData.ChestBonusReady = true;
								sendNotificationUpdate = true;
							}
						}
					}
				} else {
					mustProcess = true;
				}
				// A bonus whose chips and currency are both zero is skipped even if processable.
				if (mustProcess && (userBonus.BonusUnits > 0 || userBonus.BonusCurrency > 0)) {
					bool isReferral = userBonus.IsReferral ();
					// Referral chips are units times Status. For example, 500 units with Status 3
					// give 1,500. When Status is 0 the amount is 0, so the popup shows its guide
					// and an "OK" button. For referrals the multiplier slot carries Status;
					// otherwise it carries the chest multiplier, which is 0 for other bonuses.
					int referralUnits = isReferral ? userBonus.BonusUnits * userBonus.Status : userBonus.BonusUnits;
					ShowBonus (gameBonus, userBonus.Id, isReferral ? userBonus.BonusUnits * userBonus.Status : userBonus.BonusUnits, intervalUnits, isReferral ? userBonus.Status : multiplier, _userDataManager.IsUserVIP (), isReferral, isReferral && referralUnits == 0 ? true : false, isReferral ? "Invite Facebook Friends to increase your bonus!" : string.Empty, () => OnBonusComplete (userBonus.Id), () => OnBonusShare (userBonus.Id));
					TraceLog ("Name=" + gameBonus.Name + " BonusId=" + userBonus.BonusId + " processed!");
					// Leaves mustProcess true, so the completion below does not fire while this
					// popup is open.
					break;
				}
				// Cleared so that finishing the loop without a break counts as "nothing shown" for
				// the check after the loop.
				mustProcess = false;
				if (sendNotificationUpdate) {
					_onNotificationUpdate.Invoke (updateData);
				}
			}
			// An empty bonus list already fired the completion above; this covers lists where no
			// bonus needed a popup.
			if (!mustProcess) {
				_onBonusComplete.Invoke ();
			}
		}
	}

	/// <summary>
	/// Builds share text for the notification type, posts it to the timeline prefixed with the
	/// Facebook user's first name, then completes the notification. Sharing therefore also credits
	/// the reward.
	/// </summary>
	private void OnNotificationShare (int notificationId)
	{
		string title = string.Empty;
		string message = string.Empty;
		string details = string.Empty;
		UserStats userStats = _userDataManager.GetUserProfile ().GetUserStats ();
		UserNotification userNotif = _userDataManager.UserNotifications.GetData (notificationId);

		switch ((UserNotification.NotificationTypes)userNotif.GroupId) {
		case UserNotification.NotificationTypes.LEVEL_UP:
			title = "LEVEL UP";
			message = " has just reached Level " + userNotif.ReferenceId + " in Tongits Wars!";
			details = userNotif.ReferenceId.ToString ();
			break;
		case UserNotification.NotificationTypes.BEST_COMBO:
			title = "BEST COMBO";
			message = " has just set a new career record in Tongits Wars! Best Winning Combo: " + userStats.DecodeBestCombo (false);
			break;
		case UserNotification.NotificationTypes.BIGGEST_POT:
			title = "BIGGEST POT";
			message = " has just set a new career record in Tongits Wars! Biggest Pot Won: " + userStats.BiggestPot.ToString("N0") + " chips";
			break;
		case UserNotification.NotificationTypes.LONGEST_HITS:
			title = "LONGEST HITS";
			message = " has just set a new career record in Tongits Wars! Longest Hits: " + userStats.LongestHits.ToString("N0") + " rounds";
			break;
		case UserNotification.NotificationTypes.WIN_STREAK:
			title = "WIN STREAK";
			message = " has just set a new career record in Tongits Wars! Winning Streak: " + userStats.StraightWins.ToString("N0") + " rounds";
			break;
		case UserNotification.NotificationTypes.MEGA_JACKPOT:
			// ReferenceId points to a jackpot winner record, whose JackpotId selects the jackpot
			// for the name and prize in the post.
			GameJackpot gameJackpot = _gameDataManager.GameJackpots.GetData (_gameDataManager.GetJackpotWinnerById (userNotif.ReferenceId).JackpotId);
			title = "MEGA JACKPOT";
			message = " has won the " + gameJackpot.JackpotName + " Mega Jackpot win a total prize of " + gameJackpot.JackpotPrize.ToString ("N0") + " chips!";
			details = gameJackpot.JackpotId.ToString ();
			break;
		}

		_appFramework.PostToTimeline (title, _facebookManager.LoggedInUser.FirstName + message, details);

		TraceLog ("Notification Share Complete - Id: " + notificationId + " Details: " + message);

		OnNotificationComplete (notificationId);
	}

	/// <summary>
	/// Captures the list size before removal, tells the server, works out the balance change for
	/// the notification type, pushes it to the update listener, and removes the notification from
	/// local data. The next pass then starts after 1.5 s when this was the last listed
	/// notification, or 0.5 s otherwise. An id missing from user data skips straight to the
	/// restart.
	/// </summary>
	private void OnNotificationComplete (int notificationId)
	{
		int notifCount = _userNotifications.Count;
		UserNotification userNotif = _userDataManager.UserNotifications.GetData (notificationId);
		if (userNotif != null) {

			UserProfile userProfile 	= _userDataManager.GetUserProfile (); 
			UserStats userStats 		= userProfile.GetUserStats ();
			long userChips 				= userStats.GameUnits;
			long userCoins 				= userStats.GameCurrency;
			int memberskipId 			= userProfile.Membership;
			int notifRefId 				= userNotif.ReferenceId;
			NotificationUpdateData data = new NotificationUpdateData ();
			bool mustNotify = false;

			// Notify SmartFox of the last processed notification Id
			_smartFoxManager.ProcessNotification (notificationId);

			switch ((UserNotification.NotificationTypes)userNotif.GroupId) {
			case UserNotification.NotificationTypes.LEVEL_UP:
				// Credits the level's bonus chips from the level table, keyed by the reference id.
				data.ChipsDelta = _gameDataManager.GameLevels.GetData (notifRefId).BonusUnits;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.FULFILL_ORDER:
				// ReferenceId is an order id here. VIP points are added to the local stats and
				// guest players are prompted to link an account.
				UserOrder userOrder = _userDataManager.UserOrders.GetData (notifRefId);
				GameProduct product = _gameDataManager.GameProducts.GetData (userOrder.ProductId);

				userStats.VipPoints += product.MembershipPoints;
				CheckAccountLinkage ();
				// Credits coins equal to the product's total value for the current membership; the
				// value is cast to int.
				data.CoinsDelta = (int)_gameDataManager.GetProductTotalValue (memberskipId, product); 
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.BUY_CHIPS:
				GameProduct buyChips = _gameDataManager.GameProducts.GetData (notifRefId);
				data.ChipsDelta = (int)_gameDataManager.GetProductTotalValue (memberskipId, buyChips);
				// Shop purchases report the price as a negative coin delta next to what was
				// bought.
				data.CoinsDelta = -(int)buyChips.Price;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.BUY_ITEM:
				GameProduct buyItem = _gameDataManager.GameProducts.GetData (notifRefId);
				// Items report the item id with quantity 1 instead of chips.
				data.CoinsDelta = -(int)buyItem.Price;
				data.ItemId = buyItem.ItemId;
				data.ItemQuantity = 1;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.VIP_UPGRADE:
				GameProduct vipUpgrade = _gameDataManager.GetProductByCode ("vipclub");
				// The "vipclub" price is charged only when the user is not already VIP. Membership
				// becomes the reference id, and the expiry is set to the epoch date.
				if (!_userDataManager.IsUserVIP ()) {
					data.CoinsDelta = -(int)vipUpgrade.Price;
				}
				data.VipClubUpgrade = true;
				mustNotify = true;
				userProfile.Membership = notifRefId;
				userProfile.VipExpiryDate = DateTimeUtils.StrToDate ("1970-01-01 00:00:00");
				break;
			case UserNotification.NotificationTypes.VOD_UPGRADE:
				GameProduct vodUpgrade = _gameDataManager.GameProducts.GetData (notifRefId);
				// Charges the referenced product's price and switches membership to the basic VIP
				// id.
				data.CoinsDelta = -(int)vodUpgrade.Price;
				data.VipClubUpgrade = true;
				mustNotify = true;
				userProfile.Membership = _gameDataManager.GetBasicVipId ();
				break;
			case UserNotification.NotificationTypes.TONG_JAR:
				GameProduct buyTongJar = _gameDataManager.GameProducts.GetData (notifRefId);
				// Credits the whole current jar and sets ClearTongJar so the listener can empty
				// it.
				data.ChipsDelta = userStats.TongJar;
				data.CoinsDelta = -(int)buyTongJar.Price;
				data.ClearTongJar = true;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.HITTER_SPIN:
				GameProduct buySpin = _gameDataManager.GameProducts.GetData (notifRefId);
				UserBonus hitterSpin = _userDataManager.GetUserBonusByType (GameBonus.GameBonusTypes.HITTER_SPIN);
				if (hitterSpin != null) {
					// Credits units times (multiplier − 1). For example, 1,000 units with
					// multiplier 3 credit 2,000 chips. A free spin then reschedules the bonus one
					// interval ahead, and the spin's units and status are reset to 0. Without a
					// hitter-spin bonus, nothing is reported.
					int multiplier = _localServer.GetHitterSpinMultiplier (hitterSpin.Status, buySpin.IsSpecialHitterSpin ());
					data.ChipsDelta = hitterSpin.BonusUnits * (multiplier - 1);
					data.CoinsDelta = -(int)buySpin.Price;
					mustNotify = true;
					GameBonus gameBonus = _gameDataManager.GameBonuses.GetData (hitterSpin.BonusId);
					if (buySpin.IsFreeHitterSpin ()) {
						hitterSpin.Reschedule (gameBonus.GetNextBonusDate (1));
					}
					hitterSpin.BonusUnits = 0;
					hitterSpin.Status = 0;
				}
				break;
			case UserNotification.NotificationTypes.PROMO_CODE:
				// Promo and gift vouchers credit both the chip and coin amounts of the referenced
				// prize.
				GamePrize promoCode = _gameDataManager.GamePrizes.GetData (notifRefId);
				data.ChipsDelta = promoCode.BonusUnits;
				data.CoinsDelta = promoCode.BonusCurrency;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.GIFT_VOUCHER:
				GamePrize giftCode = _gameDataManager.GamePrizes.GetData (notifRefId);
				data.ChipsDelta = giftCode.BonusUnits;
				data.CoinsDelta = giftCode.BonusCurrency;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.OFFERWALL_CURRENCY:
				// For offerwall, refund and raffle notifications, ReferenceId is the amount
				// itself.
				data.CoinsDelta = notifRefId;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.FREE_CHIPS:
				GamePrize freeChips = _gameDataManager.GamePrizes.GetData (notifRefId);
				data.ChipsDelta = freeChips.BonusUnits;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.FREE_GOLD:
				GamePrize freeGold = _gameDataManager.GamePrizes.GetData (notifRefId);
				data.CoinsDelta = freeGold.BonusCurrency;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.TOPUP_DEAL:
				// A top-up deal can credit chips, coins and one item at the same time.
				GamePrize topupDeal = _gameDataManager.GamePrizes.GetData (notifRefId);
				data.ChipsDelta = topupDeal.BonusUnits;
				data.CoinsDelta = topupDeal.BonusCurrency;
				data.ItemId = topupDeal.BonusItemId;
				data.ItemQuantity = 1;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.REFUND_ITEM:
				data.CoinsDelta = notifRefId;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.DAILY_RAFFLE:
				data.ChipsDelta = notifRefId;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.WEEKLY_RAFFLE:
				data.CoinsDelta = notifRefId;
				mustNotify = true;
				break;
			case UserNotification.NotificationTypes.MEGA_JACKPOT:
				// Credits the winner record's prize as chips.
				GameWinner megaJackpot = _gameDataManager.GetJackpotWinnerById (notifRefId);
				data.ChipsDelta = megaJackpot.JackpotPrize;
				mustNotify = true;
				break;
			}
			if (mustNotify) {
				_onNotificationUpdate.Invoke (data);
			}
			_userDataManager.UserNotifications.RemoveData (notificationId);
		}
		// Also runs when the notification was not found, so the chain continues with the next
		// pass.
		StartCoroutine (CoProcessNotification (notifCount == 1 ? 1.5f : 0.5f));
		TraceLog ("Notification Complete - Id: " + notificationId);
	}

	/// <summary>
	/// Referral bonuses open an app invitation instead of posting. Other bonuses post a timeline
	/// message, and for the mega bonus the Status is sent as details. Either way the bonus is then
	/// completed.
	/// </summary>
	private void OnBonusShare (int uniqueBonusId, UnityAction onComplete = null)
	{
		UserBonus userBonus = _userDataManager.UserBonuses.GetData (uniqueBonusId);
		GameBonus gameBonus = _gameDataManager.GameBonuses.GetData (userBonus.BonusId);
		if (userBonus.IsReferral ()) {
			_appFramework.SendAppInvitation (true);
		} else {
			string message = " has just collected a " + gameBonus.Name + " of " + userBonus.BonusUnits.ToString ("N0") + " chips from Tongits Wars!";
			string details = userBonus.IsMega () ? userBonus.Status.ToString () : string.Empty;
			_appFramework.PostToTimeline (gameBonus.Name.ToUpper (), _facebookManager.LoggedInUser.FirstName + message, details);
			TraceLog ("Bonus Share Complete - Id: " + uniqueBonusId + " Details: " + details);
		}

		OnBonusComplete (uniqueBonusId, onComplete);
	}

	/// <summary>
	/// Does nothing for an unknown id. Otherwise it works out the chip and coin delta, tells the
	/// server except for mega and chest bonuses, advances the daily streak, and reschedules or
	/// removes the bonus. It then pushes the update and either resumes the bonus queue or hands
	/// control back to onComplete.
	/// </summary>
	private void OnBonusComplete (int uniqueBonusId, UnityAction onComplete = null)
	{
		UserBonus userBonus = _userDataManager.UserBonuses.GetData (uniqueBonusId);
		if (userBonus != null) {
			GameBonus gameBonus = _gameDataManager.GameBonuses.GetData (userBonus.BonusId);
			NotificationUpdateData data = new NotificationUpdateData ();
			// Mega chips come from the local server calculation; every other bonus uses its stored
			// units.
			data.ChipsDelta = userBonus.IsMega () ? _localServer.GetMegaBonusUnits (userBonus) : userBonus.BonusUnits;
			data.CoinsDelta = userBonus.BonusCurrency;

			if (userBonus.IsReferral ()) {
				// Matches the amount shown in the referral popup: units times Status.
				data.ChipsDelta = userBonus.BonusUnits * userBonus.Status;
			}
			if (!userBonus.IsMega () && !userBonus.IsTreasureChest ()) {
				_smartFoxManager.ProcessBonus (uniqueBonusId);
			}
			if (userBonus.IsDaily ()) {
				// The next streak step is Status + 1. It drops to 0 past 4 or when the bonus is
				// overdue. For example, Status 2 on time gives 3, Status 4 gives 0, and any
				// overdue Status gives 0.
				int status = userBonus.Status + 1 > 4 || userBonus.IsOverdue (gameBonus.Interval, gameBonus.GetIntervalTimeUnits ()) ? 0 : userBonus.Status + 1;
				UserBonus megaBonus = _userDataManager.GetUserBonusByType (GameBonus.GameBonusTypes.MEGA);
				// Mega progress is updated only while the mega bonus holds no units. Reaching step
				// 4 banks the daily units into it, and it is rescheduled 4 − status intervals
				// ahead; for example, step 1 gives 3 intervals and step 4 gives 0.
				if (megaBonus != null && megaBonus.BonusUnits == 0) {
					if (status == 4) {
						megaBonus.BonusUnits = userBonus.BonusUnits;
					}
					megaBonus.Reschedule (gameBonus.GetNextBonusDate (4 - status));
					data.MegaBonusProgress = status;
					data.MegaBonusWaitTime = megaBonus.GetWaitTimeSeconds ();
				}
			}
			// Free chips, chest and mega bonuses stay in user data and are rescheduled, while
			// one-time bonuses are removed. The chest and mega bonuses also reset their units to 0
			// and set a clear flag.
			if (userBonus.IsFreeChips ()) {
				userBonus.Reschedule (gameBonus.GetNextBonusDate (1));
				data.FreeChipsWaitTime = userBonus.GetWaitTimeSeconds ();
			} else if (userBonus.IsTreasureChest ()) {
				userBonus.Reschedule (gameBonus.GetNextBonusDate (1));
				userBonus.BonusUnits = 0;
				data.ChestBonusWaitTime = userBonus.GetWaitTimeSeconds ();
				data.ClearChestBonus = true;
			} else if (userBonus.IsMega ()) {
				userBonus.Reschedule (gameBonus.GetNextBonusDate (4));
				userBonus.BonusUnits = 0;
				data.MegaBonusWaitTime = userBonus.GetWaitTimeSeconds ();
				data.ClearMegaBonus = true;
			} else {
				_userDataManager.UserBonuses.RemoveData (uniqueBonusId);
			}
			_onNotificationUpdate.Invoke (data);
			// Without a callback, the bonus queue resumes after 1.5 s; with one, the ad-offer
			// caller decides what happens next.
			if (onComplete == null) {
				StartCoroutine (CoProcessBonus (1.5f));
			} else {
				onComplete.Invoke ();
			}
			TraceLog ("Bonus Complete - Id: " + uniqueBonusId);
		}
	}

	/// <summary>
	/// Closes the popup under the "PAYOUT" key that ShowPayout opens.
	/// </summary>
	public void HideEndPayout ()
	{
		_popupWindowManager.HidePopup ("PAYOUT");
	}

	/// <summary>
	/// Closes the popup under the "RESULT" key that ShowResult opens.
	/// </summary>
	public void HideEndResult ()
	{
		_popupWindowManager.HidePopup ("RESULT");
	}

	/// <summary>
	/// Client-side error codes for ShowError. Every member has an explicit value, so reordering or
	/// inserting members does not change existing numbers.
	/// </summary>
	public enum ErrorCodes {
		P1_VIEW_UNAVAILABLE			= 100,
		SAPAW_MANDATORY				= 101,
		FIGHT_NOT_ALLOWED			= 102,
		FIGHT_UNAVAILABLE			= 103,
		MUST_DRAW_PHASE				= 104,
		TONGITS_UNAVAILABLE			= 105,
		CHOW_NOT_ALLOWED			= 106,
		DUMP_NOT_ALLOWED			= 107,
		VIEW_DUMP_VIP_ONLY			= 108,

		CONNECTION_LOST				= 1000,
		INVALID_ACTION				= 1100,
		INVALID_GAME_ACTION			= 1101,
		INVALID_GAME_STATE			= 1102,
		INVALID_CARD_STATE			= 1103,
		INVALID_PLAYER_STATE		= 1104,
		INVALID_TONGITS				= 1105,
		UNKNOWN_GAME_ACTION			= 1106,
		FREE_CHIPS_UNAVAILABLE		= 1107,
		FREE_CHIPS_WAIT				= 1108,
		FREE_CHIPS_FAILURE			= 1109,
		SEND_MESSAGE_WAIT			= 1110,
		FREE_GOLD_UNAVAILABLE		= 1111,
		FREE_GOLD_UNAVAILABLE_ANDROID = 1112,
		FREE_GOLD_UNAVAILABLE_IOS	= 1113,
		TREASURE_CHEST_UNAVAILABLE	= 1114,
		TREASURE_CHEST_WAIT			= 1115,
		TREASURE_CHEST_FAILURE		= 1116,
		NO_BATTLE_INVITATIONS		= 1117,
		RAFFLE_NO_TICKETS			= 1118,
		RAFFLE_TICKET_ERROR			= 1119,
		RAFFLE_DAILY_MAX_REACHED	= 1120,
		RAFFLE_TOTAL_MAX_REACHED	= 1121,
		SPIN_WIN_UNAVAILABLE			= 1122,
		SPIN_WIN_MAX_REACHED			= 1123,
		SPIN_WIN_ERROR				= 1124,
		FB_PUBLISH_NOT_GRANTED		= 1200,
		SHOP_NOT_READY				= 1210,
		OFFLINE_LOBBY				= 1211,
		OFFLINE_MODE_ONLY			= 1212,
		AVAILABLE_NEXT_RELEASE		= 1213,
		MOBILE_ONLY					= 1214,
		ALREADY_JOINED_TOURNAMENT	= 1215
	}

	/// <summary>
	/// Several members take implicit values counted from the last explicit one. FIGHT_MODE to
	/// TONG_JAR are 111 to 115, BENEFITS_ADS_DISABLED to BENEFITS_TONG_JAR are 151 to 161, and
	/// FRIENDS_BATTLE_WARN to BATTLE_RULES are 51 to 53. Inserting a member in one of these runs
	/// shifts every later value in that run.
	/// </summary>
	public enum InfoCodes {
		DEBUG_TRACE = 0,
		
		GAME_MECHANICS = 100,
		DECK_TYPE = 110,
		FIGHT_MODE,
		CHALLENGE_MODE,
		BONUS_CARDS,
		SAPAW_MODE,
		TONG_JAR,
		BENEFITS_CHIPS_UNLOCKED = 150,
		BENEFITS_ADS_DISABLED,
		BENEFITS_CUSTOMIZE_SETTINGS,
		BENEFITS_MEGA_JACKPOTS,
		BENEFITS_AUTO_MUCK,
		BENEFITS_DAILY_BONUS,
		BENEFITS_FREE_CHIPS,
		BENEFITS_EXP_BONUS,
		BENEFITS_MAX_REFERRALS,
		BENEFITS_CHIPS_PURCHASE,
		BENEFITS_GOLD_PURCHASE,
		BENEFITS_TONG_JAR,
		SYSTEM_MAINTENANCE_WARN = 50,
		FRIENDS_BATTLE_WARN,
		OFFLINE_GAME,
		BATTLE_RULES
	}

	/// <summary>
	/// The delta handed to update listeners. Zero numbers and false flags mean "no change", because
	/// Clear sets exactly those values. The Serializable attribute lets it go through Unity
	/// serialization.
	/// </summary>
	[System.Serializable]
	public class NotificationUpdateData {
		public int ChipsDelta;
		public int CoinsDelta;
		public int ItemId;
		public int ItemQuantity;
		public int MegaBonusProgress;
		public long MegaBonusWaitTime;
		public long FreeChipsWaitTime;
		public long ChestBonusWaitTime;
		public bool ResetMegaBonusTime;
		public bool ResetFreeChipsTime;
		public bool ResetChestBonusTime;
		public bool ClearMegaBonus;
		public bool ClearChestBonus;
		public bool ClearTongJar;
		public bool ChestBonusReady;
		public bool VipClubUpgrade;

		/// <summary>
		/// Defaults are set through Clear, so a new instance and a cleared one are identical.
		/// </summary>
		public NotificationUpdateData ()
		{
			Clear ();
		}
		/// <summary>
		/// CoProcessBonus calls this to reuse one instance for each bonus.
		/// </summary>
		public void Clear ()
		{
			ChipsDelta = 0;
			CoinsDelta = 0;
			ItemId = 0;
			ItemQuantity = 0;
			MegaBonusProgress = 0;
			MegaBonusWaitTime = 0L;
			FreeChipsWaitTime = 0L;
			ChestBonusWaitTime = 0L;
			ResetMegaBonusTime = false;
			ResetFreeChipsTime = false;
			ResetChestBonusTime = false;
			ClearMegaBonus = false;
			ClearChestBonus = false;
			ClearTongJar = false;
			ChestBonusReady = false;
			VipClubUpgrade = false;
		}
	}

	/// <summary>
	/// The payload of play-game events. The op code strings come from OnGameOperation, and the
	/// value and status come straight from the server reply.
	/// </summary>
	[System.Serializable]
	public class PlayGameData {
		public string OpCode;
		public string OpValue;
		public string OpStatus;

		/// <summary>
		/// Empty strings rather than nulls, so listeners can compare fields without null checks.
		/// </summary>
		public PlayGameData ()
		{
			OpCode = string.Empty;
			OpValue = string.Empty;
			OpStatus = string.Empty;
		}
	}

	/// <summary>
	/// Closed event types for the two payload types, one of which is created in InitSingleton and
	/// the other at field initialization.
	/// </summary>
	private class NotificationUpdateEvent : UnityEvent <NotificationUpdateData> {}
	private class PlayGameEvent : UnityEvent <PlayGameData> {}

	#region Alert Popup Calls
	/// <summary>
	/// Maps a client error code to a fixed title and text, appends details in white, and always
	/// traces the text. A popup appears only when bubbleEvent is true. For example, FREE_CHIPS_WAIT
	/// with "05:00" ends with "Please try again in &lt;color=#FFFFFF&gt;05:00&lt;/color&gt;". A
	/// value outside the enum falls to the unknown-error text with its number.
	/// </summary>
	public void ShowError (ErrorCodes errorCode, bool bubbleEvent = false, string details = "", UnityAction onAcknowledge = null, string buttonCaption = "OK")
	{
		string title = string.Empty;
		string content = string.Empty;

		switch (errorCode) {
		case ErrorCodes.OFFLINE_LOBBY:
			title = "Offline Mode";
			content = "You are currently on <color=#FFFFFF>Offline Mode</color> because the game failed to connect to the server. You can still play the game even without an internet connection, however, the features are very limited.";
			break;
		case ErrorCodes.P1_VIEW_UNAVAILABLE:
			title = "Profile Offline";
			content = "Sorry, your profile is currently unavailable for viewing because you are on <color=#FFFFFF>Offline Mode</color>. Saving of profile statistics is also unavailable while on this mode.";
			break;
		case ErrorCodes.FIGHT_NOT_ALLOWED:
			title = "Invalid Action";
			content = "You can only raise a <color=#FFFFFF>Fight</color> if it is the beginning of your turn, you do not have a <color=#FFFFFF>Sapaw</color> on any of your Dropped Melds, and you have the required number of Dropped Melds to raise a <color=#FFFFFF>Fight</color>";
			break;
		case ErrorCodes.DUMP_NOT_ALLOWED:
			title = "Invalid Action";
			content = "To Dump a card, tap a single or ungrouped card from your hand and then tap the <color=#FFFFFF>Dump Pile</color>";
			break;
		case ErrorCodes.VIEW_DUMP_VIP_ONLY:
			title = "Not Allowed";
			content = "You can only view the <color=#FFFFFF>Dump Pile</color> cards during your turn. Upgrade to VIP Club to view the Dump Pile without limitations.";
			break;
		case ErrorCodes.CHOW_NOT_ALLOWED:
			title = "Invalid Action";
			content = "You need to select a valid card group first before you can Chow:\n\n- Group your cards\n- Tap the card group to select it\n- Tap the <color=#FFFFFF>Chow Card</color> from the <color=#FFFFFF>Dump</color>";
			break;
		case ErrorCodes.FIGHT_UNAVAILABLE:
			title = "Invalid Action";
			content = "You can only raise a <color=#FFFFFF>Fight</color> at the beginning of your turn";
			break;
		case ErrorCodes.TONGITS_UNAVAILABLE:
			title = "Invalid Action";
			content = "You can only raise a <color=#FFFFFF>Tongits</color> during your turn and your <color=#FFFFFF>Hands Value</color> must be zero";
			break;
		case ErrorCodes.MUST_DRAW_PHASE:
			title = "Invalid Action";
			content = "Please <color=#FFFFFF>Pick</color> or <color=#FFFFFF>Chow</color> first before doing other actions";
			break;
		case ErrorCodes.SAPAW_MANDATORY:
			title = "Invalid Action";
			content = "You cannot dump a <color=#FFFFFF>Sapaw</color> card because <color=#FFFFFF>Sapaw Mode</color> is set to <color=#FFFFFF>Mandatory</color> on the game settings. Please Sapaw that card instead.";
			break;
		case ErrorCodes.CONNECTION_LOST:
			title = "Connection Lost";
			content = "You have lost connection with the Game Server. Either you have a problem with your internet connection or you have been idle for a while.";
			break;
		case ErrorCodes.FREE_CHIPS_UNAVAILABLE:
			title = "No Free Chips";
			content = "Sorry, there is no available Free Chips offer at the moment. Please try again later.";
			break;
		case ErrorCodes.FREE_CHIPS_WAIT:
			title = "Free Chips Offer";
			content = "We have more Free Chips offer available soon. Please try again in";
			break;
		case ErrorCodes.FREE_CHIPS_FAILURE:
			title = "Free Chips Failed";
			content = "Sorry, we are unable to load the Free Chips offer. Please try again later.";
			break;
		case ErrorCodes.TREASURE_CHEST_UNAVAILABLE:
			title = "Not Available";
			content = "Sorry, your Mega Chest Bonus is not available at the moment. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case ErrorCodes.TREASURE_CHEST_WAIT:
			title = "Mega Chest Bonus";
			content = "Sorry, the chest is still filling up with chips and is not ready for collection, Please try again in";
			break;
		case ErrorCodes.TREASURE_CHEST_FAILURE:
			title = "Mega Bonus Failed";
			content = "Sorry, we are unable to open your Mega Bonus Chest at the moment. Please try again later.";
			break;
		case ErrorCodes.SPIN_WIN_MAX_REACHED:
			title = "Spin 'n' Win";
			content = "Sorry, you have reached the maximum number of spins for today. Please try again tomorrow.";
			break;
		case ErrorCodes.SPIN_WIN_UNAVAILABLE:
			title = "Spin 'n' Win";
			content = "Sorry, there are no available sponsor videos at the moment. Please try again later.";
			break;
		case ErrorCodes.SPIN_WIN_ERROR:
			title = "Spin 'n' Win";
			content = "Sorry, our system is unavailable to process your spin. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case ErrorCodes.FREE_GOLD_UNAVAILABLE:
		case ErrorCodes.FREE_GOLD_UNAVAILABLE_ANDROID:
			title = "No Free Gold Coins";
			content = "Sorry, there are no available Free Gold offers at the moment. Please try again later.";
			break;
		case ErrorCodes.FREE_GOLD_UNAVAILABLE_IOS:
			title = "No Free Gold Coins";
			content = "Sorry, Free Gold offers are not yet available for iOS devices at the moment.";
			break;
		case ErrorCodes.RAFFLE_NO_TICKETS:
			title = "Ticket Unavailable";
			content = "Sorry, there are no available Raffle Tickets at the moment. Please try again later.";
			break;
		case ErrorCodes.RAFFLE_TICKET_ERROR:
			title = "Raffle Ticket Error";
			content = "Sorry, we are unable to process your Raffle Ticket at the moment. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case ErrorCodes.RAFFLE_DAILY_MAX_REACHED:
			title = "Raffle Ticket Error";
			content = "Sorry, you have reached the Daily Limit for ticket entries on this raffle. You can try again tomorrow or join a different raffle.";
			break;
		case ErrorCodes.RAFFLE_TOTAL_MAX_REACHED:
			title = "Raffle Ticket Error";
			content = "Sorry, you have reached the Maximum Limit for ticket entries on this raffle. You can try again after the raffle draw or join a different raffle.";
			break;
		case ErrorCodes.SEND_MESSAGE_WAIT:
			title = "Warning";
			content = "You are sending messages too soon. Please wait a bit before sending another message to avoid getting banned for message flooding.";
			break;
		case ErrorCodes.OFFLINE_MODE_ONLY:
			title = "Game Unavailable";
			content = "Sorry, this game is only available if you are on <color=#FFFFFF>Offline Mode</color> or no internet connection available.";
			break;
		case ErrorCodes.MOBILE_ONLY:
			// This case alone reads its title and text from localization instead of literals.
			title = _localizationManager.GetLocalizedString ("TITLE_MOBILE_ONLY");
			content = _localizationManager.GetLocalizedString ("ERR_FEATURE_MOBILE_ONLY");
			break;
		case ErrorCodes.FB_PUBLISH_NOT_GRANTED:
			title = "FB Share Failed";
			content = "You have not granted Tongits Wars a permission to post on your Facebook Timeline. Check your Facebook App Settings or re-login the game with Publish permission.";
			break;
		case ErrorCodes.SHOP_NOT_READY:
			title = "Shop Not Ready";
			content = "Sorry, the Shop has failed to initialize. You can try again later but please take note that it won't open if you are logged as Guest or is located in a country that prohibits gambling-simulation games.";
			break;
		case ErrorCodes.INVALID_ACTION:
			title = "INVALID ACTION";
			content = "[INVALID ACTION]";
			break;
		case ErrorCodes.INVALID_GAME_ACTION:
			title = "Invalid Action";
			content = "Sorry, that action is not allowed";
			break;
		case ErrorCodes.INVALID_GAME_STATE:
			title = "Game Not In Sync";
			content = "Your game is not in sync with the server and should be reloaded.";
			break;
		case ErrorCodes.INVALID_CARD_STATE:
			title = "INVALID CARD STATE";
			content = "[INVALID CARD STATE]";
			break;
		case ErrorCodes.INVALID_PLAYER_STATE:
			title = "INVALID PLAYER STATE";
			content = "[INVALID PLAYER STATE]";
			break;
		case ErrorCodes.UNKNOWN_GAME_ACTION:
			title = "UNKNOWN GAME ACTION";
			content = "[UNKNOWN GAME ACTION]";
			break;
		case ErrorCodes.INVALID_TONGITS:
			title = "INVALID TONGITS";
			content = "[INVALID TONGITS]";
			break;
		case ErrorCodes.AVAILABLE_NEXT_RELEASE:
			title = "Available on Next Update";
			content = "We are still polishing the <color=#FFFFFF>Friends Battle</color> for smooth game play. This feature will be available on our next release version <color=#FFFFFF>(v2.100.0)</color>. Please check our Facebook Fan Page for updates.";
			break;
		case ErrorCodes.NO_BATTLE_INVITATIONS:
			title = "No Invitations Found";
			content = "You do not have any private Friends Battle game invitations at the moment. Send an in-game message to your buddies to invite you.";
			break;
		case ErrorCodes.ALREADY_JOINED_TOURNAMENT:
			title = "Unable To Join";
			content = "Sorry, you have already joined another Tournament League. You can only join one league at a time.";
			break;
		default:
			title = "UNKNOWN ERROR";
			content = "[UNKNOWN ERROR CODE] Code:" + errorCode;
			break;
		}

		// Only an exactly empty string skips the suffix; the wait messages above are written to
		// end where the details go.
		if (details != string.Empty) {
			content += " <color=#FFFFFF>" + details + "</color>";
		}

		TraceLog (content);
		
		// Callers that pass bubbleEvent false get only the trace, with no popup and no acknowledge
		// callback.
		if (bubbleEvent) {
			ShowAlert (title, content, buttonCaption, onAcknowledge);
		}
	}

	/// <summary>
	/// Same mapping and bubbling rules as ShowError, for result codes returned by the server. The
	/// text is fixed per code, except for the two account-restriction codes, which read localized
	/// text, and the gift limit, which is built from data.
	/// </summary>
	public void ShowServerError (SmartFoxManager.ServerResultCodes errorCode, bool bubbleEvent = false, string details = "", UnityAction onAcknowledge = null, string buttonCaption = "OK")
	{
		string title = string.Empty;
		string content = string.Empty;

		switch (errorCode) {
		case SmartFoxManager.ServerResultCodes.INVALID_VOUCHER_CODE:
			title = "Invalid Code";
			content = "Sorry, the code that you have entered is either invalid or expired. Entering excessive invalid codes will bar your account from accessing this service.";
			break;
		case SmartFoxManager.ServerResultCodes.USER_BARRED:
			title = "User Barred";
			content = "Sorry, you are currently barred from using this service due to a number of invalid attempts. Please contact our <color=#FFFFFF>Support Team</color> to unbar your account.";
			break;
		case SmartFoxManager.ServerResultCodes.INVALID_MAIL:
			title = "Mail Not Sent";
			content = "Sorry, we are unable to deliver your in-game mail. Either it is empty or the recipient is invalid. Please try again.";
			break;
		case SmartFoxManager.ServerResultCodes.NOT_FB_LOGGED_IN:
			title = "Invitation Failed";
			content = "Sorry, you need to login to Facebook before you can send a TW Buddy invitation. Please try again.";
			break;
		case SmartFoxManager.ServerResultCodes.INVALID_GIFT:
			title = "Gift Not Sent";
			content = "Sorry, the gift item that you are trying to send is currently unavailable. Please try again.";
			break;
		case SmartFoxManager.ServerResultCodes.GIFT_ALREADY_SENT:
			title = "Already Sent";
			content = "Sorry, you have already sent a gift to that TW Buddy today. Please try again tomorrow.";
			break;
		case SmartFoxManager.ServerResultCodes.GIFT_LIMIT_REACHED:
			title = "Gift Limit Reached";
			// Reads the daily gift cap from the player's current membership row; non-VIP players
			// also get a line saying VIP raises the limit.
			content = "Sorry, you have reached your daily limit for sending gifts. You can only send a maximum of " + _gameDataManager.GameMemberships.GetData (_userDataManager.GetUserProfile ().Membership).MaxGifts.ToString () + " gifts per day.";
			if (!_userDataManager.IsUserVIP ()) {
				content += " Joining the <color=#FFFFFF>VIP Club</color> will increase your limit.";
			}
			break;
		case SmartFoxManager.ServerResultCodes.INSUFFICIENT_GOLD_TO_PURCHASE:
			title = "Insufficient Gold";
			content = "Sorry, you do not have enough gold coins to buy this item. Please purchase more gold coins.";
			break;
		case SmartFoxManager.ServerResultCodes.INSUFFICIENT_CHIPS_TO_PURCHASE:
			title = "Insufficient Chips";
			content = "Sorry, you do not have enough chips to buy this item. Please purchase more chips.";
			break;
		case SmartFoxManager.ServerResultCodes.INSUFFICIENT_ITEMS_TO_PURCHASE:
			title = "Item Not Found";
			content = "Sorry, we are unable to process this service because you do not have the required item on your inventory.";
			break;
		case SmartFoxManager.ServerResultCodes.ORDER_CREATION_ERROR:
			title = "Processing Error";
			content = "Sorry, we are unable to process your order. Server might be very busy or experiencing technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case SmartFoxManager.ServerResultCodes.ORDER_PROCESSING_ERROR:
			title = "Purchase Failed";
			content = "Sorry, we are unable to fulfill your order. Server might be very busy or experiencing technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case SmartFoxManager.ServerResultCodes.COMING_SOON_ON_R1:
			title = "Coming Very Soon";
			content = "Oopsie! This will be available only on the mobile version which will be released by the end of December 2015 (earliest)";
			break;
		case SmartFoxManager.ServerResultCodes.COMING_SOON_ON_R2:
			title = "Available Soon";
			content = "This feature will be available on our next release version <color=#FFFFFF>(v2.101.0)</color>. Please check our Facebook Fan Page for updates.";
			break;
		case SmartFoxManager.ServerResultCodes.COMING_SOON_ON_R3:
			title = "Available Soon";
			content = "This will be available on <color=#FFFFFF>Episode III: Rise of Heroes</color>. Please check our Facebook Fan Page for updates.";
			break;
		case SmartFoxManager.ServerResultCodes.INSUFFICIENT_EXP_LEVEL_TO_PLAY:
			title = "Level Up More";
			// This text and the two "unlocks at Level:" texts below expect the level to arrive
			// through details.
			content = "Sorry, you are not qualified to play this type of game yet. Please level up more by playing <color=#FFFFFF>Basic Games</color>. This game will unlock at Level";
			break;
		case SmartFoxManager.ServerResultCodes.TONG_JAR_LOCKED:
			title = "Tong Jar Locked";
			content = "Sorry, you are not ready for this yet. The Tong Jar unlocks at Level:";
			break;
		case SmartFoxManager.ServerResultCodes.TONG_JAR_EMPTY:
			title = "Tong Jar Empty";
			content = "Sorry, your Tong Jar is currently empty. Accumulate chips by playing games with at least a 500-chip Bet Amount.";
			break;
		case SmartFoxManager.ServerResultCodes.CHIP_LOCKED:
			title = "Chip Is Locked";
			content = "Sorry, you are not ready for this yet. This chip unlocks at Level:";
			break;
		case SmartFoxManager.ServerResultCodes.CHIP_MULTI_ONLY:
			title = "Multi-player Only";
			content = "Sorry, this chip can only be used on <color=#FFFFFF>Multi-player</color> games";
			break;
		case SmartFoxManager.ServerResultCodes.CHIP_VIP_ONLY:
			title = "VIP Only";
			content = "Sorry, this chip requires a VIP membership. Please upgrade now to unlock it.";
			break;
		case SmartFoxManager.ServerResultCodes.FREESPIN_VIP_ONLY:
			title = "VIP Only";
			content = "Sorry, the daily <color=#FFFFFF>Free Spin</color> requires a VIP membership. Please upgrade now to unlock it.";
			break;
		case SmartFoxManager.ServerResultCodes.FREESPIN_NOT_READY:
			title = "Free Spin Not Ready";
			content = "Sorry, your daily <color=#FFFFFF>Free Spin</color> is not yet ready. Please try again after ";
			break;
		case SmartFoxManager.ServerResultCodes.SETTINGS_VIP_ONLY:
			title = "VIP Only";
			content = "Game Settings can only be modified by VIP members. Please try the <color=#FFFFFF>Practice Game</color> instead if you want a customized game.";
			break;
		case SmartFoxManager.ServerResultCodes.BATTLE_VIP_ONLY:
			title = "VIP Only";
			content = "Sorry, a customized <color=#FFFFFF>Battle Game</color> can only be created by VIP members. Please select <color=#FFFFFF>Join Battle</color> instead to join a public Battle Game.";
			break;
		case SmartFoxManager.ServerResultCodes.FRIENDS_VIP_ONLY:	
			title = "VIP Only";
			content = "Sorry, a private <color=#FFFFFF>Friends Battle Game</color> can only be created by VIP members. But you can still join a private game if you are invited by your Tongits Buddies.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_CREATE_FAILURE:
			title = "Game Creation Failure";
			content = "Sorry, we are unable to create your game at the moment. Server might be very busy or experiencing technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_JOIN_FAILURE:
			title = "Battle Join Failure";
			content = "Unable to join your previous battle game because it is no longer available. Please try joining or creating a new <color=#FFFFFF>Battle Game</color>.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_AUTOJOIN_FAILURE:
			title = "Battle Join Failure";
			content = "Sorry, we are unable to join you on any Battle Game at the moment. Server might be very busy or experiencing technical difficulties. Please try again or contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_AUTOJOIN_CHIPS_ERROR:
			title = "Battle Join Failure";
			content = "Sorry, we are unable to join you on any Battle Game because you have insufficient chips in your account. You need to have at least 20x the chosen Bet Amount. Please try again with a lower Bet Range.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_AUTOJOIN_TOKENS_ERROR:
			title = "Tournament Join Failure";
			content = "Sorry, you are unable to join a game because you have insufficient <color=#FFFFFF>Tournament Tokens</color> in your account. Please refill by clicking the <color=#FFFFFF>Re-Buy</color> button.";
			break;
		case SmartFoxManager.ServerResultCodes.TOURNAMENT_INACTIVE:
			title = "Tournament Join Failure";
			content = "Sorry, the Tournament League is inactive or has already ended.";
			break;
		case SmartFoxManager.ServerResultCodes.TOURNAMENT_NOT_STARTED:
			title = "Tournament Join Failure";
			content = "Sorry, the Tournament League has not started yet. Please try again on its start time.";
			break;
		case SmartFoxManager.ServerResultCodes.ACCOUNT_RESTRICTED:
			title = "Account Restricted";
			content = _localizationManager.GetLocalizedString ("ACCOUNT_RESTRICTED_CONTENT");
			break;
		case SmartFoxManager.ServerResultCodes.ACCOUNT_RESTRICTED_BET:
			title = "Account Restricted";
			content = _localizationManager.GetLocalizedString ("ACCOUNT_RESTRICTED_BET_CONTENT");
			break;
		case SmartFoxManager.ServerResultCodes.ALREADY_VIP_UNLIMITED:
			title = "VIP Upgrade Failed";
			content = "You are already on a VIP UNLIMITED subscription! If you want to reach the next VIP Tier, you need to accumulate VIP points by purchasing more gold packs from the Shop.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_BATTLE_GAME_UNAVAILABLE:
			title = "Battle Join Failure";
			content = "Sorry, the private Battle Game you are trying to join is no longer available. Please try a different game.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_CREATE_CHIPS_ERROR:
			title = "Game Creation Failure";
			content = "Sorry, we are unable to create your game because you have insufficient chips in your account. You need to have at least 5x the chosen Bet. Please try again with a lower Bet Amount.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_CREATE_BATTLE_CHIPS_ERROR:
			title = "Game Creation Failure";
			content = "Sorry, we are unable to create a Battle Game because you have insufficient chips in your account. You need to have at least 20x the chosen Bet. Please try again with a lower Bet Amount.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_START_FAILURE:
			title = "Game Start Failure";
			content = "Sorry, we are unable to start your game at the moment. Server might be very busy or experiencing technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_CONTINUE_FAILURE:
			title = "Game Continue Failure";
			content = "Sorry, we are unable to continue your game at the moment. Server might be very busy or experiencing technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		case SmartFoxManager.ServerResultCodes.GAME_PLAY_FAILURE:
			title = "Game Play Failure";
			content = "Sorry, we are unable to serve your game at the moment. Server might be very busy or experiencing technical difficulties. Please contact our <color=#FFFFFF>Support Team</color>.";
			break;
		default:
			title = "UNKNOWN ERROR";
			content = "[UNKNOWN ERROR CODE] Code:" + errorCode;
			break;
		}

		if (details != string.Empty) {
			content += " <color=#FFFFFF>" + details + "</color>";
		}

		TraceLog (content);
		
		if (bubbleEvent) {
			ShowAlert (title, content, buttonCaption, onAcknowledge);
		}
	}
	
	/// <summary>
	/// Always opens a popup under the "INFO" key, since there is no bubble flag. Details are
	/// appended after one space with no color tag. DEBUG_TRACE has a title only, so its text is " "
	/// followed by the details.
	/// </summary>
	public void ShowInfo (InfoCodes infoCode, string details = "", UnityAction onAcknowledge = null, string buttonCaption = "OK")
	{
		string title = string.Empty;
		string content = string.Empty;

		switch (infoCode) {
		case InfoCodes.DEBUG_TRACE:
			title = "Debug Trace";
			break;
		case InfoCodes.DECK_TYPE:
			title = "Deck Type";
			content = "<color=#FFFFFF><size=32>\nStandard Deck</size></color> (52-card)\nFor normal games that follows the basic rules of Tongits.\n\n<color=#FFFFFF><size=32>Jokers Deck</size></color> (54-card)\nAdds the two Jokers to the standard deck and enables the <color=#FFFFFF>Zero Count Fight</color> mode and the <color=#FFFFFF>Variable Payout</color>. Check the game rules for more info.";
			break;
		case InfoCodes.FIGHT_MODE:
			title = "Fight Requirement";
			content = "\n\n\n\nThe number of <color=#FFFFFF>Dropped Melds</color> required before a player can raise a <color=#FFFFFF>Fight</color>.";
			break;
		case InfoCodes.CHALLENGE_MODE:
			title = "Challenge Mode";
			content = "<color=#FFFFFF><size=32>Secret Melds Can Challenge</size></color> (Default)\nPlayers without a <color=#FFFFFF>Dropped Meld</color> can still challenge a Fight if they have a <color=#FFFFFF>Secret Meld</color>\n\n<color=#FFFFFF><size=32>No Drop, No Challenge</size></color>\nPlayers must have a <color=#FFFFFF>Dropped Meld</color> before they can challenge a Fight\n\n<color=#FFFFFF><size=32>Anyone Can Challenge</size></color>\nPlayers can challenge a Fight even without a <color=#FFFFFF>Dropped Meld</color>";
			break;
		case InfoCodes.BONUS_CARDS:
			title = "Bonus Cards";
			content = "\n\nThe winner will get extra payout for each Bonus Card in possession. The Bonus Card can be set to Aces, Kings or None.\n\n<color=#FFFFFF><size=32>Include Dropped Melds</size></color>\nBonus cards on the winner's <color=#FFFFFF>Dropped Melds</color> will be also be included in the payout.";
			break;
		case InfoCodes.SAPAW_MODE:
			title = "Sapaw Mode";
			content = "\n\n\n\nBy default, Sapaw is <color=#FFFFFF>Mandatory</color>. If <color=#FFFFFF>Optional</color> is ticked, players can choose to Dump or discard a Sapaw card.";
			break;
		case InfoCodes.GAME_MECHANICS:
			title = "Game Mechanics";
			content = "To win the game, you need to connect your cards and have a <color=#FFFFFF>Hand's Value</color> of zero. This is done by grouping your cards to form <color=#FFFFFF>Melds or Poker Hands</color>. An ungrouped card must be Dumped or discarded to end your turn and decrease your Hand's Value.\n\n<color=#FFFFFF><size=32>Group Cards</size></color>\nTo group cards, drag and drop one or more cards to another card or group in an open space in your hand's area.\n\n<i><color=#FFFFFF>Tip:</color> You can utilize the Sort buttons to group your cards automatically.</i>\n\n<color=#FFFFFF><size=32>Ungroup Cards</size></color>\nTo ungroup cards, just double tap or click the card group twice.\n\n<color=#FFFFFF><size=32>Pick</size></color>\nTo Pick a card, tap the <color=#FFFFFF>Deck Pile</color> at the beginning of your turn.\n\n<color=#FFFFFF><size=32>Dump</size></color>\nTo Dump a card, tap a single or ungrouped card from your hand and then tap the <color=#FFFFFF>Dump Pile</color>.\n\n<color=#FFFFFF><size=32>Chow</size></color>\nTo Chow a card, group your cards first. Tap the card group to select it, then tap the <color=#FFFFFF>Chow Card</color> from the <color=#FFFFFF>Dump Pile</color>. You can only do this at the beginning of your turn.\n\n<color=#FFFFFF><size=32>Drop Meld</size></color>\nTo Drop a meld, tap the target meld or card group then tap your <color=#FFFFFF>Drop Area</color>.\n\n<color=#FFFFFF><size=32>Sapaw</size></color>\nTo Sapaw, tap the card or card group that you want to Sapaw then tap the target <color=#FFFFFF>Dropped Meld</color>.\n\n<color=#FFFFFF><size=32>Fight</size></color>\nTo raise a Fight, tap the <color=#FFFFFF>Fight</color> button. You can only do this at the beginning of your turn and if you are qualified to do so. That is if you don't have a Sapaw on any of your Dropped Melds and you have the required number of Dropped Melds to raise a Fight.\n\n<i><color=#FFFFFF>Tip:</color> Smart Action hinting is activated every time you select a card or card group. It will highlight possible actions for you.</i>";
			break;
		case InfoCodes.SYSTEM_MAINTENANCE_WARN:
			title = "System Maintenance";
			content = "\n\n\n\nThe game server will undergo a scheduled System Maintenance in less than 5 minutes and you will be automatically disconnected from the system.";
			break;
		case InfoCodes.FRIENDS_BATTLE_WARN:
			title = "Free For All";
			content = "Friends Battle game is currently open to all players until further notice. Normally, this can be created by VIP Club members only but non-VIPs can be invited to play.";
			break;
		case InfoCodes.OFFLINE_GAME:
			title = "Offline Game";
			content = "\n\n\nAny chips won or lost on an Offline Game won't be saved on our server or your profile. Offline Game chips are unlimited but will reset if you uninstall the game.";
			break;
		case InfoCodes.BATTLE_RULES:
			title = "Battle Game Rules";
			content = "Things to know before going to battle:\n\n- <color=#FFFFFF>Buyin Chips</color> will be deducted from your account upon joining. It will be used as bet for a minimum of 10 rounds. It is non-refundable.\n\n- You have 30 seconds to finish your turn, otherwise, the server will end it by force (<color=#FFFFFF>AutoPick/AutoDump</color>).\n\n- If you get disconnected while playing, you have 2 minutes to come back and then the game will resume.\n\n- If you <color=#FFFFFF>Quit</color> or don't come back in 2 minutes, the <color=#FFFFFF>Buyin Chips</color> and <color=#FFFFFF>Pot</color> will not be refunded and you will still pay the winner of that round.";
			break;
		case InfoCodes.TONG_JAR:
			title = "Tong Jar";
			content = "\n\nThis jar will unlock at Level 5 or when you upgrade to VIP.\n\nIt will start accumulating Free Chips every time you play a game with a minimum bet of 500 chips. It will accumulate faster if you use a higher bet amount. You can break the jar anytime you want to collect the accumulated Free Chips.";
			break;
		case InfoCodes.BENEFITS_CHIPS_UNLOCKED:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>Chips Level Unlocked</size></color>\n\nWhen you create a new game, the <color=#FFFFFF>Bet Amount</color> is no longer limited to your current chips level.";
			break;
		case InfoCodes.BENEFITS_ADS_DISABLED:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>In-game Ads Removed</size></color>\n\nRemove any in-game video advertisements so that you can concentrate more on playing.";
			break;
		case InfoCodes.BENEFITS_CUSTOMIZE_SETTINGS:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>Customize Game Settings</size></color>\n\nYou will be able to change the rules of the game to your liking. This also allows you to customize a multi-player Battle Game with additional settings.";
			break;
		case InfoCodes.BENEFITS_MEGA_JACKPOTS:
			title = "VIP Benefits";
			content = "\n<color=#FFFFFF><size=32>Mega Jackpot</size></color>\n\nYou will be automatically joined on the Mega Jackpot contest at the start of each game or after the cards are dealt. If you have four Aces, you will win the <color=#FFFFFF>Lucky Aces Jackpot</color>. If you win by <color=#FFFFFF>Tongits</color> upon game start, you will get the <color=#FFFFFF>Grand Tongits Jackpot</color>. ";
			break;
		case InfoCodes.BENEFITS_AUTO_MUCK:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>Auto-Muck Cards On Fight</size></color>\n\nWhen you <color=#FFFFFF>Fight</color> or <color=#FFFFFF>Challenge</color>, the opponent who <color=#FFFFFF>Folded</color> won't be able to see your cards and <color=#FFFFFF>Total Hand's Value</color> on the game results.";
			break;
		case InfoCodes.BENEFITS_DAILY_BONUS:
			title = "VIP Benefits";
			content = "\n<color=#FFFFFF><size=32>Daily Bonus Multiplier</size></color>\n\nYour current chips level will be multiplied to this value to calculate your <color=#FFFFFF>Daily Bonus</color> chips.";
			break;
		case InfoCodes.BENEFITS_FREE_CHIPS:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>Free Chips Offer Multiplier</size></color>\n\nYour current chips level will be multiplied to this value to calculate your <color=#FFFFFF>Free Chips Bonus</color>";
			break;
		case InfoCodes.BENEFITS_EXP_BONUS:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>EXP Multiplier</size></color>\n\nAt the end of each round, your score will be multiplied to this value to get extra points so that you can level up faster.";
			break;
		case InfoCodes.BENEFITS_MAX_REFERRALS:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>Maximum Referrals</size></color>\n\nThe maximum number of Facebook Friends that you can refer to play the game to get your daily <color=#FFFFFF>Referral Bonus</color> chips.";
			break;
		case InfoCodes.BENEFITS_CHIPS_PURCHASE:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>Chips Purchases Bonus</size></color>\n\nEvery time you purchase any <color=#FFFFFF>Chips Package</color> from <color=#FFFFFF>The Shop</color>, you will get an extra bonus in addition to the normal bonus chips.";
			break;
		case InfoCodes.BENEFITS_GOLD_PURCHASE:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>Gold Purchases Bonus</size></color>\n\nEvery time you purchase any <color=#FFFFFF>Gold Coins Package</color> from <color=#FFFFFF>The Shop</color>, you will get an extra bonus in addition to the normal bonus gold coins.";
			break;
		case InfoCodes.BENEFITS_TONG_JAR:
			title = "VIP Benefits";
			content = "\n\n<color=#FFFFFF><size=32>Tong Jar Limit</size></color>\n\nThe maximum amount of accumulated chips that your Tong Jar can hold.";
			break;
		default:
			title = "UNKNOWN INFO";
			content = "[UNKNOWN INFO CODE] Code:" + infoCode;
			break;
		}

		if (details != string.Empty) {
			content += " " + details;
		}

		ShowAlert (title, content, buttonCaption, onAcknowledge, true);
	}

	/// <summary>
	/// The key is "INFO" or "ALERT" depending on showInfo. Any event from the popup counts as
	/// acknowledgement, and the event data is not read.
	/// </summary>
	public void ShowAlert (string title, string content, string acknowledgeButtonLabel = "OK", UnityAction onAcknowledge = null, bool showInfo = false)
	{
		ModalPopup.PopupParams popupParams = new ModalPopup.PopupParams {
			Title = title,
			Content = content,
			ButtonLabel1 = acknowledgeButtonLabel
		};
		
		_popupWindowManager.ShowPopup (showInfo ? "INFO" : "ALERT", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				if (onAcknowledge != null) {
					onAcknowledge.Invoke ();
				}
			});
	}

	/// <summary>
	/// CANCEL runs onCancel; every other action, including unknown ones, runs onAcknowledge.
	/// </summary>
	public void ShowGuide (string title, string content, string iconKey, string acknowledgeButtonLabel, string cancelBtnLabel, UnityAction onAcknowledge = null, UnityAction onCancel = null)
	{
		ModalPopup.PopupParams popupParams = new ModalPopup.PopupParams {
			Title = title,
			Content = content,
			IconKey = iconKey,
			ButtonLabel1 = acknowledgeButtonLabel,
			ButtonLabel2 = cancelBtnLabel
		};

		_popupWindowManager.ShowPopup ("GUIDE", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ModalPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ModalPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case ModalPopup.Actions.CANCEL:
					if (onCancel != null) {
						onCancel.Invoke ();
					}
					break;
				default:
					if (onAcknowledge != null) {
						onAcknowledge.Invoke ();
					}
					break;
				}
		});
	}

	/// <summary>
	/// Only CONFIRM runs onConfirm. Any other action, such as closing the popup, runs onCancel.
	/// </summary>
	public void ShowConfirm (string title, string content, string confirmButtonLabel, string cancelBtnLabel, UnityAction onConfirm = null, UnityAction onCancel = null)
	{
		ModalPopup.PopupParams popupParams = new ModalPopup.PopupParams {
			Title = title,
			Content = content,
			ButtonLabel1 = confirmButtonLabel,
			ButtonLabel2 = cancelBtnLabel
		};
		
		_popupWindowManager.ShowPopup ("CONFIRM", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ModalPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ModalPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case ModalPopup.Actions.CONFIRM:
					if (onConfirm != null) {
						onConfirm.Invoke ();
					}
					break;
				default:
					if (onCancel != null) {
						onCancel.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// Same button handling as ShowConfirm, on the "PUSH_MESSAGE" popup.
	/// </summary>
	public void ShowPush (string title, string content, string confirmButtonLabel, string cancelBtnLabel, UnityAction onConfirm = null, UnityAction onCancel = null)
	{
		ModalPopup.PopupParams popupParams = new ModalPopup.PopupParams {
			Title = title,
			Content = content,
			ButtonLabel1 = confirmButtonLabel,
			ButtonLabel2 = cancelBtnLabel
		};

		_popupWindowManager.ShowPopup ("PUSH_MESSAGE", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ModalPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ModalPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case ModalPopup.Actions.CONFIRM:
					if (onConfirm != null) {
						onConfirm.Invoke ();
					}
					break;
				default:
					if (onCancel != null) {
						onCancel.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// A three-way choice: CONFIRM and CANCEL have their own callbacks, and any other action is
	/// treated as a request for details.
	/// </summary>
	public void ShowConsent (string title, string content, string confirmButtonLabel, string cancelBtnLabel, string detailsBtnLabel, UnityAction onConfirm = null, UnityAction onCancel = null, UnityAction onDetails = null)
	{
		ModalPopup.PopupParams popupParams = new ModalPopup.PopupParams {
			Title = title,
			Content = content,
			ButtonLabel1 = confirmButtonLabel,
			ButtonLabel2 = cancelBtnLabel,
			ButtonLabel3 = detailsBtnLabel
		};

		_popupWindowManager.ShowPopup ("CONSENT_MESSAGE", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ModalPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ModalPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case ModalPopup.Actions.CONFIRM:
					if (onConfirm != null) {
						onConfirm.Invoke ();
					}
					break;
				case ModalPopup.Actions.CANCEL:
					if (onCancel != null) {
						onCancel.Invoke ();
					}
					break;
				default:
					if (onDetails != null) {
						onDetails.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// Sign-up and email sign-in hand the raw serialized event to the caller, which parses the
	/// entered fields itself. The forgot-password and resend-verification actions reach no callback
	/// from here.
	/// </summary>
	public void ShowLogin (UnityAction<string> onSignUp, UnityAction<string> onEmailLogin, UnityAction onFacebookLogin, UnityAction onGoogleLogin, UnityAction onCancel)
	{
		LoginPopup.PopupParams popupParams = new LoginPopup.PopupParams {
			Title = "Sign in",
			Content = "Your account is only used to verify your identity and to secure your in-game Player Profile",
			ButtonLabel1 = "Register",
			ButtonLabel2 = "Sign In"
		};

		_popupWindowManager.ShowPopup ("LOGIN", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				LoginPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<LoginPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case LoginPopup.Actions.SIGNUP:
					if (onSignUp != null) {
						onSignUp.Invoke (serializedEvent);
					}
					break;
				case LoginPopup.Actions.SIGNIN:
					if (onEmailLogin != null) {
						onEmailLogin.Invoke (serializedEvent);
					}
					break;
				case LoginPopup.Actions.SIGNIN_FACEBOOK:
					if (onFacebookLogin != null) {
						onFacebookLogin.Invoke ();
					}
					break;
				case LoginPopup.Actions.SIGNIN_GOOGLE:
					if (onGoogleLogin != null) {
						onGoogleLogin.Invoke ();
					}
					break;
				case LoginPopup.Actions.FORGOT_PASSWORD:
				break;
				case LoginPopup.Actions.RESEND_VERIFICATION:
					break;
				case LoginPopup.Actions.EXIT:
					if (onCancel != null) {
						onCancel.Invoke ();
					}
					break;
				default:
					break;
				}
			});
	}

	/// <summary>
	/// Only UPDATE reports the entered name; dismissing the popup does nothing.
	/// </summary>
	public void ShowDisplayNameUpdate (string autoPopulateName, UnityAction<string> onUpdate)
	{
		DisplayNamePopup.PopupParams popupParams = new DisplayNamePopup.PopupParams {
			Title = "Profile Name",
			Content = "Please enter a unique name for your profile :",
			AutoPopulateName = autoPopulateName,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_UPDATE")
		};

		_popupWindowManager.ShowPopup ("DISPLAY_NAME", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				DisplayNamePopup.PopupEventData popupEvent = SerializedEvent.Deserialize<DisplayNamePopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case DisplayNamePopup.Actions.UPDATE:
					if (onUpdate != null) {
						onUpdate.Invoke (popupEvent.Data);
					}
					break;
				default:
					break;
				}
			});
	}

	/// <summary>
	/// An empty message falls back to the localized default. Confirming clears the forced-offline
	/// flag before onConfirm runs. Cancel goes to OnDefaultPopupAction, which does nothing.
	/// </summary>
	public void ShowPromptToReconnect (string message, UnityAction onConfirm)
	{
		ShowConfirm (
			_localizationManager.GetLocalizedString ("TITLE_ONLINE_MODE_ONLY"),
			message != string.Empty ? message : _localizationManager.GetLocalizedString ("ERR_FEATURE_REQUIRE_ONLINE"),
			_localizationManager.GetLocalizedString ("BTN_CONNECT"),
			_localizationManager.GetLocalizedString ("BTN_CANCEL"),
			() => {
				_appFramework.IsForcedOffline = false;
				if (onConfirm != null) {
					onConfirm.Invoke ();
				}
			},
			OnDefaultPopupAction
		);
	}

	/// <summary>
	/// Shows only localized text; cancel does nothing.
	/// </summary>
	public void ShowPromptToSignIn (UnityAction onConfirm)
	{
		ShowConfirm (
			_localizationManager.GetLocalizedString ("TITLE_NON_GUEST_ONLY"),
			_localizationManager.GetLocalizedString ("ERR_FEATURE_NON_GUEST_ONLY"),
			_localizationManager.GetLocalizedString ("BTN_SIGN_IN"),
			_localizationManager.GetLocalizedString ("BTN_CANCEL"),
			() => {
				if (onConfirm != null) {
					onConfirm.Invoke ();
				}
			},
			OnDefaultPopupAction
		);
	}

	/// <summary>
	/// An empty message falls back to the localized VIP-only text.
	/// </summary>
	public void ShowPromptToUpgrade (string message, UnityAction onConfirm)
	{
		ShowConfirm (
			_localizationManager.GetLocalizedString ("TITLE_VIP_ONLY"),
			message != string.Empty ? message : _localizationManager.GetLocalizedString ("ERR_FEATURE_REQUIRE_VIP"),
			_localizationManager.GetLocalizedString ("BTN_UPGRADE"),
			_localizationManager.GetLocalizedString ("BTN_NO_THANKS"),
			() => {
				if (onConfirm != null) {
					onConfirm.Invoke ();
				}
			},
			OnDefaultPopupAction
		);
	}

	/// <summary>
	/// Both branches call onOk with the popup's data, so the caller gets the settings string
	/// whatever the action.
	/// </summary>
	public void ShowAppSettings (string title, string content, bool grantedGDPR, bool grantedProfile, string confirmButtonLabel, string cancelBtnLabel, UnityAction<string> onOk = null)
	{
		AppSettingsPopup.PopupParams popupParams = new AppSettingsPopup.PopupParams {
			Title = title,
			Content = content,
			GrantedGDPR = grantedGDPR,
			GrantedProfile = grantedProfile,
			ButtonLabel1 = confirmButtonLabel,
			ButtonLabel2 = cancelBtnLabel
		};
		
		_popupWindowManager.ShowPopup ("APP_SETTINGS", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				AppSettingsPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<AppSettingsPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case AppSettingsPopup.Actions.OK:
					if (onOk != null) {
						onOk.Invoke (popupEvent.Data);
					}
					break;
				default:
					if (onOk != null) {
						onOk.Invoke (popupEvent.Data);
					}
					break;
				}
			});
	}

	/// <summary>
	/// Barred users get the barred error instead of the input popup. Only REDEEM passes the entered
	/// code on.
	/// </summary>
	public void ShowVoucherInput (bool isPromo, string autoPopulateCode = "", UnityAction<string> onRedeeem = null)
	{
		if (_userDataManager.GetUserProfile ().IsBarred ()) {
			ShowServerError (SmartFoxManager.ServerResultCodes.USER_BARRED, true);
		} else {
			VoucherInputPopup.PopupParams popupParams = new VoucherInputPopup.PopupParams {
				Title = isPromo ? _localizationManager.GetLocalizedString ("TITLE_PROMO_CODE") : _localizationManager.GetLocalizedString ("TITLE_GIFT_CODE"),
				Content = isPromo ? _localizationManager.GetLocalizedString ("PROMO_CODE_CONTENT") : _localizationManager.GetLocalizedString ("GIFT_CODE_CONTENT"),
				IsPromo = isPromo,
				AutoPopulateCode = autoPopulateCode,
				ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_REDEEM"),
				ButtonLabel2 = _localizationManager.GetLocalizedString ("BTN_CANCEL")
			};
			
			_popupWindowManager.ShowPopup ("VOUCHER_INPUT", JsonUtility.ToJson (popupParams),
				(string popupKey, string serializedEvent) => {
					VoucherInputPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<VoucherInputPopup.PopupEventData> (serializedEvent);
					switch (popupEvent.Action) {
					case VoucherInputPopup.Actions.REDEEM:
						if (onRedeeem != null) {
							onRedeeem.Invoke (popupEvent.Data);
						}
						break;
					default:
						break;
					}
				});
		}
	}

	/// <summary>
	/// Opens if either Unity IAP or Facebook in-app payments is initialized; otherwise it shows the
	/// shop-not-ready error. The category and store id travel as strings, and the free-gold button
	/// is shown only when a callback exists. Unknown actions are treated as product orders.
	/// </summary>
	public void ShowInGameShop (UnityAction<string> onOrderProduct, UnityAction onVipBenefits, UnityAction onFreeGold, int category = (int)GameProduct.Categories.IAP)
	{
		if (_unityPurchaseManager.IsInitialized () || _facebookManager.IsInAppInitialized ()) {
			InAppShopPopup.PopupParams popupParams = new InAppShopPopup.PopupParams {
				Title = "Shop",
				Content = string.Empty,
				Data = category.ToString (),
				Command = _appFramework.GetStoreId ().ToString (),
				ShowFreeGold = onFreeGold != null
			};
			
			_popupWindowManager.ShowPopup ("SHOP", JsonUtility.ToJson (popupParams),
				(string popupKey, string serializedEvent) => {
					InAppShopPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<InAppShopPopup.PopupEventData> (serializedEvent);
					switch (popupEvent.Action) {
					case InAppShopPopup.Actions.ORDER_PRODUCT:
						if (onOrderProduct != null) {
							onOrderProduct.Invoke (popupEvent.Data);
						}
						break;
					case InAppShopPopup.Actions.VIP_BENEFITS:
						if (onVipBenefits != null) {
							onVipBenefits.Invoke ();
						}
						break;
					case InAppShopPopup.Actions.FREE_GOLD:
						if (onFreeGold != null) {
							onFreeGold.Invoke ();
						}
						break;
					default:
						if (onOrderProduct != null) {
							onOrderProduct.Invoke (popupEvent.Data);
						}
						break;
					}
			});
		} else {
			ShowError (ErrorCodes.SHOP_NOT_READY, true);
		}
	}

	/// <summary>
	/// Registers the avatar sprites under P1 to P3 before the popup opens, so its picture keys can
	/// be resolved. HitterPicKey is "P" plus the hitter number; for example, 2 gives "P2", and 0
	/// gives an empty key.
	/// </summary>
	public void ShowLoadSaved (SavedGame savedGame, Image p1AvatarIcon, UnityAction onCreate, UnityAction onContinue)
	{
		GameItem betChips 			= _gameDataManager.GameItems.GetData (savedGame.BetUnitsId);
		_spriteLibrary.SetSprite ("P1", p1AvatarIcon.sprite);
		_spriteLibrary.SetSprite ("P2", _spriteLibrary.GetSpriteByKey (savedGame.P2AcctId));
		_spriteLibrary.SetSprite ("P3", _spriteLibrary.GetSpriteByKey (savedGame.P3AcctId));
		LoadSavedPopup.PopupParams popupParams = new LoadSavedPopup.PopupParams {
			Title = GameSettings.GameModeToString (savedGame.GameMode),
			Content = "Do you want to continue this saved game?\nCreating a new game will overwrite it.",
			P2PicKey = savedGame.P2AcctId,
			P3PicKey = savedGame.P3AcctId,
			HitterPicKey = savedGame.HitterId == 0 ? string.Empty : "P" + savedGame.HitterId,
			P2Name = _gameDataManager.GetOpponentName (2, savedGame.P2AcctId),
			P3Name = _gameDataManager.GetOpponentName (3, savedGame.P3AcctId),
			Summary = savedGame.FormatSummary(),
			BetChipKey = betChips.Thumbnail,
			BetChipValue = betChips.ItemName,
			RoundsPlayed = savedGame.RoundsPlayed.ToString("N0"),
			ButtonLabel1 = "Create",
			ButtonLabel2 = "Continue"
		};
		
		_popupWindowManager.ShowPopup ("LOAD_SAVED", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				LoadSavedPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<LoadSavedPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case LoadSavedPopup.Actions.CREATE:
					if (onCreate != null) {
						onCreate.Invoke ();
					}
					break;
				case LoadSavedPopup.Actions.CONTINUE:
					if (onContinue != null) {
						onContinue.Invoke ();
					}
					break;
				default:
					break;
				}
			});
	}

	/// <summary>
	/// For example, hand value 12 with a challenge allowed and no sidekick reads "Your Hand's Value
	/// is 12,\ndo you want to Challenge?". When no challenge is allowed, the text is replaced and
	/// only an "Ok" button is shown. CONFIRM challenges, SIDEKICK consults, and any other action
	/// folds.
	/// </summary>
	public void ShowEnemyFight (int player, string playerName, int handsValue, bool canChallenge, bool showSidekick, UnityAction onFold = null, UnityAction onChallenge = null, UnityAction onSidekick = null)
	{
		string content = "Your Hand's Value is " + handsValue.ToString();
		if (showSidekick) {
			content = (canChallenge) ? content + ", do you want to Challenge?\nYou can consult a Sidekick if unsure." : "Sorry, you are not qualified to Challenge";
		} else {
			content = (canChallenge) ? content + ",\ndo you want to Challenge?" : "Sorry, you are not qualified to Challenge";
		}
		ModalPopup.PopupParams popupParams = new ModalPopup.PopupParams {
			Title = playerName,
			Content = content,
			IconKey = "P" + player,
			ButtonLabel1 = canChallenge ? "Fold" : "Ok",
			ButtonLabel2 = canChallenge ? "Challenge" : string.Empty,
			ButtonLabel3 = canChallenge && showSidekick ? "Sidekick" : string.Empty
		};
		
		// The sidekick variant is a separate popup key.
		_popupWindowManager.ShowPopup (showSidekick ? "ENEMY_FIGHT_SK" : "ENEMY_FIGHT", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ModalPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ModalPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case ModalPopup.Actions.CONFIRM:
					if (onChallenge != null) {
						onChallenge.Invoke ();
					}
					break;
				case ModalPopup.Actions.SIDEKICK:
					if (onSidekick != null) {
						onSidekick.Invoke ();
					}
					break;
				default:
					if (onFold != null) {
						onFold.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// Only CONFIRM and SIDEKICK reach a callback; dismissing the popup leaves the fight
	/// undeclared.
	/// </summary>
	public void ShowPlayerFight (int handsValue, bool showSidekick, UnityAction onFight = null, UnityAction onSidekick = null)
	{
		string question = "Your Hand's Value is " + handsValue + ",\nare you sure you want to\ndeclare a Fight?";
		if (showSidekick) {
			question += "\n\nYou can consult a Sidekick if unsure.";
		}
		ModalPopup.PopupParams popupParams = new ModalPopup.PopupParams {
			Title = "Fight",
			Content = question,
			ButtonLabel1 = "Fight",
			ButtonLabel2 = showSidekick ? "Sidekick" : string.Empty
		};
		
		_popupWindowManager.ShowPopup ("PLAYER_FIGHT", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ModalPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ModalPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case ModalPopup.Actions.SIDEKICK:
					if (onSidekick != null) {
						onSidekick.Invoke ();
					}
					break;
				case ModalPopup.Actions.CONFIRM:
					if (onFight != null) {
						onFight.Invoke ();
					}
					break;
				default:
					break;
				}
			});
	}

	/// <summary>
	/// QUIT and PAYOUT have their own callbacks; any other action counts as play.
	/// </summary>
	public void ShowResult (string title, string scoreMultiplier, string membershipIconKey, ResultPopup.PlayerResultDetails p1ResultDetails, ResultPopup.PlayerResultDetails p2ResultDetails, ResultPopup.PlayerResultDetails p3ResultDetails, UnityAction onQuit, UnityAction onPayout, UnityAction onPlay)
	{
		ResultPopup.PopupParams popupParams = new ResultPopup.PopupParams {
			Title = title,
			Content = scoreMultiplier,
			IconKey = membershipIconKey,
			IsVIP = _userDataManager.IsUserVIP (),
			P1ResultDetails = p1ResultDetails,
			P2ResultDetails = p2ResultDetails,
			P3ResultDetails = p3ResultDetails,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_QUIT"),
			ButtonLabel2 = _localizationManager.GetLocalizedString ("BTN_PAYOUT"),
			ButtonLabel3 = _localizationManager.GetLocalizedString ("BTN_PLAY")
		};
		
		_popupWindowManager.ShowPopup ("RESULT", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ResultPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ResultPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case ResultPopup.Actions.QUIT:
					if (onQuit != null) {
						onQuit.Invoke ();
					}
					break;
				case ResultPopup.Actions.PAYOUT:
					if (onPayout != null) {
						onPayout.Invoke ();
					}
					break;
				default:
					if (onPlay != null) {
						onPlay.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// QUIT and BACK have their own callbacks; any other action counts as play.
	/// </summary>
	public void ShowPayout (string title, string normalLabel, string tongitsLabel, string bonusLabel, string secretsLabel, string burnedLabel, string fightLabel, string deltaLabel, string hitterPot, string killerPot, PayoutPopup.PlayerPayoutDetails p1PayoutDetails, PayoutPopup.PlayerPayoutDetails p2PayoutDetails, PayoutPopup.PlayerPayoutDetails p3PayoutDetails, UnityAction onQuit, UnityAction onBack, UnityAction onPlay)
	{
		PayoutPopup.PopupParams popupParams = new PayoutPopup.PopupParams {
			Title = title,
			NormalText = normalLabel,
			TongitsText = tongitsLabel,
			BonusText = bonusLabel,
			SecretsText = secretsLabel,
			BurnedText = burnedLabel,
			FightText = fightLabel,
			DeltaText = deltaLabel,
			HitterPot = hitterPot,
			KillerPot = killerPot,
			P1PayoutDetails = p1PayoutDetails,
			P2PayoutDetails = p2PayoutDetails,
			P3PayoutDetails = p3PayoutDetails,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_QUIT"),
			ButtonLabel2 = _localizationManager.GetLocalizedString ("BTN_PLAY")
		};
		
		_popupWindowManager.ShowPopup ("PAYOUT", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				PayoutPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<PayoutPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case PayoutPopup.Actions.QUIT:
					if (onQuit != null) {
						onQuit.Invoke ();
					}
					break;
				case PayoutPopup.Actions.BACK:
					if (onBack != null) {
						onBack.Invoke ();
					}
					break;
				default:
					if (onPlay != null) {
						onPlay.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// In multiplayer a 10-second countdown also calls onOk when it expires, so onOk must not be
	/// null there. Pressing the button hides the countdown first and then calls onOk.
	/// </summary>
	public void ShowGameOver (string content, string p1Name, string p2Name, string p3Name, bool showP1, bool showP2, bool showP3, string refundLabel, string refundValue, bool isMultiplayer, UnityAction onOk)
	{
		GameOverPopup.PopupParams popupParams = new GameOverPopup.PopupParams {
			Title = "Game Over",
			Content = content,
			P1Name = p1Name,
			P2Name = p2Name,
			P3Name = p3Name,
			ShowP1 = showP1,
			ShowP2 = showP2,
			ShowP3 = showP3,
			RefundLabel = refundLabel,
			RefundValue = refundValue,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_OK")
		};
		if (isMultiplayer) {
			_appFramework.ShowCountdownTimer (10, string.Empty,
				(string transitionKey, string serializedEvent) => {
					onOk.Invoke ();
				});
		}
		_popupWindowManager.ShowPopup ("GAME_OVER", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				GameOverPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<GameOverPopup.PopupEventData> (serializedEvent);
				if (isMultiplayer) {
					_appFramework.HideCountdownTimer ();
				}
				if (onOk != null) {
					onOk.Invoke ();
				}
			});
	}

	/// <summary>
	/// The report text becomes "tableId, Round n"; for example, "T1, Round 3". Sending forwards
	/// "[Command], Data" from the popup event to the framework; any other action cancels.
	/// </summary>
	public void ShowSendReport (string acctId, string name, string email, string tableId = "", int roundNumber = 0, bool isGameIssue = false, UnityAction onComplete = null, UnityAction onCancel = null)
	{
		SendReportPopup.PopupParams popupParams = new SendReportPopup.PopupParams {
			Title = isGameIssue ? "Send Report" : "Contact Us",
			AcctId = acctId,
			Content = tableId + ", Round " + roundNumber,
			Command = email,
			Data = name,
			IsGameIssue = isGameIssue,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_CANCEL"),
			ButtonLabel2 = _localizationManager.GetLocalizedString ("BTN_SEND")
		};
		
		_popupWindowManager.ShowPopup ("SEND_REPORT", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				SendReportPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<SendReportPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case SendReportPopup.Actions.SEND:
					_appFramework.SendReport ("[" + popupEvent.Command + "], " + popupEvent.Data);
					if (onComplete != null) {
						onComplete.Invoke ();
					}
					break;
				default:
					if (onCancel != null) {
						onCancel.Invoke ();
					}
					break;
				}
			});
		
	}

	/// <summary>
	/// The P1 sprite is registered before the popup opens so it can show the player's avatar.
	/// </summary>
	public void ShowSelectGame (Image p1AvatarIcon, UnityAction onOffline, UnityAction onCreate, UnityAction onContinue, UnityAction onSaga)
	{
		SelectGamePopup.PopupParams popupParams = new SelectGamePopup.PopupParams {
			Title = "Single-player Games"
		};

		_spriteLibrary.SetSprite ("P1", p1AvatarIcon.sprite);
		
		_popupWindowManager.ShowPopup ("SELECT_GAME", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				SelectGamePopup.PopupEventData popupEvent = SerializedEvent.Deserialize<SelectGamePopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case SelectGamePopup.Actions.OFFLINE:
					if (onOffline != null) {
						onOffline.Invoke ();
					}
					break;
				case SelectGamePopup.Actions.CREATE:
					if (onCreate != null) {
						onCreate.Invoke ();
					}
					break;
				case SelectGamePopup.Actions.CONTINUE:
					if (onContinue != null) {
						onContinue.Invoke ();
					}
					break;
				case SelectGamePopup.Actions.SAGA:
					if (onSaga != null) {
						onSaga.Invoke ();
					}
					break;
				default:
					break;
				}
			});
	}

	/// <summary>
	/// The title switches between tournament and multi-player games. JOIN passes the popup's data
	/// on, and other actions reach no callback.
	/// </summary>
	public void ShowSelectBattle (bool isTournament, UnityAction onCreate, UnityAction onFriends, UnityAction<string> onJoin)
	{
		SelectBattlePopup.PopupParams popupParams = new SelectBattlePopup.PopupParams {
			Title = isTournament ? "Tournament\nGames" : "Multi-player\nGames",
			IsTournament = isTournament
		};
		
		_popupWindowManager.ShowPopup ("SELECT_BATTLE", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				SelectBattlePopup.PopupEventData popupEvent = SerializedEvent.Deserialize<SelectBattlePopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case SelectBattlePopup.Actions.CREATE:
					if (onCreate != null) {
						onCreate.Invoke ();
					}
					break;
				case SelectBattlePopup.Actions.FRIENDS:
					if (onFriends != null) {
						onFriends.Invoke ();
					}
					break;
				case SelectBattlePopup.Actions.JOIN:
					if (onJoin != null) {
						onJoin.Invoke (popupEvent.Data);
					}
					break;
				default:
					break;
				}
			});
	}

	/// <summary>
	/// The "VIP Only" label and icon appear only when the player is neither VIP nor otherwise
	/// allowed. The online buddy count and the invitation count are sent as N0 strings.
	/// </summary>
	public void ShowFriendsBattle (bool isVIP, bool isValid, UnityAction onCreate, UnityAction onViewInvites)
	{
		FriendsBattlePopup.PopupParams popupParams = new FriendsBattlePopup.PopupParams {
			Title = "Friends Battle",
			Content = isVIP || isValid ? string.Empty : "VIP Only",
			IconKey = isVIP || isValid ? string.Empty : "VIP_CLUB",
			Command = _userDataManager.GetTotalOnlineBuddies ().ToString("N0"),
			Data = _userDataManager.UserInvitations.Count ().ToString("N0"),
			ButtonLabel1 = "Create New",
			ButtonLabel2 = "View Invites"
		};
		
		_popupWindowManager.ShowPopup ("FRIENDS_BATTLE", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				FriendsBattlePopup.PopupEventData popupEvent = SerializedEvent.Deserialize<FriendsBattlePopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case FriendsBattlePopup.Actions.CREATE:
					if (onCreate != null) {
						onCreate.Invoke ();
					}
					break;
				case FriendsBattlePopup.Actions.VIEW:
					if (onViewInvites != null) {
						onViewInvites.Invoke ();
					}
					break;
				default:
					break;
				}
			});
	}

	/// <summary>
	/// RESERVE and JOIN have their own callbacks; any other action, such as closing the popup,
	/// denies the invitation.
	/// </summary>
	public void ShowBattleInvitation (string acctId, string playerName, string playerAvatar, string betChipKey, string betChipValue, bool playSound, UnityAction onAccept, UnityAction onDeny, UnityAction onReserve)
	{
		BattleInvitationPopup.PopupParams popupParams = new BattleInvitationPopup.PopupParams {
			Title = "Invitation",
			Content = "has invited you to play on a private Battle Game",
			IconKey = betChipKey,
			PlayerName = playerName,
			BetChipValue = betChipValue,
			PlaySound = playSound,
			Data = playerAvatar,
			Command = acctId,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_RESERVE"),
			ButtonLabel2 = _localizationManager.GetLocalizedString ("BTN_JOIN_NOW")
		};
		
		_popupWindowManager.ShowPopup ("BATTLE_INVITATION", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				BattleInvitationPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<BattleInvitationPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case BattleInvitationPopup.Actions.RESERVE:
					if (onReserve != null) {
						onReserve.Invoke ();
					}
					break;
				case BattleInvitationPopup.Actions.JOIN:
					if (onAccept != null) {
						onAccept.Invoke ();
					}
					break;
				default:
					if (onDeny != null) {
						onDeny.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// Lists the thumbnails of the items unlocked at this level. The chips bonus is read from the
	/// level table. SHARE shares, and any other action collects.
	/// </summary>
	private void ShowLevelUp (int levelId, int notificationId, UnityAction onCollect, UnityAction onShare)
	{
		List<string> unlockItems = new List<string>();
		foreach (GameItem gameItem in _gameDataManager.GetUnlockedItemsForLevel (levelId)) {
			unlockItems.Add(gameItem.Thumbnail);
		}
		LevelUpPopup.PopupParams popupParams = new LevelUpPopup.PopupParams {
			Title = "Level Up",
			Content = "Chips Blast",
			LevelId = levelId.ToString (),
			Bonus = _gameDataManager.GameLevels.GetData(levelId).BonusUnits.ToString("N0"),
			Data = notificationId.ToString (),
			UnlockItemIconKeys = unlockItems,
			ButtonLabel1 = "Collect",
			ButtonLabel2 = "Share"
		};
		
		_popupWindowManager.ShowPopup ("LEVEL_UP", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				LevelUpPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<LevelUpPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case LevelUpPopup.Actions.SHARE:
					if (onShare != null) {
						onShare.Invoke ();
					}
					break;
				default:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// A referral bonus of 0 shows "OK" instead of "Collect", and referral bonuses show "Invite"
	/// instead of "Share". SHARE runs onShare; any other action collects.
	/// </summary>
	private void ShowBonus (GameBonus gameBonus, int uniqueBonusId, int bonusAmount, int bonusType, int bonusMultiplier, bool isVIP, bool isReferral, bool showGuide, string extraText, UnityAction onCollect, UnityAction onShare)
	{
		BonusPopup.PopupParams popupParams = new BonusPopup.PopupParams {
			Title = gameBonus.Name,
			Content = bonusAmount.ToString ("N0"),
			Extra = extraText,
			BonusType = bonusType,
			BonusMultiplier = bonusMultiplier,
			IsVIP = isVIP,
			ShowGuide = showGuide,
			Data = uniqueBonusId.ToString (),
			ButtonLabel1 = isReferral && bonusAmount == 0 ? "OK" : "Collect",
			ButtonLabel2 = isReferral ? "Invite" : "Share"
		};
		
		_popupWindowManager.ShowPopup ("BONUS", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				BonusPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<BonusPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case BonusPopup.Actions.SHARE:
					if (onShare != null) {
						onShare.Invoke ();
					}
					break;
				default:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// Button 1 is the cancel label and button 2 is the confirm label. Only YES confirms, and every
	/// other action cancels.
	/// </summary>
	private void ShowChipsOffer (string chipsPopupKey, string title, string content, string callToAction, string offerChips, string confirmButtonLabel, string cancelBtnLabel, UnityAction onConfirm, UnityAction onCancel)
	{
		ChipsOfferPopup.PopupParams popupParams = new ChipsOfferPopup.PopupParams {
			Title = title,
			Content = content,
			Command = callToAction,
			Data = offerChips,
			ButtonLabel1 = cancelBtnLabel,
			ButtonLabel2 = confirmButtonLabel
		};
		
		_popupWindowManager.ShowPopup (chipsPopupKey, JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ChipsOfferPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ChipsOfferPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case ChipsOfferPopup.Actions.YES:
					if (onConfirm != null) {
						onConfirm.Invoke ();
					}
					break;
				default:
					if (onCancel != null) {
						onCancel.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// The value shown defaults to the product's total value for the membership. Items show "x "
	/// plus the quantity with their thumbnail. The tong jar shows the current jar amount. A hitter
	/// spin shows units times the multiplier; for example, 1,000 units with multiplier 3 read
	/// "3,000 chips". Any popup action collects.
	/// </summary>
	private void ShowOrderComplete (int productId, int notificationId, UnityAction onCollect)
	{
		GameProduct gameProduct = _gameDataManager.GameProducts.GetData (productId);
		UserProfile userProfile = _userDataManager.GetUserProfile ();
		int membershipId = userProfile.Membership;
		int multiplier = 0;
		bool isVIP = _userDataManager.IsUserVIP ();
		string prodTitle = "Order Complete";
		string prodName = gameProduct.ProdName;
		string productValue = _gameDataManager.GetProductTotalValue (membershipId, gameProduct).ToString ("N0");
		string iconKey = string.Empty;
		if (gameProduct.IsItem ()) {
			prodTitle = "New Item!";
			productValue = "x " + gameProduct.Value;
			iconKey = gameProduct.Thumbnail;
		} else if (gameProduct.IsTongJar ()) {
			prodTitle = gameProduct.ProdName;
			prodName = gameProduct.Description;
			productValue = userProfile.GetUserStats ().TongJar.ToString ("N0") + " chips";
		} else if (gameProduct.IsHitterSpin ()) {
			UserBonus hitterSpin = _userDataManager.GetUserBonusByType (GameBonus.GameBonusTypes.HITTER_SPIN);
			if (hitterSpin != null) {
				prodTitle = gameProduct.ProdName;
				prodName = gameProduct.Description;
				multiplier = _localServer.GetHitterSpinMultiplier (hitterSpin.Status, gameProduct.IsSpecialHitterSpin ());
				productValue = (hitterSpin.BonusUnits * multiplier).ToString ("N0") + " chips";
			}
		}
		OrderPopup.PopupParams popupParams = new OrderPopup.PopupParams {
			Title = prodTitle,
			Content = prodName,
			ProductValue = productValue,
			Category = gameProduct.Category,
			Multiplier = multiplier,
			IsVIP = isVIP,
			Data = notificationId.ToString (),
			IconKey = iconKey,
			ButtonLabel1 = "Collect"
		};
		
		_popupWindowManager.ShowPopup ("ORDER", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				OrderPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<OrderPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case OrderPopup.Actions.COLLECT:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				default:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// VIP on demand shows the profile's expiry date with a "(UTC)" suffix, and other upgrades show
	/// "UNLIMITED". The icon key is the membership thumbnail plus "_BIG". Any action runs onOk.
	/// </summary>
	private void ShowVipUpgrade (int membershipId, int notificationId, bool isVipOnDemand, UnityAction onOk)
	{
		UserProfile userProfile = _userDataManager.GetUserProfile ();
		UserStats userStats = userProfile.GetUserStats ();
		GameMembership gameMembership = _gameDataManager.GameMemberships.GetData (membershipId);
		long userCoins = userStats.GameCurrency;

		ModalPopup.PopupParams popupParams = new ModalPopup.PopupParams {
			Title = gameMembership.Name,
			Content = isVipOnDemand ? DateTimeUtils.DateToStr (userProfile.VipExpiryDate, "ddd, dd MMM yyyy h:mm:ss tt") + " (UTC)" : "UNLIMITED",
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_OK"),
			IconKey = gameMembership.Thumbnail + "_BIG",
			Data = notificationId.ToString ()
		};
		
		_popupWindowManager.ShowPopup ("VIP_UPGRADE", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ModalPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ModalPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				default:
					if (onOk != null) {
						onOk.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// The title and amount depend on which currency the prize holds. A promo shows gold when it
	/// has coins, otherwise chips. A gift shows chips when it has chips, otherwise gold. For
	/// example, a promo with 0 coins and 5,000 chips shows "Promo Code Chips" and "5,000 chips".
	/// Any action collects.
	/// </summary>
	private void ShowVoucherCodeComplete (int prizeId, int notificationId, bool isPromo, UnityAction onCollect)
	{
		GamePrize gamePrize = _gameDataManager.GamePrizes.GetData (prizeId);
		long voucherChips = gamePrize.BonusUnits;
		long voucherCoins = gamePrize.BonusCurrency;
		bool hasChips = voucherChips > 0;
		bool hasCoins = voucherCoins > 0;
		string voucherTitle = string.Empty;
		if (isPromo) {
			if (hasCoins) {
				voucherTitle = "Promo Code Gold";
			} else {
				voucherTitle = "Promo Code Chips";
			}
		} else {
			if (hasChips) {
				voucherTitle = "Gift Card Chips";
			} else {
				voucherTitle = "E-PIN Gold Coins";
			}
		}
		VoucherRedeemPopup.PopupParams popupParams = new VoucherRedeemPopup.PopupParams {
			Title = voucherTitle,
			Content = (isPromo ? hasCoins : !hasChips) ? voucherCoins.ToString ("N0") + " gold" : voucherChips.ToString ("N0") + " chips",
			IsPromo = isPromo || hasChips,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_COLLECT"),
			Data = notificationId.ToString ()
		};
		
		_popupWindowManager.ShowPopup ("VOUCHER_REDEEM", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				VoucherRedeemPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<VoucherRedeemPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case VoucherRedeemPopup.Actions.COLLECT:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				default:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				}
			});
	}

	private void ShowSpecialPrize (int prizeId, int notificationId, UnityAction onCollect)
	{
		GamePrize gamePrize = _gameDataManager.GamePrizes.GetData (prizeId);
		long voucherChips 	= gamePrize.BonusUnits;
		long voucherCoins 	= gamePrize.BonusCurrency;
		int itemId 			= gamePrize.BonusItemId;
		// Category 3 when the prize has an item, 2 when it has coins but no item, otherwise 1.
		int category 		= itemId > 0 ? 3 : voucherCoins > 0 ? 2 : 1;
		string voucherContent = voucherChips.ToString ("N0") + " chips";
		// Lines are added on top of the chips line, so category 3 reads item, then gold, then
		// chips. The chips line is always present, even at 0. An item id missing from the
		// catalogue only drops its line.
		if (category > 1) {
			voucherContent = voucherCoins.ToString ("N0") + " gold coins\n" + voucherContent;
		}
		if (category > 2) {
			GameItem gameItem = _gameDataManager.GameItems.GetData (itemId);
			if (gameItem != null) {
				voucherContent = "1 " + gameItem.ItemName + "\n" + voucherContent;
			}
		}

		SpecialPrizePopup.PopupParams popupParams = new SpecialPrizePopup.PopupParams {
			Title = gamePrize.Name,
			Content = voucherContent,
			Category = category,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_COLLECT"),
			Data = notificationId.ToString ()
		};
		
		_popupWindowManager.ShowPopup ("SPECIAL_PRIZE", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				SpecialPrizePopup.PopupEventData popupEvent = SerializedEvent.Deserialize<SpecialPrizePopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case SpecialPrizePopup.Actions.COLLECT:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				default:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// Reuses the voucher redeem popup with a plain amount and "chips" or "gold" wording chosen by
	/// isChips. Any action collects.
	/// </summary>
	private void ShowGenericBonus (string title, int bonusAmount, int notificationId, bool isChips, UnityAction onCollect)
	{
		VoucherRedeemPopup.PopupParams popupParams = new VoucherRedeemPopup.PopupParams {
			Title = title,
			Content = bonusAmount.ToString ("N0") + (isChips ? " chips" : " gold"),
			IsPromo = isChips,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_COLLECT"),
			Data = notificationId.ToString ()
		};
		
		_popupWindowManager.ShowPopup ("VOUCHER_REDEEM", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				VoucherRedeemPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<VoucherRedeemPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case VoucherRedeemPopup.Actions.COLLECT:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				default:
					if (onCollect != null) {
						onCollect.Invoke ();
					}
					break;
				}
			});
	}

	/// <summary>
	/// The jackpot type is 1 for the "luckyaces" jackpot code and 2 for any other. If the winner
	/// record is missing, the event is traced and onCollect runs at once so the notification chain
	/// still completes.
	/// </summary>
	private void ShowJackpotWinner (int jackpotId, int notificationId, UnityAction onCollect, UnityAction onShare)
	{
		GameWinner gameWinner = _gameDataManager.GetJackpotWinnerById (jackpotId);

		if (gameWinner != null) {
			GameJackpot gameJackpot = _gameDataManager.GameJackpots.GetData (gameWinner.JackpotId);
			JackpotWinnerPopup.PopupParams popupParams = new JackpotWinnerPopup.PopupParams {
				Title = "Mega Jackpot",
				Content = gameJackpot.JackpotName,
				JackpotPrize = gameWinner.JackpotPrize,
				JackpotType = gameJackpot.JackpotCode == "luckyaces" ? 1 : 2,
				ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_COLLECT"),
				ButtonLabel2 = _localizationManager.GetLocalizedString ("BTN_SHARE"),
				Data = notificationId.ToString()
			};
			
			_popupWindowManager.ShowPopup ("JACKPOT_WINNER", JsonUtility.ToJson (popupParams),
				(string popupKey, string serializedEvent) => {
					JackpotWinnerPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<JackpotWinnerPopup.PopupEventData> (serializedEvent);
					switch (popupEvent.Action) {
					case JackpotWinnerPopup.Actions.SHARE:
						if (onShare != null) {
							onShare.Invoke ();
						}
						break;
					default:
						if (onCollect != null) {
							onCollect.Invoke ();
						}
						break;
					}
				});
		} else {
			TraceLog ("MegaJackpot not found! ID=" + jackpotId);
			if (onCollect != null) {
				onCollect.Invoke ();
			}
		}
	}

	/// <summary>
	/// Only the four record types produce a title. Any other type leaves the title empty and no
	/// popup opens. SHARE shares, and any other action runs onOk.
	/// </summary>
	private void ShowNewRecord (int notificationId, int notificationType, UnityAction onOk, UnityAction onShare)
	{
		string title = string.Empty;
		string content = string.Empty;
		UserStats userStats = _userDataManager.GetUserProfile ().GetUserStats ();
		switch ((UserNotification.NotificationTypes)notificationType) {
		case UserNotification.NotificationTypes.BEST_COMBO:
			title = "Best Winning Combo";
			content = userStats.DecodeBestCombo (true);
			break;
		case UserNotification.NotificationTypes.BIGGEST_POT:
			title = "Biggest Pot Won";
			content = userStats.BiggestPot.ToString("N0") + "\nchips";
			break;
		case UserNotification.NotificationTypes.LONGEST_HITS:
			title = "Longest Hits";
			content = userStats.LongestHits.ToString("N0") + "\nrounds";
			break;
		case UserNotification.NotificationTypes.WIN_STREAK:
			title = "Winning Streak";
			content = userStats.StraightWins.ToString("N0") + "\nrounds";
			break;
		}
		if (title != string.Empty) {
			NewRecordPopup.PopupParams popupParams = new NewRecordPopup.PopupParams {
				Title = "New Record",
				Content = title,
				Record = content,
				ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_OK"),
				ButtonLabel2 = _localizationManager.GetLocalizedString ("BTN_SHARE"),
				Data = notificationId.ToString ()
			};
			
			_popupWindowManager.ShowPopup ("NEW_RECORD", JsonUtility.ToJson (popupParams),
				(string popupKey, string serializedEvent) => {
					NewRecordPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<NewRecordPopup.PopupEventData> (serializedEvent);
					switch (popupEvent.Action) {
					case NewRecordPopup.Actions.SHARE:
						if (onShare != null) {
							onShare.Invoke ();
						}
						break;
					default:
						if (onOk != null) {
							onOk.Invoke ();
						}
						break;
					}
				});
		}
	}

	/// <summary>
	/// The Facebook user name is filled in only for Facebook-linked profiles. The app version,
	/// items and achievements are filled in only for the player's own profile. VipPointsNext is
	/// always 0. Only the VIP-upgrade and buy-item actions reach callbacks.
	/// </summary>
	private void ShowProfile (UserProfile userProfile, List<UserAchievement> userAchievements, List<UserItem> userItems, PlayerProfilePopup.ProfilePages profilePage, bool isUser = false, UnityAction onVipUpgrade = null, UnityAction onBuyItem = null)
	{
		UserStats userStats = userProfile.GetUserStats ();

		PlayerProfilePopup.PopupParams popupParams = new PlayerProfilePopup.PopupParams {
			Title = _localizationManager.GetLocalizedString ("TITLE_PLAYER_PROFILE"),
			Content = userProfile.AcctId,
			FbId = userProfile.IsLoggedInToFacebook() ? userProfile.UserName : string.Empty,
			Name = userProfile.FirstName,
			CountryFlagKey = userProfile.GetCountryFlagKey (),
			Stats = userStats.FormatStats (),
			Records = userStats.FormatRecords (),
			Chips = userStats.GameUnits.ToString ("N0"),
			Coins = userStats.GameCurrency.ToString ("N0"),
			Tokens = userStats.GameTokens.ToString ("N0"),
			ExpLevel = userStats.ExpLevel.ToString (),
			ExpValue = userStats.ExpValue + " / " + _gameDataManager.GetNextExpLevel(userStats.ExpLevel).RequiredPoints,
			ExpProgress = _gameDataManager.GetExpProgress (userStats.ExpLevel, userStats.ExpValue),
			Membership = _gameDataManager.GameMemberships.GetData (userProfile.Membership).Name,
			VipPoints = userStats.VipPoints,
			VipPointsNext = 0,
			MembershipId = userProfile.Membership,
			Winnings = userStats.Winnings.ToString ("N0"),
			PlayerSince = DateTimeUtils.DateToStr (userProfile.PlayerSinceDate, "dd MMM yyyy"),
			AppVersion = isUser ? "v" + _appFramework.GetAppVersion () : string.Empty,
			ProfilePage = profilePage,
			ItemsEnabled = isUser,
			AchievementsEnabled = isUser,
			IsUser = isUser,
			ButtonLabel1 = _localizationManager.GetLocalizedString ("BTN_CONFIRM")
		};
		
		_popupWindowManager.ShowPopup ("PROFILE", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				PlayerProfilePopup.PopupEventData popupEvent = SerializedEvent.Deserialize<PlayerProfilePopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case PlayerProfilePopup.Actions.VIP_UPGRADE:
					if (onVipUpgrade != null) {
						onVipUpgrade.Invoke ();
					}
					break;
				case PlayerProfilePopup.Actions.BUY_ITEM:
					if (onBuyItem != null) {
						onBuyItem.Invoke ();
					}
					break;
				default:
					break;
				}
			});
	}

	/// <summary>
	/// The account id travels in Data. Any action runs onOk.
	/// </summary>
	public void ShowOpponentProfile (string acctId, UnityAction onOk = null)
	{
		ModalPopup.PopupParams popupParams = new ModalPopup.PopupParams {
			Title = "Character Profile",
			Content = string.Empty,
			IconKey = string.Empty,
			Data = acctId
		};
		
		_popupWindowManager.ShowPopup ("ENEMY_PROFILE", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				ModalPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<ModalPopup.PopupEventData> (serializedEvent);
				if (onOk != null) {
					onOk.Invoke ();
				}
			});
	}

	/// <summary>
	/// PLAY, JOIN and REBUY pass on Data parsed with Convert.ToInt32, where null gives 0 and
	/// non-numeric text throws FormatException. LIKE_US has its own callback, and any other action
	/// shows the prizes.
	/// </summary>
	public void ShowTournament (UnityAction<int> onShowPrizes, UnityAction<int> onJoin, UnityAction<int> onPlay, UnityAction<int> onRebuy, UnityAction onLikeUs, bool forceRebuy, int tournamentId = 0)
	{
		TournamentPopup.PopupParams popupParams = new TournamentPopup.PopupParams {
			Title = "Tournament",
			Content = string.Empty,
			IconKey = string.Empty,
			ForceRebuy = forceRebuy,
			Data = tournamentId.ToString ()
		};
		
		_popupWindowManager.ShowPopup ("TOURNAMENT", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				TournamentPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<TournamentPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case TournamentPopup.Actions.PLAY:
					if (onPlay != null) {
						onPlay.Invoke (System.Convert.ToInt32 (popupEvent.Data));
					}
					break;
				case TournamentPopup.Actions.JOIN:
					if (onJoin != null) {
						onJoin.Invoke (System.Convert.ToInt32 (popupEvent.Data));
					}
					break;
				case TournamentPopup.Actions.REBUY:
					if (onRebuy != null) {
						onRebuy.Invoke (System.Convert.ToInt32 (popupEvent.Data));
					}
					break;
				case TournamentPopup.Actions.LIKE_US:
					if (onLikeUs != null) {
						onLikeUs.Invoke ();
					}
					break;
				default:
					if (onShowPrizes != null) {
						onShowPrizes.Invoke (System.Convert.ToInt32 (popupEvent.Data));
					}
					break;
				}
			});
	}

	/// <summary>
	/// LINK confirms. REGISTER opens the URL in the popup data through the framework, and any other
	/// action cancels.
	/// </summary>
	public void ShowLinkApp (string content = "", string confirmButtonLabel = "", string cancelBtnLabel = "", UnityAction onConfirm = null, UnityAction onCancel = null)
	{
		ChipsOfferPopup.PopupParams popupParams = new ChipsOfferPopup.PopupParams {
			Title = "APP LINKS",
			Content = content,
			ButtonLabel1 = cancelBtnLabel,
			ButtonLabel2 = confirmButtonLabel			
		};
		
		_popupWindowManager.ShowPopup ("LINK_APP", JsonUtility.ToJson (popupParams),
			(string popupKey, string serializedEvent) => {
				LinkAppPopup.PopupEventData popupEvent = SerializedEvent.Deserialize<LinkAppPopup.PopupEventData> (serializedEvent);
				switch (popupEvent.Action) {
				case LinkAppPopup.Actions.LINK:
					if (onConfirm != null) {
						onConfirm.Invoke ();
					}
					break;
				case LinkAppPopup.Actions.REGISTER:
					_appFramework.OpenExternalLink (popupEvent.Data);
					break;
				default:
					if (onCancel != null) {
						onCancel.Invoke ();
					}
					break;
				}
			});
	}
	#endregion

	/// <summary>
	/// Does nothing; the prompt methods pass it as their cancel callback.
	/// </summary>
	public void OnDefaultPopupAction ()
	{
	}
}
