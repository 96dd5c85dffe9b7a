using System;
using Core;
using TapjoyUnity;
using UnityEngine;

namespace Views
{
	/// <summary>
	/// Interstitial ads between games, until the player buys anything.
	/// </summary>
	public class Ads : Singleton<Ads>
	{
		[SerializeField]
		private string placementName = "interstitial";

		public void ShowAdIfEnabled(Action callback)
		{
			if (!Models.User.Data.HasPurchasedAnyItem())
			{
				TJPlacement placement = TJPlacement.CreatePlacement(placementName);
				placement.RequestContent();
				if (placement.IsContentAvailable())
				{
					placement.ShowContent();
				}
			}
			callback();
		}
	}
}
