using VoxelBusters.NativePlugins;

namespace Views
{
    /// <summary>
    /// An address book contact made by the game itself, e.g. the debug sample contacts.
    /// </summary>
    public class CustomAddressBookContact : AddressBookContact
    {
        public string CustomFirstName
        {
            set { FirstName = value; }
        }

        public string CustomLastName
        {
            set { LastName = value; }
        }

        public string[] CustomPhoneNumberList
        {
            set { PhoneNumberList = value; }
        }
    }
}
