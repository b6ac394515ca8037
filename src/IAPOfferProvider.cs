using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One store's purchase flow. IAPOffers uses the first provider that supports the current
/// platform and forwards its events.
/// </summary>
public abstract class IAPOfferProvider : MonoBehaviour
{
	public event Action<IAPOfferType, IAPReceiptData> OnSuccessfulPurchaseMade;
	public event Action<IAPOfferType, Dictionary<string, object>> OnPurchaseFailure;
	public event Action<IAPOfferType, Dictionary<string, object>> OnPurchaseCancelled;

	public abstract bool IsSupportedForCurrentPlatform();
	public abstract bool HasItems();
	public abstract bool IsProcessingPurchase();
	public abstract string GetMainCurrencyType();
	public abstract List<IAPOfferType> GetAllProducts();
	public abstract void Setup(List<IAPOfferType> withOffers);
	public abstract void DoPurchase(IAPOfferType offer);
	public abstract IAPOfferType OfferForProductID(string productId);

	/// <summary>
	/// True only for a provider that fakes purchases in the editor.
	/// </summary>
	public virtual bool IsEditorProvider()
	{
		return false;
	}

	/// <summary>
	/// Consumable offers leave nothing to restore unless a store overrides this.
	/// </summary>
	public virtual void RestorePurchases()
	{
	}

	protected void HandlePurchaseSuccess(IAPOfferType offer, IAPReceiptData receipt)
	{
		if (OnSuccessfulPurchaseMade != null)
		{
			OnSuccessfulPurchaseMade(offer, receipt);
		}
	}

	protected void HandlePurchaseFailure(IAPOfferType offer, Dictionary<string, object> failData)
	{
		if (OnPurchaseFailure != null)
		{
			OnPurchaseFailure(offer, failData);
		}
	}
}
