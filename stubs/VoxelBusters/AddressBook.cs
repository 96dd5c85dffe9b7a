// Stand-in for VoxelBusters NativePlugins (device features): the address book. It holds a contact
// list that is empty unless a test fills it; the user grants access when first asked, unless a test
// sets another authorization status first.
using System;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
	public enum eABAuthorizationStatus
	{
		NOT_DETERMINED,
		DENIED,
		AUTHORIZED
	}

	public class AddressBookContact
	{
		public string FirstName { get; protected set; }
		public string LastName { get; protected set; }
		public string[] PhoneNumberList { get; protected set; }

		public AddressBookContact()
		{
			PhoneNumberList = new string[0];
		}

		/// <summary>Test side: a contact as the device's address book holds it.</summary>
		public AddressBookContact(string firstName, string lastName, params string[] phoneNumbers)
		{
			FirstName = firstName;
			LastName = lastName;
			PhoneNumberList = phoneNumbers;
		}
	}

	public class AddressBook
	{
		/// <summary>Test side: the contacts on the device.</summary>
		public readonly List<AddressBookContact> Contacts = new List<AddressBookContact>();

		/// <summary>Test side: NOT_DETERMINED until the user is asked (ReadContacts asks and the user grants).</summary>
		public eABAuthorizationStatus AuthorizationStatus = eABAuthorizationStatus.NOT_DETERMINED;

		public eABAuthorizationStatus GetAuthorizationStatus()
		{
			return AuthorizationStatus;
		}

		/// <summary>Answers on a later frame with the status and, when authorized, the contacts.</summary>
		public void ReadContacts(Action<eABAuthorizationStatus, AddressBookContact[]> callback)
		{
			UnityEngine.Host.NextFrame(() =>
			{
				if (AuthorizationStatus == eABAuthorizationStatus.NOT_DETERMINED)
				{
					AuthorizationStatus = eABAuthorizationStatus.AUTHORIZED;
				}
				bool authorized = AuthorizationStatus == eABAuthorizationStatus.AUTHORIZED;
				callback(AuthorizationStatus, authorized ? Contacts.ToArray() : null);
			});
		}
	}
}
