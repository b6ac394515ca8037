using System.Collections;
using System.Collections.Generic;

public partial class IAPOfferProvider_GooglePlay
{
	/// <summary>
	/// The offers the store answered for become the valid ones, each with its price info; the
	/// main currency is the answer's. A consumable still owned (the app stopped before it was
	/// consumed) is consumed now, one at a time, so the player still receives it.
	/// </summary>
	IEnumerator OnProductInventoryReceiptSuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
	{
		m_validOffers = new List<IAPOfferType>();
		foreach (var offer in m_candidateOffers)
		{
			foreach (var skuInfo in skuInfos)
			{
				if (skuInfo.productId == offer.AndroidProductID)
				{
					offer.AndroidProductInfo = skuInfo;
					m_validOffers.Add(offer);
					m_mainCurrencyType = skuInfo.priceCurrencyCode;
					break;
				}
			}
		}

		DebugLog.Log("[IAPOfferProvider] Valid offers: " + m_validOffers.Count + " in " + m_mainCurrencyType);

		foreach (var purchase in purchases)
		{
			IAPOfferType offer = OfferForProductID(purchase.productId);
			if (offer != null && offer.isConsumable)
			{
				while (m_purchaseInProgess != null)
				{
					yield return null;
				}
				m_purchaseInProgess = offer;
				GoogleIAB.consumeProduct(purchase.productId);
			}
		}
	}
}
