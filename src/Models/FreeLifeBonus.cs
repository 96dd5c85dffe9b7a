/*
 * Grants a one-time free life after two stage losses in a row made with zero lives; the loss count
 * and the given flag are kept in user data.
 */
using Core;

namespace Models
{
  public class FreeLifeBonus : Singleton<FreeLifeBonus>
  {
    public void StageLost()
    {
      if (!userData.HasGivenFreeLifeBonus())
      {
        // A loss while lives remain breaks the streak, and the count stops at two so that MustGive
        // stays true.
        if (userData.Lives() == 0)
        {
          if (userData.StagesLostInARowWithZeroLives() < losesInARow)
          {
            userData.IncrementStagesLostInARowWithZeroLives();
          }
        }
        else
        {
          userData.ResetStagesLostInARowWithZeroLives();
        }
      }
    }

    public bool MustGive()
    {
      return !userData.HasGivenFreeLifeBonus() && userData.StagesLostInARowWithZeroLives() == losesInARow;
    }

    public void Give()
    {
      userData.AddLives(1);
      userData.GaveFreeLifeBonus();
    }

    private void Awake()
    {
      userData = User.Data;
    }

    private UserData userData;
    private const int losesInARow = 2;
  }
}
