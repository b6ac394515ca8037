/*
 * Describes one purchasable offer as a consumable flag plus per-store product ids, with only the
 * [JsonProperty] fields taking part in JSON. AndroidProductInfo carries Google SKU details and
 * feeds the price helpers. GetPrice turns the SKU's micro-unit amount into whole units, and
 * GetPriceString formats that amount as currency. The culture for that formatting comes from the
 * active provider's main currency code, looked up in a lazily built, class-wide map from currency
 * code to culture.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public sealed class IAPOfferType
{
    [SerializeField] 
    [JsonProperty]
    public bool isConsumable;

    [SerializeField] 
    [JsonProperty]
    public string UniqueProductID;

    [SerializeField] 
    [JsonProperty]
    public string MAGProductID;

    [SerializeField] 
    [JsonProperty]
    public string iOSProductID;

    [SerializeField] 
    [JsonProperty]
    public string AndroidProductID;

    [SerializeField] 
    [JsonProperty]
    public string AmazonProductID;

    [SerializeField] 
    [JsonProperty]
    public string FacebookProductURL;

    /// <summary>
    /// Not marked for JSON, so deserialized offers start with it null, and GetPrice returns 0 until
    /// it is set.
    /// </summary>
    public GoogleSkuInfo AndroidProductInfo;

    /// <summary>
    /// Returns the USD price for android , for Display Purposes ONLY!
    /// Calculates the Android Price, and returns it the Cost in Dollars 
    /// </summary>
    public double GetPrice()
    {
        if (AndroidProductInfo != null)
        {
	        var price = 0.0;
	        // Micros are millionths of the price unit, so "1990000" becomes 1.99; an unparsable
	        // string leaves price at 0, giving 0.
	        double.TryParse(AndroidProductInfo.priceAmountMicros, out price);
            return price / 1000000.0;
        }

        return 0.0;
    }

    public string GetPriceString()
    {
        return GetPrice().ToString("C", GetCulture());
    }

    public override string ToString()
    {
        return string.Format("[IAPOfferType: isConsumable={0}, iOSProductID={1}, AndroidProductID={2}]", isConsumable, iOSProductID, AndroidProductID);
    }



    private static Dictionary<string, System.Globalization.CultureInfo> m_cultureMap;
    private System.Globalization.CultureInfo GetCulture()
    {
        // The map is static and built once on first use; later calls only look up.
        if (m_cultureMap == null)
        {
            m_cultureMap = new Dictionary<string, System.Globalization.CultureInfo>();
            System.Globalization.CultureInfo[] cultures = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures);
            foreach (System.Globalization.CultureInfo ci in cultures)
            {
                // Neutral cultures are skipped because RegionInfo needs a specific culture, and
                // any culture whose RegionInfo throws is skipped too.
                if (ci.IsNeutralCulture)
                {
                    continue;
                }

                try
                {
                    System.Globalization.RegionInfo ri = new System.Globalization.RegionInfo(ci.LCID);
                    // Only the first culture found for each ISO currency code is kept, so a code
                    // shared by many regions, such as EUR, formats with whichever culture was
                    // enumerated first.
                    if (!m_cultureMap.ContainsKey(ri.ISOCurrencySymbol))
                    {
                        Debug.LogError("ADDING CULTURE FOR: " + ri.ISOCurrencySymbol);
                        m_cultureMap.Add(ri.ISOCurrencySymbol, ci);
                    }
                }
                catch
                {
                    continue;
                }
            }
        }

        var info = System.Globalization.CultureInfo.InvariantCulture;

        Debug.Log("MAIN CURRENCY TYPE IS: " + IAPOffers.Instance.MainCurrencyType);

        // Codes not in the map, including the providers' "UNKNOWN" default, fall back to the
        // invariant culture.
        if (!m_cultureMap.TryGetValue(IAPOffers.Instance.MainCurrencyType, out info))
        {
            info = System.Globalization.CultureInfo.InvariantCulture;
        }

        return info;

    }
}
