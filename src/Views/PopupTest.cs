/*
 * Cycles through a fixed list of popup calls, one per press of the space bar, so each popup layout
 * and its text can be shown in turn. Awake caches the shared Core.Popup instance and hands Show
 * every entry in order. Show stores them as a list, and NextPopup, driven from Update, steps an
 * index through that list and runs the entry it lands on. Most entries call Alert, Confirmation,
 * UserError or Show on the popup with fixed text. The m entries go through MissionPopupViewShow,
 * which builds its text from a mission model and also updates the heart view. The serialized views
 * supply custom layouts that some entries pass as the last argument to Show or Confirmation.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Views
{
  /// <summary>
  /// Unity calls Awake and Update on this component only while it sits on an active scene object.
  /// The serialized view fields below are filled from the Inspector, never from code in this class.
  /// </summary>
  public class PopupTest : MonoBehaviour
  {
    /// <summary>
    /// Passed as the last argument by p48 and p49, both Confirmation calls with a single priced
    /// button label.
    /// </summary>
    [SerializeField]
    Core.PopupView purchaseInfiniteSwapsPopupView;

    /// <summary>
    /// Used only by p52, as the last argument to Show.
    /// </summary>
    [SerializeField]
    Core.PopupView ratePopupView;

    /// <summary>
    /// Used only by p53, as the last argument to Show.
    /// </summary>
    [SerializeField]
    Core.PopupView reviewPopupView;

    /// <summary>
    /// Used only by p54, as the last argument to Show.
    /// </summary>
    [SerializeField]
    Core.PopupView feedbackPopupView;

    /// <summary>
    /// Used only by p81, which passes null for both title and message.
    /// </summary>
    [SerializeField]
    Core.PopupView thankYou;

    /// <summary>
    /// Shared by MissionPopupViewShow, p24a and p24b, and each of them follows its Show call with
    /// missionPopupHeart.Show.
    /// </summary>
    [SerializeField]
    Core.PopupView missionPopupView;

    /// <summary>
    /// Told whether the shown mission gives lives and how many; none of the popup texts built for
    /// missions carries that count.
    /// </summary>
    [SerializeField]
    HeartInPopup missionPopupHeart;

    /// <summary>
    /// Used only by pO, which passes it to Show for its points-reached message.
    /// </summary>
    [SerializeField]
    Core.PopupView crunchPointsBonusView;

    /// <summary>
    /// Assigned once in Show and only read after that, so its order is the press order. NextPopup
    /// dereferences it, so a call to NextPopup before Awake has run would find it null.
    /// </summary>
    List<System.Action> actions;
    
    /// <summary>
    /// Only NextPopup changes it, and after the first press it always stays between 0 and
    /// actions.Count - 1.
    /// </summary>
    private int index = -1;

    /// <summary>
    /// Cached in Awake. Entries that call through this field rely on that cache, while others read
    /// Core.Popup.Instance at press time. The two reach the same object only as long as Instance
    /// does not change after Awake.
    /// </summary>
    Core.Popup popup;
    
    /// <summary>
    /// Unity calls Awake before any Update, so the list is in place before the first space press
    /// can reach NextPopup.
    /// </summary>
    private void Awake()
    {
      popup = Core.Popup.Instance;
      
      // Each entry is wrapped in a lambda so that methods of one shape fit into a single params
      // call. Their order here is exactly the press order: k1, then pA to pP, then p01 to p83,
      // then m1 to m44. To add a popup, write a method and add a line here; its position decides
      // which press shows it.
      Show(
        () => this.k1(),

        () => this.pA(),
        () => this.pC(),
        () => this.pD(),
        () => this.pE(),
        () => this.pF(),
        () => this.pG(),
        () => this.pH(),
        () => this.pI(),
        () => this.pJ(),
        () => this.pK(),
        () => this.pL(),
        () => this.pM(),
        () => this.pN(),
        () => this.pO(),
        () => this.pP(),
        () => this.p01(),
        () => this.p02(),
        () => this.p03(),
        () => this.p04(),
        () => this.p05(),
        () => this.p06(),
        () => this.p07(),
        () => this.p08(),
        () => this.p09(),
        () => this.p10(),
        () => this.p11(),
        () => this.p12(),
        () => this.p13(),
        () => this.p14(),
        () => this.p15(),
        () => this.p16a(),
        () => this.p16b(),
        () => this.p17(),
        () => this.p18(),
        () => this.p19(),
        () => this.p20(),
        () => this.p21(),
        () => this.p22(),
        () => this.p23(),
        () => this.p24a(),
        () => this.p24b(),
        () => this.p25a(),
        () => this.p25b(),
        () => this.p26(),
        () => this.p27(),
        () => this.p28(),
        () => this.p29(),
        () => this.p30(),
        () => this.p31(),
        () => this.p32(),
        () => this.p33(),
        () => this.p34(),
        () => this.p35(),
        () => this.p36(),
        () => this.p37(),
        () => this.p38(),
        () => this.p39(),
        () => this.p40(),
        () => this.p41(),
        () => this.p42(),
        () => this.p43(),
        () => this.p44(),
        () => this.p45(),
        () => this.p46(),
        () => this.p47(),
        () => this.p48(),
        () => this.p49(),
        () => this.p50(),
        () => this.p51(),
        () => this.p52(),
        () => this.p53(),
        () => this.p54(),
        () => this.p55(),
        () => this.p56(),
        () => this.p57(),
        () => this.p58(),
        () => this.p59(),
        () => this.p60(),
        () => this.p61(),
        () => this.p62(),
        () => this.p63(),
        () => this.p64(),
        () => this.p65(),
        () => this.p66(),
        () => this.p67(),
        () => this.p68(),
        () => this.p69(),
        () => this.p70(),
        () => this.p71(),
        () => this.p72(),
        () => this.p73(),
        () => this.p74(),
        () => this.p75(),
        () => this.p76(),
        () => this.p77(),
        () => this.p78(),
        () => this.p79(),
        () => this.p80(),
        () => this.p81(),
        () => this.p82(),
        () => this.p83(),

        () => this.m1(),
        () => this.m2(),
        () => this.m3(),
        () => this.m4(),
        () => this.m5(),
        () => this.m6(),
        () => this.m7(),
        () => this.m8(),
        () => this.m9(),
        () => this.m10(),
        () => this.m11(),
        () => this.m12(),
        () => this.m13(),
        () => this.m14(),
        () => this.m15(),
        () => this.m16(),
        () => this.m17(),
        () => this.m18(),
        () => this.m19(),
        () => this.m20(),
        () => this.m21(),
        () => this.m22(),
        () => this.m23(),
        () => this.m24(),
        () => this.m25(),
        () => this.m26(),
        () => this.m27(),
        () => this.m28(),
        () => this.m29(),
        () => this.m30(),
        () => this.m31(),
        () => this.m32(),
        () => this.m33(),
        () => this.m34(),
        () => this.m35(),
        () => this.m36(),
        () => this.m37(),
        () => this.m38(),
        () => this.m39(),
        () => this.m40(),
        () => this.m41(),
        () => this.m42(),
        () => this.m43(),
        () => this.m44()
      );
    }
    
    /// <summary>
    /// Input.GetKeyDown is true only in the frame the key goes down, so holding Space advances one
    /// entry rather than one per frame.
    /// </summary>
    void Update()
    {
      if (Input.GetKeyDown(KeyCode.Space))
        NextPopup();
    }
    
    /// <summary>
    /// Public, so code outside this class can also advance the same index that the space bar moves.
    /// </summary>
    public void NextPopup()
    {
      // index starts at -1, so the first press raises it to 0 and runs the first entry. Each press
      // advances by exactly one, and the press after the last entry starts over at the first.
      index = (index + 1) % actions.Count;
      // The entry runs synchronously. If it throws, the exception leaves NextPopup after index has
      // already moved, so the next press goes on to the following entry.
      actions[index](); 
    }
    
    /// <summary>
    /// The parameter shadows the field, hence this.actions. ToList copies the array into a new
    /// list, so a second call would replace the earlier entries instead of adding to them.
    /// </summary>
    void Show(params System.Action[] actions)
    {
      this.actions = actions.ToList<System.Action>();
    }
    
    /// <summary>
    /// Calls through the cached popup field, so it needs Awake to have run first. It passes an
    /// empty callback alongside the Play label and false as the last argument.
    /// </summary>
    void k1()
    {
      popup.Alert(Core.Popup.Type.Alert2, "Weekly Bonus", "Similar to a crossword, receive\nclues related to a theme.\nAnswer at least 3 to get a life!", null, "Play", () => { }, false);
    }

    /// <summary>
    /// Each of m1 to m44 is a one-line wrapper, so a mission number can sit in the Awake list as a
    /// parameterless entry.
    /// </summary>
    void m1()
    {
      this.MissionPopupViewShow(1);
    }
    
    void m2()
    {
      this.MissionPopupViewShow(2);
    }

    void m3()
    {
      this.MissionPopupViewShow(3);
    }
    
    void m4()
    {
      this.MissionPopupViewShow(4);
    }

    void m5()
    {
      this.MissionPopupViewShow(5);
    }

    void m6()
    {
      this.MissionPopupViewShow(6);
    }

    void m7()
    {
      this.MissionPopupViewShow(7);
    }
    
    void m8()
    {
      this.MissionPopupViewShow(8);
    }

    void m9()
    {
      this.MissionPopupViewShow(9);
    }

    void m10()
    {
      this.MissionPopupViewShow(10);
    }

    void m11()
    {
      this.MissionPopupViewShow(11);
    }
    
    void m12()
    {
      this.MissionPopupViewShow(12);
    }

    void m13()
    {
      this.MissionPopupViewShow(13);
    }

    void m14()
    {
      this.MissionPopupViewShow(14);
    }

    void m15()
    {
      this.MissionPopupViewShow(15);
    }
    
    void m16()
    {
      this.MissionPopupViewShow(16);
    }

    void m17()
    {
      this.MissionPopupViewShow(17);
    }

    void m18()
    {
      this.MissionPopupViewShow(18);
    }

    void m19()
    {
      this.MissionPopupViewShow(19);
    }

    void m20()
    {
      this.MissionPopupViewShow(20);
    }

    void m21()
    {
      this.MissionPopupViewShow(21);
    }

    void m22()
    {
      this.MissionPopupViewShow(22);
    }

    void m23()
    {
      this.MissionPopupViewShow(23);
    }

    void m24()
    {
      this.MissionPopupViewShow(24);
    }

    void m25()
    {
      this.MissionPopupViewShow(25);
    }

    void m26()
    {
      this.MissionPopupViewShow(26);
    }

    void m27()
    {
      this.MissionPopupViewShow(27);
    }

    void m28()
    {
      this.MissionPopupViewShow(28);
    }

    void m29()
    {
      this.MissionPopupViewShow(29);
    }

    void m30()
    {
      this.MissionPopupViewShow(30);
    }

    void m31()
    {
      this.MissionPopupViewShow(31);
    }

    void m32()
    {
      this.MissionPopupViewShow(32);
    }

    void m33()
    {
      this.MissionPopupViewShow(33);
    }

    void m34()
    {
      this.MissionPopupViewShow(34);
    }

    void m35()
    {
      this.MissionPopupViewShow(35);
    }

    void m36()
    {
      this.MissionPopupViewShow(36);
    }

    void m37()
    {
      this.MissionPopupViewShow(37);
    }

    void m38()
    {
      this.MissionPopupViewShow(38);
    }

    void m39()
    {
      this.MissionPopupViewShow(39);
    }

    void m40()
    {
      this.MissionPopupViewShow(40);
    }

    void m41()
    {
      this.MissionPopupViewShow(41);
    }

    void m42()
    {
      this.MissionPopupViewShow(42);
    }

    void m43()
    {
      this.MissionPopupViewShow(43);
    }

    void m44()
    {
      this.MissionPopupViewShow(44);
    }

    /// <summary>
    /// This never moves the press position. It only picks which mission to show. m1 to m44 pass 1
    /// to 44 straight through to Missions.At.
    /// </summary>
    void MissionPopupViewShow(int number)
    {
      // The mission is looked up on the Models.Missions singleton on every call, so the text
      // reflects that model's state at press time.
      var m = Models.Missions.Instance.At(number);
          
      // RewardDescription is called twice, once to test for null and once for the text. For a
      // mission whose Description is "Beat X" and whose reward is null, the message is just "Beat
      // X"; with a reward "R" it becomes "Beat X", a blank line, then "R". The title is null, the
      // type is SmallFontSize, and the call reads the shared Instance rather than the cached
      // field.
      Core.Popup.Instance.Show(
        Core.Popup.Type.SmallFontSize,
        null,
        m.Description() + (m.RewardDescription() != null ? "\n\n" + m.RewardDescription() : string.Empty),
        false,
        () => {},
        string.Empty,
        null,
        string.Empty,
        null,
        missionPopupView
      );
      
      // Runs after the popup is opened and takes both values from the same mission m, so the heart
      // matches the mission whose text is shown.
      missionPopupHeart.Show(m.GivesLives(), m.LivesToReward());
    }
    
    /// <summary>
    /// Alert entries pass either a first callback with a null label and null action, or null there
    /// with a button label and its callback, as here. pC to pG pass both at once.
    /// </summary>
    void pA()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "DAILY CHALLENGE",
        "Are you up for a challenge?\nWin and receive a <b>free life</b>.",
        null, 
        "Play",
        () => {},
        true
      );
    }
    
    /// <summary>
    /// Supplies a first callback and also an "Add Buddy" label with its own callback, the same
    /// shape as pD, pE, pF and pG.
    /// </summary>
    void pC()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "CRUNCH BUDDIES",
        "Click the icon on the bottom right to view game stats and compare scores with buddies. Receive\n<b>3 free lives</b> for adding your\nfirst buddy.",
        () => {},
        "Add Buddy",
        () => {},
        true
      );
    }
    
    void pD()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "CREATE A USERNAME",
        "Unlock <b>Crunch Buddies</b> and sync your progress\nacross devices.",
        () => {},
        "Create Username",
        () => {},
        true
      );
    }
    
    
    void pE()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "SUPER SALE!",
        "Purchase\n<b>Infinite category skips</b>\ntoday for 50% off!",
        () => {},
        "Get Deal",
        () => {},
        true
      );
    }
    
    void pF()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "BONUS CATEGORY",
        "Purchase infinite skips and receive\nthe bonus category <b>'Brands'</b>.\n\nDon't forget, any purchase\nremoves ads!",
        () => {},
        "Get this Deal",
        () => {},
        true
      );
    }
    
    void pG()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "WEEKLY BONUS",
        "Play a new theme every Sunday. Win up to 2 free lives!",
        () => {},
        "Play",
        () => {},
        true
      );
    }
    
    /// <summary>
    /// Passes null for the label and its callback, so only the first callback is supplied.
    /// </summary>
    void pH()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Positive,
        "THANK YOU!",
        "You have been awarded with\n<b>a life</b>!",
        () => {},
        null,
        null,
        true
      );
    }
    
    /// <summary>
    /// Confirmation here takes two labels, each with its own callback, and leaves the first
    /// callback and the final view argument null.
    /// </summary>
    void pI()
    {
      Core.Popup.Instance.Confirmation(
        Core.Popup.Type.Alert2,
        "Stay in the Loop",
        "Get updates on deals and Weekly Bonuses.",
        null,
        "Yes!",
        () => {},
        "No",
        () => {},
        null
      );
    }
    
    /// <summary>
    /// Only one label and its callback are given. The second label, its callback and the view are
    /// all null.
    /// </summary>
    void pJ()
    {
      Core.Popup.Instance.Confirmation(
        Core.Popup.Type.Positive,
        "Challenge a Friend",
        "After each level, click <b>'Share'</b> to send your best phrase to a friend.",
        () => {},
        "Share",
        () => {},
        null,
        null,
        null
      );
    }
    
    /// <summary>
    /// pK to pN embed Unity rich-text bold and color tags in the message. Like k1, p01, p79 and
    /// p83, they pass false as the last Alert argument where most other entries pass true.
    /// </summary>
    void pK()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "BONUS LETTERS",
        "Notice the <b><color=#C0C0C0>silver</color></b> and <b><color=#FFD700>gold</color></b> underscores? Solve these letters before they appear for\n<b><color=#C0C0C0>2x</color></b> and <b><color=#FFD700>3x</color></b> points!",
        null, 
        "Continue",
        () => {},
        false
      );
    }
    
    void pL()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "WATCH OUT",
        "If a letter appears on a <b><color=#000000>black</color></b> underscore, the timer will increase in speed.",
        null, 
        "Continue",
        () => {},
        false
      );
    }
    
    void pM()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "TAKE IT SLOW",
        "Letters that appear on <b><color=#FF69B4>pink</color></b> underscores will slow the timer.",
        null, 
        "Continue",
        () => {},
        false
      );
    }
    
    void pN()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.Alert2,
        "BEWARE",
        "Letters that appear on striped <b><color=#FFFFFF>white</color></b> and <b><color=#101010>black</color></b> underscores will flash and then disappear.",
        null, 
        "Continue",
        () => {},
        false
      );
    }
    
    /// <summary>
    /// Uses Show rather than Alert so that crunchPointsBonusView can be passed as the last
    /// argument.
    /// </summary>
    void pO()
    {
      Core.Popup.Instance.Show(
        Core.Popup.Type.Positive,
        null,
        "You have reached 20,000 total Crunch Points.",
        false,
        () => {},
        string.Empty,
        null,
        string.Empty,
        null,
        crunchPointsBonusView
      );
    }
    
    /// <summary>
    /// Uses the SmallFontSize type, the same type that MissionPopupViewShow uses for mission text.
    /// </summary>
    void pP()
    {
      Core.Popup.Instance.Alert(
        Core.Popup.Type.SmallFontSize,
        "Brainy!",
        "Your Crunch IQ has increased!\n\nYou are now a\n<b>Crunch Expert</b>.",
        () => {},
        null,
        null,
        true
      );
    }

    /// <summary>
    /// Calls through the cached field, like most p-numbered entries, while several others in this
    /// range read Core.Popup.Instance directly.
    /// </summary>
    void p01()
    {
      popup.Alert(Core.Popup.Type.Alert2, "Don't Forget", "The earlier you press <b>'CRUNCH'</b>, the more points you receive.", null, "I Got It!", () => { }, false);
    }

    void p02()
    {
      popup.Confirmation(Core.Popup.Type.Alert1, "UNABLE TO LOGIN", "Check internet connection.", null, "Try Again", () => { }, "Play as Guest", () => { }, null);
    }

    void p03()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SIGN UP FAILED", "Username is not available.", null, null, null, true);
    }
    
    void p04()
    {
      popup.Alert(Core.Popup.Type.Alert1, "LOGIN FAILED", "Invalid username\nor password.", null, null, null, true);
    }
    
    /// <summary>
    /// UserError is given only the message, with no type, title, labels or callbacks.
    /// </summary>
    void p05()
    {
      popup.UserError("Please enter your username.");
    }
    
    void p06()
    {
      popup.UserError("Please enter your password.");
    }
    
    void p07()
    {
      popup.Alert(Core.Popup.Type.Positive, null, "You will receive an email shortly to reset\nyour password.", () => {}, null, null, true);
    }
    
    void p08()
    {
      popup.Alert(Core.Popup.Type.Alert1, "RECOVERY EMAIL FAILED", "Please try again.", () => { }, null, null, true);
    }
    
    void p09()
    {
      popup.UserError("Please re-enter your\nemail address.");
    }
    
    void p10()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SIGN UP FAILED", "Username is not available.", null, null, null, true);
    }
    
    void p11()
    {
      popup.UserError("Please enter your name.");
    }
    
    void p12()
    {
      popup.UserError("Please enter your\nemail address.");
    }
    
    void p13()
    {
      popup.UserError("Please enter a username.");
    }
    
    void p14()
    {
      popup.UserError("Please enter a password.");
    }
    
    void p15()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SIGN UP FAILED", "Username is not available", null, null, null, true);
    }
    
    /// <summary>
    /// Core.Util.ToLocalizedString formats both numbers. p25a, p25b, p43 and p55 instead
    /// concatenate the int directly.
    /// </summary>
    void p16a()
    {
      int installs = 3;
      int livesAwarded = 9;
      // The friend count picks "friend" or "friends" from installs > 1. With 3 this reads "3
      // friends ... 9 lives", and p16b's value of 1 reads "1 friend ... 3 lives". The word "lives"
      // is not switched on livesAwarded.
      Core.Popup.Instance.Alert(Core.Popup.Type.Positive, "CONGRATS!", Core.Util.ToLocalizedString(installs) + " friend" + (installs > 1 ? "s" : string.Empty) + " installed Phrase Crunch through your share link!\n\nYou have been awarded <b>" + Core.Util.ToLocalizedString(livesAwarded) + " lives</b>!", () => { }, null, null, true);
    }

    void p16b()
    {
      int installs = 1;
      int livesAwarded = 3;
      // Identical to p16a apart from the two locals, so any change to the message must be made in
      // both places.
      Core.Popup.Instance.Alert(Core.Popup.Type.Positive, "CONGRATS!", Core.Util.ToLocalizedString(installs) + " friend" + (installs > 1 ? "s" : string.Empty) + " installed Phrase Crunch through your share link!\n\nYou have been awarded <b>" + Core.Util.ToLocalizedString(livesAwarded) + " lives</b>!", () => { }, null, null, true);
    }

    void p17()
    {
    }

    void p18()
    {
      popup.Alert(Core.Popup.Type.Alert1, null, "Please enable notifications for\nPhrase Crunch within your\nphone settings.", null, null, null, true);
    }
    
    void p19()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, null, "Mail server unavailable.\n\nEmail <b>support@wordgame.example</b>.", () => { }, null, null, true);
    }
    
    /// <summary>
    /// p20 and p21 differ only in the second sentence of the message. Both use two labelled buttons
    /// and no title.
    /// </summary>
    void p20()
    {
      Core.Popup.Instance.Confirmation(Core.Popup.Type.Alert2, null, "Do you wish to exit?\nAll current progress\nwill be lost.", null, "Continue Crunching", () => { }, "Main Menu", () => { }, null);
    }
    
    void p21()
    {
      Core.Popup.Instance.Confirmation(Core.Popup.Type.Alert2, null, "Do you wish to exit?", null, "Continue Crunching", () => { }, "Main Menu", () => { }, null);
    }

    /// <summary>
    /// The only entry that uses the BigFontSize type.
    /// </summary>
    void p22()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.BigFontSize, "NEW CATEGORY?", "Click below to skip to\nanother category.\n\n<b>3 free skips</b> are awarded\nevery day.", () => { }, null, null, true);
    }
    
    void p23()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Positive, "CONGRATS!", "You finished Level Crunch!\n\nWe will continue to add levels and game variations with\nfuture updates.", () => { }, null, null, true);
    }
    
    /// <summary>
    /// Mirrors MissionPopupViewShow with fixed values but uses the Positive type. reward is null,
    /// so the message is only the "Beat World 1" sentence, and the heart is told true with 3.
    /// </summary>
    void p24a()
    {
      string reward = null;
      bool missionGivesLife = true;
      int livesToReward = 3;
      Core.Popup.Instance.Show(Core.Popup.Type.Positive, null, "Beat World 1: <b>Apollo</b>." + (reward != null ? "\n\n" + reward : string.Empty), false, () => { }, string.Empty, null, string.Empty, null, missionPopupView);
      missionPopupHeart.Show(missionGivesLife, livesToReward);
    }
    
    /// <summary>
    /// Here reward is non-null, so it is appended after a blank line, and the heart gets false with
    /// 0.
    /// </summary>
    void p24b()
    {
      string reward = "Category unlocked:\n<b>Sports - Terminology</b>";
      bool missionGivesLife = false;
      int livesToReward = 0;
      Core.Popup.Instance.Show(Core.Popup.Type.Positive, null, "Beat a phrase from every category." + (reward != null ? "\n\n" + reward : string.Empty), false, () => { }, string.Empty, null, string.Empty, null, missionPopupView);
      missionPopupHeart.Show(missionGivesLife, livesToReward);
    }
    
    /// <summary>
    /// With lives at 3 the text takes the "lives" branch and reads "3 lives"; p25b sets 1 and reads
    /// "1 life". The int is concatenated as is, with no localized formatting.
    /// </summary>
    void p25a()
    {
      int lives = 3;
      Core.Popup.Instance.Alert(Core.Popup.Type.Positive, "THANK YOU!", "You have been awarded with\n<b>" + lives + " " + (lives == 1 ? "life" : "lives") + "</b>!", null, null, null, true);
    }
    
    void p25b()
    {
      int lives = 1;
      Core.Popup.Instance.Alert(Core.Popup.Type.Positive, "THANK YOU!", "You have been awarded with\n<b>" + lives + " " + (lives == 1 ? "life" : "lives") + "</b>!", null, null, null, true);
    }

    /// <summary>
    /// Help type with only a first callback supplied and no button label.
    /// </summary>
    void p26()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Help, "MAX LIVES USED", "You are able to use up to\n<b>2 lives</b> for every game of\nTime Crunch.", () => {}, null, null, true);
    }
    
    void p27()
    {
      popup.Alert(Core.Popup.Type.Help, "CRUNCH BUDDIES", "This section shows your stats.\nClick '<b>Crunch Buddies</b>' to compare\nscores with friends.", () => { }, null, null, true);
    }
    
    void p28()
    {
      popup.Alert(Core.Popup.Type.Help, "CREATE ACCOUNT", "Create an account by clicking the <b>'Username'</b> icon.", () => { }, null, null, true);
    }
    
    /// <summary>
    /// GameServicesName is read at press time, so the label shows whatever that call returns when
    /// the popup opens.
    /// </summary>
    void p29()
    {
      popup.Alert(Core.Popup.Type.Help, "TRACK PROGRESS", "Click '<b>" + Core.Util.GameServicesName() + "</b>' to track achievements and see global leaderboards.", null, null, null, true);
    }

    void p30()
    {
      popup.UserError("Create an account to access this section.");
    }

    /// <summary>
    /// The title upper-cases the same name, so a name "X" gives the title "X UNAVAILABLE".
    /// </summary>
    void p31()
    {
      popup.Alert(Core.Popup.Type.Alert1, Core.Util.GameServicesName().ToUpper() + " UNAVAILABLE", "Player is not signed in.", null, null, null, true);
    }

    /// <summary>
    /// The name appears upper-cased in the title and as returned in the message, where it is
    /// followed by two spaces.
    /// </summary>
    void p32()
    {
      popup.Alert(Core.Popup.Type.Alert1, Core.Util.GameServicesName().ToUpper() + " UNAVAILABLE", Core.Util.GameServicesName() + "  is not available\non this device.", null, null, null, true);
    }
    
    void p33()
    {
      popup.Confirmation(Core.Popup.Type.Alert2, "LOGOUT", "Are you sure?", null, "Yes", () => { }, "No", () => { }, null);
    }
    
    void p34()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SEARCH FAILED", "User not found.", null, null, null, true);
    }
    
    void p35()
    {
      popup.Alert(Core.Popup.Type.Alert1, "LOADING LIST FAILED", "Error: Error button pressed", () => { }, null, null, true);
    }

    void p36()
    {
      popup.Alert(Core.Popup.Type.Alert1, "LOADING LIST FAILED", "Facebook login was canceled", () => { }, null, null, true);
    }

    void p37()
    {
    }
    
    void p38()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Positive, null, "Thank you for\nyour purchase!", null, null, null, true);
    }
    
    void p39()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "PURCHASE FAILED", "Purchase could not\nbe completed.", () => { }, null, null, true);
    }
    
    void p40()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "PURCHASE FAILED", "Purchase could not\nbe completed.", () => { }, null, null, true);
    }
    
    void p41()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "ERROR", "Facebook is not available.", null, null, null, true);
    }
    
    void p42()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "ERROR", "Twitter is not available.", null, null, null, true);
    }
    
    void p43()
    {
      int lives = 3;
      Core.Popup.Instance.Alert(Core.Popup.Type.Positive, "THANK YOU!", "You have been awarded with\n<b>" + lives + " " + (lives == 1 ? "life" : "lives") + "</b>!", null, null, null, true);
    }
    
    void p44()
    {
      Core.Popup.Instance.Confirmation(Core.Popup.Type.Alert2, "UNFRIEND", "Are you sure you want to unfriend '<b>Jordan</b>'?", null, "Yes", () => { }, "No", () => { }, null);
    }
    
    void p45()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "UNFRIENDING FAILED", "Connection unavailable.\n\nPlease check your Internet connection and try again later.", null, null, null, true);
    }
    
    void p46()
    {
      Core.Popup.Instance.Confirmation(Core.Popup.Type.Alert2, "ADD USER", "Are you sure you want to add '<b>Jordan</b>' as a friend?", null, "Yes", () => { }, "No", () => { }, null);
    }
    
    void p47()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "ADD USER FAILED", "Connection unavailable.\n\nPlease check your Internet connection and try again later.", null, null, null, true);
    }
    
    /// <summary>
    /// Confirmation with a first callback, one priced label with its callback, no second button,
    /// and the purchase view. p49 differs only in its message.
    /// </summary>
    void p48()
    {
      Core.Popup.Instance.Confirmation(Core.Popup.Type.Alert2, null, "Purchase\n<b>Infinite Category Skips</b>!\n\nBonus Category: <b>'Brands'</b>", () => { }, "$ 0.99", () => { }, null, null, purchaseInfiniteSwapsPopupView);
    }
    
    void p49()
    {
      Core.Popup.Instance.Confirmation(Core.Popup.Type.Alert2, null, "Purchase <b>Infinite Skips</b>\nto Select Categories!\n\nBonus Category: <b>'Brands'</b>", () => { }, "$ 0.99", () => { }, null, null, purchaseInfiniteSwapsPopupView);
    }
    
    void p50()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Positive, "THANK YOU!", "You can now adjust categories in <b>Settings</b>.", () => { }, null, null, true);
    }
    
    void p51()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "PURCHASE FAILED", "Purchase could not\nbe completed.", () => { }, null, null, true);
    }
    
    /// <summary>
    /// Show is passed null title, message and labels, with callbacks in the seventh and ninth
    /// positions and ratePopupView last.
    /// </summary>
    void p52()
    {
      Core.Popup.Instance.Show(Core.Popup.Type.Alert2, null, null, false, null, null, () => { }, null, () => { }, ratePopupView);
    }
    
    /// <summary>
    /// Same shape as p52, but with the Positive type and reviewPopupView.
    /// </summary>
    void p53()
    {
      Core.Popup.Instance.Show(Core.Popup.Type.Positive, null, null, false, null, null, () => { }, null, () => { }, reviewPopupView);
    }
    
    /// <summary>
    /// Same shape as p53, with feedbackPopupView in the last position.
    /// </summary>
    void p54()
    {
      Core.Popup.Instance.Show(Core.Popup.Type.Positive, null, null, false, null, null, () => { }, null, () => { }, feedbackPopupView);
    }

    void p55()
    {
      int lives = 3;
      Core.Popup.Instance.Alert(Core.Popup.Type.Positive, "THANK YOU!", "You have been awarded with\n<b>" + lives + " " + (lives == 1 ? "life" : "lives") + "</b>!", null, null, null, true);
    }
    
    void p56()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SIGN UP FAILED", "Username is not available", null, null, null, true);
    }
    
    void p57()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "ERROR", "Can't sign up with Facebook\nright now.\n\nPlease try again later.", null, null, null, true);
    }
    
    void p58()
    {
      popup.Alert(Core.Popup.Type.Alert1, "LOGIN FAILED", "Invalid username\nor password.", null, null, null, true);
    }
    
    void p59()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, "ERROR", "Can't sign up with Facebook\nright now.\n\nPlease try again later.", null, null, null, true);
    }
    
    void p60()
    {
      popup.Alert(Core.Popup.Type.Alert1, "LOGIN FAILED", "Connection unavailable.\n\nPlease check your Internet connection and try again later.", null, null, null, true);
    }
    
    void p61()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SEARCH FAILED", "User not found.", null, null, null, true);
    }
    
    void p62()
    {
    }
    
    void p63()
    {
      popup.Alert(Core.Popup.Type.Alert1, "LOGIN FAILED", "Invalid username\nor password.", null, null, null, true);
    }

    void p64()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SIGN UP FAILED", "Email address is not valid.", null, null, null, true);
    }
    
    void p65()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SIGN UP FAILED", "Email address\nis not available.", null, null, null, true);
    }
    
    void p66()
    {
    }

    void p67()
    {
    }
    
    void p68()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SIGN UP FAILED", "Username is not available.", null, null, null, true);
    }
    
    /// <summary>
    /// The 3-to-20 limit exists here only as text; nothing in this class checks a username.
    /// </summary>
    void p69()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SIGN UP FAILED", "Username must be between 3 and 20 characters.", null, null, null, true);
    }
    
    /// <summary>
    /// The 6-to-100 limit is likewise only message text.
    /// </summary>
    void p70()
    {
      popup.Alert(Core.Popup.Type.Alert1, "SIGN UP FAILED", "Password must be between 6 and 100 characters", null, null, null, true);
    }
    
    void p71()
    {
    }

    void p72()
    {
    }
    
    /// <summary>
    /// p73 and p74 read the shared Instance and pass a null title.
    /// </summary>
    void p73()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, null, "You don't have any contacts!", null, null, null, true);
    }
    
    void p74()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Alert1, null, "Please enable contacts for\nPhrase Crunch within your\nphone settings.", null, null, null, true);
    }
    
    void p75()
    {
      popup.Alert(Core.Popup.Type.Alert1, "ERROR", "Invitations could not be sent. Please check your contact's\nphone numbers.", null, null, null, true);
    }
    
    void p76()
    {
    }
    
    void p77()
    {
    }

    void p78()
    {
      Core.Popup.Instance.Alert(Core.Popup.Type.Help, "Add a Buddy", "Click the icon on the top right to add buddies. Get <b>3 free lives</b> for adding your first buddy!", null, null, null, true);
    }

    /// <summary>
    /// Help type with a Continue label and false as the last argument, the same pattern as p83.
    /// </summary>
    void p79()
    {
      popup.Alert(Core.Popup.Type.Help, "Welcome to\nTime Crunch", "In Time Crunch, each stage\ncontinues to increase in speed.\n\nTry to receive a high score\nbefore getting crunched!", null, "Continue", () => { }, false);
    }

    void p80()
    {
      popup.Confirmation(Core.Popup.Type.Alert1, "UNABLE TO LOGIN", "Check internet connection.", null, "Try Again", () => { }, "Play as Guest", () => { }, null);
    }
    
    /// <summary>
    /// Unlike p52 to p54, it passes null in the ninth position, leaving only the seventh callback.
    /// </summary>
    void p81()
    {
      popup.Show(Core.Popup.Type.Positive, null, null, false, null, null, () => { }, null, null, thankYou);
    }
    
    /// <summary>
    /// With minimalContacts at 3 the text reads "3 contacts"; a value of 1 would give "1 contact".
    /// </summary>
    void p82()
    {
      int minimalContacts = 3;
      popup.Alert(Core.Popup.Type.Alert1, null, "Please select at least\n<b>" + minimalContacts + " " + (minimalContacts == 1 ? "contact" : "contacts") + "</b> to be awarded\nwith free lives.", null, null, null, true);
    }
    
    /// <summary>
    /// The last entry in the press order after p83 is m1, since Awake lists the m entries after all
    /// the p entries.
    /// </summary>
    void p83()
    {
      popup.Alert(Core.Popup.Type.Help, "WELCOME TO\nLEVEL CRUNCH", "Advance through levels to\nunlock categories. In no time,\nyou'll be a Crunch Genius!", null, "Continue", () => { }, false);
    }
  }
}
