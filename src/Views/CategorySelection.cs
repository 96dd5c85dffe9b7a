using System.Collections.Generic;
using System.Linq;
using Core;
using Models;
using UnityEngine;
using UnityEngine.UI;

namespace Views
{
	/// <summary>
	/// The category screen before each phrase: picks the phrase, spins the categories with the
	/// chosen one last, lets the player skip to another category, then goes on to the gameplay.
	/// The spinner's animation events come from its animation.
	/// </summary>
	public class CategorySelection : PhraseSelector
	{
		[SerializeField]
		private CategorySpinner spinner;
		[SerializeField]
		private Text skipsLeft;

		private bool spinEnded;

		public void OnEnable()
		{
			Pick(false);
			spinEnded = false;
			ShowSkipsLeft();
		}

		/// <summary>
		/// The spin starts once the screen and its spinner are active.
		/// </summary>
		public override void AfterEnable()
		{
			base.AfterEnable();
			spinner.Initialize(false, null, SpinEnded, null);
			spinner.Run(SpinnerPairs());
		}

		public void Skip()
		{
			if (!spinEnded || spinner.HasSwapQueued())
			{
				return;
			}

			if (userData.CanSwapCategory())
			{
				userData.UseCategorySwap();
				Pick(true);
				spinner.Swap(Current.catSubPair);
				ShowSkipsLeft();
			}
			else
			{
				InfiniteCategorySwaps.Instance.AskToPurchase(() => { }, Skip, error => { }, "Purchase\n<b>Infinite Category Skips</b>!\n\nBonus Category: <b>'Brands'</b>");
			}
		}

		public void Play()
		{
			if (spinEnded)
			{
				screens.Push(GeneralProgress.Instance.GameplayScreen);
			}
		}

		private void SpinEnded()
		{
			spinEnded = true;

			if (userData.MustShowCategoryPopup())
			{
				popup.Alert(Popup.Type.BigFontSize, "NEW CATEGORY?", "Click below to skip to\nanother category.\n\n<b>3 free skips</b> are awarded\nevery day.", () => { }, null, null, true);
				userData.CategoryPopupWasShown();
			}
			// Counted after the check, so the popup shows on the second showing.
			userData.CountCategoryScreenShow();
		}

		private void Pick(bool forceRandom)
		{
			Phrases.Phrase phrase = PickOne(forceRandom);
			GeneralProgress.Instance.CurrentPhrase = phrase;
			Phrases.Instance.MarkAsUsed(phrase);

			if (GeneralProgress.Instance.IsTimeCrunch())
			{
				TimeCrunchProgress.Instance.PhrasePicked();
			}
		}

		/// <summary>
		/// Pairs of other active categories, as many as the spinner steps (repeated when there are
		/// fewer), with the chosen pair last.
		/// </summary>
		private List<Phrases.CatSubPair> SpinnerPairs()
		{
			List<Phrases.CatSubPair> others = Phrases.Instance.All()
				.Select(phrase => phrase.catSubPair)
				.Where(pair => !pair.CategoryMatchesThatOf(Current.catSubPair) && userData.IsCategoryActive(pair.category))
				.Distinct()
				.ToList()
				.Shuffle();
			if (others.Count == 0)
			{
				others.Add(Current.catSubPair);
			}
			List<Phrases.CatSubPair> pairs = Enumerable.Range(0, spinner.NumberOfSteps()).Select(i => others[i % others.Count]).ToList();
			pairs.Add(Current.catSubPair);
			return pairs;
		}

		private void ShowSkipsLeft()
		{
			skipsLeft.text = userData.HasPurchasedInfiniteCategorySwaps() ? string.Empty : userData.CategorySwapsLeft().ToString();
		}
	}
}
