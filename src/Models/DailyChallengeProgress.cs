/*
 * Tracks one daily challenge run. NewGame resets the counters and takes today's bonus entry. The
 * caller reports each stage with StageWon or StageLost and moves on with Advance. When the last
 * stage is reported, lives are awarded from the number of stages won. A bonus entry supplies its
 * own clue/answer stages; without one there are five regular stages.
 */
using TapjoyUnity;
using UnityEngine;

namespace Models
{
	public class DailyChallengeProgress : Core.Singleton<DailyChallengeProgress>
	{
		private const int numStagesOnRegularDays = 5;

		private int currentStage;

		private int crunchPointsEarnedThisStage;

		private int crunchPointsEarnedSoFar;

		/// <summary>
		/// This is the user's stored crunch point total at NewGame, used as the baseline for the
		/// bonus check.
		/// </summary>
		private int crunchPointsEarnedSoFarWhenStarted;

		private int stagesWon;

		private int livesEarned;

		private bool hasWonAStage;

		/// <summary>
		/// Null on regular days, which switches NumStages and the custom-phrase path.
		/// </summary>
		private DailyChallengeBonusData.Entry bonus;

		private UserData userData;

		public void Awake()
		{
			userData = User.Data;
		}

		public void NewGame()
		{
			bonus = Core.Singleton<DailyChallengeBonusData>.Instance.EntryForToday();
			Core.Singleton<DailyChallengeParameters>.Instance.ClearUsedCategories();
			currentStage = 1;
			crunchPointsEarnedThisStage = 0;
			crunchPointsEarnedSoFar = 0;
			stagesWon = 0;
			livesEarned = 0;
			crunchPointsEarnedSoFarWhenStarted = userData.CrunchPoints();
			hasWonAStage = false;
		}

		public int CurrentStage
		{
			get
			{
				return currentStage;
			}
		}

		public int CrunchPointsEarnedThisStage
		{
			get
			{
				return crunchPointsEarnedThisStage;
			}
		}

		public int CrunchPointsEarnedSoFar
		{
			get
			{
				return crunchPointsEarnedSoFar;
			}
		}

		public int StagesWon
		{
			get
			{
				return stagesWon;
			}
		}

		public int LivesEarned
		{
			get
			{
				return livesEarned;
			}
		}

		public int CrunchPointsEarnedSoFarWhenStarted
		{
			get
			{
				return crunchPointsEarnedSoFarWhenStarted;
			}
		}

		public void StageWon(int crunchPoints)
		{
			stagesWon++;
			// Points are added before the bonus check, so the check sees a total that includes
			// this stage.
			AddPoints(crunchPoints);
			Core.Singleton<CrunchPointsBonus>.Instance.Check(CrunchPointsEarnedSoFarWhenStarted, CrunchPointsEarnedSoFar);
			if (!hasWonAStage)
			{
				Core.Singleton<CrunchIQ>.Instance.PlayedDailyChallenge();
				hasWonAStage = true;
			}
			// This needs GeneralProgress.CurrentPhrase to be set for the stage just played.
			string category = Core.Singleton<GeneralProgress>.Instance.CurrentPhrase.catSubPair.category;
			userData.AddUsedMainCategory(category);
			Core.Singleton<Achievements>.Instance.PhraseSolvedForCategory(category);
			userData.IncrementCorrectAnswersOnDailyChallenge();
			// Ending depends only on the stage number. Advance is left to the caller.
			if (IsLastStage())
			{
				Ended();
			}
		}

		public void StageLost()
		{
			crunchPointsEarnedThisStage = 0;
			if (IsLastStage())
			{
				Ended();
			}
		}

		private void Ended()
		{
			Tapjoy.TrackEvent(null, IsWeeklyBonus() ? "daily-challenge-weekly-bonus-ended" : "daily-challenge-ended", stagesWon + " Correct Answer" + ((stagesWon == 1) ? string.Empty : "s"), null, 0L);
			CalculateLivesEarned();
			if (livesEarned > 0)
			{
				userData.AddLives(livesEarned);
			}
		}

		private void CalculateLivesEarned()
		{
			if (IsWeeklyBonus())
			{
				// Weekly bonus: 5 or more wins give 2 lives and 3–4 give 1. On other days 3 or
				// more give 1. For example, 4 wins give 1 life either way.
				if (stagesWon >= 5)
				{
					livesEarned = 2;
				}
				else if (stagesWon >= 3)
				{
					livesEarned = 1;
				}
				else
				{
					livesEarned = 0;
				}
			}
			else
			{
				livesEarned = ((stagesWon >= 3) ? 1 : 0);
			}
		}

		private void AddPoints(int crunchPoints)
		{
			crunchPointsEarnedThisStage = crunchPoints;
			crunchPointsEarnedSoFar += crunchPoints;
			// The high score is compared against the running run total, not this stage's points.
			if (CrunchPointsEarnedSoFar > userData.HighScore())
			{
				userData.SetHighScore(CrunchPointsEarnedSoFar);
			}
		}

		public bool IsLastStage()
		{
			// This is an equality test, so a stage advanced past NumStages never counts as last.
			return currentStage == NumStages;
		}

		public void Advance()
		{
			currentStage++;
		}

		public bool HasCustomStages()
		{
			return bonus != null;
		}

		public bool IsWeeklyBonus()
		{
			return Core.Singleton<DailyChallengeBonusData>.Instance.IsWeeklyBonus();
		}

		public Phrases.Phrase CustomPhraseForCurrentStage()
		{
			// Stages are 1-based, so stage 1 reads pair 0. This requires HasCustomStages to be
			// true.
			DailyChallengeBonusData.ClueAnswerPair clueAnswerPair = bonus.clueAnswerPairs[currentStage - 1];
			return new Phrases.Phrase(clueAnswerPair.answer, new Phrases.CatSubPair(bonus.theme, clueAnswerPair.clue));
		}

		public int DifficultyNumberForCurrentStage()
		{
			// Stage 1 maps to 5, 2 to 6, 3 to 7 and 4 to 9. Stage 5 and beyond map to 10.
			if (currentStage <= 1)
			{
				return 5;
			}
			if (currentStage == 2)
			{
				return 6;
			}
			if (currentStage == 3)
			{
				return 7;
			}
			if (currentStage == 4)
			{
				return 9;
			}
			return 10;
		}

		public int NumStages
		{
			get
			{
				return (bonus != null) ? bonus.clueAnswerPairs.Count : numStagesOnRegularDays;
			}
		}
	}
}
