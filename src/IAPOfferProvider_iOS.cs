/*
 * iOS offer provider, selected only on iPhone player builds, whose setup and purchase bodies are
 * empty. Its item checks and lookups read the valid-offer list, and its currency type starts as
 * "UNKNOWN".
 */
using System.Collections.Generic;
using UnityEngine;

public class IAPOfferProvider_iOS : IAPOfferProvider
{

	List<IAPOfferType> m_candidateOffers;
	List<IAPOfferType> m_validOffers;
	
	IAPOfferType m_currentPurchase;

[SerializeField]
	float m_retryDelay = 5.0f;

	string m_mainCurrencyType = "UNKNOWN";

	#region Provider interface
	public override bool IsSupportedForCurrentPlatform()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}
		
	public override bool HasItems()
	{
		return m_validOffers != null && m_validOffers.Count > 0;
	}
	
	public override bool IsProcessingPurchase()
	{
		return m_currentPurchase != null;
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

	}
	
	public override void DoPurchase(IAPOfferType offer)
	{

	}
	
	
	
	public override IAPOfferType OfferForProductID(string productId)
	{
		if( HasItems() )
		{
			// Finds the first offer whose iOS product id or shared unique id equals productId;
			// returns null when none matches or there are no items.
			return m_validOffers.Find( ot => ot.iOSProductID == productId || ot.UniqueProductID == productId );
		}
		
		return null;
	}
	
	#endregion 
	

}
