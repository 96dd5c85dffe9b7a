using Core;
using Models;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    /// <summary>
    /// Password recovery screen.
    /// </summary>
    public class PasswordRecovery : PhraseCrunchScreen
    {
        /// <summary>
        /// Asks the remote data provider for a recovery email for the trimmed address in the field.
        /// A processing popup covers the request. Success shows a confirmation and pops the screen;
        /// failure shows an alert and puts focus back on the field so the user can retry.
        /// </summary>
        [SerializeField] private InputField email;

        //Unity
        public void OnEnable()
        {
            // Clearing on enable means a revisit never shows the address typed last time.
            Util.ClearInputFields(email);
        }

        public override void TransitionInEnded()
        {
            Util.SelectAndActivate(email);
        }

        public void Update()
        {
            // Called every frame so the layout follows the on-screen keyboard as it opens and
            // closes.
            UpdateKeyboardOffset("Forgot password without keyboard", "Forgot password with keyboard");
        }


        //Event handlers
        public void Submit()
        {
            // Nothing is sent and no processing popup is shown when validation fails.
            if (ValidateField())
            {
                popup.Processing();
                RemoteDataProviders.Instance.Current.SendAccountRecoveryEmail(EmailAddress, EmailSendSucceeded, EmailSendFailed);
            }
        }

        private void EmailSendSucceeded()
        {
            // The processing popup is hidden first and the alert is shown from its callback;
            // closing the alert returns to the previous screen.
            popup.Hide(() => popup.Alert(Popup.Type.Positive, null, "You will receive an email shortly to reset\nyour password.", () => screens.Pop(), null, null, true));
        }

        private void EmailSendFailed(PlayFabError error, string message)
        {
            // The error details are not shown; dismissing the alert refocuses the email field for
            // another attempt.
            popup.Hide(() => popup.Alert(Popup.Type.Alert1, "RECOVERY EMAIL FAILED", "Please try again.", () => Util.SelectAndActivate(email), null, null, true));
        }


        //Helpers
        private string EmailAddress { get { return email.text.Trim(); } }

        private bool ValidateField()
        {
            // The check runs on the trimmed text, so an address of only spaces counts as empty.
            if (string.IsNullOrEmpty(EmailAddress))
            {
                popup.UserError("Please re-enter your\nemail address.");
                return false;
            }

            return true;
        }
    }
}
