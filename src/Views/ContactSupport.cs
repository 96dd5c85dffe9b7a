/*
 * Opens a support email prefilled with account, app version, device and connection details. If the
 * mail service is unavailable, it shows an alert with the support address instead. The optional
 * callback runs after the mail view returns, or it is handed to the alert.
 */
using Core;
using Models;
using System;
using VoxelBusters.NativePlugins;

namespace Views {
    public class ContactSupport : Singleton<ContactSupport> {
        public void Show(Action callback = null) {
            if (NPBinding.Sharing.IsMailServiceAvailable()) {
                MailShareComposer mail = new MailShareComposer();
                // Three leading newlines leave empty lines above the details block.
                string separation = "\n\n\n";
                // Users who are not signed in show as Guest instead of a name.
                string userId = "User ID: " + (Singleton<User>.Instance.IsSignedIn() ? Singleton<User>.Instance.Name() : "Guest");
                string version = "Version: " + NPBinding.Utility.GetBundleVersion();
                string device = "Phone: " + UnityEngine.SystemInfo.deviceModel + " / " + UnityEngine.SystemInfo.operatingSystem;
                string facebook = "Connected to Facebook: " + (Singleton<User>.Instance.IsSignedInToFacebook() ? "Yes" : "No");
                string googlePlay = "Connected to Game Services: " + (Singleton<User>.Instance.IsConnectedToGameServices() ? "Yes" : "No");
                mail.Body = separation + userId + "\n" + version + "\n" + device + "\n" + facebook + "\n" + googlePlay + "\n";
                mail.IsHTMLBody = false;
                mail.ToRecipients = new string [] {"support@wordpuzzle.example"};
                mail.Subject = "Contact Support";
                // The send result is ignored, so callback runs for any outcome.
                NPBinding.Sharing.ShowView(mail, result => {
                    if (callback != null) {
                        callback();
                    }
                });
            } else {
                // The message uses rich-text bold tags around the address.
                Singleton<Popup>.Instance.Alert(Popup.Type.Alert1,
                    message: "Mail server unavailable.\n\nEmail <b>support@wordpuzzle.example</b>.",
                    callback: callback,
                    shouldAdjustOffset: true);
            }
        }
    }
}
