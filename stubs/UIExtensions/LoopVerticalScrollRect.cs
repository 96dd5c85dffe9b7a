// Stand-in for Loop Scroll Rect (LoopVerticalScrollRect): a list that reuses a few cells for many
// rows. The cells are the children of content, made in the scene (the engine stand-in clones
// nothing); RefillCells(offset) shows rows offset, offset + 1, ... in them, in order, by sending
// each cell the ScrollCellIndex(row) message, and hides the cells past the last row.
namespace UnityEngine.UI
{
	public class LoopVerticalScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public int totalCount;
		public float verticalNormalizedPosition = 1f;

		public void RefillCells(int offset = 0)
		{
			for (int i = 0; i < content.childCount; i++)
			{
				GameObject cell = content.GetChild(i).gameObject;
				int index = offset + i;
				cell.SetActive(index < totalCount);
				if (index < totalCount)
				{
					foreach (Behaviour component in cell.GetComponents<Behaviour>())
					{
						Host.Send(component, "ScrollCellIndex", index);
					}
				}
			}
		}
	}
}
