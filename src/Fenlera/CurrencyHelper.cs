/*
 * Maps a locale string such as "de_CH" to a three-letter currency code from a fixed table, and
 * returns "N/A" when the locale is not listed.
 */
using UnityEngine;
using System;

namespace Fenlera
{
	public static class CurrencyHelper
	{
		// Highest volume countries: http://en.wikipedia.org/wiki/Facebook_usage_by_country#Table
		private static readonly System.Collections.Generic.Dictionary<string, string> currencyCodesByLocale = new System.Collections.Generic.Dictionary<string, string>
		{
			// America
			{"en_US", "USD"},
			{"en_GB", "GBP"},
		
			// Europe
			{"de_DE", "EUR"},
			{"de_AT", "EUR"},
			{"de_LI", "CHF"},
			{"de_LU", "EUR"},
			{"de_CH", "CHF"},
			{"fr_FR", "EUR"},
			{"es_ES", "EUR"},
			{"it_IT", "EUR"},
			{"it_CH", "CHF"},
			// Canada
			{"en_CA", "CAD"},
			{"fr_CA", "CAD"},
			// Brazil
			{"pt_BR", "BRL"},
			//Australia
			{"en_AU", "AUD"} 
		};

		public static string GetCurrencyCode(string locale)
		{
			string code;
			currencyCodesByLocale.TryGetValue(locale, out code);
			// A missing key leaves code null, so this check catches unlisted locales; the miss is
			// logged as an exception but not thrown.
			if (string.IsNullOrEmpty(code))
			{
				Debug.LogException(new Exception("Failed to find currency code for locale - " + locale));
				code = "N/A";
			}
				return code;
		}
	}
}
