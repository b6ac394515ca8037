/*
 * Declares a realtime-update record built from a loosely typed dictionary, plus a Facebook offer
 * provider chosen only on WebGL and the web-player platforms. Only the three [JsonProperty] fields
 * of the record take part in JSON. The provider's setup and purchase bodies are empty. Its item
 * checks and lookups work off its valid-offer list, and its currency code starts as "UNKNOWN".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class RealtimeUpdateData
{
	[JsonProperty]
	public RealtimeUpdateStatus Status;
	[JsonProperty]
	public string ProductID;
	[JsonProperty]
	public long TransactionID;
	/// <summary>
	/// Each numeric value must be boxed as a long, because unboxing an int or other type through
	/// the (long) cast throws InvalidCastException. A missing key throws KeyNotFoundException. The
	/// transaction id comes from the "PaymentID" key.
	/// </summary>
	public RealtimeUpdateData( Dictionary<string, object> data )
	{
		Status = (RealtimeUpdateStatus)(long)data["Status"];
		ProductID = (string)data["ProductID"];
		TransactionID = (long)data["PaymentID"];
	}
}

public class IAPOfferProvider_Facebook : IAPOfferProvider
{
	[SerializeField]
	[NamedText]
	string m_failureTextUnverified;
	
	[NamedText]
	[SerializeField]
	string m_failureTextUnknownError;
	
	[NamedText]
	[SerializeField]
	string m_failureTextWaitForUpdate;
	
	bool m_initialised = false;
	string m_currencyCode = "UNKNOWN";

	List<IAPOfferType> m_candidateOffers;
	List<IAPOfferType> m_validOffers;
	
	IAPOfferType m_purchaseInProgress = null;

	#region Provider interface

	public override bool IsSupportedForCurrentPlatform()
	{
		return Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer;
	}
	
	public override void Setup(List<IAPOfferType> withOffers)
	{

	}
	
	public override void DoPurchase(IAPOfferType offer)
	{

	}

	public override IAPOfferType OfferForProductID(string productId)
	{
		if( HasItems() )
		{
			// Matches either the Facebook product URL or the shared unique id, returning the first
			// hit, or null when nothing matches.
			return m_validOffers.Find( ot => ot.FacebookProductURL == productId || ot.UniqueProductID == productId );
		}
		
		return null;
	}
	
	public override bool HasItems()
	{
		return m_validOffers != null && m_validOffers.Count > 0;
	}

	public override bool IsProcessingPurchase()
	{
		return m_purchaseInProgress != null;
	}

	public override string GetMainCurrencyType()
	{
		return m_currencyCode;
	}
	

	public override List<IAPOfferType> GetAllProducts()
	{
		return m_validOffers;
	}

	#endregion
}
