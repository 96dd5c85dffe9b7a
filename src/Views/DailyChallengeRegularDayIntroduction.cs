/*
 * On each enable, shows an alert titled by today's weekday with a fixed message, and its Play
 * button pushes the next screen.
 */
using System;
using Models;
using UnityEngine;
using Core;

namespace Views
{
  public class DailyChallengeRegularDayIntroduction : PhraseCrunchScreen
  {
    [SerializeField] PhraseCrunchScreen nextScreen;

    public void OnEnable()
    {
      popup.Alert(Popup.Type.Alert2, TitleForToday(), TextForToday(), null, "Play", () => { screens.Push(nextScreen); });
    }

    string TitleForToday()
    {
      // Uses the device's local time; every DayOfWeek value has its own case, so the null default
      // is reached only for values outside the enum.
      switch(DateTime.Now.DayOfWeek)
      {
        case DayOfWeek.Monday: return "MOVIE MONDAY";
        case DayOfWeek.Tuesday: return "TRAVEL TUESDAY";
        case DayOfWeek.Wednesday: return "WORDY WEDNESDAY";
        case DayOfWeek.Thursday: return "TV THURSDAY";
        case DayOfWeek.Friday: return "FOODIE FRIDAY";
        case DayOfWeek.Saturday: return "SONG SATURDAY";
        case DayOfWeek.Sunday: return "WEEKLY BONUS";
        default: return null;
      }
    }

    string TextForToday()
    {
      return "Beat at least 3 stages\nto win a life!";
    }
  }
}
