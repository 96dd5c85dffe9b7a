/*
 * Shows an interstitial between games unless the player has bought something. Start must create
 * the placement before any call, and each ad shown is followed by a request for the next one.
 */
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

		private TJPlacement placement;

		public void Start()
		{
			placement = TJPlacement.CreatePlacement(placementName);
			placement.RequestContent();
		}

		public void ShowAdIfEnabled(Action callback)
		{
			if (!Models.User.Data.HasPurchasedAnyItem() && placement.IsContentAvailable())
			{
				placement.ShowContent();
				placement.RequestContent();
			}
			// Runs in every case, ad or not, right after ShowContent returns.
			callback();
		}
	}
}
