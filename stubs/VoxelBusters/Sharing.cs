// Stand-in for VoxelBusters NativePlugins (device features): the sharing sheet (mail, Facebook,
// Twitter), the popover anchor, the app's bundle version and the store link. Each service is
// available (mail and Twitter unless a test switches them off); a shown sheet is recorded and
// reports done on a later frame; opened store links are recorded.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
	public enum eShareResult
	{
		DONE
	}

	public abstract class ShareComposer
	{
	}

	public class MailShareComposer : ShareComposer
	{
		public string Subject { get; set; }
		public string Body { get; set; }
		public bool IsHTMLBody { get; set; }
		public string[] ToRecipients { get; set; }
	}

	public abstract class SocialShareComposerBase : ShareComposer
	{
		public string Text { get; set; }
		public string URL { get; set; }
	}

	public class FBShareComposer : SocialShareComposerBase
	{
	}

	public class TwitterShareComposer : SocialShareComposerBase
	{
	}

	public class Sharing
	{
		/// <summary>Test side: whether each service can send on this device.</summary>
		public bool MailServiceAvailable = true;
		public bool TwitterShareServiceAvailable = true;

		/// <summary>Test side: every sheet shown, in order.</summary>
		public readonly List<ShareComposer> Shown = new List<ShareComposer>();

		public bool IsMailServiceAvailable()
		{
			return MailServiceAvailable;
		}

		public bool IsFBShareServiceAvailable()
		{
			return true;
		}

		public bool IsTwitterShareServiceAvailable()
		{
			return TwitterShareServiceAvailable;
		}

		public void ShowView(ShareComposer composer, Action<eShareResult> callback)
		{
			Shown.Add(composer);
			UnityEngine.Host.NextFrame(() => callback(eShareResult.DONE));
		}
	}

	public class UserInterface
	{
		/// <summary>Anchors the next popover (iPad) at the last touch; there is no popover here.</summary>
		public void SetPopoverPointAtLastTouchPosition()
		{
		}
	}

	public class PlatformID
	{
		public static PlatformID IOS(string value)
		{
			return new PlatformID();
		}

		public static PlatformID Android(string value)
		{
			return new PlatformID();
		}
	}

	public class Utility
	{
		/// <summary>Test side: the app ids of each store link opened, in order.</summary>
		public readonly List<PlatformID[]> OpenedStoreLinks = new List<PlatformID[]>();

		public string GetBundleVersion()
		{
			return UnityEngine.Application.version;
		}

		public void OpenStoreLink(params PlatformID[] platformIDs)
		{
			OpenedStoreLinks.Add(platformIDs);
		}
	}
}
