// Stand-in for the Google Play in-app billing plug-in (GoogleIAB calls, GoogleIABManager events a frame later).
// The store's prices come from GoogleIAB.json in the player's data folder, read when asked:
// SKU -> {"price": "$0.99", "priceAmountMicros": 990000, "priceCurrencyCode": "USD"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public enum GooglePurchaseState { Purchased }

public class GooglePurchase
{
	public string packageName, orderId, productId, developerPayload, purchaseToken, signature;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
	public string productId, type, price, priceCurrencyCode, priceAmountMicros;
}

public static class GoogleIAB
{
	static bool s_initialised, s_purchasesSucceed;
	static int s_orders;
	static readonly Dictionary<string, GoogleSkuInfo> s_skuDetails = new Dictionary<string, GoogleSkuInfo>();
	/// <summary>
	/// Owned items live only in memory here, so they are gone when the app restarts, whereas Google
	/// Play keeps them until consumed and returns them in each inventory query.
	/// </summary>
	static readonly Dictionary<string, GooglePurchase> s_owned = new Dictionary<string, GooglePurchase>();

	// Test hooks (not part of the plug-in): the store's price table, and whether a purchase gets paid. Player.Reset clears them.
	public static void SetSkuDetails(string sku, string priceText, long priceMicros, string currencyCode)
	{
		s_skuDetails[sku] = new GoogleSkuInfo { productId = sku, type = "inapp", price = priceText, priceAmountMicros = priceMicros.ToString(), priceCurrencyCode = currencyCode };
	}

	public static void SetPurchasesSucceed(bool succeed) { s_purchasesSucceed = succeed; }

	// The player's Reset ends the app: purchases and the test hooks go.
	static GoogleIAB() { Player.Resetting += Shutdown; }

	static void Shutdown()
	{
		s_initialised = s_purchasesSucceed = false;
		s_owned.Clear();
		s_skuDetails.Clear();
	}

	public static void init(string publicKey)
	{
		Debug.Log("[GoogleIAB] init " + publicKey);
		s_initialised = true;
		// Billing is always reported as supported here, and billingNotSupportedEvent is never
		// raised; the plug-in raises it when the device's Play billing service cannot be set up.
		GoogleIABManager.Later(GoogleIABManager.RaiseBillingSupported);
	}

	public static void queryInventory(string[] skus)
	{
		Debug.Log("[GoogleIAB] queryInventory " + string.Join(", ", skus));
		if (!s_initialised)
		{
			GoogleIABManager.Later(() => GoogleIABManager.RaiseQueryInventoryFailed("Billing service is not set up"));
			return;
		}
		List<GooglePurchase> purchases = s_owned.Values.ToList();
		string path = Path.Combine(Application.persistentDataPath, "GoogleIAB.json");
		Dictionary<string, GoogleSkuInfo> listed = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, GoogleSkuInfo>>(File.ReadAllText(path)) : new Dictionary<string, GoogleSkuInfo>();
		foreach (KeyValuePair<string, GoogleSkuInfo> l in listed) { l.Value.productId = l.Key; l.Value.type = "inapp"; }
		// A SKU with no price is still returned here, with empty fields, whereas Google Play
		// leaves products it does not know out of the details.
		List<GoogleSkuInfo> skuInfo = skus.Select(s => s_skuDetails.TryGetValue(s, out GoogleSkuInfo i) || listed.TryGetValue(s, out i) ? i
			: new GoogleSkuInfo { productId = s, type = "inapp", price = "", priceAmountMicros = "", priceCurrencyCode = "" }).ToList();
		GoogleIABManager.Later(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfo));
	}

	public static void purchaseProduct(string sku, string developerPayload = "")
	{
		if (!s_initialised || !s_purchasesSucceed)
		{
			// No Google Play purchase screen appears here; SetPurchasesSucceed alone decides the
			// outcome.
			string reason = s_initialised ? "Purchase failed: not paid (response: 1:User Canceled)" : "Billing service is not set up";
			Debug.Log("[GoogleIAB] purchaseProduct " + sku + " -> " + reason);
			GoogleIABManager.Later(() => GoogleIABManager.RaisePurchaseFailed(reason));
			return;
		}
		// The package name and signature are left empty, whereas Google Play fills in the app's
		// package and signs the purchase data.
		GooglePurchase p = new GooglePurchase {
			packageName = "", orderId = "GPA." + (++s_orders).ToString("0000"), productId = sku, developerPayload = developerPayload,
			purchaseToken = Guid.NewGuid().ToString("N"), signature = "", purchaseState = GooglePurchaseState.Purchased,
			purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
		s_owned[sku] = p;
		Debug.Log("[GoogleIAB] purchaseProduct " + sku + " -> purchased " + p.orderId);
		GoogleIABManager.Later(() => GoogleIABManager.RaisePurchaseSucceeded(p));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase p;
		bool owned = s_owned.TryGetValue(sku, out p);
		Debug.Log("[GoogleIAB] consumeProduct " + sku + (owned ? " -> consumed" : " -> not owned"));
		// Consuming only drops the item from memory here, while the plug-in has Google Play
		// consume it on its servers.
		s_owned.Remove(sku);
		if (owned) GoogleIABManager.Later(() => GoogleIABManager.RaiseConsumeSucceeded(p));
		else GoogleIABManager.Later(() => GoogleIABManager.RaiseConsumeFailed("Item not owned: " + sku));
	}
}

public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager s_instance;
	readonly List<KeyValuePair<int, Action>> m_pending = new List<KeyValuePair<int, Action>>();

	internal static void Later(Action raise)
	{
		if (s_instance == null)
		{
			GameObject go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<GoogleIABManager>();
		}
		s_instance.m_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, raise));
	}

	internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { queryInventorySucceededEvent?.Invoke(p, s); }
	internal static void RaiseQueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
	internal static void RaisePurchaseSucceeded(GooglePurchase p) { purchaseSucceededEvent?.Invoke(p); }
	internal static void RaisePurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
	internal static void RaiseConsumeSucceeded(GooglePurchase p) { consumePurchaseSucceededEvent?.Invoke(p); }
	internal static void RaiseConsumeFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }

	void Update()
	{
		// Answers come on a frame after the call, as the plug-in's messages from the Java side do.
		List<KeyValuePair<int, Action>> due = m_pending.FindAll(p => p.Key < Time.frameCount);
		m_pending.RemoveAll(p => p.Key < Time.frameCount);
		foreach (KeyValuePair<int, Action> p in due) p.Value();
	}

	// The player's Reset ends the app, and its listeners with it.
	static GoogleIABManager()
	{
		Player.Resetting += () => {
			billingSupportedEvent = null; billingNotSupportedEvent = null;
			queryInventorySucceededEvent = null; queryInventoryFailedEvent = null;
			purchaseSucceededEvent = null; purchaseFailedEvent = null;
			consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
		};
	}
}
