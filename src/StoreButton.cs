/*
 * Shows one box product's description, price and model, and on click starts its purchase unless a
 * popup is open. It listens for successful purchases from the IAP offers singleton and, when the
 * product ID matches its own, grants the boxes and saves.
 */
using UnityEngine;

public class StoreButton : MonoBehaviour
{
	[SerializeField] private TextMesh m_descriptionText;
	[SerializeField] private TextMesh m_priceText;
	[SerializeField] private Transform m_modelContentTransform;

	private BoxIAP m_iap;

	private void Start()
	{
		// Subscribed only in Start, so purchase events are handled even while this object is
		// inactive.
		Fenlera.Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade += OnSuccessfulPurchaseMade;
	}

	/// <summary>
	/// Refreshes the text on re-enable so the price shows offers loaded since then; before
	/// SetupWithIAP nothing is set.
	/// </summary>
	private void OnEnable()
	{
		if (m_iap != null)
		{
			m_descriptionText.text = m_iap.Description;
			m_priceText.text = m_iap.Price;
		}
	}

	public void SetupWithIAP(BoxIAP iap)
	{
		m_iap = iap;
		m_descriptionText.text = m_iap.Description;
		m_priceText.text = m_iap.Price;

		GameObject model = Instantiate(iap.ModelPrefab);
		model.transform.SetParent(m_modelContentTransform, false);
	}

	/// <summary>
	/// Clicks are ignored while a popup is visible; SetupWithIAP must have run first, since m_iap
	/// is read here.
	/// </summary>
	public void OnMouseUp()
	{
		if (!Fenlera.Singleton<PopupController>.Instance.IsVisible())
		{
			if (m_iap.ValidIAP)
			{
				m_iap.DoPurchase();
			}
			else
			{
				Fenlera.Singleton<PopupController>.Instance.ShowPopup("PURCHASE NOT AVAILABLE");
			}
		}
	}

	private void OnSuccessfulPurchaseMade(IAPOfferType type, IAPReceiptData receipt)
	{
		if (type.UniqueProductID == m_iap.ProductIdentifier)
		{
			PurchaseComplete();
		}
	}

	private void PurchaseComplete()
	{
		m_iap.OnPurchaseComplete();
		Fenlera.Singleton<SaveDataManager>.Instance.Save();
	}
}
