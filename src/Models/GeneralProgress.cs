/*
 * Holds state shared across one play session: the game mode, the gameplay screen, the phrase being
 * solved, and the letter counts captured when the user pressed crunch. StageWon reports the solved
 * phrase as a tracked event with point and length ranges, then records its main category for the
 * user and for achievements. DailyChallengeProgress reads CurrentPhrase from here, so the phrase
 * must be set before a stage result is reported.
 */
using TapjoyUnity;
using UnityEngine;

namespace Models
{
	public class GeneralProgress : Core.Singleton<GeneralProgress>
	{
		public enum GameMode
		{
			timeCrunch,
			levelCrunch,
			dailyChallenge
		}

		private Core.Screen gameplayScreen;

		private Phrases.Phrase currentPhrase;

		private int lettersLeftBlankWhenUserPressedCrunch;

		private int lettersDisplayedWhenUserPressedCrunch;

		private GameMode gameMode;

		public Core.Screen GameplayScreen
		{
			get
			{
				return gameplayScreen;
			}
			set
			{
				gameplayScreen = value;
			}
		}

		public Phrases.Phrase CurrentPhrase
		{
			get
			{
				return currentPhrase;
			}
			set
			{
				currentPhrase = value;
			}
		}

		public bool HasPhrase()
		{
			return currentPhrase != null;
		}

		public void SetGameMode(GameMode mode)
		{
			gameMode = mode;
			// Only the blank count is reset; the displayed-letters count keeps its last value.
			lettersLeftBlankWhenUserPressedCrunch = 0;
		}

		public void SetLettersLeftBlankWhenUserPressedCrunch(int leftBlank, int displayed)
		{
			lettersLeftBlankWhenUserPressedCrunch = leftBlank;
			lettersDisplayedWhenUserPressedCrunch = displayed;
		}

		public int LettersLeftBlankWhenUserPressedCrunch()
		{
			return lettersLeftBlankWhenUserPressedCrunch;
		}

		public int LettersDisplayedWhenUserPressedCrunch()
		{
			return lettersDisplayedWhenUserPressedCrunch;
		}

		public void StageWon(int crunchPoints)
		{
			// CurrentPhrase must be non-null here, since its length and category are both read.
			Tapjoy.TrackEvent(null, "stage-won", RangeForCrunchPoints(crunchPoints) + " Crunch Points", Core.TapjoyEventsShared.RangeForAmountOfCharacters(CurrentPhrase.Length) + " Characters", 0L);
			string category = CurrentPhrase.catSubPair.category;
			User.Data.AddUsedMainCategory(category);
			Core.Singleton<Achievements>.Instance.PhraseSolvedForCategory(category);
		}

		private string RangeForCrunchPoints(int crunchPoints)
		{
			// Buckets are 100–200 and then 50 wide from 210 up to 900, with 910–1000 and
			// 1,010–1,100 above that. Values between buckets, such as 205, 255 or 1105, match no
			// branch and come back as the plain number, for example "205".
			if (crunchPoints < 100)
			{
				return "<100";
			}
			if (crunchPoints >= 100 && crunchPoints <= 200)
			{
				return "100-200";
			}
			if (crunchPoints >= 210 && crunchPoints <= 250)
			{
				return "210-250";
			}
			if (crunchPoints >= 260 && crunchPoints <= 300)
			{
				return "260-300";
			}
			if (crunchPoints >= 310 && crunchPoints <= 350)
			{
				return "310-350";
			}
			if (crunchPoints >= 360 && crunchPoints <= 400)
			{
				return "360-400";
			}
			if (crunchPoints >= 410 && crunchPoints <= 450)
			{
				return "410-450";
			}
			if (crunchPoints >= 460 && crunchPoints <= 500)
			{
				return "460-500";
			}
			if (crunchPoints >= 510 && crunchPoints <= 550)
			{
				return "510-550";
			}
			if (crunchPoints >= 560 && crunchPoints <= 600)
			{
				return "560-600";
			}
			if (crunchPoints >= 610 && crunchPoints <= 650)
			{
				return "610-650";
			}
			if (crunchPoints >= 660 && crunchPoints <= 700)
			{
				return "660-700";
			}
			if (crunchPoints >= 710 && crunchPoints <= 750)
			{
				return "710-750";
			}
			if (crunchPoints >= 760 && crunchPoints <= 800)
			{
				return "760-800";
			}
			if (crunchPoints >= 810 && crunchPoints <= 850)
			{
				return "810-850";
			}
			if (crunchPoints >= 860 && crunchPoints <= 900)
			{
				return "860-900";
			}
			if (crunchPoints >= 910 && crunchPoints <= 1000)
			{
				return "910-1000";
			}
			if (crunchPoints >= 1010 && crunchPoints <= 1100)
			{
				return "1,010-1,100";
			}
			if (crunchPoints >= 1110)
			{
				return "1,110+";
			}
			return crunchPoints.ToString();
		}

		public bool IsTimeCrunch()
		{
			return gameMode == GameMode.timeCrunch;
		}

		public bool IsLevelCrunch()
		{
			return gameMode == GameMode.levelCrunch;
		}

		public bool IsDailyChallenge()
		{
			return gameMode == GameMode.dailyChallenge;
		}
	}
}
