/*
 * Tracks one player's progress through the level mode: a fixed chain of eight worlds holding
 * levels 1 to 200, the level and stage being played, and the points, lives and flags gathered in
 * that level. StartLevel resets the per-level state, and StageWon and StageLost feed each stage
 * result in. A win on the final stage runs LevelCrunched, which saves stats and notifies the
 * bonus, achievement, mission and CrunchIQ singletons. Difficulty step-up and the levels-beat
 * streak live in the user data; wins raise them, while losses lower the step-up and reset the
 * streak. Awake must run before any flow call, and Start before anything that touches worlds.
 */
using Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Models {
	public class LevelCrunchProgress : Singleton<LevelCrunchProgress>
	{
		/// <summary>
		/// Stars available per level; TotalStars multiplies the level count by it.
		/// </summary>
		const int starsPerLevel = 3;
		private World currentWorld;
		private Level currentLevel;
		private int currentStage;
		private int crunchPointsEarnedThisStage;
		private int bestScoreSoFarThisLevel;
		private int crunchPointsEarnedSoFarInThisLevel;
		/// <summary>
		/// Set by UseLife and cleared only by StartLevel; while it is true, a lost stage does not
		/// lower the difficulty step-up.
		/// </summary>
		private bool hasUsedOneLifeInCurrentLevel;
		private bool hasSharedThisLevel;
		/// <summary>
		/// Lives spent on this level, reported in the tracking events when the level is beaten;
		/// StartOver keeps it across a restart.
		/// </summary>
		private int livesUsedThisLevel;
		/// <summary>
		/// Set only by LevelCrunched, when the beaten level was the next one to complete; StageLost
		/// and StartLevel clear it.
		/// </summary>
		private bool hasJustUnlockedALevel;
		/// <summary>
		/// The user's crunch-point total captured in StartLevel, compared with the total after
		/// saving so the bonus and CrunchIQ checks see only this level's gain.
		/// </summary>
		private int totalCrunchPointsWhenStartedThisLevel;
		UserData userData;
		private List<World> worlds;
		/// <summary>
		/// Distinct levels started since NewSession; a level started twice counts once.
		/// </summary>
		private HashSet<Level> levelsPlayedThisSession;

		public LevelCrunchProgress ()
		{
		}

		public void Awake() {
			userData = User.Data;
		}

		public void Start()
		{
			// World ranges are contiguous and inclusive (1-10, 11-20, 21-40 and so on up to 200),
			// so every level index from 1 to 200 belongs to exactly one world.
			worlds = new List<World> {
				new World(1, "Apollo", 1,10, new Color32(56, 86, 255, 255)),
				new World(2, "Poseidon", 11,20, new Color32(110, 240, 255, 255)),
				new World(3, "Ares", 21,40, new Color32(255, 208, 96, 255)),
				new World(4, "Gaia", 41,60, new Color32(255, 96, 96, 255)),
				new World(5, "Zeus", 61,90, new Color32(118, 96, 255, 255)),
				new World(6, "Haphaestus", 91,120, new Color32(95, 252, 173, 255)),
				new World(7, "Nemesis", 121,160, new Color32(219, 255, 96, 255)),
				new World(8, "Chronos", 161,200, new Color32(255, 125, 38, 255))
			};
			// Links the last level of each world to the first level of the next, so Level.Next
			// walks from 1 through 200 across worlds; the last world gets no successor.
			for(int i = 0; i < worlds.Count - 1; i++) {
				worlds[i].SetNext(worlds[i+1]);
			}
				
			levelsPlayedThisSession = new HashSet<Level>();
		}

		//------------------- PROPERTIES -------------------//
		public List<World> Worlds {
			get { return worlds; }
		}

		public Level CurrentLevel {
			get { return currentLevel; }
		}

		public int CurrentStage {
			get { return currentStage; }
		}

		public int CrunchPointsMadeThisStage {
			get { return crunchPointsEarnedThisStage; }
		}

		public int CrunchPointsEarnedSoFarInThisLevel {
			get { return crunchPointsEarnedSoFarInThisLevel; }
		}

		public int BestScoreSoFarThisLevel {
			get { return bestScoreSoFarThisLevel; }
		}

		public World CurrentWorld {
			get { return currentWorld; }
			// Choosing a world drops the current level, so CurrentLevel is null until StartLevel
			// is called.
			set { currentWorld = value; currentLevel = null; }
		}
	
		//------------------- FLOW -------------------//
		public void NewSession() {
			levelsPlayedThisSession.Clear ();
		}

		public void StartLevel(Level level)
		{
			currentLevel = level;
			currentStage = 1;
			crunchPointsEarnedThisStage = 0;
			bestScoreSoFarThisLevel = 0;
			crunchPointsEarnedSoFarInThisLevel = 0;
			hasUsedOneLifeInCurrentLevel = false;
			hasSharedThisLevel = false;
			livesUsedThisLevel = 0;
			hasJustUnlockedALevel = false;
			// Snapshot taken before any stage of this level is saved, for LevelCrunched to compare
			// against.
			totalCrunchPointsWhenStartedThisLevel = userData.CrunchPoints ();
			
			levelsPlayedThisSession.Add(level);

		}

		public int DifficultyStepUp ()
		{
			return userData.LevelCrunchDifficultyStepUp ();
		}

		public bool JustPlayedLastLevel() {
			// True only for the final level of the final world, found by matching the level's
			// world index with the last entry in worlds.
			return (CurrentLevel.IsLastInWorld() && CurrentLevel.GetWorld.Index == worlds[worlds.Count - 1].Index);
		}

		public bool JustPlayedLastStage ()
		{
			return CurrentLevel.IsLastStage (currentStage);
		}

		public bool JustBeatAWorld() {
			// A world counts as beaten only when its last level is the one just unlocked, not when
			// that level is replayed.
			return (JustUnlockedALevel() && CurrentLevel.IsLastInWorld());
		}

		/// <summary>
		/// Records a won stage's points and keeps the highest single-stage score, then forwards the
		/// win to GeneralProgress and Missions; on the level's final stage it runs LevelCrunched.
		/// It does not advance the stage, which is AdvanceInLevel's job.
		/// </summary>
		public void StageWon(int crunchPoints)
		{
			crunchPointsEarnedThisStage = crunchPoints;
			crunchPointsEarnedSoFarInThisLevel += crunchPoints;
			// Example: stages worth 900 then 1200 leave the level total at 2100 and the best score
			// at 1200.
			if (crunchPoints > bestScoreSoFarThisLevel) {
				bestScoreSoFarThisLevel = crunchPoints;
			}
			GeneralProgress.Instance.StageWon (crunchPoints);
			Missions.Instance.LevelStageWon(CurrentLevel, CurrentStage, crunchPointsEarnedThisStage, GeneralProgress.Instance.CurrentPhrase, GeneralProgress.Instance.LettersDisplayedWhenUserPressedCrunch());
			if (JustPlayedLastStage()) {
				LevelCrunched ();
			}
			
		}

		void LevelCrunched ()
		{
			Level levelCrunched = currentLevel;
			int levelCrunchedIndex = levelCrunched.Index;
			int starsOfLevel = this.StarsForCurrentTotalScore;
			int totalCrunchPointsEarnedInLevel = CrunchPointsEarnedSoFarInThisLevel;
			// The flag is computed from the stored last completed level before SaveLevelStats
			// receives it. With last completed level 14, crunching 15 sets it, and replaying 10
			// does not.
			hasJustUnlockedALevel = (levelCrunchedIndex == userData.LastCompletedLevel () + 1);
			TrackLevelCrunchedEvents (levelCrunchedIndex, totalCrunchPointsEarnedInLevel, starsOfLevel, hasJustUnlockedALevel);
			userData.SaveLevelStats(currentLevel, hasJustUnlockedALevel, starsOfLevel, totalCrunchPointsEarnedInLevel);
			int totalCrunchPointsAfterLevel = userData.CrunchPoints ();
			// The total is re-read after SaveLevelStats so the bonus check sees the points this
			// level added.
			CrunchPointsBonus.Instance.Check (totalCrunchPointsWhenStartedThisLevel, totalCrunchPointsAfterLevel);
			// Runs before the streak is increased below, so the step-up sees the streak as it
			// stood before this win.
			UpdateDifficultyStepUpAfterWinning (currentLevel);
			if (hasJustUnlockedALevel) {
				userData.IncreaseLevelsBeatInARow ();
			}
			Achievements.Instance.LevelCrunched(levelCrunched, hasJustUnlockedALevel, totalCrunchPointsEarnedInLevel, totalCrunchPointsAfterLevel, starsOfLevel, userData.Stars());

			Missions.Instance.LevelCrunched(CurrentLevel, hasJustUnlockedALevel, totalCrunchPointsEarnedInLevel, totalCrunchPointsAfterLevel, starsOfLevel, userData.Stars());

			if (hasJustUnlockedALevel) {
				CrunchIQ.Instance.LevelBeat(CurrentLevel.GetWorld.Index);
			}
			// CrunchIQ hears about points only when the saved total actually grew.
			if (totalCrunchPointsAfterLevel > totalCrunchPointsWhenStartedThisLevel) {
				CrunchIQ.Instance.ReachedCrunchPoints(totalCrunchPointsWhenStartedThisLevel, totalCrunchPointsAfterLevel);
			}
		}

		/// <summary>
		/// Sends tracking events for a crunched level: a per-level beat event for first completions
		/// of levels up to 30, the bucketed points, and the stars. On a first completion it also
		/// sends the lives used, with singular or plural wording.
		/// </summary>
		void TrackLevelCrunchedEvents (int levelIndex, int crunchPoints, int stars, bool wasBeat)
		{
			if (wasBeat && levelIndex <= 30) {
				TapjoyUnity.Tapjoy.TrackEvent ("level-beat-" + levelIndex, 0L);
			}
			TapjoyUnity.Tapjoy.TrackEvent (null,"level-crunched", "Level " + levelIndex, RangeForCrunchPointsEarned (crunchPoints) + " Crunch Points", 0L);
			TapjoyUnity.Tapjoy.TrackEvent (null,"stars-received", "Level " + levelIndex, stars + " Stars", 0L);
			if (wasBeat) {
				TapjoyUnity.Tapjoy.TrackEvent (null,"level-crunched-lives-used", "Level " + levelIndex, livesUsedThisLevel + " " + (livesUsedThisLevel == 1 ? "Life" : "Lives"), 0L);
			}
		}

		/// <summary>
		/// Buckets a level score into a label: below 800, then 800 to 1,000, then steps of 100
		/// whose lower bounds end in 10, then 5,310 and above. For example, 1,250 gives
		/// "1,210-1,300" and 6,000 gives "5,310+".
		/// </summary>
		string RangeForCrunchPointsEarned (int crunchPoints)
		{
			if (crunchPoints < 800) {
				return "<800";
			} else if (crunchPoints >= 800 && crunchPoints <= 1000) {
				return "800-1,000";
			} else if (crunchPoints >= 1010 && crunchPoints <= 1100) {
				return "1,010-1,100";
			} else if (crunchPoints >= 1110 && crunchPoints <= 1200) {
				return "1,110-1,200";
			} else if (crunchPoints >= 1210 && crunchPoints <= 1300) {
				return "1,210-1,300";
			} else if (crunchPoints >= 1310 && crunchPoints <= 1400) {
				return "1,310-1,400";
			} else if (crunchPoints >= 1410 && crunchPoints <= 1500) {
				return "1,410-1,500";
			} else if (crunchPoints >= 1510 && crunchPoints <= 1600) {
				return "1,510-1,600";
			} else if (crunchPoints >= 1610 && crunchPoints <= 1700) {
				return "1,610-1,700";
			} else if (crunchPoints >= 1710 && crunchPoints <= 1800) {
				return "1,710-1,800";
			} else if (crunchPoints >= 1810 && crunchPoints <= 1900) {
				return "1,810-1,900";
			} else if (crunchPoints >= 1910 && crunchPoints <= 2000) {
				return "1,910-2,000";
			} else if (crunchPoints >= 2010 && crunchPoints <= 2100) {
				return "2,010-2,100";
			} else if (crunchPoints >= 2110 && crunchPoints <= 2200) {
				return "2,110-2,200";
			} else if (crunchPoints >= 2210 && crunchPoints <= 2300) {
				return "2,210-2,300";
			} else if (crunchPoints >= 2310 && crunchPoints <= 2400) {
				return "2,310-2,400";
			} else if (crunchPoints >= 2410 && crunchPoints <= 2500) {
				return "2,410-2,500";
			} else if (crunchPoints >= 2510 && crunchPoints <= 2600) {
				return "2,510-2,600";
			} else if (crunchPoints >= 2610 && crunchPoints <= 2700) {
				return "2,610-2,700";
			} else if (crunchPoints >= 2710 && crunchPoints <= 2800) {
				return "2,710-2,800";
			} else if (crunchPoints >= 2810 && crunchPoints <= 2900) {
				return "2,810-2,900";
			} else if (crunchPoints >= 2910 && crunchPoints <= 3000) {
				return "2,910-3,000";
			} else if (crunchPoints >= 3010 && crunchPoints <= 3100) {
				return "3,010-3,100";
			} else if (crunchPoints >= 3110 && crunchPoints <= 3200) {
				return "3,110-3,200";
			} else if (crunchPoints >= 3210 && crunchPoints <= 3300) {
				return "3,210-3,300";
			} else if (crunchPoints >= 3310 && crunchPoints <= 3400) {
				return "3,310-3,400";
			} else if (crunchPoints >= 3410 && crunchPoints <= 3500) {
				return "3,410-3,500";
			} else if (crunchPoints >= 3510 && crunchPoints <= 3600) {
				return "3,510-3,600";
			} else if (crunchPoints >= 3610 && crunchPoints <= 3700) {
				return "3,610-3,700";
			} else if (crunchPoints >= 3710 && crunchPoints <= 3800) {
				return "3,710-3,800";
			} else if (crunchPoints >= 3810 && crunchPoints <= 3900) {
				return "3,810-3,900";
			} else if (crunchPoints >= 3910 && crunchPoints <= 4000) {
				return "3,910-4,000";
			} else if (crunchPoints >= 4010 && crunchPoints <= 4100) {
				return "4,010-4,100";
			} else if (crunchPoints >= 4110 && crunchPoints <= 4200) {
				return "4,110-4,200";
			} else if (crunchPoints >= 4210 && crunchPoints <= 4300) {
				return "4,210-4,300";
			} else if (crunchPoints >= 4310 && crunchPoints <= 4400) {
				return "4,310-4,400";
			} else if (crunchPoints >= 4410 && crunchPoints <= 4500) {
				return "4,410-4,500";
			} else if (crunchPoints >= 4510 && crunchPoints <= 4600) {
				return "4,510-4,600";
			} else if (crunchPoints >= 4610 && crunchPoints <= 4700) {
				return "4,610-4,700";
			} else if (crunchPoints >= 4710 && crunchPoints <= 4800) {
				return "4,710-4,800";
			} else if (crunchPoints >= 4810 && crunchPoints <= 4900) {
				return "4,810-4,900";
			} else if (crunchPoints >= 4910 && crunchPoints <= 5000) {
				return "4,910-5,000";
			} else if (crunchPoints >= 5010 && crunchPoints <= 5100) {
				return "5,010-5,100";
			} else if (crunchPoints >= 5110 && crunchPoints <= 5200) {
				return "5,110-5,200";
			} else if (crunchPoints >= 5210 && crunchPoints <= 5300) {
				return "5,210-5,300";
			} else if (crunchPoints >= 5310) {
				return "5,310+";
			}
			return crunchPoints.ToString();
		}

		/// <summary>
		/// Raises the user's difficulty step-up by one, up to a cap of 2, when the level index is
		/// positive and the streak was already at least one. After a first completion with streak 0
		/// nothing changes but the streak becomes 1, so the next win raises the step-up from 0 to
		/// 1.
		/// </summary>
		void UpdateDifficultyStepUpAfterWinning (Level level)
		{
			if (level.Index < 1) {
				return;
			}
			int levelsBeatInARow = userData.LevelsBeatInARow ();
			if (levelsBeatInARow < 1) {
				return;
			}
			if (userData.LevelCrunchDifficultyStepUp () >= 2) {
				return;
			}
			userData.IncreaseLevelCrunchDifficultyStepUp ();
		}

		/// <summary>
		/// Lowers the step-up by one on a lost stage, never below zero, and not at all once a life
		/// has been used in this level.
		/// </summary>
		void UpdateDifficultyStepUpAfterLosing ()
		{
			if (userData.LevelCrunchDifficultyStepUp () <= 0) {
				return;
			}
			if (hasUsedOneLifeInCurrentLevel) {
				return;
			}
			userData.DecreaseLevelCrunchDifficultyStepUp ();
		}

		public bool JustUnlockedALevel ()
		{
			return hasJustUnlockedALevel;
		}

		/// <summary>
		/// True when the level just unlocked is the final level of the final world.
		/// </summary>
		public bool JustUnlockedLastLevel() {
			return (JustUnlockedALevel() && JustPlayedLastLevel());
		}

		/// <summary>
		/// Clears this stage's points and the unlock flag, sends loss events with the stage
		/// position and the phrase's category, lowers the difficulty before the streak is reset,
		/// and tells FreeLifeBonus.
		/// </summary>
		public void StageLost()
		{
			crunchPointsEarnedThisStage = 0;
			hasJustUnlockedALevel = false;
			TapjoyUnity.Tapjoy.TrackEvent(null,"stage-lost-level-crunch", "Level " + CurrentLevel.Index, "Stage " + CurrentStage + "/" + CurrentLevel.StageCount, 0L);
			Phrases.CatSubPair catSub = GeneralProgress.Instance.CurrentPhrase.catSubPair;
			TapjoyUnity.Tapjoy.TrackEvent(null, "phrase-lost", catSub.category, catSub.subCategory, 0L);
			UpdateDifficultyStepUpAfterLosing ();
			userData.ResetLevelsBeatInARow ();
			FreeLifeBonus.Instance.StageLost();
		}

		/// <summary>
		/// Moves to the next stage without touching the per-level totals; JustPlayedLastStage reads
		/// this counter.
		/// </summary>
		public void AdvanceInLevel () {
			currentStage++;
		}

		public void AdvanceToNextLevel ()
		{
			// Restarts all per-level state on the linked next level, which may cross into the next
			// world.
			StartLevel (currentLevel.Next);
		}

		/// <summary>
		/// Spends one of the user's lives and marks the level, so a later loss leaves the
		/// difficulty step-up unchanged.
		/// </summary>
		public void UseLife ()
		{
			this.livesUsedThisLevel++;
			hasUsedOneLifeInCurrentLevel = true;
			userData.AddLives(-1);
			TapjoyUnity.Tapjoy.TrackEvent(null,"life-used-level-crunch", "Level " + CurrentLevel.Index, "Stage " + CurrentStage + "/" + CurrentLevel.StageCount, 0L);
		}

		/// <summary>
		/// Restarts the current level from stage 1 with fresh points and flags, but restores the
		/// lives-used count that StartLevel zeroed; the flag saying a life was used is not
		/// restored.
		/// </summary>
		public void StartOver ()
		{
			int livesUsed = livesUsedThisLevel;
			StartLevel(currentLevel);
			livesUsedThisLevel = livesUsed;
		}

		/// <summary>
		/// Retries the current stage: spends a life and clears the stage points, keeping the stage
		/// number and the level totals.
		/// </summary>
		public void Replay ()
		{
			UseLife();
			crunchPointsEarnedThisStage = 0;
		}

		/// <summary>
		/// With the worlds built in Start this sums to 200 levels, so TotalStars gives 600.
		/// </summary>
		public int TotalLevels ()
		{
			int levels = 0;
			foreach(World world in worlds) {
				levels += world.Levels.Count;
			}
			return levels;
		}

		public int TotalStars ()
		{
			return this.TotalLevels () * starsPerLevel;
		}

		bool JustPlayedLastLevelInWorld ()
		{
			return CurrentLevel.GetWorld.IsLastLevel(CurrentLevel);
		}

		public bool SharedThisLevel() {
			return hasSharedThisLevel;
		}

		public void SetSharedThisLevel() {
			hasSharedThisLevel = true;
		}

		public int StarsForCurrentTotalScore {
			get {
				return currentLevel.StarsFor(CrunchPointsEarnedSoFarInThisLevel);
			}
		}

		public int StarsFor (int score)
		{
			return currentLevel.StarsFor (score);
		}

		public int StarsForFinalTotalScore {
			get {
				// Floors the star count at 1, so a finished level shows at least one star even
				// when StarsFor returns 0.
				return Mathf.Max(1, StarsForCurrentTotalScore);
			}
		}

		public int NumberOfLevelsPlayedThisSession {
			get {
				return levelsPlayedThisSession.Count;
			}
		}

		public World GetWorld(int index) {
			// World indexes are 1-based: index 1 returns worlds[0].
			return worlds[index - 1];
		}

		public void Exiting() {
			userData.ResetLevelsBeatInARow ();
		}

		public World GetWorldOfLevel(int index) {
			// Returns the world whose inclusive range holds the index; for example, 45 gives Gaia
			// (41-60). First throws InvalidOperationException when no world matches, such as for 0
			// or 201.
			return worlds.First(world => world.Contains(index));
		}

		/// <summary>
		/// Linear search over every level; returns null for an index outside 1-200.
		/// </summary>
		public Level GetLevelByIndex(int index) {
			foreach(World world in worlds) {
				foreach(Level level in world.Levels) {
					if (level.Index == index) {
						return level;
					}
				}
			}
			return null;
		}

		public bool WasLevelCrunchBeat() {
			// True only when every level in every world is unlocked and holds at least one star.
			return worlds.All(world => world.Levels.All(level => !level.IsLocked && level.Stars > 0));
		}

		public Level FirstNonPlayedLevel() {
			if(!WasLevelCrunchBeat()) {
				return GetLevelByIndex(User.Data.CurrentLevel());
			}
			// Once everything is beaten, returns the final level of the final world, level 200.
			return worlds.Last().Levels.Last();
		}
	}


	/// <summary>
	/// One world: it builds its Level objects from minLevel to maxLevel inclusive and chains them
	/// with SetNext. Its locked state and earned stars are read live from the user data and its
	/// levels.
	/// </summary>
	public class World {
		private const int starsPerLevel = 3;
		private int index;
		private string name;
		private int minLevel;
		private int maxLevel;
		private Color color;
		private List<Level> levels;

		public World(int index, string name, int minLevel, int maxLevel, Color color) {
			this.index = index;
			this.name = name;
			this.minLevel = minLevel;
			this.maxLevel = maxLevel;
			this.color = color;
			levels = new List<Level>();
			for(int i = minLevel; i <= maxLevel; i++) {
				levels.Add(new Level(i, this));
			}
			for(int i = 0; i < levels.Count - 1; i++) {
				levels[i].SetNext(levels[i+1]);
			}
		}

		public int Index {
			get { return index; }
		}

		public string Name {
			get { return name; }
		}

		public int MinLevel {
			get { return minLevel; }
		}

		public int MaxLevel {
			get { return maxLevel; }
		}

		public Color Color {
			get { return color; }
		}

		public bool IsLocked {
			// Unlocked once the user's current level reaches the world's first level; for example,
			// current level 20 leaves world 3 (starting at 21) locked.
			get { return User.Data.CurrentLevel() < minLevel; }
		}

		public List<Level> Levels {
			get { return levels; }
		}

		public bool Contains(Level level) {
			return Contains(level.Index);
		}

		public bool Contains(int levelIndex) {
			return (levelIndex >= minLevel && levelIndex <= maxLevel);
		}

		public bool IsLastLevel(Level level) {
			// Compares by reference with the last Level object in this world.
			return level == levels[levels.Count - 1];
		}

		public void SetNext(World next) {
			// Only the last level is linked here, because the next world's own levels were already
			// chained in its constructor.
			levels[levels.Count - 1].SetNext(next.Levels[0]);
		}

		public int EarnedStars {
			get {
				int earned = 0;
				foreach(Level level in levels) {
					earned += level.Stars;
				}
				return earned;
			}
		}

		public int TotalStars {
			// For example, world 3 with levels 21-40 has 20 levels and 60 stars.
			get { return levels.Count * starsPerLevel; }
		}
	}
}
