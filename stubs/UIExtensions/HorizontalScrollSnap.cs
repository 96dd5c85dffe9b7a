// Stand-in for UnityEngine.UI.Extensions.HorizontalScrollSnap: pages side by side, one shown at a
// time. The pages are the children of content; the shown page's index moves within them and each
// change is reported. Nothing slides: the change is done at once, and it is "scrolling" only
// while its onChangeScreen handlers run. The host side taps it with Click.
using System;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		public RectTransform content;
		private int page;
		private bool changing;

		public event Action onClick;
		public event Action<int> onChangeScreen;

		/// <summary>Back to the first page, without reporting a change.</summary>
		public void Reset()
		{
			page = 0;
		}

		public int CurrentScreen()
		{
			return page;
		}

		public void NextScreen()
		{
			GoTo(page + 1);
		}

		public void PreviousScreen()
		{
			GoTo(page - 1);
		}

		public bool IsScrolling(float threshold)
		{
			return changing;
		}

		/// <summary>Host side: a tap on the pages.</summary>
		public void Click()
		{
			if (isActiveAndEnabled && onClick != null)
			{
				onClick();
			}
		}

		private void GoTo(int index)
		{
			if (index < 0 || index >= content.childCount || index == page)
			{
				return;
			}
			page = index;
			changing = true;
			if (onChangeScreen != null)
			{
				onChangeScreen(index);
			}
			changing = false;
		}
	}
}
