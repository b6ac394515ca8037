/*
 * Amazon offer provider that reports itself unsupported on every platform, so the IAPOffers
 * platform scan never selects it. Setup and DoPurchase have empty bodies, and the query methods
 * read offer, user and marketplace fields.
 */
using System.Collections.Generic;

public class IAPOfferProvider_Amazon : IAPOfferProvider
{
	List<IAPOfferType> m_candidateOffers;
	List<IAPOfferType> m_validOffers;

	IAPOfferType m_currentlyPurchasing;

	string m_userId;
	string m_marketplace;

	public override bool IsSupportedForCurrentPlatform()
	{
		return false;
	}
	
	public override void Setup(List<IAPOfferType> withOffers)
	{

	}
	
	public override void DoPurchase(IAPOfferType offer)
	{

	}
	
	
	public override List<IAPOfferType> GetAllProducts()
	{
		return m_validOffers;
	}
	
	
	public override IAPOfferType OfferForProductID(string productId)
	{
		return m_validOffers.Find ( ot => ot.AmazonProductID == productId || ot.UniqueProductID == productId);
	}
	
	public override bool HasItems ()
	{
		// Items count as available only when there is at least one valid offer and both the user
		// id and the marketplace are non-empty.
		return m_validOffers != null && m_validOffers.Count > 0 && !string.IsNullOrEmpty( m_userId ) && !string.IsNullOrEmpty( m_marketplace );
	}
	
	public override bool IsProcessingPurchase()
	{
		return m_currentlyPurchasing != null;
	}

	public override string GetMainCurrencyType()
	{
		// The marketplace string doubles as the main currency type.
		return this.m_marketplace;
	}
	
}
