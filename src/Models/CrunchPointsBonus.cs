/*
 * Awards one life each time a crunch-points update crosses into a new 50,000 block and tracks the
 * event with Tapjoy. It remembers whether a bonus was given and the block boundary, which
 * HasGivenBonus and Limit report.
 */
using Core;
using UnityEngine;

namespace Models
{
  public class CrunchPointsBonus : Singleton<CrunchPointsBonus>
  {
    public void Check(int lastCrunchPoints, int currentCrunchPoints)
    {
      this.lastCrunchPoints = lastCrunchPoints;
      this.currentCrunchPoints = currentCrunchPoints;

      // Whole blocks of the interval are compared: going from 49,000 to 101,000 moves from block 0
      // to block 2 and still gives a single life.
      bool hasGivenBonus = this.currentCrunchPoints / crunchPointsBonusInterval > this.lastCrunchPoints / crunchPointsBonusInterval;
      if (hasGivenBonus)
      {
        GiveBonus();
      }
      this.hasGivenBonus = hasGivenBonus;
    }

    public bool HasGivenBonus()
    {
      return hasGivenBonus;
    }

    #region Private

    public void GiveBonus()
    {
      User.Data.AddLives(crunchPointsBonusLivesToAward);
      // Limit is the highest multiple of the interval reached, 100,000 in that example; it keeps
      // its old value when no bonus is given.
      limit = Mathf.FloorToInt((float)currentCrunchPoints / crunchPointsBonusInterval) * crunchPointsBonusInterval;

      // tracking tapjoy event 'crunch-points-free-life' to know that user earned a free life just for crunching points
      TapjoyUnity.Tapjoy.TrackEvent(
        null,
        "crunch-points-free-life",
        Util.ToLocalizedString(limit) + " Crunch Points",
        null,
        0
       );
    }

    public int Limit
    {
      get
      {
        return limit;
      }
    }

    private static int crunchPointsBonusInterval = 50000;
    private static int crunchPointsBonusLivesToAward = 1;

    private bool hasGivenBonus;
    private int lastCrunchPoints;
    private int currentCrunchPoints;
    private int limit;

    #endregion
  }
}
