/*
 * Builds a selectable contact list grouped by first letter. ContactItems sorts address book
 * contacts, adds a letter header row whenever the first letter changes, and records each letter's
 * row position for jump-to-letter scrolling. ContactItem is the model for one row and holds its
 * selection and disabled state. ContactItemView cells bind to a model through Initialize, mirror
 * its selection in their toggle, and report user toggles back to ContactItems, which keeps the set
 * of toggled items used by the "any" and "all selected" checks. Set depends on the collections
 * that Awake creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

namespace Views
{
	public class ContactItem
	{
		readonly AddressBookContact contact;
		bool isSelected;

		public UnityEngine.Events.UnityEvent onUpdate;

		bool isLetter;
		char letter;
		bool isUser;
		bool isDisabled;

		public ContactItem(AddressBookContact contact, char letter = '\0', bool disable = false)
		{
			this.contact = contact;
			isSelected = false;
			// A header row has no contact but a non-null letter, and a user row has a contact, so
			// a row with neither counts as neither kind.
			isLetter = (contact == null && letter != '\0');
			this.letter = letter;
			isUser = contact != null;
			isDisabled = disable;
			onUpdate = new UnityEngine.Events.UnityEvent();
		}

		/// <summary>
		/// Unlike the Selected setter, this raises onUpdate so a bound view can copy the new value
		/// into its toggle.
		/// </summary>
		public void Select(bool value)
		{
			isSelected = value;
			if (onUpdate != null)
			{
				onUpdate.Invoke();
			}
		}


		public AddressBookContact Contact
		{
			get
			{
				return contact;
			}
		}

		public string Username
		{
			get
			{
				return Core.Util.NormalizedNameOf(contact);
			}
		}

		public bool Selected
		{
			set
			{
				isSelected = value;
			}
			get
			{
				return isSelected;
			}
		}

		public bool IsLetter
		{
			get
			{
				return isLetter;
			}
		}

		public char Letter
		{
			get
			{
				return letter;
			}
		}

		public bool IsUser
		{
			get
			{
				return isUser;
			}
		}

		public bool IsDisabled
		{
			get
			{
				return isDisabled;
			}
		}
	}

	public class ContactItemView : MonoBehaviour
	{
		// specific letter container
		[SerializeField]
		GameObject letterContainer;
		[SerializeField]
		Text letterLabel;

		//specific contact container
		[SerializeField]
		GameObject userContainer;
		[SerializeField]
		Text nameLabel;
		[SerializeField]
		Core.CustomToggle toggle;
		[SerializeField]
		ContactItems items;

		ContactItem model;

		public ContactItem Model
		{
			get
			{
				return model;
			}
		}

		public void Initialize(ContactItem model)
		{
			// A reused cell leaves the model it showed before, so only the bound model calls it back.
			if (this.model != null)
			{
				this.model.onUpdate.RemoveListener(OnUpdate);
			}
			this.model = model;
			this.model.onUpdate.AddListener(OnUpdate);
			letterContainer.SetActive(model.IsLetter);
			if (model.IsLetter)
			{
				letterLabel.text = this.model.Letter.ToString();
			}
			userContainer.SetActive(model.IsUser);
			if (model.IsUser)
			{
				nameLabel.text = this.model.Username;

				toggle.SetEventsEnabled(false); // Call this before setting the value of a toggle so that its event does not fire
				toggle.isOn = this.model.Selected;
				toggle.SetEventsEnabled(true);
			}
		}

		void OnUpdate()
		{
			// The toggle is only written when it differs from the model, so an unchanged selection
			// causes no toggle change.
			if (toggle.isOn != model.Selected)
			{
				toggle.isOn = model.Selected;
			}
		}

		/// <summary>
		/// The index counts header rows as well as contacts, because it indexes the full item list.
		/// </summary>
		void ScrollCellIndex(int index)
		{
			Initialize(items.DataFor(index));
		}

		public void Toggled(bool value)
		{
			model.Selected = value;
			items.Toggled(this);
		}

		public void ToggledFromButton()
		{
			if (toggle.IsInteractable())
				toggle.Toggle();
		}

		public void Update()
		{
			// Disabled state is re-read every frame, and a cell with no model stays interactable.
			toggle.SetInteractable((model == null || !model.IsDisabled));
		}
	}

	public class ContactItems : Core.CustomVerticalList<ContactItem>
	{
		[SerializeField]
		SelectContacts container;

		// Users
		HashSet<ContactItem> toggledItems;
		int totalUsers;

		int count;
		Dictionary<string, int> letterPositions;
		int numVisibleEntries;

		public override void Awake()
		{
			base.Awake();
			toggledItems = new HashSet<ContactItem>();
			letterPositions = new Dictionary<string, int>();
		}

		public void OnDisable()
		{
			Clear();
		}

		public void Set(AddressBookContact[] contacts, int numVisibleEntries, List<AddressBookContact> contactsToDisable)
		{
			// This is the raw number of contacts, including any with empty names that get no row;
			// CountIncludingHeaders returns the real row count.
			count = contacts.Length;
			this.numVisibleEntries = numVisibleEntries;
			Clear();
			// The key is the uppercased normalized name, and EntryComparer puts names that start
			// with a letter before all others.
			var sortedList = contacts.ToList().OrderBy(contact => Core.Util.NormalizedNameOf(contact).ToUpper(), new EntryComparer());
			totalUsers = 0;
			char currentLetter = '\0';
			int position = 0;

			foreach (AddressBookContact entry in sortedList)
			{
				string nameUpper = Core.Util.NormalizedNameOf(entry).ToUpper();
				// Contacts whose normalized name is empty are skipped entirely.
				if (nameUpper.Length > 0)
				{
					// The first character is taken after diacritics are removed, so "Élodie" falls
					// under 'E' and "3M" falls under '#'.
					char c = Core.Util.RemoveDiacritics(nameUpper)[0];
					if (!char.IsLetter(c))
					{
						c = '#';
					}

					// A header is added each time the first letter differs from the row before it,
					// and both header and contact rows advance position.
					if (c != currentLetter)
					{
						// Keys are stored in lowercase to match ScrollTo(string), which lowercases
						// its argument.
						letterPositions[c.ToString().ToLower()] = position;
						Add(new ContactItem(null, c));
						position++;
						currentLetter = c;
					}

					bool disable = contactsToDisable != null && contactsToDisable.Contains(entry);
					Add(new ContactItem(entry, '\0', disable));
					position++;
					// Disabled contacts can't be selected, so "all selected" counts only the others.
					if (!disable)
					{
						totalUsers++;
					}
				}
			}
			// Letters that have no contacts still need a scroll target.
			CompleteLetterPositions();
			UpdateList();
		}

		void CompleteLetterPositions()
		{
			var letters = new List<string> { "a", "b", "c", "d", "e", "f", "g", "h", "i", "j", "k", "l", "m", "n", "o", "p", "q", "r",

				"s", "t", "u", "v", "w", "x", "y", "z", "#" };
			// Each missing letter takes the position of the closest present letter before it, or 0
			// if none comes earlier. For example, with "a" at 0 and "c" at 5, "b" maps to 0 and
			// "d" to "z" map to 5.
			int lastValidPosition = 0;
			foreach (var letter in letters)
			{
				if (letterPositions.ContainsKey(letter))
				{
					lastValidPosition = letterPositions[letter];
				}
				else
				{
					letterPositions[letter] = lastValidPosition;
				}
			}
		}

		public override void Clear()
		{
			// Toggled selections and letter positions are reset together with the rows, so a later
			// Set starts with nothing selected.
			toggledItems.Clear();
			letterPositions.Clear();
			base.Clear();
		}

		public void SelectAll()
		{
			SelectEach(true);
		}

		public void SelectNone()
		{
			SelectEach(false);
		}

		void SelectEach(bool value)
		{
			// Header rows and disabled contacts are excluded, matching the rows that totalUsers
			// counts.
			var enabledContactItems = items.FindAll((item) => (item.IsUser && !item.IsDisabled));
			foreach (var item in enabledContactItems)
			{
				item.Select(value);
				if (value)
				{
					toggledItems.Add(item);
				}
				else
				{
					toggledItems.Remove(item);
				}
			}
		}

		public List<ContactItem> Selected
		{
			get
			{
				// This reads each item's own flag rather than toggledItems.
				return items.FindAll((item) => (item.IsUser && item.Selected));
			}
		}

		class EntryComparer : IComparer<string>
		{
			public int Compare(string s1, string s2)
			{
				// If either string is empty, the plain string comparison decides.
				if (s1.Length == 0 || s2.Length == 0)
				{
					return s1.CompareTo(s2);
				}
				var c1 = Core.Util.RemoveDiacritics(s1)[0];
				var c2 = Core.Util.RemoveDiacritics(s2)[0];

				// A name starting with a letter sorts before one that does not; otherwise the
				// culture-aware CompareTo decides.
				if (char.IsLetter(c1) && !(char.IsLetter(c2)))
				{
					return -1;
				}
				if (char.IsLetter(c2) && !(char.IsLetter(c1)))
				{
					return 1;
				}
				return s1.CompareTo(s2);
			}
		}

		public void Toggled(ContactItemView itemView)
		{
			var item = itemView.Model;
			if (item.IsUser)
			{
				Core.Singleton<Models.SoundEffects>.Instance.PlayButtonTap();

				if (item.Selected)
				{
					toggledItems.Add(item);
				}
				else
				{
					toggledItems.Remove(item);
				}

				// With a filter active, a selection removes the filter and scrolls back to the
				// toggled item two frames later.
				if (filter != null)
				{
					container.RemoveFilter();
					Core.Util.DoAfterFrames(this, () => { ScrollTo(item); }, 2);
				}
			}
		}

		public bool HasAtLeastOneContactSelected()
		{
			return toggledItems.Count > 0;
		}

		public bool HasAllContactsSelected()
		{
			// If every contact is disabled, totalUsers is 0, and this returns true while nothing
			// is toggled.
			return toggledItems != null && toggledItems.Count == totalUsers;
		}

		public int Count()
		{
			return count;
		}

		public int CountIncludingHeaders()
		{
			return items.Count;
		}

		public void ScrollTo(ContactItem item)
		{
			ScrollTo(items.IndexOf(item));
		}

		public void ScrollTo(string letter)
		{
			// The letter must be a key in letterPositions, or the Dictionary indexer throws
			// KeyNotFoundException.
			ScrollTo(letterPositions[letter.ToLower()]);
		}

		public void ScrollTo(int position)
		{
			// This keeps a full page visible. For example, with 30 rows, 10 visible and position
			// 25, the list starts at row 20; with fewer rows than visible entries, it starts at 0.
			if (position + numVisibleEntries > items.Count)
			{
				position = Math.Max(0, items.Count - numVisibleEntries);
			}
			scroll.RefillCells(position);
		}
	}
}
