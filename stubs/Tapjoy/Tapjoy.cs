// Stand-in for TapjoyUnity (analytics and ads). Events and purchases are recorded in lists a test can
// read and written to the log; ad placements record their requests and never have content.
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
	/// <summary>One tracked event: the name-only form leaves Category and the items null.</summary>
	public sealed record TrackedEvent(string Category, string Name, string ItemName, string ItemTypeName, long Value);

	public sealed record TrackedPurchase(string ProductId, string CurrencyCode, double Price, string CampaignId);

	public static class Tapjoy
	{
		/// <summary>Test side: what the game tracked, in order.</summary>
		public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();
		public static readonly List<TrackedPurchase> Purchases = new List<TrackedPurchase>();

		static Tapjoy()
		{
			Host.OnReset += () =>
			{
				Events.Clear();
				Purchases.Clear();
			};
		}

		public static void TrackEvent(string name, long value = 0)
		{
			Track(new TrackedEvent(null, name, null, null, value));
		}

		public static void TrackEvent(string category, string action, string itemName, string itemTypeName, long quantity = 0)
		{
			Track(new TrackedEvent(category, action, itemName, itemTypeName, quantity));
		}

		public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId)
		{
			TrackedPurchase purchase = new TrackedPurchase(productId, currencyCode, price, campaignId);
			Purchases.Add(purchase);
			Debug.Log("Tapjoy: " + purchase);
		}

		private static void Track(TrackedEvent trackedEvent)
		{
			Events.Add(trackedEvent);
			Debug.Log("Tapjoy: " + trackedEvent);
		}
	}

	/// <summary>Base of the game's Tapjoy callbacks component.</summary>
	public class TapjoyRuntimeCallbacks : MonoBehaviour
	{
		public virtual string GetFyberUserId()
		{
			return string.Empty;
		}
	}

	/// <summary>An ad placement (e.g. an interstitial). No ad content is ever available here.</summary>
	public class TJPlacement
	{
		/// <summary>Test side: the name of the placement of each content request and each show, in order.</summary>
		public static readonly List<string> Requests = new List<string>();
		public static readonly List<string> Shows = new List<string>();

		static TJPlacement()
		{
			Host.OnReset += () =>
			{
				Requests.Clear();
				Shows.Clear();
			};
		}

		public string Name { get; private set; }

		public static TJPlacement CreatePlacement(string name)
		{
			return new TJPlacement { Name = name };
		}

		public void RequestContent()
		{
			Requests.Add(Name);
		}

		public bool IsContentAvailable()
		{
			return false;
		}

		/// <summary>Shows the placement's content if any was loaded; none ever is.</summary>
		public void ShowContent()
		{
			Shows.Add(Name);
			Debug.Log("Tapjoy: no content to show for placement " + Name);
		}
	}
}
