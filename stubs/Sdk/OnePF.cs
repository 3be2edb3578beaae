// Stand-in for the OpenIAB billing plug-in (OnePF), a billing service that is not rebuilt. Billing is
// supported, but a purchase answers unpaid (purchaseFailedEvent). Only a test's own call may make it
// pay: OpenIAB.TestPays = true, after which a purchase succeeds and its consume grants it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public enum OptionsVerifyMode { VERIFY_EVERYTHING }
	public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

	public class Options
	{
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public int checkInventoryTimeoutMs;
		public OptionsVerifyMode verifyMode;
		public SearchStrategy storeSearchStrategy;
		public string[] prefferedStoreNames = new string[0];
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
	}

	public class Purchase
	{
		public string Sku { get; internal set; }
		public override string ToString() { return "Purchase " + Sku; }
	}

	public class Inventory
	{
		readonly List<Purchase> m_purchases;
		internal Inventory(List<Purchase> purchases) { m_purchases = purchases; }
		public List<Purchase> GetAllPurchases() { return new List<Purchase>(m_purchases); }
	}

	public static class OpenIAB_Android { public const string STORE_GOOGLE = "STORE_GOOGLE"; }
	public static class OpenIAB_iOS { public const string STORE = "STORE"; }

	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void InventoryQueried(Inventory i) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(i); }
		internal static void InventoryFailed(string e) { if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(e); }
		internal static void Purchased(Purchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
		internal static void PurchaseFailed(int c, string e) { if (purchaseFailedEvent != null) purchaseFailedEvent(c, e); }
		internal static void Consumed(Purchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
		internal static void ConsumeFailed(string e) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(e); }
	}

	public static class OpenIAB
	{
		static readonly Dictionary<string, string> s_skuMap = new Dictionary<string, string>();
		static readonly List<Purchase> s_owned = new List<Purchase>();
		static bool s_bInitialized;
		static OpenIAB() { Engine.Resetting += () => { s_owned.Clear(); s_bInitialized = false; }; }

		/// <summary>Whether purchases are paid. Off: every purchase fails unpaid. Only the tests reach it.</summary>
		internal static bool TestPays { get; set; }

		/// <summary>
		/// The mapping is kept, but no call in this stub reads it, so purchases use the sku as
		/// given.
		/// </summary>
		public static void mapSku(string sku, string storeName, string storeSku) { s_skuMap[storeName + "/" + sku] = storeSku; }
		/// <summary>
		/// Options are ignored and no store is searched; billing is always reported supported
		/// through Engine.Later, and billingNotSupportedEvent is never raised.
		/// </summary>
		public static void init(Options options)
		{
			s_bInitialized = true;
			Engine.Later(OpenIABEventManager.BillingSupported);
		}
		public static void queryInventory()
		{
			if (!s_bInitialized) { Engine.Later(() => OpenIABEventManager.InventoryFailed("Billing not initialized")); return; }
			Inventory inv = new Inventory(new List<Purchase>(s_owned));
			Engine.Later(() => OpenIABEventManager.InventoryQueried(inv));
		}
		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			// No store screen opens: without TestPays every purchase fails, and with it the sku is
			// owned at once; the payload is ignored.
			if (!s_bInitialized || !TestPays)
			{
				Engine.Later(() => OpenIABEventManager.PurchaseFailed(-1005, "Purchase of " + sku + " was not paid"));
				return;
			}
			Purchase p = new Purchase { Sku = sku };
			s_owned.Add(p);
			Engine.Later(() => OpenIABEventManager.Purchased(p));
		}
		public static void consumeProduct(Purchase purchase)
		{
			if (!s_owned.Remove(purchase)) { Engine.Later(() => OpenIABEventManager.ConsumeFailed("Item not owned: " + purchase.Sku)); return; }
			Engine.Later(() => OpenIABEventManager.Consumed(purchase));
		}
	}
}
