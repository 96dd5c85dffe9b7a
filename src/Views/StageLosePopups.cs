/*
 * Chains the end-of-run popups before a lose-screen action: a one-time max-lives notice, then the
 * free life bonus, then the new-range popup, and finally the given callback. The notice is marked
 * as shown before it appears, so it is not offered again on later losses.
 */
using System;
using Core;
using Models;
using UnityEngine;

namespace Views
{
	public class StageLosePopups: MonoBehaviour
	{
		#region Fields

		private TimeCrunchProgress model;

		#endregion

		#region Unity

		public void Awake()
		{
			model = TimeCrunchProgress.Instance;
		}

		#endregion

		#region Public Methods

		public void Check(Action callback)
		{
			var data = User.Data;

			if (model.HasUsedAllLives() && !data.WasMaxLivesUsedPopupShown())
			{
				data.MaxLivesUsedPopupWasShown();

				Popup.Instance.Alert(
					Popup.Type.Help,
					"MAX LIVES USED",
					"You are able to use up to\n<b>2 lives</b> for every game of\nTime Crunch.",
					() => CheckFreeLifeBonus(callback),
					null,
					null,
					true);
			}
			else
			{
				CheckFreeLifeBonus(callback);
			}
		}

		#endregion

		#region Private Methods

		private void CheckFreeLifeBonus(Action callback)
		{
			// Each view calls the next one when it is done, so the callback runs only after both
			// checks.
			FreeLifeBonusView.Instance.Check(() => CrunchIqNewRangePopupView.Instance.Check(callback));
		}

		#endregion
	}
}
