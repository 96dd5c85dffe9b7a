/*
 * Screen for choosing phone contacts to invite by SMS. Initialize supplies the message, an
 * optional image, the callbacks, the lives reward and whether contacts texted before are disabled,
 * and it has to be called before the screen is enabled. On enable the list is filled one frame
 * later from the real address book or from sample data. SendInvite uploads the image if there is
 * one and puts its short URL into the message, then texts the first phone number of each selected
 * contact. On success it awards lives, remembers the numbers when disableShared is set, calls
 * onShareSucceeded and shows a thank-you popup that pops the screen when closed.
 */
using Core;
using Models;
using RestSharp;
using SecPlayerPrefs;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
    public class SelectContacts : PhraseCrunchScreen
    {
        /// <summary>
        /// Passed to the list as the number of visible entries, and also the row count above which
        /// the letter navigation bar is shown.
        /// </summary>
        private const int numVisibleEntries = 8;

        [SerializeField] private ContactItems items;
        [SerializeField] private GameObject letterNavigationBar;
        [SerializeField] private InputField search;
        [SerializeField] private Button sendInvite;
        [SerializeField] private CustomToggle selectAll;
        [SerializeField] private UsedContactsTracker usedContactsTracker;
        [SerializeField] private PopupView thankYou;
        [SerializeField] private HeartInPopup heartInPopup;

        private string message;
        private string alternativeMessage;
        private byte[] image;
        private System.Action onShareSucceeded;
        private System.Action onShareFailed;
        private int livesToGive;
        /// <summary>
        /// When true, contacts already texted are disabled in the list and newly texted numbers are
        /// stored.
        /// </summary>
        private bool disableShared;
       

        public void Initialize(string message, string alternativeMessage, byte[] image, System.Action onShareSucceeded, System.Action onShareFailed, int livesToGive, bool disableShared)
        {
            this.message = message;
            this.alternativeMessage = alternativeMessage;
            this.image = image;
            this.onShareSucceeded = onShareSucceeded;
            this.onShareFailed = onShareFailed;
            this.livesToGive = livesToGive;
            this.disableShared = disableShared;
        }


        //Unity
        public void OnEnable()
        {
            // The store is hidden immediately so it does not stay over the contact list.
            Store.Instance.HideImmediately();
            Util.ClearInputFields(search);
            // Set silently so the toggle's handler does not run and change the selection.
            Util.SetSilently(selectAll, false);
            FillList();
            Tapjoy.TrackEvent("share-via-text-selecting-contacts", 0);
        }

        public override void GoBackRequested()
        {
            // Leaving with the back action counts as a failed share, and the caller is told before
            // the screen closes.
            if (onShareFailed != null)
            {
                onShareFailed();
            }

            base.GoBackRequested();
        }

        public void Update()
        {
            // Recomputed every frame, so the toggle, the send button and the letter bar always
            // match the current selection and search text.
            selectAll.isOn = items.HasAllContactsSelected();
            sendInvite.interactable = items.HasAtLeastOneContactSelected();
            // The letter bar appears only when the list, headers included, has more than eight
            // rows and no search is active.
            letterNavigationBar.SetActive(items.CountIncludingHeaders() > numVisibleEntries && string.IsNullOrEmpty(search.text));
            UpdateKeyboardOffset("Select contacts without keyboard", "Select contacts with keyboard");
        }


        //Contacts and filtering
        private void FillList()
        {
            if (DebugToggles.Instance.fillListsWithTestData)
            {
                // Both fills are put off by one frame.
                Util.DoNextFrame(this, FillWithSampleData);
            }
            else
            {
                Util.DoNextFrame(this, FillWithRealData);
            }
        }

        private void FillWithRealData()
        {
            var allContacts = Contacts.Instance.AllWithValidPhoneNumbers;
            // allContacts is copied to a list for the disabling check but passed unchanged as the
            // list's contacts.
            items.Set(allContacts, numVisibleEntries, ContactsToDisable(allContacts.ToList())); 
        }

        private void FillWithSampleData()
        {
            var allContacts = new List<VoxelBusters.NativePlugins.AddressBookContact>();
            for (var i = 0; i < 100; i++)
            {
                var contact = new CustomAddressBookContact();
                contact.CustomFirstName = Util.RandomEmailAddress(string.Empty, string.Empty, 10);
                contact.CustomLastName = Util.RandomEmailAddress(string.Empty, string.Empty, 10);
                // Every sample contact shares one number, so after standardizing they all map to a
                // single destination.
                contact.CustomPhoneNumberList = new string[] { "15555550100" };
                allContacts.Add(contact);
            }

            items.Set(allContacts.ToArray(), numVisibleEntries, ContactsToDisable(allContacts));  
        }

        private List<VoxelBusters.NativePlugins.AddressBookContact> ContactsToDisable(List<VoxelBusters.NativePlugins.AddressBookContact> allContacts)
        {
            if (!disableShared)
            {
                // Null is passed to the list when no contacts are to be disabled.
                return null;
            }
            else
            {
                var sharedPhoneNumbers = usedContactsTracker.Tracked();
                // Only a contact's first number is checked, the same one that gets texted, in the
                // standardized form it was tracked in.
                return allContacts.Where(contact => sharedPhoneNumbers.Contains(Contacts.Instance.Standarize(contact.PhoneNumberList[0]))).ToList();
            }
        }

        public void Search()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                items.RemoveFilter();
            }
            else
            {
                // Only items flagged as users are kept when a search is active, matched by a
                // case-insensitive substring of their username.
                items.SetFilter((ContactItem item) => item.IsUser && item.Username.ToLower().Contains(SearchText.ToLower()));
            }
        }


        //Event handlers
        public void SelectAllToggled(bool value)
        {
            // The search is cleared before the selection changes, so the filter is removed before
            // selecting.
            if (value)
            {
                Util.ClearInputFields(search);
                items.SelectAll();
            }
            else if (items.HasAllContactsSelected())
            {
                Util.ClearInputFields(search);
                items.SelectNone();
            }
        }

        public void SelectAllToggledFromButton()
        {
            selectAll.Toggle();
        }

        public void SendInvite()
        {
            // With livesToGive 3, picking 3 or more contacts passes. Picking every contact also
            // passes, even if there are only 2, so small address books can still send.
            if (items.Selected.Count >= livesToGive || items.HasAllContactsSelected())
            {
                // When called again after an upload failure, the processing popup is usually still
                // up, so a second one is not opened.
                if (!popup.IsShowing())
                {
                    popup.Processing();
                }

                if (image != null)
                {    
                    var filename = Path.GetRandomFileName() + ".jpg";
                    // If the upload fails, the alternative message is used when one was given, the
                    // image is dropped and SendInvite runs again. The second run takes the
                    // no-image branch, so it retries only once.
                    DataUploader.Instance.UploadAndShortenUrl(filename, image, SendInviteWithImageUrl, error =>
                    {
                        D.Log("Retrying without image because: " + error);

                        if (alternativeMessage != null)
                        {
                            message = alternativeMessage;
                        }

                        image = null;
                        SendInvite();
                    });
                }
                else
                {
                    // With no image the placeholder is replaced by an empty string, and the
                    // trimming step then removes the leftover gaps.
                    SendInviteWithImageUrl(string.Empty);
                }
            }
            else
            {
                // The required count is capped by the list size. For example, livesToGive 3 with 2
                // contacts asks for "2 contacts", and livesToGive 1 asks for "1 contact".
                var amount = Mathf.Min(livesToGive, items.Count());
                popup.Alert(Popup.Type.Alert1, null, "Please select at least\n<b>" + amount + " " + (amount == 1 ? "contact" : "contacts") + "</b> to be awarded\nwith free lives.", null, null, null, true);
            }
        }

        private void SendInviteWithImageUrl(string url)
        {
            var destinationPhoneNumbers = GetDestinationPhoneNumbers();
            if (DebugToggles.Instance.fakeSmsSends)
            {
                // The debug toggle fakes the SMS: no message is sent and success is reported after
                // a delay.
                StartCoroutine(FakeSmsSend(destinationPhoneNumbers));
            }
            else
            {
                // The image URL goes into the message first, then doubled spaces and empty lines
                // are removed.
                var finalMessage = Util.TrimDoubleSpacesAndEmptyLines(message.Replace("<imageUrl>", url));
                PlivoManager.Instance.SendMessage(GetDestinationPhoneNumbers(), finalMessage, () => SendInviteSucceeded(destinationPhoneNumbers), SendInviteFailed);
            }
        }

        private IEnumerator FakeSmsSend(HashSet<string> destinationPhoneNumbers)
        {
            // Waits two seconds and then runs the normal success path with the numbers that would
            // have been texted.
            yield return new WaitForSeconds(2);
            SendInviteSucceeded(destinationPhoneNumbers);
        }

        private HashSet<string> GetDestinationPhoneNumbers()
        {
            // A set is used, so two selected contacts whose first numbers standardize to the same
            // value get only one message.
            var validPhoneNumbers = new HashSet<string>();
            foreach (var item in items.Selected)
            {
                // Only the first phone number of each contact is used.
                var phoneNumber = item.Contact.PhoneNumberList[0]; 
                validPhoneNumbers.Add(Contacts.Instance.Standarize(phoneNumber));
            }

            return validPhoneNumbers;
        }

        private void SendInviteSucceeded(HashSet<string> destinationPhoneNumbers)
        {
            // The count is grouped into the ranges from RangeForNumberOfContactsSelected, so 12
            // contacts are logged as "10-15 Contacts".
            Tapjoy.TrackEvent(null, "share-via-text-completed", RangeForNumberOfContactsSelected(items.Selected.Count()) + " Contacts", null, 0);

            if (disableShared)
            {
                // Stored in standardized form, the form ContactsToDisable compares.
                usedContactsTracker.Track(destinationPhoneNumbers);
            }
            
            // Lives are added and the heart is shown with the amount only when there is a reward;
            // otherwise the heart is hidden.
            if (livesToGive > 0)
            {
                sounds.PlayUseLife();
                heartInPopup.Show(true, livesToGive);
                userData.AddLives(livesToGive);
            }
            else
            {
                heartInPopup.Show(false);
            }
            
            // The caller is told of the success before the thank-you popup appears.
            if (onShareSucceeded != null)
            {
                onShareSucceeded();
            }

            // The processing popup is hidden first; closing the thank-you popup pops this screen.
            // The wording changes depending on whether lives were just awarded.
            popup.Hide(() => 
                popup.Show(Popup.Type.Positive, null, livesToGive > 0 ? "You will receive an additional\n<b>3 free lives</b> for every friend who downloads <b>Phrase Crunch</b>." : "You will receive <b>3 free lives</b>\nfor every friend that downloads\n<b>Phrase Crunch</b>.", false, null, null, () => ScreenManager.Instance.Pop(null), null, null, thankYou));
        }

        private void SendInviteFailed(IRestResponse response)
        {
            D.Log("Send invite failed: " + response.Content);
            // The debug toggle adds the standardized numbers and the raw response body to the
            // alert.
            var alertMessage = DebugToggles.Instance.showPlivoDebugInformation ? "Invitations could not be sent.\n\nNumbers: " + PlivoManager.Instance.CreateListFrom(GetDestinationPhoneNumbers()) + "\n\nResponse: " + response.Content : "Invitations could not be sent. Please check your contact's\nphone numbers.";
            // onShareFailed runs when the alert is dismissed, and the screen stays open so the
            // user can change the selection.
            popup.Alert(Popup.Type.Alert1, "ERROR", alertMessage, onShareFailed, null, null, true);
        }

        private string RangeForNumberOfContactsSelected(int amount)
        {
            // Amounts from 10 up are grouped into ranges, and anything smaller is returned as the
            // plain number. For example 7 gives "7", 50 gives "21-50" and 250 gives "200+".
            if (amount >= 10 && amount <= 15)
            {
                return "10-15";
            }
            else if (amount >= 16 && amount <= 20)
            {
                return "16-20";
            }
            else if (amount >= 21 && amount <= 50)
            {
                return "21-50";
            }
            else if (amount >= 51 && amount <= 99)
            {
                return "51-99";
            }
            else if (amount >= 100 && amount <= 199)
            {
                return "100-199";
            }
            else if (amount >= 200)
            {
                return "200+";
            }

            return amount.ToString();
        }

        public void RemoveFilter()
        {
            // Clears the search field.
            Util.ClearInputFields(search);
        }


        //Helpers
        private string SearchText { get { return search.text.Trim(); } }
    }
}
