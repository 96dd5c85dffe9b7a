using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
	/// <summary>
	/// List that's using the free asset from the Asset Store to create an infinite dynamic list,
	/// and provides an API to add, filter by, and iterate through it.
	/// </summary>
	/// <typeparam name="T">Item type of the list.</typeparam>
	public class CustomVerticalList<T> : MonoBehaviour
	{
		[SerializeField]
		protected LoopVerticalScrollRect scroll;

		private Vector3 defaultPosition;
		protected List<T> items;
		protected List<T> filteredItems;
		protected Predicate<T> filter;

		/// <summary>
		/// Subclasses that override Awake must call base, or items stays null.
		/// </summary>
		public virtual void Awake()
		{
			items = new List<T>();
			filteredItems = new List<T>();
		}

		public void OnEnable()
		{
			// 1 scrolls to the top.
			scroll.verticalNormalizedPosition = 1.0f;
		}

		/// <summary>
		/// Actually adds a new item to the data, the actual data, NOT the view.
		/// </summary>
		/// <param name="entry">Item data.</param>
		public void Add(T entry)
		{
			// Not visible until UpdateList is called.
			items.Add(entry);
		}

		/// <summary>
		/// Updates the view.
		/// </summary>
		public void UpdateList()
		{
			// Builds a new list each time, so indexes from DataFor refer to the latest filter
			// result.
			filteredItems = new List<T>(filter == null ? items : items.Where(item => filter(item)));

			scroll.totalCount = filteredItems.Count;
			// Rebuilds the cells from the first item after every update.
			scroll.RefillCells(0);
		}

		/// <summary>
		/// Clears the data and updates the view.
		/// </summary>
		public virtual void Clear()
		{
			// Guarded because Clear may run before Awake has created the lists.
			if(items != null)
			{
				items.Clear();
				filteredItems.Clear();

				UpdateList();
			}
		}

		/// <summary>
		/// Filter the list based on the specifed predicate
		/// </summary>
		public void SetFilter(Predicate<T> filter)
		{
			this.filter = filter;
			UpdateList();
		}

		public void RemoveFilter()
		{
			filter = null;
			UpdateList();
		}

		/// <summary>
		/// The index is into the filtered list, not into items.
		/// </summary>
		public T DataFor(int index)
		{
			return filteredItems[index];
		}
	}
}
