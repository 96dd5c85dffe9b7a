/*
 * One level inside a world. Stars, points and lock state are read live from the user's data. Stage
 * count and star thresholds come from the level parameters. Next is linked afterward through
 * SetNext.
 */
using Core;

namespace Models
{
	public class Level
	{
		private int index;

		private World world;

		private Level next;

		public Level(int index, World world)
		{
			this.index = index;
			this.world = world;
		}

		public int Index
		{
			get
			{
				return index;
			}
		}

		public int Stars
		{
			get
			{
				return User.Data.StarsForLevel(index);
			}
		}

		public int CrunchPoints
		{
			get
			{
				return User.Data.CrunchPointsForLevel(index);
			}
		}

		public bool IsLocked
		{
			get
			{
				// For example, with current level 3, level 4 is locked and level 3 is not.
				return User.Data.CurrentLevel() < index;
			}
		}

		public int StageCount
		{
			get
			{
				return Singleton<LevelCrunchParameters>.Instance.StagesForLevel(index);
			}
		}

		public Level Next
		{
			get
			{
				return next;
			}
		}

		public World GetWorld
		{
			get
			{
				return world;
			}
		}

		public int StarsFor(int crunchPoints)
		{
			int stars = 0;
			// Counts how many of the three star thresholds are met. With thresholds 100, 200 and
			// 300, a score of 250 earns 2 stars.
			for (int i = 0; i < 3; i++)
			{
				stars += ((crunchPoints >= Singleton<LevelCrunchParameters>.Instance.PointsForStars(index, i)) ? 1 : 0);
			}
			return stars;
		}

		public int PointsForStars(int stars)
		{
			return Singleton<LevelCrunchParameters>.Instance.PointsForStars(index, stars);
		}

		public bool IsLastStage(int stage)
		{
			// The last stage equals StageCount.
			return stage == StageCount;
		}

		public bool IsLastInWorld()
		{
			return world.IsLastLevel(this);
		}

		public void SetNext(Level next)
		{
			this.next = next;
		}
	}
}
