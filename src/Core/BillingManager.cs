using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Core
{
	/// <summary>
	/// The store's products, bought and restored through the device's billing service. Buying or
	/// restoring infinite category swaps is recorded here; lives are recorded by the store.
	/// </summary>
	public class BillingManager : Singleton<BillingManager>
	{
		[Serializable]
		public class Product
		{
			public string id;
			public double price;
			public string localizedPrice;
		}

		private static readonly string[] infiniteCategorySwapsIds = { "InfiniteCategorySwaps", "InfiniteCategorySwaps.Sale" };

		/// <summary>
		/// The catalogue declared to the billing service.
		/// </summary>
		[SerializeField]
		private List<Product> products = new List<Product>();

		public void Awake()
		{
			foreach (Product product in products)
			{
				NPBinding.Billing.AddProduct(product.id, product.localizedPrice);
			}
		}

		public bool CanMakePayments()
		{
			return NPBinding.Billing.CanMakePayments();
		}

		public string LocalizedPriceFor(string productId)
		{
			return NPBinding.Billing.LocalizedPrice(productId);
		}

		public void Purchase(string productId, Action onSuccess, Action<string> onFailure)
		{
			NPBinding.Billing.BuyProduct(productId, (success, error) =>
			{
				if (!success)
				{
					onFailure(error);
					return;
				}
				Record(productId);
				onSuccess();
			});
		}

		public void RestorePurchases(Action onSuccess, Action<string> onFailure)
		{
			NPBinding.Billing.RestorePurchases((productIds, error) =>
			{
				if (error != null)
				{
					onFailure(error);
					return;
				}
				foreach (string productId in productIds)
				{
					if (!Models.User.Data.HasPurchasedInfiniteCategorySwaps())
					{
						Record(productId);
					}
				}
				onSuccess();
			});
		}

		private void Record(string productId)
		{
			if (infiniteCategorySwapsIds.Contains(productId))
			{
				Models.User.Data.PurchasedInfiniteCategorySwaps(productId, products.First(p => p.id == productId).price);
			}
		}
	}
}
