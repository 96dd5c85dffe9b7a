/*
 * Holds one timed run: the stage reached, the lives allowed and used, and the points gathered.
 * NewGame resets it, and StageWon, StageLost, Advance and ReplayStage update it. After each picked
 * phrase and each won stage, the state is written as JSON under a per-user key in
 * SecurePlayerPrefs, so an interrupted run can be restored with LoadProgress. Losing or exiting
 * deletes that snapshot. Awake must run before the flow calls that use the user data.
 */
using Core;
using System;
using System.Collections.Generic;
using BranchThirdParty_MiniJSON;

namespace Models {
	public class TimeCrunchProgress : Singleton<TimeCrunchProgress>
	{
		private const string saveKey = "saved-timecrunch-game";
		int currentStage;
		int totalLives;
		int currentLife;
		int crunchPointsEarnedThisStage;
		int crunchPointsEarnedSoFar;
		bool hasMadeHighScore;
		bool updatedCrunchIQ;
		bool hasJustUsedALife;
		UserData userData;

		public TimeCrunchProgress ()
		{
		}
		public void Awake() {
			userData = User.Data;
		}

		//------------------- FLOW -------------------//
		public void NewGame()
		{
			currentStage = 1;
			// Two extra lives: currentLife starts at 1, and HasUsedAllLives turns true once two
			// ReplayStage calls push it to 3.
			totalLives = 2;
			currentLife = 1;
			crunchPointsEarnedThisStage = 0;
			crunchPointsEarnedSoFar = 0;
			hasMadeHighScore = false;
			updatedCrunchIQ = false;
			hasJustUsedALife = false;
		}

		public int CurrentStage { get { return currentStage; } }
		public int TotalLives { get { return totalLives; } }
		public int CurrentLife { get { return currentLife; } }
		public int CrunchPointsEarnedThisStage { get { return crunchPointsEarnedThisStage; } } 
		public int CrunchPointsEarnedSoFar { get { return crunchPointsEarnedSoFar; } }
		public bool HasJustUsedALife { get { return hasJustUsedALife; } }

		public void PhrasePicked() {
			// Saves with the current phrase text so a resumed run reopens the same stage on the
			// same phrase.
			SaveProgress(currentStage);
		}

		public void StageWon(int crunchPoints)
		{
			hasMadeHighScore = AddPoints(crunchPoints);
			GeneralProgress.Instance.StageWon (crunchPoints);
			TapjoyUnity.Tapjoy.TrackEvent(null,"stage-won-time-crunch", "Stage " + CurrentStage, null, 0L);
			// Totals read before and after the stats save let CrunchPointsBonus see exactly the
			// points this save added.
			int totalCrunchPointsBefore = userData.CrunchPoints ();
			userData.SaveTimeCrunchStageWonStats (CurrentStage, CrunchPointsEarnedThisStage);
			int totalCrunchPointsAfter = userData.CrunchPoints ();
			CrunchPointsBonus.Instance.Check(totalCrunchPointsBefore, totalCrunchPointsAfter);
			// Counted only on stage 1, so each run is counted once.
			if (CurrentStage == 1) {
				userData.CountTimeCrunchPlay();
			}
			Achievements.Instance.TimeCrunchStageWon(CurrentStage);
			// Saves the following stage with an empty phrase, so a resume starts the next stage
			// and LoadProgress sets no phrase.
			SaveProgress(currentStage + 1, true);
		}

		public void StageLost()
		{
			crunchPointsEarnedThisStage = 0;
			TapjoyUnity.Tapjoy.TrackEvent(null,"stage-lost-time-crunch", "Stage " + CurrentStage, null, 0L);
			Phrases.CatSubPair catSub = GeneralProgress.Instance.CurrentPhrase.catSubPair;
			TapjoyUnity.Tapjoy.TrackEvent(null, "phrase-lost", catSub.category, catSub.subCategory, 0L);
			Achievements.Instance.TimeCrunchStageLost(CurrentStage);
			FreeLifeBonus.Instance.StageLost();
			// CrunchIQ is told once per run, and only when the loss comes at stage 2 or later.
			if (CurrentStage >= 2 && !updatedCrunchIQ) {
				CrunchIQ.Instance.PlayedTimeCrunch();
				updatedCrunchIQ = true;
			}
			// Removing the snapshot means a lost run cannot be resumed.
			DeleteSavedProgress();
		}

