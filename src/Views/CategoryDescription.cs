using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	/// <summary>
	/// One panel of the category spinner: a category, its subcategory and an optional tip.
	/// </summary>
	public class CategoryDescription : MonoBehaviour
	{
		[SerializeField]
		private Text category;
		[SerializeField]
		private Text subcategory;
		[SerializeField]
		private GameObject tip;

		public void ShowTip(bool show)
		{
			tip.SetActive(show);
		}

		public void Set(Models.Phrases.CatSubPair catSubPair)
		{
			category.text = catSubPair.category;
			subcategory.text = catSubPair.subCategory;
		}
	}
}
