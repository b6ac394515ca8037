/*
 * Minimal IAP asset that looks up its offer by product ID and starts a purchase; completing a
 * purchase does nothing.
 */
using UnityEngine;

public class ExampleIAPObject : ScriptableObject 
{
    [SerializeField]
    [IAPReference]
    private string m_iapReference;

    public void DoPurchase()
    {
        IAPOfferType offer = Fenlera.Singleton<IAPOffers>.Instance.OfferForProductID(m_iapReference);

        Fenlera.Singleton<IAPOffers>.Instance.PurchaseItem(offer);
    }

    public void OnPurchaseComplete()
    {
    }
}
