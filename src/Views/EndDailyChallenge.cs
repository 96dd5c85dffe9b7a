/*
 * Shows the daily challenge results from the shared progress: the points earned, a heart with the
 * count when lives were earned, and one of two messages depending on whether today is the weekly
 * bonus. Going to the main menu runs through ShowPopupsAndDo. ShowPopups chains the points bonus
 * check, the new-range check and an ad, each starting only after the previous one calls back.
 */
using Models;
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Views
{
  public class EndDailyChallenge : PhraseCrunchScreenWithBackgroundAnimation
  {
    [SerializeField] Text crunchPoints;
    [SerializeField] GameObject heart;
    [SerializeField] Text heartText;
    [SerializeField] GameObject messageNoBonus;
    [SerializeField] GameObject messageBonus;
    [SerializeField] MainMenu mainMenuScreen;

    DailyChallengeProgress model;

    public void Awake()
    {
      model = Singleton<DailyChallengeProgress>.Instance;
    }

    public void OnEnable()
    {
      // The base OnEnable runs first so the inherited setup happens before the labels are filled.
      base.OnEnable();
      crunchPoints.text = "+" + Util.ToLocalizedString(model.CrunchPointsEarnedSoFar);
      int lives = model.LivesEarned;
      heart.SetActive(lives > 0);
      // heartText is written only when lives were earned, so while the heart is hidden it keeps
      // whatever text it had before.
      if (lives > 0)
      {
        heartText.text = "+" + model.LivesEarned;
      }
      messageNoBonus.SetActive(!model.IsWeeklyBonus());
      messageBonus.SetActive(model.IsWeeklyBonus());
    }

    public void MainMenu()
    {
      ShowPopupsAndDo(() => {
        mainMenuScreen.PlayAnimationFromStartOnEnable();
        screens.PopTo(mainMenuScreen);
      });
    }

    protected override float PopupDelay()
    {
      return 2.75f; // Wait for the badge animation
    }

    protected override void ShowPopups(System.Action callback)
    {
      Singleton<CrunchPointsBonusView>.Instance.Check(() => {
        Singleton<CrunchIqNewRangePopupView>.Instance.Check(() => {
          Singleton<Ads>.Instance.ShowAdIfEnabled(callback);
        });
      });
    }
  }
}
