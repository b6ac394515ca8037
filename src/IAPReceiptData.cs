/*
 * Normalises a Google Play purchase into a receipt. The product id and signature are copied
 * directly, and seven purchase fields are packed into a dictionary that Newtonsoft.Json serialises
 * into the ReceiptInfo string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In an effort to standardize this data, I made the receipt information come in a JSON String
/// </summary>
public class IAPReceiptData
{
	public String ProductIdentifier { get; private set; }
	public String TransactionIdentifier { get; private set; }
	
	public String ReceiptInfo { get; private set; }

	public String Signature { get; private set; }
	
	
	public IAPReceiptData( GooglePurchase transaction )
	{
		// The product id is also repeated inside ReceiptInfo under the "productId" key.
		this.ProductIdentifier	= transaction.productId;
		
		var receiptInfoJSON = new Dictionary<string, object>();

		receiptInfoJSON.Add( "orderId", transaction.orderId );
		receiptInfoJSON.Add( "packageName", transaction.packageName );
		receiptInfoJSON.Add( "productId", transaction.productId );
		receiptInfoJSON.Add( "purchaseTime", transaction.purchaseTime );
		receiptInfoJSON.Add( "purchaseState", transaction.purchaseState );
		receiptInfoJSON.Add( "developerPayload", transaction.developerPayload );
		receiptInfoJSON.Add( "purchaseToken", transaction.purchaseToken );
		
		this.ReceiptInfo		= Newtonsoft.Json.JsonConvert.SerializeObject( receiptInfoJSON );
		
		this.Signature			= transaction.signature;

	}

	/// <summary>
	/// Leaves every property null.
	/// </summary>
	public IAPReceiptData()
	{
		
	}

	
	public override string ToString()
	{
		return string.Format("[IAPReceiptData: Receipt: {0} Signature: {1}]", ReceiptInfo, Signature );
	}


	
}
