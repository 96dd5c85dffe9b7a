/*
 * Holds one pack's id, price and lives as set in the inspector, and refreshes its localized price
 * label each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	public class StoreItem : MonoBehaviour
	{
		[SerializeField]
		string id;
		[SerializeField]
		double price;
		[SerializeField]
		int amountOfLives;
		[SerializeField]
		Text priceText;

		public void OnEnable()
		{
			priceText.text = Core.BillingManager.Instance.LocalizedPriceFor(id);
		}

		public string Id()
		{
			return id;
		}

		public double Price()
		{
			return price;
		}

		public int AmountOfLives()
		{
			return amountOfLives;
		}
	}
}
