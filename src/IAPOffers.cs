/*
 * Provides a single entry point for in-app purchases that delegates to whichever configured
 * provider supports the running platform. The provider is found lazily on first use and then
 * cached. Every query, setup, purchase and restore call, and three of the four events, forward
 * straight to it, so those handlers are stored on the provider itself. A currency-code-to-symbol
 * table, filled in Start, backs GetCurrencySymbol, which falls back to the code itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPOffers : Fenlera.Singleton<IAPOffers>
{
	/// <summary>
	/// Order matters: the first provider in this list that reports platform support is the one
	/// used.
	/// </summary>
	[SerializeField]
	List<IAPOfferProvider> m_providers;

	IAPOfferProvider m_currentProvider;


	Dictionary<string, string> m_currencyCodeToSymbol = new Dictionary<string, string> ();
	
	/// <summary>
	/// Adding or removing a handler resolves the provider, so subscribing before any provider has
	/// been found triggers the platform scan.
	/// </summary>
	public event Action<IAPOfferType, IAPReceiptData> OnSuccessfulPurchaseMade
	{
		add { CurrentProvider.OnSuccessfulPurchaseMade += value; }
		remove { CurrentProvider.OnSuccessfulPurchaseMade -= value; }
		
	}
	
	public event Action<IAPOfferType, Dictionary<string, object>> OnPurchaseFailure
	{
		add { CurrentProvider.OnPurchaseFailure += value; }
		remove { CurrentProvider.OnPurchaseFailure -= value; }
		
	}
	
	public event Action<IAPOfferType, Dictionary<string, object>> OnPurchaseCancelled
	{
		add { CurrentProvider.OnPurchaseCancelled += value; }
		remove { CurrentProvider.OnPurchaseCancelled -= value; }
		
	}
	
	/// <summary>
	/// Held here rather than on the provider, and raised by PurchaseItem before the provider is
	/// asked to buy.
	/// </summary>
	public event Action<IAPOfferType> OnPurchaseStart;

	IAPOfferProvider CurrentProvider{
		get{
			// If no provider reports support, the field stays null, so the scan reruns on every
			// access and null is returned.
			if( m_currentProvider == null )
			{
				foreach( IAPOfferProvider provider in m_providers )
				{
					if( provider.IsSupportedForCurrentPlatform() )
					{
						m_currentProvider = provider;
						break;
					}
				}

				DebugLog.Log( "[IAPOffers] Using Provider: " + m_currentProvider );
			}

			return m_currentProvider;

		}
	}

	public bool HasItems{
		get{ return CurrentProvider.HasItems();}
	}

	public bool ProcessingPurchase{
		get{ return CurrentProvider.IsProcessingPurchase();}
	}

	public string MainCurrencyType{
		get{ return CurrentProvider.GetMainCurrencyType();}
	}

	public bool IsEditorProvider
	{
		get{ return CurrentProvider.IsEditorProvider(); }
	}
	
	public void SetUpFromJson( List<IAPOfferType> withOffers )
	{
		CurrentProvider.Setup( withOffers );
	}

	public List<IAPOfferType> GetAllProducts()
	{
		return CurrentProvider.GetAllProducts();
	}

	public void PurchaseItem( IAPOfferType offer )
	{
		if( OnPurchaseStart != null )
		{
			// Fires even if the provider then declines the purchase; the Google Play provider with
			// no valid offers, for example, only logs a warning.
			OnPurchaseStart( offer );
		}

		CurrentProvider.DoPurchase( offer );
	}

	public void RestorePurchases()
	{
		CurrentProvider.RestorePurchases();
	}
	
	public IAPOfferType OfferForProductID( string productId )
	{
		return CurrentProvider.OfferForProductID( productId );
	}

	public string GetCurrencySymbol( string currencyCode )
	{	
		string symbol = null;
		// A null code throws ArgumentNullException here. A missing code leaves symbol null, so
		// "XYZ" returns "XYZ".
		m_currencyCodeToSymbol.TryGetValue(currencyCode, out symbol);
		// Only null triggers the fallback: codes mapped to an empty string, such as BYR, AMD and
		// GEL, return an empty string rather than the code.
		if (symbol == null)
		{
			symbol = currencyCode;
		}
		
		return symbol;
	}
	
	void Start()
	{
		// Until Start runs, the table is empty and every lookup returns the code itself. Repeated
		// keys overwrite, so the last line for a code wins: CHF ends as "sFr." after the two
		// "SFr." entries.
		m_currencyCodeToSymbol ["SAR"] = "ر.س.\u200F";
		m_currencyCodeToSymbol ["BGN"] = "лв.";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["TWD"] = "NT$";
		m_currencyCodeToSymbol ["CZK"] = "Kč";
		m_currencyCodeToSymbol ["DKK"] = "kr";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["USD"] = "$"; // US Dollar
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["ILS"] = "₪";
		m_currencyCodeToSymbol ["HUF"] = "Ft";
		m_currencyCodeToSymbol ["ISK"] = "kr.";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["JPY"] = "¥";
		m_currencyCodeToSymbol ["KRW"] = "￦";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["NOK"] = "kr";
		m_currencyCodeToSymbol ["PLN"] = "zł";
		m_currencyCodeToSymbol ["BRL"] = "R$ "; // Prefix
		m_currencyCodeToSymbol ["ROL"] = "lei";
		m_currencyCodeToSymbol ["RUR"] = "р.";
		m_currencyCodeToSymbol ["HRK"] = "Kn"; // Uppercase "K", lowercase "n"
		m_currencyCodeToSymbol ["SKK"] = "Sk";
		m_currencyCodeToSymbol ["ALL"] = "Lek";
		m_currencyCodeToSymbol ["SEK"] = "kr";
		m_currencyCodeToSymbol ["THB"] = "฿";
		m_currencyCodeToSymbol ["TRL"] = "TL";
		m_currencyCodeToSymbol ["IDR"] = "Rp";
		m_currencyCodeToSymbol ["UAH"] = "грн.";
		m_currencyCodeToSymbol ["BYR"] = string.Empty;
		m_currencyCodeToSymbol ["SIT"] = "SIT";
		m_currencyCodeToSymbol ["EEK"] = "kr";
		m_currencyCodeToSymbol ["LVL"] = "Ls";
		m_currencyCodeToSymbol ["LTL"] = "Lt";
		m_currencyCodeToSymbol ["IRR"] = "﷼";
		m_currencyCodeToSymbol ["VND"] = "đ";
		m_currencyCodeToSymbol ["AMD"] = string.Empty;
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["MKD"] = "Den";
		m_currencyCodeToSymbol ["ZAR"] = "R";
		m_currencyCodeToSymbol ["GEL"] = string.Empty;
		m_currencyCodeToSymbol ["DKK"] = "kr";
		m_currencyCodeToSymbol ["INR"] = "रु";
		m_currencyCodeToSymbol ["KES"] = "KSh";
		m_currencyCodeToSymbol ["INR"] = "રુ";
		m_currencyCodeToSymbol ["INR"] = "ரூ";
		m_currencyCodeToSymbol ["INR"] = "రూ.";
		m_currencyCodeToSymbol ["INR"] = "रु";
		m_currencyCodeToSymbol ["INR"] = "रु";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["INR"] = "रु";
		m_currencyCodeToSymbol ["IQD"] = "د.ع.\u200F";
		m_currencyCodeToSymbol ["CNY"] = "￥";
		m_currencyCodeToSymbol ["CHF"] = "SFr.";
		m_currencyCodeToSymbol ["GBP"] = "£";
		m_currencyCodeToSymbol ["MXN"] = "$";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["CHF"] = "SFr.";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["NOK"] = "kr";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["EGP"] = "ج.م.\u200F";
		m_currencyCodeToSymbol ["HKD"] = "HK$";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["AUD"] = "$";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["CAD"] = "$";
		m_currencyCodeToSymbol ["LYD"] = "د.ل.\u200F";
		m_currencyCodeToSymbol ["SGD"] = "S$";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["CAD"] = "$";
		m_currencyCodeToSymbol ["GTQ"] = "Q";
		m_currencyCodeToSymbol ["CHF"] = "sFr.";
		m_currencyCodeToSymbol ["DZD"] = "د.ج.\u200F";
		m_currencyCodeToSymbol ["MOP"] = "P";
		m_currencyCodeToSymbol ["NZD"] = "$";
		m_currencyCodeToSymbol ["CRC"] = "CRC";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["MAD"] = "د.م.\u200F";
		m_currencyCodeToSymbol ["EUR"] = "€";
		m_currencyCodeToSymbol ["PAB"] = "B/";
		m_currencyCodeToSymbol ["TND"] = "د.ت.\u200F";
		m_currencyCodeToSymbol ["ZAR"] = "R";
		m_currencyCodeToSymbol ["DOP"] = "RD$";
		m_currencyCodeToSymbol ["OMR"] = "ر.ع.\u200F";
		m_currencyCodeToSymbol ["VEB"] = "Bs";

	}
}
