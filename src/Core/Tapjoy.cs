/*
 * Logs analytics event names and parameters through D.Log, and turns a character count into a
 * fixed range label.
 */
using Core;
using UnityEngine;

namespace Core
{
	public class TapjoyDebug
	{
		public static void TrackEvent(string name)
		{
			D.Log("TrackEvent: " + name, false);
		}

		public static void TrackEvent(string category, string name, string parameter1 = "", string parameter2 = "")
		{
			D.Log("TrackEvent: " + name + "; p1=" + parameter1 + " / p2=" + parameter2, false);
		}
	}

	public class TapjoyEventsShared
	{
		public static string RangeForAmountOfCharacters(int amount)
		{
			// Ranges are checked in order and are inclusive, e.g. 7 gives "6-8", 25 gives "24-26",
			// 40 gives "39+", and any negative count gives "<6".
			if (amount < 6) return "<6";
			if (amount >= 6 && amount <= 8) return "6-8";
			if (amount >= 9 && amount <= 10) return "9-10";
			if (amount >= 11 && amount <= 12) return "11-12";
			if (amount >= 13 && amount <= 14) return "13-14";
			if (amount >= 15 && amount <= 16) return "15-16";
			if (amount >= 17 && amount <= 19) return "17-19";
			if (amount >= 20 && amount <= 23) return "20-23";
			if (amount >= 24 && amount <= 26) return "24-26";
			if (amount >= 27 && amount <= 29) return "27-29";
			if (amount >= 30 && amount <= 32) return "30-32";
			if (amount >= 33 && amount <= 35) return "33-35";
			if (amount >= 36 && amount <= 38) return "36-38";
			if (amount >= 39) return "39+";

			return amount.ToString();
		}
	}
}
