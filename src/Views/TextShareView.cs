/*
 * Starts a share by text message. It reads the device contacts and, if any have a valid phone
 * number, opens the contact selection screen with the prepared messages. A processing popup covers
 * the read. If reading fails, the popup is hidden and the user is asked to enable contacts access.
 * A debug toggle skips the read and goes straight to the selection screen.
 */
using System;
using UnityEngine;
using Core;
using Models;
using TapjoyUnity;

namespace Views
{
  public class TextShareView : MonoBehaviour
  {
    [SerializeField]
    SelectContacts selectContactsScreen;
    
    public void Share(string message, string alternativeMessage, string url, byte[] image, Action onTransition, Action onShareSucceeded, Action onShareFailed, int livesToGive, bool disableShared)
    {
      Tapjoy.TrackEvent("share-via-text-clicked");
#pragma warning disable 0162
      if (Singleton<DebugToggles>.Instance.fillListsWithTestData)
      {
        GoToNextScreen(ProcessMessage(message, url), ProcessMessage(alternativeMessage, url), image, onTransition, onShareSucceeded, onShareFailed, livesToGive, disableShared);
      }
      else
      {
        ReadContacts(message, alternativeMessage, url, image, onTransition, onShareSucceeded, onShareFailed, livesToGive, disableShared);
      }
#pragma warning restore 0162
    }

    void ReadContacts(string message, string alternativeMessage, string url, byte[] image, Action onTransition, Action onShareSucceeded, Action onShareFailed, int livesToGive, bool disableShared)
    {
      Singleton<Popup>.Instance.Processing();

      Singleton<Contacts>.Instance.Read(() =>
      {
        // The next step runs in Hide's callback, after the processing popup is gone.
        Singleton<Popup>.Instance.Hide(() =>
        {
          if (Singleton<Contacts>.Instance.AllWithValidPhoneNumbers.Length > 0)
          {
            GoToNextScreen(ProcessMessage(message, url), ProcessMessage(alternativeMessage, url), image, onTransition, onShareSucceeded, onShareFailed, livesToGive, disableShared);
          }
          else
          {
            // Neither here nor when contacts are refused does onShareFailed or onShareSucceeded
            // run.
            Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, null, "You don't have any contacts!", delay: true);
          }
        });
      }, () =>
      {
        Singleton<Popup>.Instance.Hide();
        Singleton<Popup>.Instance.Alert(Popup.Type.Alert1, null, "Please enable contacts for\nPhrase Crunch within your\nphone settings.", delay: true);
      });
    }

    string ProcessMessage(string message, string url)
    {
      if (message == null) return null;
      // Unlike SocialShareView, <appName> becomes the plain app name and <appUrl> becomes the url,
      // or nothing when it is null or empty.
      return Util.TrimDoubleSpacesAndEmptyLines(message.Replace("<appName>", "Phrase Crunch").Replace("<appUrl>", !string.IsNullOrEmpty(url) ? url : string.Empty));
    }

    void GoToNextScreen(string message, string alternativeMessage, byte[] image, Action onTransition, Action onShareSucceeded, Action onShareFailed, int livesToGive, bool disableShared)
    {
      if (onTransition != null)
      {
        // onTransition runs before the selection screen is pushed.
        onTransition();
      }

      selectContactsScreen.Initialize(message, alternativeMessage, image, onShareSucceeded, onShareFailed, livesToGive, disableShared);
      Singleton<ScreenManager>.Instance.Push(selectContactsScreen);
    }
  }
}
