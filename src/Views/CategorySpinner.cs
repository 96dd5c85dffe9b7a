/*
 * Drives a category-reveal animation by writing category/subcategory pairs into two alternating
 * description panels, description1 and description2. Initialize stores three callbacks, Run loads
 * the list and starts the spin, and Swap queues a single replacement pair that is shown through
 * the "swipe" trigger. The public changeCategory methods fill the panels, and the three stop
 * methods fire the stored callbacks. The hasSwapQueued flag is set by Swap and cleared by Run and
 * animationAboutToStop.
 */
using System;
using System.Collections.Generic;
using static Models.Phrases;
using UnityEngine;
using UnityEngine.UI;

namespace Views {
	public class CategorySpinner : MonoBehaviour {

		[SerializeField]private CategoryDescription description1;
		[SerializeField]private CategoryDescription description2;

		private Animator animator;

		private Action onAnimationAboutToEnd;
		private Action onSpinAnimationEnded;
		private Action onSkipAnimationEnded;

		private List<CatSubPair> catSubPairs;
		private CatSubPair nextCatSubPairForSwap;

		/// <summary>
		/// True between a Swap call and the next animationAboutToStop or Run, so callers can tell a
		/// pending swipe from a finished spin.
		/// </summary>
		private bool hasSwapQueued;

		public void Awake(){
			animator = GetComponent<Animator>();
		}

		public void Initialize(bool showTip, Action onAnimationAboutToEnd, Action onSpinAnimationEnded, Action onSkipAnimationEnded){
			description1.ShowTip (showTip);
			description2.ShowTip (showTip);
			this.onAnimationAboutToEnd = onAnimationAboutToEnd;
			this.onSpinAnimationEnded = onSpinAnimationEnded;
			this.onSkipAnimationEnded = onSkipAnimationEnded;
		}

		/// <summary>
		/// Fills description1 with the first pair before playing the intro state, so the panel does
		/// not show old data. The list needs an entry for each index that a changeCategory method
		/// reads, up to index 9.
		/// </summary>
		public void Run(List<CatSubPair> catSubPairs){
			this.catSubPairs = catSubPairs;
			changeCategory1 ();
			hasSwapQueued = false;
			animator.Play ("categoryIN 0");
		}

		public void Set(CatSubPair catSubPair){
			animator.Play ("categoryIDLE");
			description1.Set (catSubPair);
		}

		public void Swap(CatSubPair catSubPair){
			nextCatSubPairForSwap = catSubPair;
			animator.SetTrigger ("swipe");
			hasSwapQueued = true;
		}

		/// <summary>
		/// Each changeCategoryN method writes pair N-1 into one panel, alternating between the two
		/// panels up to changeCategory8.
		/// </summary>
		public void changeCategory1(){
			description1.Set (catSubPairs [0]);
		}

		public void changeCategory2(){
			description2.Set (catSubPairs [1]);
		}

		public void changeCategory3(){
			description1.Set (catSubPairs [2]);
		}

		public void changeCategory4(){
			description2.Set (catSubPairs [3]);
		}

		public void changeCategory5(){
			description1.Set (catSubPairs [4]);
		}

		public void changeCategory6(){
			description2.Set (catSubPairs [5]);
		}

		public void changeCategory7(){
			description1.Set (catSubPairs [6]);
		}

		public void changeCategory8(){
			description2.Set (catSubPairs [7]);
		}

		public void changeCategory9(){
			description1.Set (catSubPairs [8]);
		}

		public void changeCategory10(){
			description1.Set (catSubPairs [9]);
		}

		public void changeCategorySwapA(){
			description2.Set (nextCatSubPairForSwap);
		}

		public void changeCategorySwapB(){
			description1.Set (nextCatSubPairForSwap);
		}

		public void animationAboutToStop(){
			hasSwapQueued = false;
			if (onAnimationAboutToEnd != null) {
				onAnimationAboutToEnd ();
			}
		}

		public void lastCategoryStop(){
			if (onSpinAnimationEnded != null) {
				onSpinAnimationEnded ();
			}
		}

		public void swapStop(){
			if (onSkipAnimationEnded != null) {
				onSkipAnimationEnded ();
			}
		}

		public int NumberOfSteps(){
			return 9;
		}

		public bool HasSwapQueued(){
			return hasSwapQueued;
		}
	}
}
