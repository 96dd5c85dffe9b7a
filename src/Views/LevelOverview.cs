/*
 * Pre-level panel that shows the level number, either the high score or the points target, and the
 * first unfinished mission. It fades in and out using a single clip played forward or backward.
 * Show must set the level before activating the object, because OnEnable reads it to fill the
 * texts. Input is blocked while the clip plays. Back and Play both reverse the clip and deactivate
 * the object, and Play then runs the callback stored by Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Views;
using Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UI = UnityEngine.UI;

namespace Views
{
public class LevelOverview : MonoBehaviour
{
    private const string fadeAnimationName = "Zoom with fade";

    [SerializeField]
    private Animation anim;

    [SerializeField]
    private AnimationState fade;

    [SerializeField]
    private GameObject inputBlocker;

    [SerializeField]
    private GameObject backButton;

    [SerializeField]
    private UI.Text levelNumber;

    [SerializeField]
    private GameObject panelWithoutHighScore;

    [SerializeField]
    private GameObject panelWithHighScore;

    [SerializeField]
    private UI.Text panelWithoutHighScoreCrunchPointsNeededFor3Stars;

    [SerializeField]
    private UI.Text panelWithHighScoreHighScore;

    [SerializeField]
    private UI.Text panelWithHighScoreCrunchPointsNeededFor3Stars;

    [SerializeField]
    private GameObject currentMissionTitle;

    [SerializeField]
    private UI.Text currentMissionDescription;

    private Level level;

    private System.Action playCallback;

    public void Awake()
    {
        // The state is looked up by clip name, replacing any serialized value, so the same state's
        // speed and time can drive both directions.
        fade = anim[fadeAnimationName];
    }

    public void OnEnable()
    {
        Missions missions = Missions.Instance;
        levelNumber.text = level.Index.ToString();
        int crunchPoints = level.CrunchPoints;
        // Zero crunch points counts as having no high score and selects the panel without one.
        bool hasCrunchPoints = crunchPoints != 0;
        panelWithoutHighScore.SetActive(!hasCrunchPoints);
        panelWithHighScore.SetActive(hasCrunchPoints);
        if (hasCrunchPoints)
        {
            // The displayed score comes from the user's stored record for this index;
            // level.CrunchPoints only chooses which panel is shown.
            panelWithHighScoreHighScore.text = User.Data.CrunchPointsForLevel(level.Index).ToLocalizedString();
            panelWithHighScoreCrunchPointsNeededFor3Stars.text = LevelCrunchParameters.Instance.PointsForStars(level.Index, 2).ToLocalizedString() + "+";
        }
        else
        {
            panelWithoutHighScoreCrunchPointsNeededFor3Stars.text = LevelCrunchParameters.Instance.PointsForStars(level.Index, 2).ToLocalizedString() + "+";
        }
        currentMissionTitle.SetActive(!missions.AreAllMissionsCompleted());
        currentMissionDescription.gameObject.SetActive(!missions.AreAllMissionsCompleted());
        if (!missions.AreAllMissionsCompleted())
        {
            currentMissionDescription.text = Missions.Instance.FirstNonCompleted.Description();
        }
    }

    public void Show(Level level, bool showBackButton, System.Action playCallback)
    {
        // Stored before SetActive, because activation runs OnEnable, which reads level.
        this.level = level;
        this.playCallback = playCallback;
        gameObject.SetActive(true);
        backButton.SetActive(showBackButton);
        DoShowAnimation();
    }

    public void Back()
    {
        DoHideAnimation(delegate {
            gameObject.SetActive(false);
        });
    }

    public void Play()
    {
        DoHideAnimation(delegate {
            gameObject.SetActive(false);
            playCallback();
        });
    }

    private void DoShowAnimation()
    {
        inputBlocker.SetActive(true);
        fade.speed = 1;
        fade.time = 0;
        // Alpha is zeroed so the panel stays invisible until the deferred callback starts the
        // clip.
        GetComponent<CanvasGroup>().alpha = 0;
        Util.DoNextFrame(this, delegate {
            anim.Play(fadeAnimationName);
            StartCoroutine(EnableInputWhenAnimationEnds());
        });
    }

    private IEnumerator EnableInputWhenAnimationEnds()
    {
        while (anim.IsPlaying(fadeAnimationName))
        {
            yield return null;
        }
        inputBlocker.SetActive(false);
    }

    private void DoHideAnimation(System.Action callback)
    {
        inputBlocker.SetActive(true);
        // Negative speed plays the clip backward. A time of zero means the state sits at its
        // start, where reversing would end immediately, so it is moved to the clip's end. If the
        // show clip is still mid-way, reversing starts from its current time.
        fade.speed = -1;
        if (fade.time == 0)
        {
            fade.time = fade.length;
        }
        anim.Play(fadeAnimationName);
        StartCoroutine(CallWhenAnimationEnds(callback));
    }

    private IEnumerator CallWhenAnimationEnds(System.Action callback)
    {
        while (anim.IsPlaying(fadeAnimationName))
        {
            yield return null;
        }
        inputBlocker.SetActive(false);
        callback();
    }
}
}
