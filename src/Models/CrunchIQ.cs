/*
 * Keeps a capped Crunch IQ score in user data. The score rises by fixed amounts for beaten levels,
 * for the first plays of the time-crunch and daily-challenge modes, and for crossing crunch-point
 * milestones. Every award goes through IncreaseBy, which clamps the score to the maximum, notifies
 * onChange listeners and saves the value. IncreaseBy also flags user data when the rank name from
 * Range changes.
 */
using Core;

namespace Models
{
  using UnityEngine;

  public class CrunchIQ : Singleton<CrunchIQ>
  {
    public delegate void OnChange(int points);
    public event OnChange onChange;

    public void Awake()
    {
      userData = User.Data;
    }

    public void LevelBeat(int world)
    {
      // Earlier worlds give more: worlds 1 and 2 give 1500, the amount drops to 200 for world 8,
      // and any other world number gives 100.
      switch (world)
      {
        case 1:
        case 2:
          IncreaseBy(1500);
          break;
        case 3:
          IncreaseBy(700);
          break;
        case 4:
          IncreaseBy(600);
          break;
        case 5:
          IncreaseBy(400);
          break;
        case 6:
          IncreaseBy(300);
          break;
        case 7:
          IncreaseBy(250);
          break;
        case 8:
          IncreaseBy(200);
          break;
        default:
          IncreaseBy(100);
          break;
      }
    }

    public void PlayedTimeCrunch()
    {
      // The play count stops at 25, so awards come only on the 1st, 5th and 25th plays, 4000
      // points in total.
      if (userData.CrunchIqTimeCrunchPlays() < 25)
      {
        userData.IncreaseCrunchIqTimeCrunchPlays();

        switch(userData.CrunchIqTimeCrunchPlays())
        {
          case 1:
            IncreaseBy(2000);
            break;
          case 5:
          case 25:
            IncreaseBy(1000);
            break;
        }
      }
    }

    public void PlayedDailyChallenge()
    {
      // Plays are counted up to 100; the first play gives 2000, and the 5th, 10th, 25th, 50th and
      // 100th plays give 1000 each.
      if (userData.CrunchIqDailyChallengePlays() < 100)
      {
        userData.IncreaseCrunchIqDailyChallengePlays();

        switch(userData.CrunchIqDailyChallengePlays())
        {
          case 1:
            IncreaseBy(2000);
            break;
          case 5:
          case 10:
          case 25:
          case 50:
          case 100:
            IncreaseBy(1000);
            break;
        }
      }
    }

    public void ReachedCrunchPoints(int previousPoints, int currentPoints)
    {
      // There is one award per call even when a single jump crosses several milestones: going from
      // 90,000 to 1,200,000 crosses two milestones but gives 1000 only once.
      if ((previousPoints < 100000 && currentPoints >= 100000)
      ||  (previousPoints < 1000000 && currentPoints >= 1000000)
      ||  (previousPoints < 5000000 && currentPoints >= 5000000))
      {
        IncreaseBy(1000);
      }
    }

    private void IncreaseBy(int points)
    {
      string lastRange = Range();
      int oldPoints = Points;
      int newPoints = Mathf.Min(Points + points, maxPoints);

      if (newPoints != oldPoints)
      {
        if (onChange != null)
        {
          // Listeners are called before the new value is saved, so reading Points inside a handler
          // still gives the old value.
          onChange(newPoints);
        }

        userData.SetCrunchIqPoints(newPoints);
      }

      string newRange = Range();

      if (newRange != lastRange)
      {
        userData.NewCrunchIqRangeReached();
      }
    }

    private int Points
    {
      get
      {
        return userData.CrunchIqPoints();
      }
    }

    public int RoundedPoints
    {
      get
      {
        // Points are rounded to the nearest thousand: 69,400 gives 69 (Crunch Trainee), 69,600
        // gives 70 (Crunch Novice), and the cap of 175,000 gives 175.
        return Mathf.RoundToInt(Points / 1000.0f);
      }
    }

    public string Range()
    {
      int rounded = RoundedPoints;

      if (rounded <= 69)
      {
        return "Crunch Trainee";
      }

      if (rounded >= 70 && rounded <= 99)
      {
        return "Crunch Novice";
      }

      if (rounded >= 100 && rounded <= 119)
      {
        return "Crunch Expert";
      }

      if (rounded >= 120 && rounded <= 139)
      {
        return "Crunch Master";
      }

      if (rounded >= 140)
      {
        return "Crunch Genius";
      }

      return string.Empty;
    }

    #region Private

    private User user;
    private UserData userData;
    private const int maxPoints = 175000;

    #endregion
  }
}
