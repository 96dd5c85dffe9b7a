using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// The share link and the referral credits. The session starts with the game; until the short
	/// link is made, the long one is shared.
	/// </summary>
	public class BranchIoManager : Singleton<BranchIoManager>
	{
		private bool initialized;
		private bool requestingShortUrl;
		private string shortUrl;

		public void Start()
		{
			Branch.initSession((parameters, error) =>
			{
				initialized = true;
				if (error == null)
				{
					Branch.loadRewards((changed, rewardsError) => { });
				}
			});
		}

		public bool IsInitialized()
		{
			return initialized;
		}

		public string Url
		{
			get { return shortUrl ?? Branch.linkBaseUrl; }
		}

		public void EnsureShortUrlIsAvailable()
		{
			if (shortUrl != null || requestingShortUrl || !initialized)
			{
				return;
			}
			requestingShortUrl = true;
			Branch.getShortURL(new Dictionary<string, object> { { "feature", "share" } }, (url, error) =>
			{
				requestingShortUrl = false;
				if (error == null)
				{
					shortUrl = url;
				}
			});
		}

		public int Credits()
		{
			return Branch.getCredits();
		}

		/// <summary>
		/// Spends every credit; each one is an install through the player's link.
		/// </summary>
		public int RedeemAllCredits()
		{
			int credits = Branch.getCredits();
			Branch.redeemRewards(credits);
			return credits;
		}
	}
}
