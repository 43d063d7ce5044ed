using System;
using UnityEngine;
using UnityEngine.Purchasing;


using Telretor.Application;

    /// <summary>
    /// Store listener whose buy and update calls go through the static Java class
    /// com.unity3d.player.z. Coins are granted in ProcessPurchase or buy_success.
    /// </summary>
    public class PurchaseManager : MonoBehaviour, IStoreListener
    {

        static PurchaseManager _instance;
        public static PurchaseManager GetInstance()
        {
            return _instance;
        }

        void Awake()
        {
            // The last Awake wins. GetInstance returns null before any Awake has run.
            _instance = this;
        }

        [Header("Entity references")]
        public Controller gameController;
        // Unity IAP objects
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;

        private bool blnRestore;
        private bool blnPressRestore;

        // product identifiers for all supported products on all platforms
        private int dataLen = 3;
        /// <summary>
        /// Three ints per product, in kProducts order. Only the first of each triple is read, e.g.
        /// index 2 gives shopData[6] = 800.
        /// </summary>
        private int[] shopData={300,199,0, 500,299,0, 800,399,12, 0,299,0 };
        /// <summary>
        /// Order must match the shopData triples. Index 3 is the product handled as ad removal.
        /// </summary>
        private string[] kProducts = {"buyCoin1", "buyCoin2", "buyCoin3", "removeAd"};

        void Start()
        {
            InitializePurchasing();
        using AndroidJavaObject jo = new AndroidJavaObject("com.unity3d.player.z");
        // Passes this GameObject's name to the Java show_obj call.
        jo.CallStatic("show_obj",this.gameObject.name);
        }

        private bool IsInitialized()
        {
            // Always true, so RestorePurchases never stops at its guard.
            return true;
        }

        private void InitializePurchasing()
        {
        }

        /// 
        /// Restore purchases
        /// 
        
        public void OnRestore()
        {
        // In the editor this only logs. The restore flags are set only on a device.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            Debug.Log ("Restore success!");
        }
        else
        {
            blnRestore = true;
            RestorePurchases();
             
            blnPressRestore = true;
           
        }
        }
       

        public void OnBuyCoins(int coinType)
        { 
            BuyCoinsWithIdx(coinType);
        }

        void BuyCoinsWithIdx(int idx)
        {
            // Clearing blnPressRestore makes ProcessPurchase log ad removal for this direct
            // purchase.
            if (idx == 3)
            {
                if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    Debug.Log("购买去广告!");
                }
                else {
                    blnPressRestore = false;
                    // kProducts[idx] throws for idx outside 0..3.
                    BuyProductID(kProducts[idx]);
                }
            }
            else
            {
                if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    Debug.Log("editor buy coins");
                }
                else
                {
                    BuyProductID(kProducts[idx]);
                }
            }
        }

         
        // 
        // Platform specific section
        // 

        void BuyProductID(string productId)
        {
            using AndroidJavaObject jo = new AndroidJavaObject("com.unity3d.player.z");
            // Each call creates and disposes its own AndroidJavaObject. This needs the Android
            // player.
            jo.CallStatic("buy",productId);
        }

        /// 
        /// Restores the purchases.
        /// 
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop restoring. Consider either
                // waiting longer, or retrying initialization.
                Debug.Log("没出初始化");
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // ... begin restoring purchases
                 
                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions(HandleRestored);
            }
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }



        private void HandleRestored(bool result)
        {
            // Cleared whatever the result.
            blnRestore = false;
            if (result)
            {
                Debug.Log("Restore success!");
            }
            else
            {
                Debug.Log("Restore Failed!");
            }
        }

    ///
    /// IStoreListener
        ///
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

         
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                case InitializationFailureReason.NoProductsAvailable:
                case InitializationFailureReason.PurchasingUnavailable:
                default:
                    break;
            }
        }


        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // A product has been purchased by this user.
            int idx = -1;
            for (int i = 0; i < kProducts.Length; i++)
            {
                // Ordinal comparison, so the id must match kProducts exactly, including case.
                if (String.Equals(args.purchasedProduct.definition.id, kProducts[i], StringComparison.Ordinal))
                {
                    idx = i;
                    break;
                }
            }
            if (idx == -1)
            {
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }
            else if (idx == 3) //remove ads packages
            {
                // Handled before the shopData lookup, since this entry grants no coins here.
                AdsManager.Instance.BuyRemoveAd();
                gameController.ShowMsg("Purchase successful!"); 

                if (!blnPressRestore)
                    Debug.Log("Ads have been removed!");
            }
            else
            {
                // idx * dataLen picks the first value of the product's triple, e.g. buyCoin2 gives
                // shopData[3] = 500.
                Debug.Log("购买了" + shopData[idx * dataLen].ToString() + "个金币");
                gameController.counter.OnCoin(shopData[idx * dataLen]);
                gameController.counter.Save();
                gameController.ShowMsg("Purchase successful!");
            }

            // You should always return the status of the purchase.
            // On this IAP system, it's the point you are processing the order on your server-side DB.
            // On Unity IAP, it's the point you notify it to the IStoreController that you have given the user the product.
            return PurchaseProcessingResult.Complete;
        }


        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

            switch (failureReason)
            {
                case PurchaseFailureReason.UserCancelled:
                case PurchaseFailureReason.ExistingPurchasePending:
                case PurchaseFailureReason.PaymentDeclined:
                case PurchaseFailureReason.ProductUnavailable:
                case PurchaseFailureReason.PurchasingUnavailable:
                default:
                    break;
            }
        }

        //购买成功的回调
        public void buy_success(string nums) {
          // "1", "2" and "3" grant 300, 500 and 800 coins with a message. "11", "21" and "31"
          // grant the same amounts silently. Any other string does nothing, and null throws.
          if (nums.Equals ("1")) {
			gameController.counter.OnCoin(300);
			gameController.counter.Save();
            gameController.ShowMsg("购买成功!");
		}
        if (nums.Equals ("2")) {
			gameController.counter.OnCoin(500);
			gameController.counter.Save();
             gameController.ShowMsg("购买成功!");
		}
        if (nums.Equals ("3")) {
			gameController.counter.OnCoin(800);
			gameController.counter.Save();
             gameController.ShowMsg("购买成功!");
		}

        if (nums.Equals ("11")) {
			gameController.counter.OnCoin(300);
			gameController.counter.Save();
		}
        if (nums.Equals ("21")) {
			gameController.counter.OnCoin(500);
			gameController.counter.Save();
		}
        if (nums.Equals ("31")) {
			gameController.counter.OnCoin(800);
			gameController.counter.Save();
		}
        }

    public int  mytime = 0;
        public void Update() {
        // Counts frames, so the Java update runs every 60th frame and its real interval depends on
        // frame rate.
        mytime++;
        if (mytime >=60  ) {
            mytime = 0;

        using AndroidJavaObject jo = new AndroidJavaObject("com.unity3d.player.z");
            jo.CallStatic("update");
        }
        }

    }
