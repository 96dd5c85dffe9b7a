/*
 * Buddy management screen with three routes: pushing the search screen, pushing the
 * add-from-Facebook screen, or sharing an invite link. Invited runs when the share completes and
 * records it on the user data.
 */
using Core;
using Models;
using UnityEngine;

namespace Views
{
    public class ManageBuddies : PhraseCrunchScreen
    {
        private const int livesToAwardForInviting = 3;

        [SerializeField] private PhraseCrunchScreen searchForBuddyScreen;
        [SerializeField] private PhraseCrunchScreen addFromFacebookScreen;
        [SerializeField] private SelectContacts selectContactsScreen;


        public void SearchForBuddy()
        {
            screens.Push(searchForBuddyScreen);
        }

        public void AddFromFacebook()
        {
            screens.Push(addFromFacebookScreen);
        }

        public void InviteBuddies()
        {
            // The angle-bracket tokens are passed through unchanged inside the message text, along
            // with the invite URL. Invited is given as the completion callback.
            ShareView.Instance.ShareWithDefaultMethod("Add me on <appName>, the fast-paced word game! <userName>\n<appUrl>", null, BranchIoManager.Instance.Url, null, Invited);
        }

        private void Invited()
        {
            User.Data.SharedFromStoreOrInvitedPeople();
        }
    }
}
