/*
 * Shares a message through the native Facebook or Twitter composer. Each entry point checks that
 * the service is available, and if not it shows an alert that then runs onShareFailed. Otherwise
 * it replaces app placeholders and opens the composer. When the dialog closes with DONE, any lives
 * are awarded with a thank-you alert and onShareSucceeded runs. Any other result runs
 * onShareFailed, if one was given.
 */
using System;
using UnityEngine;
using Core;
using Models;
using VoxelBusters.NativePlugins;

namespace Views
{
  public class SocialShareView : MonoBehaviour
  {
    public void ShareOnFacebook(string message, string url, int livesToAward, Action onShareSucceeded, Action onShareFailed)
    {
      if (NPBinding.Sharing.IsFBShareServiceAvailable())
      {
        Share(new FBShareComposer(), ProcessMessage(message), url, livesToAward, onShareSucceeded, onShareFailed);
      }
      else
      {
        Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, "ERROR", "Facebook is not available.", onShareFailed, delay: true);
      }
    }

    public void ShareOnTwitter(string message, string url, int livesToAward, Action onShareSucceeded, Action onShareFailed)
    {
      if (NPBinding.Sharing.IsTwitterShareServiceAvailable())
      {
        Share(new TwitterShareComposer(), ProcessMessage(message), url, livesToAward, onShareSucceeded, onShareFailed);
      }
      else
      {
        Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, "ERROR", "Twitter is not available.", onShareFailed, delay: true);
      }
    }

    string ProcessMessage(string message)
    {
      if (message == null) return null;
      // <appName> becomes a hashtag and <appUrl> is dropped, since the URL is set separately on
      // the composer. Trimming then removes the doubled spaces and blank lines this leaves.
      return Util.TrimDoubleSpacesAndEmptyLines(message.Replace("<appName>", "#phrasecrunch").Replace("<appUrl>", string.Empty));
    }

    void Share(SocialShareComposerBase composer, string message, string url, int livesToAward, Action onShareSucceeded, Action onShareFailed)
    {
      composer.Text = message;
      composer.URL = url;

      // Anchors the share view's popover at the last touch position.
      NPBinding.UI.SetPopoverPointAtLastTouchPosition();
      NPBinding.Sharing.ShowView(composer, result => ShareDialogDismissed(result, livesToAward, onShareSucceeded, onShareFailed));
    }

    private void ShareDialogDismissed(eShareResult result, int livesToAward, Action onShareSucceeded, Action onShareFailed)
    {
      if (result == eShareResult.DONE)
      {
        Shared(onShareSucceeded, livesToAward);
      }
      else if (onShareFailed != null)
      {
        onShareFailed();
      }
    }

    void Shared(Action callback, int livesToAward)
    {
      // Example: 1 shows "1 life" and 3 shows "3 lives". Zero or a negative count awards nothing
      // and shows no alert.
      if (livesToAward > 0)
      {
        User.Data.AddLives(livesToAward);
        Singleton<Popup>.Instance.Alert(Popup.Type.Positive, "THANK YOU!", "You have been awarded with\n<b>" + livesToAward + " " + (livesToAward == 1 ? "life" : "lives") + "</b>!", delay: true);
      }
      if (callback != null)
      {
        callback();
      }
    }
  }
}
