/*
 * Drives Google Play billing on Android through the GoogleIAB plugin and its manager's static
 * events. Start subscribes the handlers and calls init. The billing-supported event marks the
 * provider ready, while a not-supported event retries init after m_retryDelay. Setup keeps the
 * offers that have an Android id as candidates and queries their inventory, or waits and calls
 * itself again while billing is not ready. A purchase stores the matched offer in
 * m_purchaseInProgess, which the purchase and consume handlers read to report success or failure
 * before clearing it; consumables are consumed before success is reported.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class IAPOfferProvider_GooglePlay : IAPOfferProvider
{
	//This should not be here...
	[SerializeField]
	string m_androidKey;

	/// <summary>
	/// m_candidateOffers holds the offers last sent for querying, which every delayed retry
	/// re-submits; m_validOffers is the list that item checks, lookups and purchases search.
	/// </summary>
	List<IAPOfferType> m_candidateOffers;
	List<IAPOfferType> m_validOffers;

	/// <summary>
	/// Set by DoPurchase and cleared by the success and failure handlers; while it is non-null,
	/// Setup does nothing.
	/// </summary>
	IAPOfferType m_purchaseInProgess = null;

	/// <summary>
	/// Set to true only by the billing-supported event; nothing here resets it.
	/// </summary>
	bool m_initialised = false;
	
	[SerializeField]
	float m_retryDelay = 5.0f;

	string m_mainCurrencyType = "UNKNOWN";

	#region Provider interface

	public override bool IsSupportedForCurrentPlatform()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	public override bool HasItems()
	{
		return m_validOffers != null && m_validOffers.Count > 0;
	}

	public override bool IsProcessingPurchase()
	{
		return m_purchaseInProgess != null;
	}

	public override string GetMainCurrencyType()
	{
		return m_mainCurrencyType;
	}

	public override List<IAPOfferType> GetAllProducts()
	{
		return m_validOffers;
	}

	public override void Setup(List<IAPOfferType> withOffers)
	{
		// Cancels any pending retry so repeated calls do not stack timers; this also stops every
		// other coroutine running on this component.
		StopAllCoroutines();
		// Null or empty input, or a purchase in flight, makes the call a no-op, so a retry that
		// runs while m_candidateOffers is still null does nothing.
		if (withOffers != null && withOffers.Count > 0 && !IsProcessingPurchase())
		{
			DebugLog.Log ("[IAPOfferProvider] Querying Inventory with Items:");
			// A fresh list is built even when withOffers is the current m_candidateOffers, as on
			// retries, so the loop reads the old list while filling the new one.
			m_candidateOffers = new List<IAPOfferType>();

			List<string> validSkus = new List<string> ();

			foreach( var offer in withOffers )
			{
				// Offers without an Android product id are dropped: three offers where one has an
				// empty id give two candidates and two SKUs.
				if( string.IsNullOrEmpty(offer.AndroidProductID) == false )
				{
					DebugLog.Log("[IAPOfferProvider] " + offer.AndroidProductID );

					m_candidateOffers.Add( offer );
					validSkus.Add( offer.AndroidProductID );
				}
			}

			if( m_initialised )
			{
                GoogleIAB.queryInventory(validSkus.ToArray());
			}
			else
			{
				// Before billing is ready, waits m_retryDelay and calls Setup again with the
				// stored candidates, repeating until init has succeeded.
				StartCoroutine( WaitAndRetryProductQuery() );
			}
		}
	}

	public override void DoPurchase(IAPOfferType offer)
	{
		DebugLog.Log("[IAPOfferProvider] DoPurchase: " + offer.AndroidProductID);
		if ( HasItems() )
		{
			
			// The purchase is tracked by the matching entry from the valid list rather than the
			// passed-in object, so the handlers report that instance.
			m_purchaseInProgess = m_validOffers.Find( ot => ot.AndroidProductID == offer.AndroidProductID );
            GoogleIAB.purchaseProduct(m_purchaseInProgess.AndroidProductID, "abcdefg");

		} else {
			DebugLog.LogWarning("[IAPOfferProvider] No Valid Offers to Purchase!");
		}
	}

	public override IAPOfferType OfferForProductID(string productId)
	{
		if( HasItems() )
		{
			return m_validOffers.Find( ot => ot.AndroidProductID == productId || ot.UniqueProductID == productId );
		}

		return null;
	}

	void Start()
	{
		if( IsSupportedForCurrentPlatform() )
		{
	        // These events are fired when the Google IAB initial load is done
	        GoogleIABManager.billingSupportedEvent += ()=> {
				DebugLog.Log("[IAPOfferProvider] Billing Supported!" );
				m_initialised = true;
			};
			GoogleIABManager.billingNotSupportedEvent += (message)=> {
				DebugLog.Log("[IAPOfferProvider] Billing not supported: " + message + ". Retrying in " + m_retryDelay + " seconds..." );
				// Each not-supported event schedules another init after the delay, so init repeats
				// until billing is supported.
				StartCoroutine( WaitAndRetryInit() );
			};

			// These events are fired when a purchase is successful or fails
	        GoogleIABManager.purchaseSucceededEvent += (GooglePurchase purchaseInfo) => {

				if( m_purchaseInProgess != null )
				{
					// Consumables are not reported yet: success waits for the consume-succeeded
					// event, and m_purchaseInProgess stays set until then.
					if( m_purchaseInProgess.isConsumable )
					{
						DebugLog.Log("[IAPOfferProvider] Attempting to Consume: " + m_purchaseInProgess.AndroidProductID );

						GoogleIAB.consumeProduct( m_purchaseInProgess.AndroidProductID );
					} else {

						var receiptData = new IAPReceiptData( purchaseInfo );

						HandlePurchaseSuccess( m_purchaseInProgess, receiptData );
						m_purchaseInProgess = null;
					}
					
				} else {
					DebugLog.LogError("[IAPOfferProvider] GoogleIABManager.purchaseSucceededEvent - m_purchaseInProgress is null!");
				}

			};

	        GoogleIABManager.purchaseFailedEvent += (string message ) => {

				var failData = new Dictionary<string, object>();
				failData.Add( "reason", message );
				
				// Reports the failure with whatever offer was in progress, which may be null, then
				// clears it and re-queries the inventory after the delay.
				HandlePurchaseFailure( m_purchaseInProgess, failData );
				m_purchaseInProgess = null;
				
				StartCoroutine( WaitAndRetryProductQuery() );
			};

	        GoogleIABManager.consumePurchaseSucceededEvent += (GooglePurchase purchaseInfo) => {

				if( m_purchaseInProgess != null )
				{
					DebugLog.Log("[IAPOfferProvider] Consumed: " + m_purchaseInProgess.AndroidProductID );

					var receiptData = new IAPReceiptData( purchaseInfo );
					
					HandlePurchaseSuccess( m_purchaseInProgess, receiptData );
					m_purchaseInProgess = null;
				} else {
					DebugLog.LogError("[IAPOfferProvider] Attempting to consume an <UNKNOWN> Product! Cannot Award Player with Product..");
				}
			};
	
	        GoogleIABManager.consumePurchaseFailedEvent += (string reason ) => {
				
				if( m_purchaseInProgess != null )
				{
					DebugLog.Log("[IAPOfferProvider] Failed to Consume: " + m_purchaseInProgess.AndroidProductID + "("+reason+"). Retrying..");
					// Consume failures retry at once with no delay, and the offer stays marked in
					// progress until a consume succeeds.
					GoogleIAB.consumeProduct( m_purchaseInProgess.AndroidProductID );

				}
				else
				{
					DebugLog.LogWarning("[IAPOfferProvider] Failed to Consume an <UNKNOWN> Product("+reason+")...");
					StartCoroutine( WaitAndRetryProductQuery() );
				}
			};
			
	        GoogleIABManager.queryInventoryFailedEvent += error => {
				
				DebugLog.LogWarning("[IAPOfferProvider] query inventory failed: " + error );
				StartCoroutine( WaitAndRetryProductQuery() );
				
			};
			GoogleIABManager.queryInventorySucceededEvent += ( existingPurchases, validSkuInfo ) => {
				// Inventory results are handled in a coroutine, which a later Setup call would
				// cancel through StopAllCoroutines.
				StartCoroutine( OnProductInventoryReceiptSuccess( existingPurchases, validSkuInfo ) );
			};


			// All handlers are attached before init, so they are in place when the result of init
			// arrives.
			GoogleIAB.init( m_androidKey );
		}
		
	}

	void OnApplicationPause( bool paused )
	{
		// On resume, the candidate offers are queried again after the delay.
		if( !paused && IsSupportedForCurrentPlatform() )
		{
			StartCoroutine( WaitAndRetryProductQuery() );
		}
	}

	IEnumerator WaitAndRetryProductQuery()
	{
		yield return new WaitForSeconds( m_retryDelay );
		
		this.Setup( m_candidateOffers );
	}

	IEnumerator WaitAndRetryInit()
	{
		yield return new WaitForSeconds( m_retryDelay );
		GoogleIAB.init( m_androidKey );
	}
	
	#endregion



}
