/*
 * Describes a store item that grants a number of boxes. It looks up its offer in the IAP offers
 * singleton by product ID to start a purchase, check availability or show a price, and adds its
 * box count to the save data once a purchase completes.
 */
using UnityEngine;

[CreateAssetMenu]
public class BoxIAP : ScriptableObject 
{
	[IAPReference]
	[SerializeField] private string m_iapReference;
	[SerializeField] private string m_descriptionString;
	[SerializeField] private int m_boxCount;
	[SerializeField] private GameObject m_modelPrefab;

    public void DoPurchase()
    {
        IAPOfferType offer = Fenlera.Singleton<IAPOffers>.Instance.OfferForProductID(m_iapReference);

        Fenlera.Singleton<IAPOffers>.Instance.PurchaseItem(offer);
    }

    /// <summary>
    /// Only changes the in-memory count; StoreButton.PurchaseComplete saves right after calling
    /// this.
    /// </summary>
    public void OnPurchaseComplete()
    {
        Fenlera.Singleton<SaveDataManager>.Instance.GetSaveData().BoxesToOpen += m_boxCount;
    }

    public string ProductIdentifier
    {
        get { return m_iapReference; }
    }

    public string Description
    {
        get { return m_descriptionString; }
    }

    public int BoxCount
    {
        get { return m_boxCount; }
    }

    public bool ValidIAP
    {
        get { return Fenlera.Singleton<IAPOffers>.Instance.OfferForProductID(m_iapReference) != null; }
    }

    public string Price
    {
        get
        {
            IAPOfferType offer = Fenlera.Singleton<IAPOffers>.Instance.OfferForProductID(m_iapReference);

            if (offer != null)
            {
                return offer.GetPriceString();
            }

            // Shown when no offer matches the product ID.
            return "N/A";
        }
    }

	public GameObject ModelPrefab { get { return m_modelPrefab; } }
}
