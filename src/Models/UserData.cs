/*
 * Keeps one player's progress, purchase and popup flags in persistent storage. Most values go
 * through PersistenceManager.Instance under fixed string keys. A few values go straight to
 * SecurePlayerPrefs under per-user keys from GetUserKey, with Save called after each write.
 * Per-level stars and crunch points are kept as comma-separated lists indexed by level number, and
 * the totals are rebuilt by summing those lists up to the last completed level. Improved totals
 * are also pushed to local statistics, to game-service leaderboards through NPBinding and, for
 * crunch points, to Tapjoy as a banded event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core;
using SecPlayerPrefs;
using TapjoyUnity;
using VoxelBusters.NativePlugins;

namespace Models
{
  /// <summary>
  /// Each method reads or writes storage directly and keeps no in-memory copy of the data, apart
  /// from the livesUpdated subscribers.
  /// </summary>
  public class UserData
  {
    /// <summary>
    /// Storage keys. Each value lives under one of these names, so renaming a key makes previously
    /// saved values unreachable.
    /// </summary>
    private const string starsKey                               = "stars";
    private const string crunchPointsKey                        = "crunch-points";
    private const string lastCompletedLevelKey                  = "last-completed-level";
    private const string accumulatedTimeCrunchPointsKey         = "accumulated-time-crunch-points";
    private const string completedMissionsKey                   = "completed-missions";
    private const string rewardedMissionsKey                    = "rewarded-missions";
    private const string addLivesKey                            = "#add-lives";
    private const string getLivesKey                            = "lives";
    private const string hasSharedFromStoreOrInvitedPeopleKey   = "has-shared-from-store-or-invited-people";
    private const string hasPurchasedAnyItemKey                 = "has-purchased-any-item";
    private const string hasPurchasedInfiniteCategorySwapsKey   = "has-purchased-infinite-category-swaps";
    private const string hasRatedAppKey                         = "has-rated-app";
    private const string wasAskedToRateAppKey                   = "was-asked-to-rate-app";
    private const string timeCrunchPlaysKey                     = "time-crunch-plays";
    private const string dateOfLastCategorySwapKey              = "date-of-last-category-swap";
    private const string categorySwapsLeftKey                   = "free-category-swaps-left";
    private const string dailyChallengeCorrectAnswersKey        = "daily-challenge-correct-answers";
    private const string oneTimePopupsShownKey                  = "one-time-popups-shown";
    private const string dailyChallengePlayDateKey              = "daily-challenge-last-play-date";
    private const string usedMainCategoriesKey                  = "used-main-categories";
    private const string inactiveCategoriesKey                  = "inactive-categories";
    private const string completedAchievementsKey               = "completed-achievements";
    private const string countForCategoryPopupKey               = "count-for-category-popup";
    private const string levelCrunchPreSelectedPhraseIndexKey   = "level-crunch-pre-selected-phrase-index";
    private const string hasAddedABuddyKey                      = "has-added-a-buddy";
    private const string crunchIqPointsKey                      = "crunch-iq-points";
    private const string crunchIqTimeCrunchPlaysKey             = "crunch-iq-time-crunch-plays";
    private const string crunchIqDailyChallengePlaysKey         = "crunch-iq-daily-challenge-plays";
    private const string levelCrunchDifficultyStepUpKey         = "level-crunch-difficulty-step-up";
    private const string levelCrunchNextPhraseKey               = "level-crunch-next-phrase";
    private const string levelsBeatInARowKey                    = "levels-beat-in-a-row";
    private const string newCrunchIqRangeReachedKey             = "new-crunch-iq-range-reached";
    private const string hasUsedFreeShowMoreLettersKey          = "has-used-free-show-more-letters";
    private const string loginCountKey                          = "login-count";
    private const string lastDateSharedFromStoreOrInvitedPeopleKey  = "last-date-shared-from-store-or-invited-people";
    private const string stagesLostInARowWithZeroLivesKey       = "stages-lost-in-a-row-with-zero-lives";
    
    /// <summary>
    /// Names under which totals are written with SetStatistic; HighScore reads its value back
    /// through GetStatistic.
    /// </summary>
    private const string crunchPointsStatKey        = "CrunchPoints";
    private const string highScoreStatKey           = "HighScore";
    private const string starsStatKey               = "Stars";
    private const string lastCompletedLevelStatKey  = "Level";
    
    /// <summary>
    /// Tags stored in the shared one-time-popups list. One stored list holds every tag, so each tag
    /// must stay distinct from the others.
    /// </summary>
    private const string oneTimePopupTrackProgressTag   = "TrackProgress";
    private const string oneTimePopupCrunchBuddiesTag   = "CrunchBuddies";
    private const string oneTimePopupAddBuddiesTag      = "AddBuddies";
    private const string oneTimePopupMaxLivesUsedTag    = "MaxLivesUsed";
    private const string oneTimePopupLevelCrunchTag     = "LevelCrunch";
    private const string oneTimePopupTimeCrunchTag      = "TimeCrunch";
    private const string oneTimePopupAddBuddyTag        = "AddBuddy";
    private const string oneTimePopupOutOfLivesTag      = "OutOfLives";
    private const string oneTimePopupLevel2ReminderTag  = "Level2Reminder";
    /// <summary>
    /// Prefix only; the popup index is appended, so index 4 yields the tag "LevelIntroduction4".
    /// </summary>
    private const string oneTimePopupLevelIntroductionPrefixTag = "LevelIntroduction";
    
    /// <summary>
    /// Used as the default when the lives key has no stored value.
    /// </summary>
    private const int           defaultLives                    = 3;
    /// <summary>
    /// Number of free category swaps restored each time the stored swap date differs from today's.
    /// </summary>
    private const int           freeCategorySwapsPerDay         = 3;
    /// <summary>
    /// Crunch IQ returned before SetCrunchIqPoints has ever stored a value.
    /// </summary>
    private const int           defaultCrunchIqPoints           = 50000;

    /// <summary>
    /// Receives the full life count from Lives(), including purchased and bonus lives, not just the
    /// amount that changed.
    /// </summary>
    public delegate void LivesUpdated(int lives);
    public event LivesUpdated livesUpdated;
    
    public UserData()
    {
      // Marks seven keys as atomic in the persistence layer. They are the per-level CSV lists, the
      // pending-lives counter, the last completed level, the accumulated time-crunch points and
      // the two mission lists, all updated here by reading, changing and writing back.
      PersistenceManager.Instance.SetAtomicKeys(new[] { starsKey, crunchPointsKey, addLivesKey, lastCompletedLevelKey, accumulatedTimeCrunchPointsKey, completedMissionsKey, rewardedMissionsKey });
    }

    #region Shared and purchases
    public bool HasSharedFromStoreOrInvitedPeople()
    {
      return PersistenceManager.Instance.GetBool(hasSharedFromStoreOrInvitedPeopleKey, false);
    }
    
    /// <summary>
    /// Sets the persistent flag and stamps the current UTC time into SecurePlayerPrefs under a
    /// per-user key. Save is called right away so the date survives even if the app stops before
    /// the next save.
    /// </summary>
    public void SharedFromStoreOrInvitedPeople()
    {
      PersistenceManager.Instance.SetBool(hasSharedFromStoreOrInvitedPeopleKey, true);
      SecurePlayerPrefs.SetString(PersistenceManager.Instance.GetUserKey(lastDateSharedFromStoreOrInvitedPeopleKey), Util.SerializeDate(DateTime.Now.ToUniversalTime()));
      SecurePlayerPrefs.Save();
    }
    
    /// <summary>
    /// If the player has never shared, there is no stored key and the current UTC time is returned,
    /// so any elapsed time measured from the result starts at about zero.
    /// </summary>
    public DateTime DateSinceLastSharedFromStoreOrInvitedPeople()
    {
      var storeKey = PersistenceManager.Instance.GetUserKey(lastDateSharedFromStoreOrInvitedPeopleKey);
      if (SecurePlayerPrefs.HasKey(storeKey)) {
        return Util.DeserializeDate(SecurePlayerPrefs.GetString(storeKey, string.Empty));
      } else {
        return DateTime.Now.ToUniversalTime();
      }
    }
    
    public bool HasPurchasedAnyItem()
    {
      return PersistenceManager.Instance.GetBool(hasPurchasedAnyItemKey, false);
    }
    #endregion

    #region Levels and stars
    /// <summary>
    /// One past the last completed level. With nothing completed yet, LastCompletedLevel is 0 and
    /// the current level is 1.
    /// </summary>
    public int CurrentLevel()
    {
      return LastCompletedLevel() + 1;
    }
    
    public int LastCompletedLevel()
    {
      return PersistenceManager.Instance.GetInt(lastCompletedLevelKey, 0);
    }
    
    /// <summary>
    /// Writes only improvements. Stars and crunch points for the level are replaced only when the
    /// new value is strictly greater than the stored one, so replaying a level with a worse result
    /// changes nothing.
    /// </summary>
    public void SaveLevelStats(Level level, bool wasUnlocked, int stars, int crunchPoints)
    {
      var levelIndex = level.Index;

      // The last completed level is written first. Stars() and CrunchPoints() below only sum
      // levels up to that number, so a newly unlocked level's results are counted in the totals
      // reported next.
      if (wasUnlocked) {
        PersistenceManager.Instance.SetInt(lastCompletedLevelKey, levelIndex);
        PersistenceManager.Instance.SetStatistic(lastCompletedLevelStatKey, levelIndex);	
        
				// Leaderboard reporting is asynchronous. A failure is only passed to D.Log, and
				// the local value above is already stored either way.
				NPBinding.GameServices.ReportScoreWithGlobalID(lastCompletedLevelStatKey, levelIndex, (success, error) => {
		      if (!success) {
		        D.Log("Game Services ReportScoreWithGlobalID failed: " + error);
		      }
		    });
      }
      
      if (stars > StarsForLevel(levelIndex)) {
        // The new star count is stored before Stars() is read, so the reported total already
        // includes it.
        SetStars(levelIndex, stars);
        PersistenceManager.Instance.SetStatistic(starsStatKey, Stars());
        
				NPBinding.GameServices.ReportScoreWithGlobalID("TotalStars", Stars(), (success, error) => {
		      if (!success) {
		        D.Log("Game Services ReportScoreWithGlobalID failed: " + error);
		      }
		    });
      }
      
      if (crunchPoints > CrunchPointsForLevel(levelIndex)) {
        SetCrunchPoints(levelIndex, crunchPoints);
        // Recomputes the whole total, time-crunch points included, rather than adding the
        // difference.
        StoreTotalCrunchPointsStatistics();
      }
    }

    public void IncreaseLevelsBeatInARow()
    {
      var newValue = 1 + LevelsBeatInARow();
      PersistenceManager.Instance.SetInt(levelsBeatInARowKey, newValue);
    }

    public void ResetLevelsBeatInARow()
    {
      PersistenceManager.Instance.SetInt(levelsBeatInARowKey, 0);
    }

    /// <summary>
    /// Any exception thrown while reading the counter is swallowed and treated as a streak of 0.
    /// </summary>
    public int LevelsBeatInARow()
    {
      int value;
      
      try {
        value = PersistenceManager.Instance.GetInt(levelsBeatInARowKey, 0);
      } catch (Exception) {
        value = 0;
      }
      
      return value;
    }

    public void NewCrunchIqRangeReached()
    {
      PersistenceManager.Instance.SetBool(newCrunchIqRangeReachedKey, true);
    }

    public void DeleteNewCrunchIqRangeReachedFlag()
    {
      PersistenceManager.Instance.SetBool(newCrunchIqRangeReachedKey, false);
    }

    /// <summary>
    /// Like LevelsBeatInARow, a read that throws is treated as false instead of reaching the
    /// caller.
    /// </summary>
    public bool WasNewCrunchIqRangeReached()
    {
      bool value;
      
      try {
        value = PersistenceManager.Instance.GetBool(newCrunchIqRangeReachedKey, false);
      } catch (Exception) {
        value = false;
      }
      
      return value;
    }

    public void UsedFreeShowMoreLetters()
    {
      PersistenceManager.Instance.SetBool(hasUsedFreeShowMoreLettersKey, true);
    }

    public bool HasUsedFreeShowMoreLetters()
    {
      return PersistenceManager.Instance.GetBool(hasUsedFreeShowMoreLettersKey, false);
    }

    /// <summary>
    /// Shared by SaveLevelStats and SaveTimeCrunchStageWonStats. It sends the same total to local
    /// statistics, the leaderboard and Tapjoy, in that order.
    /// </summary>
    private void StoreTotalCrunchPointsStatistics()
    {
      var totalPoints = CrunchPoints();
      PersistenceManager.Instance.SetStatistic(crunchPointsStatKey, totalPoints);
      
			NPBinding.GameServices.ReportScoreWithGlobalID(crunchPointsStatKey, totalPoints, (success, error) => {
	      if (!success) {
	        D.Log("Game Services ReportScoreWithGlobalID failed: " + error);
	      }
	    });
      
      // The label is the band plus a suffix. A total of 7,000 falls in the 5,010 to 10,000 band
      // and is sent as "5,010-10,000 Crunch Points".
      Tapjoy.TrackEvent(null, "total-crunch-points", RangeForTotalCrunchPointsEvent(totalPoints) + " Crunch Points", null, 0L);
    }
    
    /// <summary>
    /// Turns a raw total into a coarse band label for analytics, checking the bands from lowest to
    /// highest and returning the first match.
    /// </summary>
    private string RangeForTotalCrunchPointsEvent(int points)
    {
      // The bands start on multiples of ten, so a total of 2505 matches none and comes back as the
      // plain number. The same holds for negative totals.
      if (points >= 0 && points <= 2500) { return "0-2,500"; }
      if (points >= 2510 && points <= 5000) { return "2,510-5,000"; }
      if (points >= 5010 && points <= 10000) { return "5,010-10,000"; }
      if (points >= 10010 && points <= 25000) { return "10,010-25,000"; }
      if (points >= 25010 && points <= 50000) { return "25,010-50,000"; }
      if (points >= 50010 && points <= 100000) { return "50,010-100,000"; }
      if (points >= 100010 && points <= 200000) { return "100,010-200,000"; }
      if (points >= 200010 && points <= 500000) { return "200,010-500,000"; }
      if (points >= 500010 && points <= 1000000) { return "500,010-1,000,000"; }
      if (points >= 1000010 && points <= 2000000) { return "1,000,010-2,000,000"; }
      if (points >= 2000010 && points <= 5000000) { return "2,000,010-5,000,000"; }
      if (points >= 5000010 && points <= 10000000) { return "5,000,010-10,000,000"; }
      if (points >= 10000010 && points <= 25000000) { return "10,000,010-25,000,000"; }
      // Open-ended top band. Any total of 25,000,010 or more gets this label.
      if (points >= 25000010) { return "25,000,010+"; }
      
      return points.ToString();
    }
    
    /// <summary>
    /// Time-crunch points have no per-level slot and are added to a single running sum instead.
    /// With 1,200 stored and 300 won, the stored sum becomes 1,500. The stage argument does not
    /// affect what is stored.
    /// </summary>
    public void SaveTimeCrunchStageWonStats(int stage, int crunchPoints)
    {
      var current = PersistenceManager.Instance.GetInt(accumulatedTimeCrunchPointsKey, 0);
      var added = current + crunchPoints;
      
      PersistenceManager.Instance.SetInt(accumulatedTimeCrunchPointsKey, added);
      
      StoreTotalCrunchPointsStatistics();
    }

    /// <summary>
    /// Missing earlier levels are padded with 1 star when the list has to grow, while crunch points
    /// are padded with 0.
    /// </summary>
    private void SetStars(int level, int stars)
    {
      SetIntForLevel(starsKey, level, stars, 1);
    }
    
    /// <summary>
    /// Levels are 1-based. Any level beyond the stored list reads as 0 stars.
    /// </summary>
    public int StarsForLevel(int level)
    {
      return GetIntForLevel(starsKey, level, 0);
    }

    private void SetCrunchPoints(int level, int crunchPoints)
    {
      SetIntForLevel(crunchPointsKey, level, crunchPoints, 0);
    }
    
    public int CrunchPointsForLevel(int level)
    {
      return GetIntForLevel(crunchPointsKey, level, 0);
    }

    /// <summary>
    /// Level numbers are 1-based positions in the CSV list. An existing position is overwritten,
    /// the next position is appended, and a gap is filled with the padding value first. Example:
    /// with list [3,2], setting level 5 to 1 with padding 1 gives [3,2,1,1,1]. A level of 0 or less
    /// would index before the list start and throw.
    /// </summary>
    private void SetIntForLevel(string key, int level, int value, int defaultValueForBackwardsCompatibility)
    {
      var list = GetPersistentCsvList(key);
      
      if (level < list.Count() + 1) {
        list[level-1] = value.ToString();
      } else if (level == list.Count() + 1) {
        list.Add(value.ToString());
      } else {
        while (level > list.Count() + 1) {
          list.Add(defaultValueForBackwardsCompatibility.ToString());
        }
        
        list.Add(value.ToString());
      }
      
      PersistenceManager.Instance.SetString(key, Util.ToCsv(list));
    }
    
    private int GetIntForLevel(string key, int level, int defaultValue)
    {
      var list = GetPersistentCsvList(key);
      // Returns the default when the list is shorter than the level. A stored entry that is not an
      // integer makes int.Parse throw.
      return list.Count() >= level ? int.Parse(list[level-1]) : defaultValue;
    }
    #endregion

    #region Lives
    /// <summary>
    /// Records the purchase with Tapjoy, then sets the has-purchased flag that HasPurchasedAnyItem
    /// reads.
    /// </summary>
    public void Purchased(string id, double price)
    {
      Tapjoy.TrackPurchase(id, string.Empty, price, null);
      MarkAsPurchasedSomething();
    }
    
    public void PurchasedLives(string id, double price, int amount)
    {
      Purchased(id, price);
      AddLives(amount);
    }

    /// <summary>
    /// Purchased and bonus lives go to a separate counter that is added on top of the base value.
    /// The base lives key is only read in this class. Subscribers are then told the new full total.
    /// </summary>
    public void AddLives(int amount)
    {
      PersistenceManager.Instance.SetInt(addLivesKey, LivesToAdd() + amount);
      NotifyLivesUpdated();
    }

    /// <summary>
    /// Safe to call with no subscribers, because the null check skips the invoke. It is public so
    /// callers that change lives elsewhere can push the current total.
    /// </summary>
    public void NotifyLivesUpdated()
    {
      if (livesUpdated != null) {
        livesUpdated.Invoke(Lives());
      }
    }
    
    /// <summary>
    /// Base lives, which default to 3 when unset, plus the added-lives counter. With no base stored
    /// and 2 lives bought, this returns 5.
    /// </summary>
    public int Lives()
    {
      return PersistenceManager.Instance.GetInt(getLivesKey, defaultLives) + LivesToAdd();
    }

    private int LivesToAdd()
    {
      return PersistenceManager.Instance.GetInt(addLivesKey, 0);
    }
    #endregion

    #region Category swap
    /// <summary>
    /// Sets the same purchase flag that both CanSwapCategory and the brands category rule check.
    /// </summary>
    public void PurchasedInfiniteCategorySwaps(string id, double price)
    {
      Purchased(id, price);
      PersistenceManager.Instance.SetBool(hasPurchasedInfiniteCategorySwapsKey, true);
    }
    
    public bool HasPurchasedInfiniteCategorySwaps()
    {
      return PersistenceManager.Instance.GetBool(hasPurchasedInfiniteCategorySwapsKey, false);
    }
    #endregion

    #region Rate app
    public void RatedApp()
    {
      PersistenceManager.Instance.SetBool(hasRatedAppKey, true);
    }
    
    public bool HasRatedApp()
    {
      return PersistenceManager.Instance.GetBool(hasRatedAppKey, false);
    }

    public void AskedToRateApp()
    {
      PersistenceManager.Instance.SetBool(wasAskedToRateAppKey, true);
    }
    
    public bool WasAskedToRateApp()
    {
      return PersistenceManager.Instance.GetBool(wasAskedToRateAppKey, false);
    }
    #endregion

    #region Stats
    public void MarkAsPurchasedSomething()
    {
      PersistenceManager.Instance.SetBool(hasPurchasedAnyItemKey, true);
    }

    /// <summary>
    /// Adds the accumulated time-crunch points to the per-level points for levels 1 through the
    /// last completed level. Each level is read by re-parsing its stored list.
    /// </summary>
    public int CrunchPoints()
    {
      var value = 0;
      value += PersistenceManager.Instance.GetInt(accumulatedTimeCrunchPointsKey, 0);
      
      for (var level = 1; level <= LastCompletedLevel(); level++) {
        value += CrunchPointsForLevel(level);
      }

      return value;
    }
    
    /// <summary>
    /// Sums only levels up to the last completed one, so stars stored for higher levels are left
    /// out.
    /// </summary>
    public int Stars()
    {
      var value = 0;
      
      for (var level = 1; level <= LastCompletedLevel(); level++) {
        value += StarsForLevel(level);
      }

      return value;
    }
    
    /// <summary>
    /// Stored as a statistic and not as a plain int, so HighScore reads it back through
    /// GetStatistic. The leaderboard ID here differs in case from highScoreStatKey.
    /// </summary>
    public void SetHighScore(int value)
    {
      PersistenceManager.Instance.SetStatistic(highScoreStatKey, value);
      
			NPBinding.GameServices.ReportScoreWithGlobalID("Highscore", value, (success, error) => {
	      if (!success) {
	        D.Log("Game Services ReportScoreWithGlobalID failed: " + error);
	      }
	    });
    }
    
    public int HighScore()
    {
      return PersistenceManager.Instance.GetStatistic(highScoreStatKey, 0);
    }

    public void CountTimeCrunchPlay()
    {
      PersistenceManager.Instance.SetInt(timeCrunchPlaysKey, TimeCrunchPlays() + 1);
    }
    
    public int TimeCrunchPlays()
    {
      return PersistenceManager.Instance.GetInt(timeCrunchPlaysKey, 0);
    }
    #endregion

    #region Category swap policies
    /// <summary>
    /// Daily reset. The stored date string is compared with today's, and on any difference the date
    /// is replaced and the free count goes back to 3. Leftover swaps do not carry over.
    /// </summary>
    public void UpdateCategorySwapsLeft()
    {
      var today = GetCategorySwapDateForToday();
      if (StoredCategorySwapDate() != today) {
        PersistenceManager.Instance.SetString(dateOfLastCategorySwapKey, today);
        PersistenceManager.Instance.SetInt(categorySwapsLeftKey, freeCategorySwapsPerDay);
      }
    }

    public bool CanSwapCategory()
    {
      // Purchasers can always swap. Otherwise the check goes through CategorySwapsLeft, which also
      // applies the daily reset first.
      return HasPurchasedInfiniteCategorySwaps() || CategorySwapsLeft() > 0;
    }

    /// <summary>
    /// Runs the daily reset before reading, so the first read on a new day already shows 3.
    /// </summary>
    public int CategorySwapsLeft()
    {
      UpdateCategorySwapsLeft();
      return PersistenceManager.Instance.GetInt(categorySwapsLeftKey, freeCategorySwapsPerDay);
    }

    /// <summary>
    /// Throws when no free swaps remain, so callers should check CanSwapCategory first. With 3
    /// left, one call stores 2. Purchasers skip the counter entirely.
    /// </summary>
    public void UseCategorySwap()
    {
      if (!HasPurchasedInfiniteCategorySwaps()) {
        UpdateCategorySwapsLeft();
        var left = CategorySwapsLeft();
        
        if (left == 0) {
          throw new Exception("No category swaps left.");
        }
        
        PersistenceManager.Instance.SetInt(categorySwapsLeftKey, left-1);
      }
    }
    
    private string StoredCategorySwapDate()
    {
      return PersistenceManager.Instance.GetString(dateOfLastCategorySwapKey, string.Empty);
    }

    /// <summary>
    /// Local date as day/month/year without zero padding. Only equality with the stored string
    /// matters, so the day changes at local midnight.
    /// </summary>
    private string GetCategorySwapDateForToday()
    {
      var today = DateTime.Now;
      return today.Day + "/" + today.Month + "/" + today.Year;
    }
    #endregion

    #region Daily challenge
    /// <summary>
    /// Read-increment-write with no reset in this class. The leaderboard receives the new running
    /// total, not the count for one day.
    /// </summary>
    public void IncrementCorrectAnswersOnDailyChallenge()
    {    
      var correctAnswers = PersistenceManager.Instance.GetInt(dailyChallengeCorrectAnswersKey, 0);
      PersistenceManager.Instance.SetInt(dailyChallengeCorrectAnswersKey, correctAnswers + 1);
      
			NPBinding.GameServices.ReportScoreWithGlobalID("DailyCrunchTotal", correctAnswers + 1, (success, error) => {
	      if (!success) {
	        D.Log("Game Services ReportScoreWithGlobalID failed: " + error);
	      }
	    });
    }
    #endregion
    
    #region Post purchase/rate popups
    public bool WasCrunchBuddiesPopupShown()
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupCrunchBuddiesTag);
    }

    public bool WasTrackProgressPopupShown()
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupTrackProgressTag);
    }
   
    /// <summary>
    /// The counter has three states: 0 when the category screen was never counted, 1 when the popup
    /// is due, and 2 after CategoryPopupWasShown.
    /// </summary>
    public bool MustShowCategoryPopup()
    {
      //We show this popup once the second time someone showed the category selection screen
      return PersistenceManager.Instance.GetInt(countForCategoryPopupKey, 0) == 1;
    }

    /// <summary>
    /// Only moves the counter from 0 to 1. Later calls, and calls after the popup was shown (2),
    /// leave it unchanged.
    /// </summary>
    public void CountCategoryScreenShow()
    {
      if (PersistenceManager.Instance.GetInt(countForCategoryPopupKey, 0) == 0) {
        PersistenceManager.Instance.SetInt(countForCategoryPopupKey, 1);
      }
    }

    public void CrunchBuddiesPopupWasShown()
    {
      AddToPersistentList(oneTimePopupsShownKey, oneTimePopupCrunchBuddiesTag);
    }

    public void TrackProgressPopupWasShown()
    {
      AddToPersistentList(oneTimePopupsShownKey, oneTimePopupTrackProgressTag);
    }
    
    public void CategoryPopupWasShown()
    {
      PersistenceManager.Instance.SetInt(countForCategoryPopupKey, 2);
    }
    
    public bool WasAddBuddiesPopupShownOrStatsButtonWasPressed()
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupAddBuddiesTag);
    }

    /// <summary>
    /// The contains check is repeated inside AddToPersistentList, so this guard does not change the
    /// result.
    /// </summary>
    public void AddBuddiesPopupShownOrStatsButtonWasPressed()
    {
      if (!WasAddBuddiesPopupShownOrStatsButtonWasPressed()) {
        AddToPersistentList(oneTimePopupsShownKey, oneTimePopupAddBuddiesTag);
      }
    }

    /// <summary>
    /// Pressing the stats button sets the same tag as showing the add-buddies popup, so afterwards
    /// the popup counts as already shown.
    /// </summary>
    public void StatsButtonPressed()
    {
      AddBuddiesPopupShownOrStatsButtonWasPressed();
    }
    #endregion

    #region Login count
    /// <summary>
    /// Login count is kept in SecurePlayerPrefs under a per-user key and saved on each increment.
    /// </summary>
    public void CountLogin()
    {
      SecurePlayerPrefs.SetInt(PersistenceManager.Instance.GetUserKey(loginCountKey), LoginCount() + 1);
      SecurePlayerPrefs.Save();
    }
    
    public int LoginCount()
    {
      return SecurePlayerPrefs.GetInt(PersistenceManager.Instance.GetUserKey(loginCountKey), 0);
    }
    #endregion

    #region Out of lives popups
    public bool WasMaxLivesUsedPopupShown()
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupMaxLivesUsedTag);
    }
    
    public bool WasLevelCrunchPopupShown()
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupLevelCrunchTag);
    }
    
    public bool WasTimeCrunchPopupShown()
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupTimeCrunchTag);
    }
    
    /// <summary>
    /// True if either one-time popup tag is present in the shared list.
    /// </summary>
    public bool WasLevelCrunchOrTimeCrunchPopupShown()
    {
      return WasLevelCrunchPopupShown() || WasTimeCrunchPopupShown();
    }
    
    public bool WasAddBuddyPopupShown()
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupAddBuddyTag);
    }
    
    public void MaxLivesUsedPopupWasShown()
    {
      AddToPersistentList(oneTimePopupsShownKey, oneTimePopupMaxLivesUsedTag);
    }
    
    public void LevelCrunchPopupWasShown()
    {
      AddToPersistentList(oneTimePopupsShownKey, oneTimePopupLevelCrunchTag);
    }

    public void TimeCrunchPopupWasShown()
    {
      AddToPersistentList(oneTimePopupsShownKey, oneTimePopupTimeCrunchTag);
    }
    
    public void AddBuddyPopupWasShown()
    {
      AddToPersistentList(oneTimePopupsShownKey, oneTimePopupAddBuddyTag);
    }
    #endregion
    
    /// <summary>
    /// Stored as month/day/year, in the reverse order of the category-swap date. Code comparing
    /// this value must use the same format.
    /// </summary>
    public void StartedDailyChallenge()
    {
      var date = DateTime.Now;
      var value = date.Month + "/" + date.Day + "/" + date.Year;
      PersistenceManager.Instance.SetString(dailyChallengePlayDateKey, value);
    }
    
    #region Show/hide categories
    /// <summary>
    /// Replaces the whole inactive list. It does not merge with what was stored before.
    /// </summary>
    public void SetInactiveCategories(List<string> inactiveCategories)
    {
      PersistenceManager.Instance.SetString(inactiveCategoriesKey, Util.ToCsv(inactiveCategories));
    }
    
    /// <summary>
    /// A category is inactive if it is listed as inactive, or if it is "brands" in any letter case
    /// and infinite swaps have not been bought.
    /// </summary>
    public bool IsCategoryActive(string category) {
      return !ContainsInPersistentList(inactiveCategoriesKey, category) && !IsBrandsCategoryAndDidntPuchaseInifiniteSwaps(category);
    }
    
    public bool IsBrandsCategoryAndDidntPuchaseInifiniteSwaps(string category)
    {
      return category.ToLower() == "brands" && !HasPurchasedInfiniteCategorySwaps();
    }
    #endregion
    
    #region Selected categories
    public void AddUsedMainCategory(string category)
    {
      AddToPersistentList(usedMainCategoriesKey, category);
    }
    
    public bool WasMainCategoryUsed(string category)
    {
      return ContainsInPersistentList(usedMainCategoriesKey, category);
    }
    #endregion
    
    #region Achievements
    public void AddCompletedAchievement(string id)
    {
      AddToPersistentList(completedAchievementsKey, id);
    }
    
    public bool HasCompletedAchievement(string id)
    {
      return ContainsInPersistentList(completedAchievementsKey, id);
    }
    #endregion
    
    #region Level Crunch phrase cycle
    public int LevelCrunchPreSelectedPhraseIndex()
    {
      return PersistenceManager.Instance.GetInt(levelCrunchPreSelectedPhraseIndexKey, 0);
    }
    
    public void IncrementLevelCrunchPreSelectedPhraseIndex()
    {
      PersistenceManager.Instance.SetInt(levelCrunchPreSelectedPhraseIndexKey, LevelCrunchPreSelectedPhraseIndex() + 1);
    }
    
    public bool HasAddedABuddy()
    {
      return PersistenceManager.Instance.GetBool(hasAddedABuddyKey, false);
    }

    public void BuddyAdded()
    {
      PersistenceManager.Instance.SetBool(hasAddedABuddyKey, true);
    }
    #endregion
    
    #region Missions
    /// <summary>
    /// Mission IDs are stored as strings in a list that ignores duplicates, so completing the same
    /// mission twice stores it once.
    /// </summary>
    public void MissionCompleted(Mission mission)
    {
      AddToPersistentList(completedMissionsKey, mission.Id.ToString());
    }
    
    public bool WasMissionCompleted(Mission mission)
    {
      return ContainsInPersistentList(completedMissionsKey, mission.Id.ToString());
    }

    /// <summary>
    /// Rewarded missions are tracked separately from completed ones. Callers can check both to find
    /// missions completed but not yet rewarded.
    /// </summary>
    public void MissionRewarded(Mission mission)
    {
      AddToPersistentList(rewardedMissionsKey, mission.Id.ToString());
    }

    public bool WasMissionRewarded(Mission mission)
    {
      return ContainsInPersistentList(rewardedMissionsKey, mission.Id.ToString());
    }
    #endregion
    
    #region Crunch IQ
    /// <summary>
    /// Overwrites the value with no range check. CrunchIqPoints falls back to 50000 only while
    /// nothing has been stored.
    /// </summary>
    public void SetCrunchIqPoints(int points)
    {
      PersistenceManager.Instance.SetInt(crunchIqPointsKey, points);
    }
    
    public int CrunchIqPoints()
    {
      return PersistenceManager.Instance.GetInt(crunchIqPointsKey, defaultCrunchIqPoints);
    }

    public int CrunchIqTimeCrunchPlays()
    {
      return PersistenceManager.Instance.GetInt(crunchIqTimeCrunchPlaysKey, 0);
    }

    public void IncreaseCrunchIqTimeCrunchPlays()
    {
      PersistenceManager.Instance.SetInt(crunchIqTimeCrunchPlaysKey, CrunchIqTimeCrunchPlays() + 1);
    }

    public int CrunchIqDailyChallengePlays()
    {
      return PersistenceManager.Instance.GetInt(crunchIqDailyChallengePlaysKey, 0);
    }

    public void IncreaseCrunchIqDailyChallengePlays()
    {
      PersistenceManager.Instance.SetInt(crunchIqDailyChallengePlaysKey, CrunchIqDailyChallengePlays() + 1);
    }
    #endregion
    
    #region List in persistent storage
    /// <summary>
    /// The membership check first keeps each value at most once in the list.
    /// </summary>
    private void AddToPersistentList(string key, string value)
    {
      if (!ContainsInPersistentList(key, value)) {
        PersistenceManager.Instance.SetString(key, Util.AddToPersistentList<string>(PersistenceManager.Instance.GetString(key, string.Empty), value));          
      }
    }

    /// <summary>
    /// Writes only when the value is present, so removing a missing value leaves storage untouched.
    /// </summary>
    private void RemoveFromPersistentList(string key, string value)
    {
      if (ContainsInPersistentList(key, value)) {
        PersistenceManager.Instance.SetString(key, Util.RemoveFromPersistentList<string>(PersistenceManager.Instance.GetString(key, string.Empty), value));
      }
    }

    private bool ContainsInPersistentList(string key, string value)
    {
      return Util.ContainsInPersistentList<string>(PersistenceManager.Instance.GetString(key, string.Empty), value);
    }
    
    /// <summary>
    /// Used by the per-level getters and setters. An empty stored string is where a player with no
    /// level data starts.
    /// </summary>
    private List<string> GetPersistentCsvList(string key)
    {
      return Util.FromCsv<string>(PersistenceManager.Instance.GetString(key, string.Empty));
    }
    

    #endregion
    
    #region Level crunch difficulty
    public int LevelCrunchDifficultyStepUp()
    {
      return PersistenceManager.Instance.GetInt(levelCrunchDifficultyStepUpKey, 0);
    }

    public void IncreaseLevelCrunchDifficultyStepUp()
    {
      PersistenceManager.Instance.SetInt(levelCrunchDifficultyStepUpKey, LevelCrunchDifficultyStepUp() + 1);
    }

    /// <summary>
    /// Has no lower bound, so repeated calls can drive the step-up below 0.
    /// </summary>
    public void DecreaseLevelCrunchDifficultyStepUp()
    {
      PersistenceManager.Instance.SetInt(levelCrunchDifficultyStepUpKey, LevelCrunchDifficultyStepUp() - 1);
    }

    public void SetLevelCrunchNextPhrase(string phrase)
    {
      PersistenceManager.Instance.SetString(levelCrunchNextPhraseKey, phrase);
    }

    /// <summary>
    /// Clears the phrase by storing an empty string instead of removing the key, and
    /// IsLevelCrunchNextPhraseSet treats empty as unset.
    /// </summary>
    public void DeleteLevelCrunchNextPhrase()
    {
      PersistenceManager.Instance.SetString(levelCrunchNextPhraseKey, string.Empty);
    }

    public string LevelCrunchNextPhrase()
    {
      return PersistenceManager.Instance.GetString(levelCrunchNextPhraseKey, string.Empty);
    }

    public bool IsLevelCrunchNextPhraseSet()
    {
      return !string.IsNullOrEmpty(PersistenceManager.Instance.GetString(levelCrunchNextPhraseKey, string.Empty));
    }
    #endregion
    
    #region Daily date
    /// <summary>
    /// True once StartedDailyChallenge has stored a non-empty date.
    /// </summary>
    public bool HasDailyChallengeDate()
    {
      return !string.IsNullOrEmpty(PersistenceManager.Instance.GetString(dailyChallengePlayDateKey, string.Empty));
    }

    public string DailyChallengeDate()
    {
      return PersistenceManager.Instance.GetString(dailyChallengePlayDateKey, string.Empty);
    }
    #endregion

    #region OutOfLives bonus
    /// <summary>
    /// The free-life bonus is recorded as a tag in the shared one-time-popups list, so it can be
    /// given at most once.
    /// </summary>
    public void GaveFreeLifeBonus()
    {
      AddToPersistentList(oneTimePopupsShownKey, oneTimePopupOutOfLivesTag);
    }
    
    public bool HasGivenFreeLifeBonus()
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupOutOfLivesTag);
    }
    #endregion
    
    #region Reminder popup
    public void Level2ReminderPopupWasShown()
    {
      AddToPersistentList(oneTimePopupsShownKey, oneTimePopupLevel2ReminderTag);
    }
    
    public bool WasLevel2ReminderPopupShown()
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupLevel2ReminderTag);
    }
    #endregion

    #region LevelIntroduction popups
    /// <summary>
    /// Each level index gets its own tag, so introduction popups for different levels are tracked
    /// separately.
    /// </summary>
    public void LevelIntroductionPopupWasShown(int index)
    {
      AddToPersistentList(oneTimePopupsShownKey, oneTimePopupLevelIntroductionPrefixTag + index);
    }
    
    public bool WasLevelIntroductionPopupShown(int index)
    {
      return ContainsInPersistentList(oneTimePopupsShownKey, oneTimePopupLevelIntroductionPrefixTag + index);
    }
    #endregion
    
		#region Logout optimization
    public int StagesLostInARowWithZeroLives()
    {
      return SecurePlayerPrefs.GetInt(PersistenceManager.Instance.GetUserKey(stagesLostInARowWithZeroLivesKey), 0);
    }
    
    /// <summary>
    /// Kept in SecurePlayerPrefs under a per-user key, read and incremented in place, and saved
    /// right away.
    /// </summary>
    public void IncrementStagesLostInARowWithZeroLives()
    {
      var key = PersistenceManager.Instance.GetUserKey(stagesLostInARowWithZeroLivesKey);
      SecurePlayerPrefs.SetInt(key, SecurePlayerPrefs.GetInt(key, 0) + 1);
      SecurePlayerPrefs.Save();
    }
    
    /// <summary>
    /// Writes 0 and does not delete the key. Reads afterwards return 0 either way.
    /// </summary>
    public void ResetStagesLostInARowWithZeroLives()
    {
      SecurePlayerPrefs.SetInt(PersistenceManager.Instance.GetUserKey(stagesLostInARowWithZeroLivesKey), 0);
      SecurePlayerPrefs.Save();
    }
    #endregion
  }
}
