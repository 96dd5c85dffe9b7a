/*
 * Entry point for sharing. It picks a method, puts the signed-in name into the message, and hands
 * off to TextShareView for SMS or to SocialShareView for Facebook and Twitter. Social shares first
 * check a debug toggle. When sharing is disabled, an alert is shown and onShareFailed runs from
 * it. Twitter is never the default and is reachable only through ShareOnTwitter.
 */
using System;
using UnityEngine;
using Core;
using Models;

namespace Views
{
  public class ShareView : Singleton<ShareView>
  {
    [SerializeField]
    TextShareView textShareView;

    [SerializeField]
    SocialShareView socialShareView;

    public enum Method
    {
      Facebook, Twitter, SMS
    }

    public Method DefaultMethod()
    {
#pragma warning disable 0162
      // iPads and iPod touches get Facebook unless the debug toggle forces text sharing. Every
      // other device uses SMS.
      if (Util.IsIPad() || Util.IsIPodTouch())
      {
        if (Singleton<DebugToggles>.Instance.useTextShareOnIPads)
        {
          return Method.SMS;
        }
        else
        {
          return Method.Facebook;
        }
      }
      return Method.SMS;
#pragma warning restore 0162
    }

    /// <summary>
    /// smsImage, alternativeMessage, onTransition and disableShared are passed on only on the SMS
    /// path.
    /// </summary>
    public void ShareWithDefaultMethod(string message, string alternativeMessage, string url, Action onTransition, Action onShareSucceeded, Action onShareFailed = null,
        int livesToAward = 0, bool disableShared = false, byte[] smsImage = null)
    {
      switch (DefaultMethod())
      {
        case Method.SMS:
          ShareOnText(message, alternativeMessage, url, smsImage, onTransition, onShareSucceeded, onShareFailed, livesToAward, disableShared);
          break;
        case Method.Facebook:
          ShareOnFacebook(message, url, livesToAward, onShareSucceeded, onShareFailed);
          break;
        case Method.Twitter:
          ShareOnTwitter(message, url, livesToAward, onShareSucceeded, onShareFailed);
          break;
      }
    }

    public void ShareOnText(string message, string alternativeMessage, string url, byte[] smsImage, Action onTransition, Action onShareSucceeded, Action onShareFailed,
        int livesToAward = 0, bool disableShared = false)
    {
      // Both messages get the user name here. TextShareView then fills in the app name and URL.
      textShareView.Share(Process(message), Process(alternativeMessage), url, smsImage, onTransition, onShareSucceeded, onShareFailed, livesToAward, disableShared);
    }

    public void ShareOnFacebook(string message, string url, int livesToAward, Action onShareSucceeded, Action onShareFailed = null)
    {
      ValidateSocialShareAnd(() => socialShareView.ShareOnFacebook(Process(message), url, livesToAward, onShareSucceeded, onShareFailed), onShareFailed);
    }

    public void ShareOnTwitter(string message, string url, int livesToAward, Action onShareSucceeded, Action onShareFailed = null)
    {
      ValidateSocialShareAnd(() => socialShareView.ShareOnTwitter(Process(message), url, livesToAward, onShareSucceeded, onShareFailed), onShareFailed);
    }

    void ValidateSocialShareAnd(Action callback, Action onShareFailed)
    {
      if (Singleton<DebugToggles>.Instance.disableSocialSharing)
      {
        // onShareFailed runs as the alert's callback, so the caller learns the share did not
        // happen.
        Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, null, "This feature has been disabled in this version.", onShareFailed, delay: true);
      }
      else
      {
        callback();
      }
    }

    string Process(string message)
    {
      if (message == null) return null;
      var user = Singleton<User>.Instance;
      return message.Replace("<userName>", user.IsSignedIn() ? "@" + user.Name() : string.Empty);
    }
  }
}
