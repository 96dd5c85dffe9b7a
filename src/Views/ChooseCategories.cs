using System.Collections.Generic;
using System.Linq;
using Core;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	/// <summary>
	/// One switch per category, for players who bought infinite skips. At least one category stays
	/// on, or no phrase could be picked.
	/// </summary>
	public class ChooseCategories : PhraseCrunchScreen
	{
		/// <summary>
		/// The switches and their labels, in the same order; the first categories fill them.
		/// </summary>
		[SerializeField] private List<CustomToggle> toggles = null;
		[SerializeField] private List<Text> labels = null;

		private List<string> categories;

		public void OnEnable()
		{
			categories = Phrases.Instance.Categories.OrderBy(category => category).ToList();

			for (int i = 0; i < toggles.Count; i++)
			{
				bool used = i < categories.Count;
				toggles[i].gameObject.SetActive(used);
				if (used)
				{
					labels[i].text = categories[i];
					toggles[i].SetSilently(userData.IsCategoryActive(categories[i]));
				}
			}
		}

		/// <summary>
		/// Called by each switch when it changes.
		/// </summary>
		public void Changed(bool value)
		{
			List<string> inactive = categories.Where((category, i) => i < toggles.Count && !toggles[i].isOn).ToList();

			if (inactive.Count == categories.Count)
			{
				// The switches go back to what is saved, where one category is still on.
				OnEnable();
				return;
			}

			userData.SetInactiveCategories(inactive);
		}
	}
}
