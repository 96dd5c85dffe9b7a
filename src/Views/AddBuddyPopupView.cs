/*
 * Shows a one-time help popup about adding buddies, using a flag in the user's data so that it
 * appears only once.
 */
using Core;
using UnityEngine;

namespace Views
{
    /// <summary>
    /// Explains once per player how buddies are added.
    /// </summary>
    public class AddBuddyPopupView : MonoBehaviour
    {
        public void Check()
        {
            if (!Models.User.Data.WasAddBuddyPopupShown())
            {
                // The flag is set before the alert opens, so the popup will not come back however
                // this one is closed.
                Models.User.Data.AddBuddyPopupWasShown();
                Popup.Instance.Alert(Popup.Type.Help, "Add a Buddy", "Click the icon on the top right to add buddies. Get <b>3 free lives</b> for adding your first buddy!", null, null, null, true);
            }
        }
    }
}
