/*
 * Builds the store screen once the system loader reports it is initialised, placing one
 * StoreButton per box product in an evenly spaced column. While enabled it tracks purchase events:
 * a failure or cancellation shows an error popup, and a success shows a popup, waits for it to
 * close, then goes back through the view controller. m_purchasing is set when a purchase starts
 * and cleared on failure or after the success popup closes.
 */
using System.Collections;
using UnityEngine;

public class StoreView : MonoBehaviour
{
	[SerializeField] private float m_viewHeight;
	[SerializeField] private float m_productDefaultHeight;
	[SerializeField] private GameObject m_storeButtonPrefab;

	private bool m_purchasing;

	/// <summary>
	/// Waits one frame at a time until initialisation is done, since Setup reads the products from
	/// GameData.
	/// </summary>
	private IEnumerator Start()
	{
        while (!Fenlera.Singleton<SystemLoader>.Instance.IsInitialised())
        {
            yield return null;
        }

        Setup();
	}

	private void OnEnable()
	{
		Fenlera.Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade += OnSuccessfulPurchaseMade;
		Fenlera.Singleton<IAPOffers>.Instance.OnPurchaseFailure += OnPurchaseFailed;
		// A cancellation reuses the failure handler, so it also shows the error popup.
		Fenlera.Singleton<IAPOffers>.Instance.OnPurchaseCancelled += OnPurchaseFailed;
		Fenlera.Singleton<IAPOffers>.Instance.OnPurchaseStart += OnPurchaseStart;
	}

	private void OnDisable()
	{
		// The singleton may already be gone when this is disabled during teardown.
		if (Fenlera.Singleton<IAPOffers>.Instance != null)
		{
			Fenlera.Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade -= OnSuccessfulPurchaseMade;
			Fenlera.Singleton<IAPOffers>.Instance.OnPurchaseFailure -= OnPurchaseFailed;
			Fenlera.Singleton<IAPOffers>.Instance.OnPurchaseCancelled -= OnPurchaseFailed;
			Fenlera.Singleton<IAPOffers>.Instance.OnPurchaseStart -= OnPurchaseStart;
		}
	}

	private void OnPurchaseStart(IAPOfferType type)
	{
		m_purchasing = true;
	}

	private void OnPurchaseFailed(IAPOfferType type, System.Collections.Generic.Dictionary<string, object> dictionary)
	{
		Fenlera.Singleton<PopupController>.Instance.ShowPopup("COULT NOT COMPLETE PURCHASE");
		m_purchasing = false;
	}

	private void OnSuccessfulPurchaseMade(IAPOfferType type, IAPReceiptData receipt)
	{
		StartCoroutine(PurchaseCompleteCoroutine());
	}

	private IEnumerator PurchaseCompleteCoroutine()
	{
		Fenlera.Singleton<PopupController>.Instance.ShowPopup("YOUR PURCHASE WAS SUCCESSFUL");

		while (Fenlera.Singleton<PopupController>.Instance.IsVisible())
		{
			yield return null;
		}

		m_purchasing = false;

		Fenlera.Singleton<BonsaiViewController>.Instance.BackPressed();
	}

	public void Setup()
	{
		BoxIAP[] boxProducts = Fenlera.Singleton<GameData>.Instance.GetStoreProducts().GetBoxProducts();

		// Rows share the view height equally and are centred on zero: with a height of 300 and
		// three products, each row is 100 tall, with centres at 100, 0 and -100.
		float itemHeight = m_viewHeight / boxProducts.Length;
		float rowStart = (m_viewHeight - itemHeight) / 2;

		for (int i = 0; i < boxProducts.Length; i++)
		{
			GameObject button = Instantiate(m_storeButtonPrefab);
			// Setting parent keeps the world position, but localPosition is set right after, so
			// placement is relative to this view.
			button.transform.parent = transform;

			StoreButton storeButton = button.GetComponent<StoreButton>();
			storeButton.SetupWithIAP(boxProducts[i]);

			button.transform.localPosition = new Vector3(0, rowStart - (i * itemHeight));
			// Buttons shrink when a row is shorter than the default product height and are never
			// scaled up.
			button.transform.localScale = Vector3.one * Mathf.Min(1, itemHeight / m_productDefaultHeight);
		}
	}
}
