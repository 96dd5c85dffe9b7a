using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

namespace Core
{
	/// <summary>
	/// Helpers shared by the whole game: text, lists kept as CSV in the prefs, dates, input fields and
	/// actions run later from a behaviour's coroutines.
	/// </summary>
	public static class Util
	{
		private const string randomCharacters = "abcdefghijklmnopqrstuvwxyz0123456789";
		private static readonly System.Random random = new System.Random();

		#region Numbers and text

		/// <summary>
		/// Thousands separators of the player's culture, e.g. "20,000".
		/// </summary>
		public static string ToLocalizedString(this int value)
		{
			return value.ToString("N0", CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Inclusive at both ends.
		/// </summary>
		public static bool IsBetween(int value, int min, int max)
		{
			return value >= min && value <= max;
		}

		/// <summary>
		/// A letter the keyboard can type; digits and punctuation are shown, not guessed.
		/// </summary>
		public static bool IsLetter(char character)
		{
			return char.IsLetter(character);
		}

		/// <summary>
		/// The separator between words.
		/// </summary>
		public static bool IsSpace(char character)
		{
			return character == ' ';
		}

		public static string RandomEmailAddress(string prefix, string suffix, int length)
		{
			return prefix + RandomText(length) + suffix;
		}

		public static string RandomPassword(int length)
		{
			return RandomText(length);
		}

		private static string RandomText(int length)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < length; i++)
			{
				text.Append(randomCharacters[random.Next(randomCharacters.Length)]);
			}
			return text.ToString();
		}

		/// <summary>
		/// Strips accents, so "É" reads as "E"; the length stays the same for Latin text.
		/// </summary>
		public static string RemoveDiacritics(string text)
		{
			string decomposed = text.Normalize(NormalizationForm.FormD);
			StringBuilder stripped = new StringBuilder();
			foreach (char c in decomposed)
			{
				if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
				{
					stripped.Append(c);
				}
			}
			return stripped.ToString().Normalize(NormalizationForm.FormC);
		}

		/// <summary>
		/// Collapses runs of spaces, trims each line and drops the empty ones.
		/// </summary>
		public static string TrimDoubleSpacesAndEmptyLines(string text)
		{
			IEnumerable<string> lines = text.Replace("\r", string.Empty).Split('\n')
				.Select(line => string.Join(" ", line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
				.Where(line => line.Length > 0);
			return string.Join("\n", lines);
		}

		/// <summary>
		/// "First Last" of a contact, never null ("" when the contact has no name).
		/// </summary>
		public static string NormalizedNameOf(AddressBookContact contact)
		{
			return string.Join(" ", new[] { contact.FirstName, contact.LastName }.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part.Trim()));
		}

		#endregion

		#region Lists

		public static List<T> Shuffle<T>(this List<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T swapped = list[i];
				list[i] = list[j];
				list[j] = swapped;
			}
			return list;
		}

		public static T PickRandom<T>(this List<T> list)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		public static string ToCsv<T>(List<T> list)
		{
			return string.Join(",", list);
		}

		/// <summary>
		/// An empty text is an empty list.
		/// </summary>
		public static List<T> FromCsv<T>(string csv)
		{
			if (string.IsNullOrEmpty(csv))
			{
				return new List<T>();
			}
			return csv.Split(',').Select(item => (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture)).ToList();
		}

		public static string AddToPersistentList<T>(string csv, T value)
		{
			List<T> list = FromCsv<T>(csv);
			list.Add(value);
			return ToCsv(list);
		}

		public static string RemoveFromPersistentList<T>(string csv, T value)
		{
			List<T> list = FromCsv<T>(csv);
			list.Remove(value);
			return ToCsv(list);
		}

		public static bool ContainsInPersistentList<T>(string csv, T value)
		{
			return FromCsv<T>(csv).Contains(value);
		}

		/// <summary>
		/// Adds the values not in the list yet.
		/// </summary>
		public static string AddAllToPersistentList(string csv, HashSet<string> values)
		{
			List<string> list = FromCsv<string>(csv);
			list.AddRange(values.Where(value => !list.Contains(value)));
			return ToCsv(list);
		}

		#endregion

		#region Dates

		public static string SerializeDate(DateTime date)
		{
			return date.ToString("o", CultureInfo.InvariantCulture);
		}

		public static DateTime DeserializeDate(string text)
		{
			return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		}

		#endregion

		#region UI

		public static void ClearInputFields(params InputField[] fields)
		{
			foreach (InputField field in fields)
			{
				field.text = string.Empty;
			}
		}

		/// <summary>
		/// Focuses the field and opens the keyboard.
		/// </summary>
		public static void SelectAndActivate(InputField field)
		{
			field.Select();
			field.ActivateInputField();
		}

		/// <summary>
		/// Sets the toggle without firing its event.
		/// </summary>
		public static void SetSilently(this CustomToggle toggle, bool value)
		{
			toggle.SetEventsEnabled(false);
			toggle.isOn = value;
			toggle.SetEventsEnabled(true);
		}

		/// <summary>
		/// Scrolls so that the item at the given row, counted from the bottom of the content, shows
		/// just below the overlay at the top of the view.
		/// </summary>
		public static void ScrollToItemAtBottom(ScrollRect scroll, int indexFromBottom, float itemHeight, float offsetFromBottom, float offsetFromTopOfOverlay)
		{
			float contentHeight = scroll.content.rect.height;
			float viewHeight = scroll.GetComponent<RectTransform>().rect.height;
			float scrollable = contentHeight - viewHeight;
			if (scrollable <= 0)
			{
				return;
			}
			float itemTop = (indexFromBottom + 1) * itemHeight + offsetFromBottom;
			float viewBottom = itemTop - viewHeight - offsetFromTopOfOverlay;
			scroll.verticalNormalizedPosition = Mathf.Clamp01(viewBottom / scrollable);
		}

		public static IEnumerable<Transform> Children(Transform parent)
		{
			return parent.Cast<Transform>();
		}

		#endregion

		#region Device

		public static bool IsIPad()
		{
			return SystemInfo.deviceModel.StartsWith("iPad");
		}

		public static bool IsIPodTouch()
		{
			return SystemInfo.deviceModel.StartsWith("iPod");
		}

		public static string GameServicesName()
		{
#if UNITY_ANDROID
			return "Google Play Games";
#else
			return "Game Center";
#endif
		}

		#endregion

		#region Doing things later

		/// <summary>
		/// Runs the action on the next frame, through the owner's coroutines, so stopping them
		/// cancels it.
		/// </summary>
		public static void DoNextFrame(MonoBehaviour owner, Action action)
		{
			DoAfterFrames(owner, action, 1);
		}

		public static void DoAfterFrames(MonoBehaviour owner, Action action, int frames)
		{
			owner.StartCoroutine(AfterFrames(action, frames));
		}

		public static void DoAfterTime(MonoBehaviour owner, Action action, float seconds)
		{
			owner.StartCoroutine(AfterTime(action, seconds));
		}

		/// <summary>
		/// Runs the action at the end of this frame, once the layout is done.
		/// </summary>
		public static void DoInCoroutine(MonoBehaviour owner, Action action)
		{
			owner.StartCoroutine(AtEndOfFrame(action));
		}

		private static IEnumerator AfterFrames(Action action, int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				yield return null;
			}
			action();
		}

		private static IEnumerator AfterTime(Action action, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}

		private static IEnumerator AtEndOfFrame(Action action)
		{
			yield return new WaitForEndOfFrame();
			action();
		}

		#endregion
	}
}