		/// <summary>
		/// Adds the stage to the run total and stores the total as the user's high score when it
		/// beats the old one. For example, with a high score of 5,000, a total of 4,800 and a stage
		/// of 300, the new total is 5,100, which is saved, and the method returns true.
		/// </summary>
		bool AddPoints(int crunchPoints)
		{
			crunchPointsEarnedThisStage = crunchPoints;
			crunchPointsEarnedSoFar += crunchPoints;
			if (CrunchPointsEarnedSoFar > userData.HighScore()) {
				userData.SetHighScore(CrunchPointsEarnedSoFar);
				return true;
			} else {
				return false;
			}
		}

		public void Advance()
		{
			currentStage++;
		}

		public void ReplayStage()
		{
			userData.AddLives (-1);
			currentLife++;
			hasJustUsedALife = true;
			TapjoyUnity.Tapjoy.TrackEvent(null,"life-used-time-crunch", "Stage " + CurrentStage, null, 0L);
		}

		public void ClearLifeUsedFlag() {
			hasJustUsedALife = false;
		}

		public bool HasMadeHighScore()
		{
			return hasMadeHighScore;
		}

		public bool HasUsedAllLives()
		{
			return CurrentLife > TotalLives;
		}

		public void Exiting()
		{
			DeleteSavedProgress();
		}

		private void SaveProgress(int stage, bool invalidatePhrase = false)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["currentStage"] = stage;
			dict["totalLives"] = totalLives;
			dict["currentLife"] = currentLife;
			dict["crunchPointsEarnedThisStage"] = crunchPointsEarnedThisStage;
			dict["crunchPointsEarnedSoFar"] = crunchPointsEarnedSoFar;
			dict["hasMadeHighScore"] = hasMadeHighScore;
			dict["updatedCrunchIQ"] = updatedCrunchIQ;
			dict["hasJustUsedALife"] = hasJustUsedALife;
			// Empty text marks that no phrase should be restored on load.
			dict["currentPhrase"] = invalidatePhrase ? string.Empty : GeneralProgress.Instance.CurrentPhrase.text;
			SecPlayerPrefs.SecurePlayerPrefs.SetString(Core.Singleton<Core.PersistenceManager>.Instance.GetUserKey(saveKey), BranchThirdParty_MiniJSON.Json.Serialize(dict));
			SecPlayerPrefs.SecurePlayerPrefs.Save();
		}

		public bool HasSavedProgress ()
		{
			return SecPlayerPrefs.SecurePlayerPrefs.HasKey(SavedDataKey());
		}

		public void LoadProgress(bool deleteAfter = true)
		{
			// Restores each field. A snapshot without updatedCrunchIQ reads it as false, and an
			// empty or unknown phrase leaves CurrentPhrase null.
			if (!String.IsNullOrEmpty(SecPlayerPrefs.SecurePlayerPrefs.GetString(SavedDataKey(), String.Empty))) {
				string json = SecPlayerPrefs.SecurePlayerPrefs.GetString(SavedDataKey(), String.Empty);
				Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
				currentStage = Convert.ToInt32(dict["currentStage"]);
				totalLives = Convert.ToInt32(dict["totalLives"]);
				currentLife = Convert.ToInt32(dict["currentLife"]);
				crunchPointsEarnedThisStage = Convert.ToInt32(dict["crunchPointsEarnedThisStage"]);
				crunchPointsEarnedSoFar = Convert.ToInt32(dict["crunchPointsEarnedSoFar"]);
				hasMadeHighScore = Convert.ToBoolean(dict["hasMadeHighScore"]);
				updatedCrunchIQ = dict.ContainsKey("updatedCrunchIQ") ? Convert.ToBoolean(dict["updatedCrunchIQ"]) : false;
				hasJustUsedALife = Convert.ToBoolean(dict["hasJustUsedALife"]);
				string phraseText = Convert.ToString(dict["currentPhrase"]);
				GeneralProgress.Instance.CurrentPhrase = String.IsNullOrEmpty(phraseText) || !Phrases.Instance.Exists(phraseText) ? null : Phrases.Instance.FromString(phraseText);
			}
			// With the default, the snapshot is removed even when nothing was loaded, so it can be
			// loaded only once.
			if (deleteAfter) {
				DeleteSavedProgress();
			}
		}

		public void DeleteSavedProgress()
		{
			SecPlayerPrefs.SecurePlayerPrefs.DeleteKey(SavedDataKey());
			SecPlayerPrefs.SecurePlayerPrefs.Save();
		}

		private string SavedDataKey() {
			return PersistenceManager.Instance.GetUserKey(saveKey);
		}

		public bool HasPhrase ()
		{
			return GeneralProgress.Instance.HasPhrase ();
		}
	}
}
