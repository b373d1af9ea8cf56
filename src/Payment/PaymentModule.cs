/*
 * Wraps Unity IAP: a list of payment package configs becomes the store catalogue, the store is
 * initialized with a timeout watchdog, purchases are started, and a purchase the store delivers is
 * posted with its receipt to a payment server before the transaction is confirmed back to the
 * store. Store callbacks arrive through the nested StoreListener and are forwarded to this class's
 * handlers. The controller, extension provider and item list are static, so every instance shares
 * them. SetPaymentItems must run before Initialize, and the player, game, server and URL setters
 * before a purchase reaches the server. Outcomes are reported through the events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alvario.Core;
using Alvario.Crypto;
using Alvario.Modules.Core;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Alvario.Modules.Payment
{
    /// <summary>
    /// Serves both as the module registered with ModuleManager and as the target of the store
    /// callbacks, which reach it only through its StoreListener instance.
    /// </summary>
    public class PaymentModule : ViewModelBehavior, IPaymentModule
    {
        /// <summary>
        /// Assigned in OnInitialized; together with MyStoreExtensionProvider it decides
        /// IsInitialized, and being static it stays set for later instances and after Dispose.
        /// </summary>
        protected static IStoreController MyStoreController;
        protected static IExtensionProvider MyStoreExtensionProvider;
        /// <summary>
        /// Filled by SetPaymentItems. The entry at index 0 is the reference item for
        /// GetPricePerCoin and GetLocalizedCurrencySymbol.
        /// </summary>
        protected static List<VOPaymentConfig> PaymentItems;

        /// <summary>
        /// Timeout watchdog from CheckIfInitializingFailed; stopped and cleared by Initialize,
        /// OnInitialized and OnInitializeFailed.
        /// </summary>
        protected IEnumerator CheckInitializedCoroutine;
        protected AndroidStore CurrentAndroidStore;
        /// <summary>
        /// Server request coroutine for the last purchase handed over by the store; while non-null,
        /// RequestIsPending reports true.
        /// </summary>
        protected IEnumerator CurrentPaymentCoroutine;
        protected int GameId;
        protected PaymentModule.StoreListener Listener;
        protected long PlayerId;
        /// <summary>
        /// Set by Purchase just before InitiatePurchase and cleared when the transaction is
        /// confirmed or the purchase fails. While set, further Purchase calls are refused, and
        /// ProcessPurchase uses it to tell a purchase started here from one the store delivers on
        /// its own.
        /// </summary>
        protected Product ProductPurchaseInProgress;
        /// <summary>
        /// Last purchase the store delivered without a purchase started here, such as an unfinished
        /// one delivered again; its transaction ID is used to drop a repeated delivery.
        /// </summary>
        protected Product ProductPendingInProgress;
        protected int ServerId = 1;
        protected string ServerUrl;
        protected IPurchasingModule PurchasingModule;

        private static Action<bool> onClose;

        /// <summary>
        /// Fixed key mixed into the request hash in BuildParams.
        /// </summary>
        protected string SecretKey
        {
            get { return "SECRET_KEY_PLACEHOLDER"; }
        }

        /// <summary>
        /// Numeric payment method code sent to the server, chosen by runtime platform and, on
        /// Android, by CurrentAndroidStore. Android with NotSpecified falls out of the inner switch
        /// to the same code Google Play returns, CloudMoolah and SamsungApps throw, and a platform
        /// not listed yields -1. BuildParams reads this twice, so a throwing store makes building
        /// the request throw.
        /// </summary>
        protected int PaymentMethod
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.OSXEditor:
                        return 64;
                    case RuntimePlatform.OSXPlayer:
                        return 64;
                    case RuntimePlatform.WindowsPlayer:
                        return 64;
                    case RuntimePlatform.WindowsEditor:
                        return 71;
                    case RuntimePlatform.IPhonePlayer:
                        return 64;
                    case RuntimePlatform.Android:
                        switch (CurrentAndroidStore)
                        {
                            case AndroidStore.GooglePlay:
                                return 71;
                            case AndroidStore.AmazonAppStore:
                                return 88;
                            case AndroidStore.CloudMoolah:
                                throw new NotImplementedException("Store not yet supported!");
                            case AndroidStore.SamsungApps:
                                throw new NotImplementedException("Store not yet supported!");
                            case AndroidStore.NotSpecified:
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        return 71;
                    case RuntimePlatform.LinuxPlayer:
                        return 71;
                    case RuntimePlatform.WebGLPlayer:
                        return 71;
                    default:
                        return -1;
                }
            }
        }

        protected override void Init()
        {
            base.Init();

            // Registration with ModuleManager happens after base initialization.
            ModuleManager.RegisterModule(this);
        }

        public virtual bool RequestIsPending
        {
            // True once ProcessPurchase has built a server request coroutine.
            get { return CurrentPaymentCoroutine != null; }
        }

        #region IPaymentModule

        public void OnRegister()
        {
            // Initialize passes this listener to UnityPurchasing, so OnRegister has to run before
            // Initialize.
            Listener = new PaymentModule.StoreListener(this);
        }

        public void OnGameInitialized()
        {
        }

        /// <summary>
        /// Clears the listener and all event subscribers but not the static store state, so
        /// IsInitialized can stay true afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            Listener = null;
            OnError = null;
            OnPaymentInitialized = null;
            OnPaymentSuccessfully = null;
            OnProductRestored = null;
            OnPurchase = null;
            OnUserCanceled = null;
        }

        public event PaymentPurchaseCallback OnPaymentSuccessfully;

        public event PaymentPurchaseCallback OnProductRestored;

        public virtual bool IsInitialized
        {
            get { return MyStoreController != null && MyStoreExtensionProvider != null; }
        }

        public event PaymentErrorCallback OnError;

        public event PaymentCallback OnUserCanceled;

        public event PaymentPurchaseCallback OnPurchase;

        /// <summary>
        /// Can be called repeatedly. When already initialized it only raises OnPaymentInitialized;
        /// with no items it reports an error; otherwise it builds the catalogue and calls
        /// UnityPurchasing.Initialize. The result then arrives later through Listener as
        /// OnInitialized or OnInitializeFailed, or from the watchdog after about 10 seconds.
        /// </summary>
        public virtual void Initialize()
        {
            Debug.Log("Initializing..");

            // Stops a watchdog left by an earlier call, so two timers cannot each report a
            // failure.
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
                CheckInitializedCoroutine = null;
            }

            if (IsInitialized)
            {
                if (OnPaymentInitialized != null)
                {
                    OnPaymentInitialized();
                }

                return;
            }

            if (PaymentItems == null || PaymentItems.Count <= 0)
            {
                Debug.LogWarning("No payment config!");
                if (OnError != null)
                {
                    OnError("No payment config!");
                }

                return;
            }

            // A subclass may set its own purchasing module beforehand; otherwise the standard one
            // is used.
            if (PurchasingModule == null)
            {
                PurchasingModule = StandardPurchasingModule.Instance();
            }

            ConfigurationBuilder builder = ConfigurationBuilder.Instance(PurchasingModule);

            foreach (var info in PaymentItems)
            {
                // Items without a package ID stay in PaymentItems but are not registered with the
                // store, so GetProduct finds no product for them.
                if (string.IsNullOrEmpty(info.PackageId))
                {
                    continue;
                }

                builder.AddProduct(info.PackageId, info.Type);
            }

            // The watchdog starts before the store call, so a store that never answers still ends
            // in OnInitializeFailed.
            CheckInitializedCoroutine = CheckIfInitializingFailed();
            StartCoroutine(CheckInitializedCoroutine);

            // Only exceptions thrown synchronously by the call are caught here; they are passed to
            // OnError as their message.
            try
            {
                UnityPurchasing.Initialize(Listener, builder);
            }
            catch (Exception e)
            {
                if (OnError != null)
                {
                    OnError(e.Message);
                }
            }
        }

        public virtual void SetPaymentItems(ICollection<VOPaymentConfig> items)
        {
            // Copies the collection into a new list, so later changes to the caller's collection
            // are not seen; a null argument makes ToList throw.
            PaymentItems = items.ToList();
        }

        /// <summary>
        /// Works from the config alone; an uninitialized store only produces a warning. It throws
        /// if SetPaymentItems never ran.
        /// </summary>
        public virtual List<VOPaymentConfig> GetPaymentItems(PaymentItemCategory type)
        {
            if (!IsInitialized)
            {
                Debug.LogWarning("Payment not yet initialized");
            }

            return PaymentItems.Where(each => each.PackageType == type).ToList();
        }

        /// <summary>
        /// Returns null when no ID matches; with duplicate IDs the first match wins.
        /// </summary>
        public VOPaymentConfig GetPaymentConfigById(string id)
        {
            if (!IsInitialized)
            {
                Debug.LogWarning("Payment not yet initialized");
            }

            return PaymentItems.FirstOrDefault(each => each.PackageId == id);
        }

        /// <summary>
        /// Needs the store controller, so it throws before initialization; callers treat a null
        /// result as an unknown ID.
        /// </summary>
        public virtual Product GetProduct(string packageId)
        {
            return MyStoreController.products.WithID(packageId);
        }

        /// <summary>
        /// Localized price of the first item divided by its coin Value, rounded to two decimals.
        /// Example: price 4.99 and Value 500 give 0.00998, returned as 0.01. Returns 0 when the
        /// first product is unavailable.
        /// </summary>
        public virtual float GetPricePerCoin()
        {
            Product product = GetFirstPaymentItem();
            if (product == null)
            {
                return 0;
            }

            // Decimal division, so a Value of 0 throws DivideByZeroException.
            decimal pricePerCoin = product.metadata.localizedPrice / PaymentItems[0].Value;

            return (float) Math.Round(pricePerCoin, 2);
        }

        /// <summary>
        /// Unrounded price per unit of IngameCurrency. Example: 4.99 for 500 units gives 0.00998.
        /// An IngameCurrency of 0 throws DivideByZeroException.
        /// </summary>
        public decimal GetPricePerIngameUnit(VOPaymentConfig refItem)
        {
            Product product = GetProduct(refItem.PackageId);
            if (product == null)
            {
                return 0;
            }

            decimal pricePerCoin = product.metadata.localizedPrice / refItem.IngameCurrency;

            return pricePerCoin;
        }

        /// <summary>
        /// Scales the unit price by 100 by dividing by a hundredth of the units. Example: 4.99 /
        /// (500 × 0.01) = 4.99 / 5 = 0.998.
        /// </summary>
        public decimal GetPricePer100IngameUnit(VOPaymentConfig refItem)
        {
            Product product = GetProduct(refItem.PackageId);
            if (product == null)
            {
                return 0;
            }

            decimal pricePerCoin = product.metadata.localizedPrice / (refItem.IngameCurrency * (decimal) 0.01);

            return pricePerCoin;
        }

        /// <summary>
        /// Starts a store purchase. All failures, including the missing player ID, are only logged,
        /// because the exception is caught below. The actual result arrives later through
        /// ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public virtual void Purchase(string packageId)
        {
            try
            {
                if (!IsInitialized)
                {
                    Debug.LogError("Purchasing item '" + packageId + "' failed! Purchasing not yet initialized!");
                    return;
                }

                if (PlayerId == 0)
                {
                    throw new InvalidOperationException(
                        "Player ID was not set! Check the module documentation for further informations!");
                }

                // Only one purchase may be open at a time until SetTransactionAsFinished or
                // OnPurchaseFailed clears the field.
                if (ProductPurchaseInProgress != null)
                {
                    Debug.LogError("A purchase is already in process!");
                    return;
                }


                Product product = MyStoreController.products.WithID(packageId);

                if (product != null && product.availableToPurchase)
                {
                    // Set before InitiatePurchase, so ProcessPurchase can recognize this purchase
                    // as one started here.
                    ProductPurchaseInProgress = product;
                    Debug.Log(string.Format("Purchasing product asynchronously: '{0}'", product.definition.id));
                    MyStoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.LogError("Purchasing item '" + packageId + "' failed! Product not available!");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Purchasing item '" + packageId + "' failed! Error: " + e);
            }
        }

        /// <summary>
        /// Asks the Apple store to restore transactions on iOS and macOS only. Restored purchases
        /// come back through ProcessPurchase; the callback here only logs the result.
        /// </summary>
        public virtual void RestorePurchases()
        {
            if (!IsInitialized)
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Restore purchases only needed on iOS and OSX
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases started ...");

                IAppleExtensions apple = MyStoreExtensionProvider.GetExtension<IAppleExtensions>();

                apple.RestoreTransactions((result) =>
                {
                    Debug.Log("RestorePurchases continuing: " + result +
                              ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " +
                          Application.platform);
            }
        }

        public virtual void SetPlayerId(long playerId)
        {
            PlayerId = playerId;
            // Also stores the ID in PlayerPrefs under the key Payment_PlayerId.
            PlayerPrefs.SetString("Payment_PlayerId", PlayerId.ToString());
        }

        public void SetPaymentUrl(string url)
        {
            ServerUrl = url;
        }

        public void SetAndroidStore(AndroidStore store)
        {
            CurrentAndroidStore = store;
        }

        public virtual void SetGameId(int id)
        {
            GameId = id;
        }

        public virtual void SetServerId(int id)
        {
            ServerId = id;
        }

        /// <summary>
        /// Currency symbol of the first item's ISO currency code; empty when that product is
        /// unavailable.
        /// </summary>
        public virtual string GetLocalizedCurrencySymbol()
        {
            Product product = GetFirstPaymentItem();
            if (product == null)
            {
                return string.Empty;
            }

            return CurrencyList.GetSymbol(product.metadata.isoCurrencyCode);
        }

        /// <summary>
        /// Confirms the purchase to the store so it is no longer pending, records an analytics
        /// transaction with the localized price and currency, and frees the slot for the next
        /// Purchase.
        /// </summary>
        public void SetTransactionAsFinished(Product product)
        {
            MyStoreController.ConfirmPendingPurchase(product);
            Analytics.SetUserId(PlayerId.ToString());
            Analytics.Transaction(product.definition.id, product.metadata.localizedPrice,
                product.metadata.isoCurrencyCode);
            ProductPurchaseInProgress = null;
        }

        #endregion

        #region IStoreListener

        /// <summary>
        /// A second call is ignored once the static controller and provider are set, even when it
        /// comes from another instance. Otherwise it stores both, stops the watchdog and raises
        /// OnPaymentInitialized.
        /// </summary>
        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            if (IsInitialized)
            {
                return;
            }

            MyStoreController = controller;
            MyStoreExtensionProvider = extensions;

            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
                CheckInitializedCoroutine = null;
            }

            Debug.Log("Payment successfully initialized. Controller: " + controller + ", Extensions: " + extensions);

            if (OnPaymentInitialized != null)
            {
                OnPaymentInitialized();
            }
        }

        #region Private

        /// <summary>
        /// Reached from the store or from the watchdog, which passes AppNotKnown. The enum name is
        /// passed to OnError.
        /// </summary>
        protected virtual void OnInitializeFailed(InitializationFailureReason error)
        {
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
                CheckInitializedCoroutine = null;
            }

            Debug.LogWarning(Enum.GetName(typeof(InitializationFailureReason), error));

            if (OnError != null)
            {
                OnError(Enum.GetName(typeof(InitializationFailureReason), error));
            }
        }

        /// <summary>
        /// A user cancel raises only OnUserCanceled; any other reason goes to OnError with the
        /// product ID.
        /// </summary>
        private void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase failed. Reason " + reason.ToString("g"));
            ProductPurchaseInProgress = null;

            if (reason == PurchaseFailureReason.UserCancelled)
            {
                if (OnUserCanceled != null)
                {
                    OnUserCanceled();
                }

                return;
            }

            if (OnError != null)
            {
                OnError(reason.ToString("g") + " \nProductID was: " + product.definition.id);
            }
        }

        /// <summary>
        /// Every path returns Pending, so the store keeps the transaction open until
        /// SetTransactionAsFinished confirms it after the server answers. Purchases started
        /// elsewhere are remembered, and a repeat of the same transaction ID, compared without
        /// case, is dropped. With a non-empty ID and receipt, a server request is started, and
        /// OnPurchase fires only for purchases started here.
        /// </summary>
        private PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            try
            {
                if (ProductPurchaseInProgress == null)
                {
                    if (ProductPendingInProgress != null && string.Equals(
                            ProductPendingInProgress.transactionID, e.purchasedProduct.transactionID,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        Debug.LogWarning("Duplicate pendings");
                        return PurchaseProcessingResult.Pending;
                    }

                    ProductPendingInProgress = e.purchasedProduct;
                }

                Debug.Log("Purchase in progress " + e.purchasedProduct.transactionID);

                if (e.purchasedProduct == null)
                {
                    if (OnError != null)
                    {
                        OnError("Product purchase failed! Please contact our support team.");
                    }

                    return PurchaseProcessingResult.Pending;
                }


                // The server request is built only when both the product ID and the receipt are
                // non-empty.
                if (e.purchasedProduct != null && e.purchasedProduct.definition != null &&
                    e.purchasedProduct.definition.id.Length > 0 && e.purchasedProduct.receipt.Length > 0)
                {
                    CurrentPaymentCoroutine = ServerPaymentRequest(e.purchasedProduct, e.purchasedProduct.receipt);
                }

                if (CurrentPaymentCoroutine == null)
                {
                    if (OnError != null)
                    {
                        OnError("Product purchase failed! Please contact our support team.");
                    }

                    return PurchaseProcessingResult.Pending;
                }

                StartCoroutine(CurrentPaymentCoroutine);

                if (OnPurchase != null && ProductPurchaseInProgress != null)
                {
                    OnPurchase(e.purchasedProduct);
                }

                return PurchaseProcessingResult.Pending;
            }
            catch (Exception exception)
            {
                // Any exception is logged and the transaction stays pending.
                Debug.LogWarning(exception);
                return PurchaseProcessingResult.Pending;
            }
        }

        /// <summary>
        /// Shared by the price-per-coin and currency-symbol lookups; returns null when the store is
        /// not initialized, the list is empty or the first package is not in the store catalogue.
        /// </summary>
        protected virtual Product GetFirstPaymentItem()
        {
            if (!IsInitialized)
            {
                Debug.LogWarning("Payment not initialzed yet! Cannot return price per coin");
                return null;
            }

            if (PaymentItems == null || PaymentItems.Count == 0)
            {
                return null;
            }

            Product product = GetProduct(PaymentItems[0].PackageId);
            if (product == null)
            {
                Debug.LogWarning("Product with id " + PaymentItems[0].PackageId +
                                 " not found! Cannot return price per coin");
                return null;
            }

            return product;
        }

        #endregion

        #endregion

        protected virtual void OnApplicationPause()
        {
            // Stops the watchdog while paused, without clearing the field. No timeout is then
            // reported unless Initialize runs again.
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
            }
        }

        /// <summary>
        /// Adds each frame's Time.deltaTime until 10 seconds have passed. It exits quietly once
        /// IsInitialized is true; otherwise it reports AppNotKnown through OnInitializeFailed.
        /// </summary>
        protected virtual IEnumerator CheckIfInitializingFailed()
        {
            float timer = 0f;
            while (timer < 10f)
            {
                if (IsInitialized)
                {
                    yield break;
                }

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            OnInitializeFailed(InitializationFailureReason.AppNotKnown);
        }

        protected string FormToString(WWWForm form)
        {
            // Decodes the form body for log output only; non-ASCII bytes turn into question marks.
            return System.Text.Encoding.ASCII.GetString(form.data);
        }

        /// <summary>
        /// Adds a random 16-character receipt_id and an MD5 over the salt, SecretKey, player, game,
        /// fixed country, server, payment method, package ID and that random key in exactly this
        /// order. Changing any value or the order changes the hash. A URL containing mobilepay.php
        /// gets the short field names; any other URL gets the long ones.
        /// </summary>
        protected WWWForm BuildParams(Product product, string shopReceipt)
        {
            string randomKey = CryptoHelper.GetRandomString(16);
            string hashMac = "SALT_PLACEHOLDER" + SecretKey + PlayerId + GameId + "de" + ServerId + PaymentMethod + product.definition.id +
                             randomKey;
            string hashResult = CryptoHelper.CreateMD5(hashMac);

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("user", PlayerId.ToString());
            wwwForm.AddField("game", GameId);
            wwwForm.AddField("server", ServerId);
            wwwForm.AddField("hash", hashResult);
            wwwForm.AddField("receipt_id", randomKey);
            wwwForm.AddField("request", shopReceipt);

            if (ServerUrl.Contains("mobilepay.php"))
            {
                wwwForm.AddField("land", "de");
                wwwForm.AddField("packid", product.definition.id);
                wwwForm.AddField("payart", PaymentMethod);
            }
            else
            {
                wwwForm.AddField("country", "de");
                wwwForm.AddField("packageId", product.definition.id);
                wwwForm.AddField("payMethod", PaymentMethod);
            }

            return wwwForm;
        }

        /// <summary>
        /// Posts the form and retries after a failure with a 5-second wait. Because the counter
        /// starts at 1, rises after each failure and the loop runs while it is below 3, at most two
        /// posts are sent. A parsed OK confirms the purchase. Error code P-M-1 is treated as
        /// already bought: the transaction is confirmed, and OnProductRestored fires for
        /// non-consumables.
        /// </summary>
        protected virtual IEnumerator ServerPaymentRequest(Product product, string shopReceipt)
        {
            if (PlayerId == 0)
            {
                throw new Exception("Player Id may not be 0!");
            }

            string packageId = product.definition.id;
            // Built once, so every try sends the same random key and hash.
            WWWForm form = BuildParams(product, shopReceipt);
            int currentTry = 1;
            const int maximumTries = 3;
            UnityWebRequest www;
            do
            {
                www = UnityWebRequest.Post(ServerUrl, form);
                www.useHttpContinue = false;
                www.chunkedTransfer = false;
                Debug.Log(string.Format("Contacting Alvario payment server because of purchase with id {1}...try #{0}",
                    currentTry, product.transactionID));
                yield return www.Send();

                if (www.error == null && !www.isHttpError && !www.isNetworkError)
                {
                    break;
                }

                Debug.LogError("Got a WWW error (" + www.error + ") when contacting Alvario payment server. Params: " +
                               FormToString(form));
                currentTry++;

                yield return new WaitForSeconds(5f);

                if (!string.IsNullOrEmpty(www.downloadHandler.text) && www.error == null && !www.isHttpError &&
                    !www.isNetworkError)
                {
                    break; //if request was resolved!
                }
            } while (currentTry < maximumTries);

            Debug.Log("Alvario payment server response was: " + www.downloadHandler.text);

            // On giving up the transaction is not confirmed, so it stays pending with the store
            // and ProductPurchaseInProgress stays set.
            if (www.error != null || www.isHttpError || www.isNetworkError)
            {
                Debug.LogError("Giving up. Got a WWW error (" + www.error + ") when contacting Alvario payment server. " +
                               "Package for player " + PlayerId + " was " + packageId + ". Tried it " + currentTry +
                               " times.");
                if (OnError != null)
                {
                    OnError("Giving up. Got a WWW error (" + www.error + ") when contacting Alvario payment server. " +
                            "Package for player " + PlayerId + " was " + packageId + ". Tried it " + currentTry +
                            " times.");
                }
            }
            else
            {
                try
                {
                    ServerResponse response = JsonUtility.FromJson<ServerResponse>(www.downloadHandler.text);
                    if (response == null)
                    {
                        throw new NullReferenceException();
                    }

                    if (string.Equals(response.Result, "OK", StringComparison.OrdinalIgnoreCase))
                    {
                        OnServerOk(product);
                    }
                    else if (string.Equals("P-M-1", response.ErrorCode, StringComparison.OrdinalIgnoreCase))
                    {
                        Debug.LogWarning(string.Format("User already purchased item with transactionId {0}", product.transactionID));
                        SetTransactionAsFinished(product);
                        if (product.definition.type != ProductType.Consumable && OnProductRestored != null)
                        {
                            OnProductRestored(product);
                        }
                    }
                    else
                    {
                        OnServerError(product, response.Message);
                    }

                    // Ends the coroutine after a parsed response so the text fallback below is not
                    // reached.
                    yield break;
                }
                catch (Exception exception)
                {
                    //parsing failed
                    Debug.LogWarning("Exception was thrown " + exception);

                    // For a purchase not started here, non-consumables and subscriptions are
                    // confirmed as successful even though the body could not be parsed.
                    if (ProductPurchaseInProgress == null)
                    {
                        if (product.definition.type == ProductType.NonConsumable ||
                            product.definition.type == ProductType.Subscription)
                            OnServerOk(product);
                    }

                    // Text fallback: only the exact lowercase body "ok" counts as success.
                    if (string.Equals(www.downloadHandler.text, "ok"))
                    {
                        OnServerOk(product);
                    }
                    else
                    {
                        OnServerError(product, www.downloadHandler.text);
                    }
                }
            }
        }

        /// <summary>
        /// Confirms the transaction first, then raises OnPaymentSuccessfully.
        /// </summary>
        protected void OnServerOk(Product product)
        {
            Debug.Log("Payment server says that the purchase was successful.");
            SetTransactionAsFinished(product);

            if (OnPaymentSuccessfully != null)
            {
                OnPaymentSuccessfully(product);
            }
        }

        /// <summary>
        /// Reports the server message through OnError; the transaction is left unconfirmed.
        /// </summary>
        protected void OnServerError(Product product, string message)
        {
            Debug.LogError("Payment server responded with an error mesage: " + message);
            if (OnError != null)
            {
                OnError("Payment server responded with an error mesage: " + message);
            }

            return;
        }

        public event PaymentCallback OnPaymentInitialized;

        /// <summary>
        /// Receives the four IStoreListener callbacks and forwards each one unchanged to the
        /// module's handler of the same name, so the handlers can stay non-public on the module.
        /// </summary>
        protected class StoreListener : IStoreListener
        {
            private readonly PaymentModule _paymentModule;

            public StoreListener(PaymentModule pm)
            {
                _paymentModule = pm;
            }

            public virtual void OnInitializeFailed(InitializationFailureReason error)
            {
                _paymentModule.OnInitializeFailed(error);
            }

            public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
            {
                return _paymentModule.ProcessPurchase(e);
            }

            public virtual void OnPurchaseFailed(Product i, PurchaseFailureReason p)
            {
                _paymentModule.OnPurchaseFailed(i, p);
            }

            public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
            {
                _paymentModule.OnInitialized(controller, extensions);
            }
        }
    }

    /// <summary>
    /// JsonUtility matches these field names against the keys of the server response.
    /// </summary>
    [Serializable]
    public class ServerResponse
    {
        [SerializeField] public string Message;
        [SerializeField] public string ErrorCode;
        [SerializeField] public string Result;
    }
}
