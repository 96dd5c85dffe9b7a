// Stand-in for VoxelBusters NativePlugins (device features): billing (the device's store). It sells
// the products declared to it, each with a localized price string. Nothing is paid: a purchase
// fails and a restore finds nothing, unless a test's own MarkPaid call marks a product paid; a mark
// pays for one purchase. Answers arrive on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VoxelBusters.NativePlugins
{
	public class Billing
	{
		private readonly Dictionary<string, string> prices = new Dictionary<string, string>();
		private readonly HashSet<string> paid = new HashSet<string>();
		private readonly List<string> unspent = new List<string>();

		/// <summary>Test side: whether this device may make payments.</summary>
		public bool PaymentsPossible = true;

		/// <summary>Declares a product the store sells and its price as the store shows it (e.g. "$0.99").</summary>
		public void AddProduct(string productId, string localizedPrice)
		{
			prices[productId] = localizedPrice;
		}

		/// <summary>Test side only: the player has paid for this product, once: the mark pays for one purchase.</summary>
		public void MarkPaid(string productId)
		{
			paid.Add(productId);
			unspent.Add(productId);
		}

		public bool CanMakePayments()
		{
			return PaymentsPossible;
		}

		/// <summary>The product's price as the store shows it, or null for a product the store does not sell.</summary>
		public string LocalizedPrice(string productId)
		{
			string price;
			return prices.TryGetValue(productId, out price) ? price : null;
		}

		/// <summary>Answers (true, null) when paid, else (false, why).</summary>
		public void BuyProduct(string productId, Action<bool, string> callback)
		{
			string error = null;
			if (!PaymentsPossible)
			{
				error = "Payments are not possible on this device.";
			}
			else if (!prices.ContainsKey(productId))
			{
				error = "Unknown product: " + productId;
			}
			else if (!unspent.Remove(productId))
			{
				error = "The payment was not made.";
			}
			UnityEngine.Host.NextFrame(() => callback(error == null, error));
		}

		/// <summary>Answers the ids of the paid products (empty when none) and no error.</summary>
		public void RestorePurchases(Action<List<string>, string> callback)
		{
			List<string> restored = paid.ToList();
			UnityEngine.Host.NextFrame(() => callback(restored, null));
		}
	}
}
