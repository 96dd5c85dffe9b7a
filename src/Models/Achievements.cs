/*
 * Turns game events into platform achievement reports identified by string ids. Awake builds
 * threshold tables for worlds, per-level crunch points, time-crunch stages, total stars and total
 * crunch points, and it caches the user data. Each event method compares its arguments against
 * these tables and passes every matching id to Report. Report skips ids already stored as
 * completed. When a report at 100 percent progress succeeds, the id is stored so it is not sent
 * again.
 */
using System.Linq;
using System.Collections.Generic;

namespace Models
{
  public class Achievements : Core.Singleton<Achievements>
  {
    public void Awake()
    {
      // Keys are world indexes, and LevelCrunched looks up the world whose last level was just
      // unlocked, so that world's index must be one of 1 to 8.
      beatWorldMap = new Dictionary<int, string>();
      beatWorldMap[1] = "BeatWorld1";
      beatWorldMap[2] = "BeatWorld2";
      beatWorldMap[3] = "BeatWorld3";
      beatWorldMap[4] = "BeatWorld4";
      beatWorldMap[5] = "BeatWorld5";
      beatWorldMap[6] = "BeatWorld6";
      beatWorldMap[7] = "BeatWorld7";
      beatWorldMap[8] = "BeatWorld8";

      levelCruncherMap = new Dictionary<int, string>();
      levelCruncherMap[3000] = "3kLevelCruncher";
      levelCruncherMap[4000] = "4kLevelCruncher";
      levelCruncherMap[5000] = "5kLevelCruncher";
      levelCruncherMap[6000] = "6kLevelCruncher";
      levelCruncherMap[7000] = "7kLevelCruncher";

      stageMap = new Dictionary<int, string>();
      stageMap[10] = "PhraseApprentice";
      stageMap[20] = "PhraseSavvy";
      stageMap[30] = "PhraseRoyalty";
      stageMap[40] = "PhraseProdigy";
      stageMap[50] = "PhraseGenius";

      starMap = new Dictionary<int, string>();
      starMap[100] = "100xAllStar";
      starMap[200] = "200xAllStar";
      starMap[300] = "300xAllStar";
      starMap[400] = "400xAllStar";
      starMap[500] = "500xAllStar";
      starMap[600] = "ImpossibleAllStar";

      totalCrunchPointsMap = new Dictionary<int, string>();
      totalCrunchPointsMap[100000] = "CrunchNovice";
      totalCrunchPointsMap[1000000] = "CrunchCaptain";
      totalCrunchPointsMap[5000000] = "CrunchMaster";
      totalCrunchPointsMap[10000000] = "CrunchKing";

      userData = User.Data;
    }

    public void LevelCrunched(Level level, bool wasJustUnlocked, int crunchPoints, int totalCrunchPoints, int stars, int totalStars)
    {
      // if just unlocked and is last in the world
      if (wasJustUnlocked && level.IsLastInWorld())
      {
        Report(beatWorldMap[level.GetWorld.Index]);
      }

      // Every threshold at or below the level's points is reported, not only the highest: 5,500
      // points reports the 3k, 4k and 5k ids, and Report drops any that are already completed.
      foreach(int number in levelCruncherMap.Keys)
      {
        if (crunchPoints >= number)
        {
          Report(levelCruncherMap[number]);
        }
      }

      // This uses the running star total, so 600 or more stars reports all six star ids up to
      // ImpossibleAllStar.
      foreach(int total in starMap.Keys)
      {
        if (totalStars >= total)
        {
          Report(starMap[total]);
        }
      }

      // home run
      if (stars == 3)
      {
        Report("HomeRun");
      }

      foreach(int total in totalCrunchPointsMap.Keys)
      {
        if (totalCrunchPoints >= total)
        {
          Report(totalCrunchPointsMap[total]);
        }
      }

      LevelWon(wasJustUnlocked);
    }

    private void LevelWon(bool wasJustUnlocked)
    {
      // Any just-unlocked win at a streak of 5 or more earns this, so a report that failed at 5
      // is sent again on a later win.
      if (!WasReported("OnARoll") && wasJustUnlocked && userData.LevelsBeatInARow() >= 5)
      {
        Report("OnARoll");
      }
    }

    public void PhraseSolvedForCategory(string category)
    {
      // Earned once every category listed by Phrases has been used as a main category in user
      // data.
      if (!WasReported("CategoryClever") && Core.Singleton<Phrases>.Instance.Categories.All(cat => userData.WasMainCategoryUsed(cat)))
      {
        Report("CategoryClever");
      }
    }

    public void TimeCrunchStageWon(int stage)
    {
      CheckStageAchievements(stage);
    }

    public void TimeCrunchStageLost(int stage)
    {
      CheckStageAchievements(stage);
    }

    private void CheckStageAchievements(int stage)
    {
      // Only exact stage numbers match, so stage 20 reports PhraseSavvy while stage 25 reports
      // nothing; wins and losses both reach this check.
      foreach(int total in stageMap.Keys)
      {
        if (total == stage)
        {
          Report(stageMap[total]);
        }
      }
    }

    private void Report(string id)
    {
      if (!WasReported(id))
      {
        // A failed report leaves the id unrecorded, so the next event that matches it sends it
        // again.
        NPBinding.GameServices.ReportProgressWithGlobalID(id, 100, delegate(bool success, string error) {
          if (success)
          {
            userData.AddCompletedAchievement(id);
          }
          else
          {
            Core.D.Log("Achievement report failed: " + id + " / " + error);
          }
        });
      }
    }

    private bool WasReported(string id)
    {
      return userData.HasCompletedAchievement(id);
    }

    private Dictionary<int, string> beatWorldMap;
    private Dictionary<int, string> levelCruncherMap;
    private Dictionary<int, string> starMap;
    private Dictionary<int, string> stageMap;
    private Dictionary<int, string> totalCrunchPointsMap;

    private UserData userData;
  }
}
