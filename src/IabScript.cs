/*
 * Sells six gem packs through OpenIAB, using parallel arrays that match each SKU by index to its
 * gem count, display price and revenue. Once billing is reported supported, pending purchases from
 * the inventory are consumed, and a new purchase is consumed as soon as it succeeds. Gems,
 * unlimited life and the first-purchase reward are granted only in consumePurchaseSucceededEvent,
 * which then reports the revenue to AppsFlyer. Failed purchases or consumptions post
 * OnPurchaseFailedNotifycation.
 */
using UnityEngine;
using OnePF;

public class IabScript : MonoBehaviour
{
    public static IabScript instance = null;
	public readonly string[] SKUS = {
		"com.song.crush.gem.tier1",
		"com.song.crush.gem.tier5",
		"com.song.crush.gem.tier10",
		"com.song.crush.gem.tier21",
		"com.song.crush.gem.tier40",
		"com.song.crush.gem.tier100"
	};
	/// <summary>
	/// Index i of GEMS, PRICE and REVENUE belongs to SKUS[i]; Awake reads GEMS and REVENUE for
	/// every SKU, so the arrays must keep the same length and order.
	/// </summary>
	public static readonly int[]    GEMS = {
		10,
		55,
		120,
		260,
		550,
		1500
	};
    public static readonly string[] PRICE = {
        "$0.99",
        "$4.99",
        "$9.99",
        "$20.99",
        "$39.99",
        "$99.99"
    };
	public static readonly float[]  REVENUE = {
		0.99f,
		4.99f,
		9.99f,
		20.99f,
		39.99f,
		99.99f
	};
	
	private bool mBInitialized;
	
	private System.Collections.Generic.Dictionary<string, int>    mSkuCoinMap    = new System.Collections.Generic.Dictionary<string, int>();
	private System.Collections.Generic.Dictionary<string, float>  mSkuRevenueMap = new System.Collections.Generic.Dictionary<string, float>();
	
    /// <summary>
    /// Builds lookup maps so the SKU string of a consumed purchase finds its gems and revenue.
    /// </summary>
    private void Awake()
	{
		for (int i = 0; i < SKUS.Length; ++i) {
			mSkuCoinMap[SKUS[i]]  = GEMS[i];
			mSkuRevenueMap[SKUS[i]] = REVENUE[i];
		}
        // Assigned on every Awake, so the last instance to wake is the one kept.
        instance = this;
    }

    /// <summary>
    /// Handlers are attached while enabled and removed when disabled, so a disabled object receives
    /// no billing events.
    /// </summary>
    void OnEnable()
    {
        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    void OnDisable()
    {
        OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
        OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
        OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    void Start()
    {
		foreach (string sku in SKUS) {
        	// Each SKU is mapped to the same id on the Google Play and iOS stores.
        	OpenIAB.mapSku(sku, OpenIAB_Android.STORE_GOOGLE, sku);
        	OpenIAB.mapSku(sku, OpenIAB_iOS.STORE, sku);
		}
        Initialize();
    }

    private void billingSupportedEvent()
    {
        mBInitialized = true;
        // Inventory is queried right after billing is confirmed, so purchases left unconsumed are
        // finished.
        OpenIAB.queryInventory();
        Debug.Log("billingSupportedEvent");
    }

    private void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
    }

    private void queryInventorySucceededEvent(Inventory inventory)
    {
        Debug.Log("queryInventorySucceededEvent: " + inventory);
        if (inventory != null)
        {
            System.Collections.Generic.List<Purchase> purchases = inventory.GetAllPurchases();
            foreach (Purchase item in purchases)
            {
                // Each such purchase goes through the same consume path, so its gems are granted
                // there.
                OpenIAB.consumeProduct(item);
            }
        }
    }

    private void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
    }

    private void purchaseSucceededEvent(Purchase purchase)
    {
        Debug.Log("purchaseSucceededEvent: " + purchase);
        OpenIAB.consumeProduct(purchase);
    }

    private void purchaseFailedEvent(int errorCode, string errorMessage)
    {
        Debug.Log("purchaseFailedEvent: " + errorMessage);
		NotificationCenter.defaultCenter.PostNotification(this, "OnPurchaseFailedNotifycation");
    }

    private void consumePurchaseSucceededEvent(Purchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase.Sku);
		
		string sku = purchase.Sku;
		// Throws KeyNotFoundException for an SKU not in SKUS.
		int gms = mSkuCoinMap[sku];
		DBHandler.instance.AddGem(gms);
		// SKUS[0] grants gems only; SKUS[1] also calls SetUnlimitedLife(1); every higher tier
		// calls SetUnlimitedLife(2). For example, index 2 adds 120 gems and calls
		// SetUnlimitedLife(2).
		if (sku == SKUS[1]) {
            DBHandler.instance.SetUnlimitedLife(1);
        } else if(sku != SKUS[0] && sku != SKUS[1]) {
            DBHandler.instance.SetUnlimitedLife(2);
		}
		// RewardFirstIap runs only while DBHandler's iap flag is still false, and the flag is set
		// right after, so the reward is given once.
		if (!DBHandler.instance.iap) {
			DBHandler.instance.RewardFirstIap();
		}
        DBHandler.instance.iap = true;
		
		NotificationCenter.defaultCenter.PostNotification(this, "OnPurchaseDoneNotifycation");
		
        System.Collections.Generic.Dictionary<string, string> dic = new System.Collections.Generic.Dictionary<string, string>();
        dic.Add("af_currency", "USD");
        // Revenue comes from REVENUE by SKU, for example 9.99 for index 2, reported in USD.
        dic.Add("af_revenue", mSkuRevenueMap[sku].ToString());
        dic.Add("af_quantity", "1");
        AppsFlyer.trackRichEvent("af_purchase", dic);
    }

    private void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
        NotificationCenter.defaultCenter.PostNotification(this, "OnPurchaseFailedNotifycation");
    }
    public void Initialize()
    {
		string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		
		Options options		= new Options();
		options.checkInventoryTimeoutMs 	= 20000;
		options.discoveryTimeoutMs			= 10000;
		// Inventory is not checked during init; billingSupportedEvent queries it explicitly.
		options.checkInventory				= false;
		options.verifyMode 					= OptionsVerifyMode.VERIFY_EVERYTHING;
		options.prefferedStoreNames 		= new string[] { OpenIAB_Android.STORE_GOOGLE };
		options.storeSearchStrategy 		= SearchStrategy.INSTALLER_THEN_BEST_FIT;
		options.storeKeys = new System.Collections.Generic.Dictionary<string, string>
		{
			{OpenIAB_Android.STORE_GOOGLE, key}
		};

        OpenIAB.init(options);
    }

    /// <summary>
    /// skuIndex indexes SKUS (0 to 5); any other value throws IndexOutOfRangeException.
    /// </summary>
    public void Purchase(int skuIndex)
    {
        OpenIAB.purchaseProduct(SKUS[skuIndex], string.Empty);
    }
}
