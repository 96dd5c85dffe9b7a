/*
 * Reads the device address book through the native plugin and filters contacts by name and by
 * their first phone number. Phone numbers are checked with libphonenumber against the device
 * region. Read must succeed before All or AllWithValidPhoneNumbers are used.
 */
using VoxelBusters.NativePlugins;
using PhoneNumbers;
using UnityEngine;
using Core;
using System.Linq;

namespace Models
{
  public class Contacts : Singleton<Contacts>
  {
    public bool IsAuthorizationStatusNotDetermined()
    {
      return NPBinding.AddressBook.GetAuthorizationStatus() == eABAuthorizationStatus.NOT_DETERMINED;
    }

    public void Read(System.Action onSuccess, System.Action onFailure)
    {
      // The contact list is kept only when access is authorized; before a successful read, contacts is
      // null and All throws.
      NPBinding.AddressBook.ReadContacts((authorizationStatus, contactList) => {
        if (authorizationStatus == eABAuthorizationStatus.AUTHORIZED)
        {
          contacts = contactList;
          onSuccess();
        }
        else
        {
          onFailure();
        }
      });
    }

    public AddressBookContact[] All
    {
      get
      {
        // Contacts for which Util.NormalizedNameOf returns null or empty are left out.
        return contacts.Where(contact => !string.IsNullOrEmpty(Util.NormalizedNameOf(contact))).ToArray();
      }
    }

    public AddressBookContact[] AllWithValidPhoneNumbers
    {
      get
      {
        // Only the first phone number of each contact is checked; later numbers are not
        // considered.
        return All.Where(contact => contact.PhoneNumberList.Length > 0 && IsValid(contact.PhoneNumberList[0])).ToArray();
      }
    }

    public bool IsValid(string phoneNumber)
    {
      return !string.IsNullOrEmpty(Standarize(phoneNumber));
    }

    public string Standarize(string phoneNumber)
    {
      var phoneUtil = PhoneNumberUtil.GetInstance();
      var locale = PreciseLocale.GetRegion();
      // The device region is the default region for numbers written without an international
      // prefix, and US is used when the region is empty.
      var countryCode = !string.IsNullOrEmpty(locale) ? locale : defaultCountryCode;

      D.Log("### Region for phone number " + phoneNumber + ": " + locale);

      PhoneNumber parsedNumber = null;
      string result = null;
      try
      {
        // A number that cannot be parsed throws and is treated like an invalid one, so the method
        // returns null.
        parsedNumber = phoneUtil.Parse(phoneNumber, countryCode);
      }
      catch (System.Exception)
      {}
      if (parsedNumber != null && phoneUtil.IsValidNumber(parsedNumber))
      {
        string formatedNumber = phoneUtil.Format(parsedNumber, PhoneNumberFormat.INTERNATIONAL);
        result = PhoneNumberUtil.Normalize(formatedNumber);
      }

      return result;
    }

    #region Private

    private AddressBookContact[] contacts;

    private const string defaultCountryCode = "US";

    #endregion
  }
}
