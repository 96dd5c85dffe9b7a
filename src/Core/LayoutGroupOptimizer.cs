using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
	/// <summary>
	/// It allows you to add many items to your grids (horizontal, vertical, or grid layout) and scroll through them
	/// without running into CPU problems because of your layout groups, by disabling the layout and
	/// only keeping active the children that fall inside the visible rows.
	/// </summary>
	public class LayoutGroupOptimizer : MonoBehaviour
	{
		[SerializeField]
		private LayoutGroup target;

		[SerializeField]
		private ContentSizeFitter contentSizeFitter;

		[SerializeField]
		private float cellHeight;

		[SerializeField]
		private int visibleRows;

		private List<Transform> children;
		private float minY;
		private float maxY;

		/// <summary>
		/// Bounds are computed once, so changing cellHeight or visibleRows later has no effect.
		/// </summary>
		private void Start()
		{
			// With cellHeight 100 and 5 visible rows, maxY is 150 and minY is -350, in the
			// container's local space.
			maxY = (cellHeight / 2) + cellHeight;
			minY = maxY - (cellHeight * visibleRows);
		}

		public void SetChildren(List<Transform> children)
		{
			this.children = children;
		}

		public void ScrollUpdated(Vector2 position)
		{
			// Layout is turned off on the first scroll and never turned back on here, so children
			// keep their last positions.
			target.enabled = false;
			contentSizeFitter.enabled = false;

			Transform container = target.transform.parent;

			if (children != null)
			{
				foreach (Transform child in children)
				{
					float y = container.InverseTransformPoint(child.position).y;
					// Only children whose y falls inside the band stay active; the rest are
					// hidden.
					child.gameObject.SetActive(y >= minY && y <= maxY);
				}
			}
		}
	}
}
