/*
 * Drives the gameplay time bar through two phases, each with a main timer and a low-time timer
 * that fires 3 seconds before the main one ends. The guess phase starts in GameStarted and lasts
 * the letter-reveal time plus 5 seconds. The input phase is set up by CrunchPhrase, started by
 * StartCrunchTimer, and sized from the phrase. Update reads the current timer's remaining fraction
 * and eases the fill toward it. Initialize must supply the three callbacks and the phrase view
 * first.
 */
using UnityEngine;
using Models;
using Core;

namespace Views
{
    public class TimeBar : MonoBehaviour
    {
        /// <summary>
        /// Seconds added to the letter-reveal time to get the length of the guess timer.
        /// </summary>
        private const float extraTimeBeforeLosing = 5;
        /// <summary>
        /// Low-time timers are set to fire this many seconds before their main timer ends.
        /// </summary>
        private const float lowTimeTime = 3;
        private const float extraTimeAfterFirstSubmit = 5;
        
        /// <summary>
        /// When the bar is full, the fill width is the border width minus this padding.
        /// </summary>
        private const float borderPadding = 10;
        /// <summary>
        /// Fills of this width or less are hidden.
        /// </summary>
        private const float minFillSize = 5;
        private const float easingSpeed = 0.15f;
        
        [SerializeField] private RectTransform border = null;
        [SerializeField] private RectTransform fill = null;
        
        [SerializeField] private Timer guessPhraseTimer = null;
        [SerializeField] private Timer guessPhraseTimerLowTime = null;
        [SerializeField] private Timer inputPhraseTimer = null;
        [SerializeField] private Timer inputPhraseTimerLowTime = null;
        
        [SerializeField] private Color regularBarColor = default(Color);
        [SerializeField] private Color outOfTimeBarColor = default(Color);

        private System.Action onGuessPhraseTimeOut;
        private System.Action onRunningOutOfTimeWhenGuessing;
        private System.Action onInputPhraseTimeOut;
        private PhraseView phraseView;

        /// <summary>
        /// The timer whose remaining fraction Update shows; while it is null, the bar holds at
        /// targetValue.
        /// </summary>
        private Timer currentTimer;
        private float targetValue;


        public void Initialize(System.Action onGuessPhraseTimeOut, System.Action onRunningOutOfTimeWhenGuessing, System.Action onInputPhraseTimeOut, PhraseView phraseView)
        {
            this.onGuessPhraseTimeOut = onGuessPhraseTimeOut;
            this.onRunningOutOfTimeWhenGuessing = onRunningOutOfTimeWhenGuessing;
            this.onInputPhraseTimeOut = onInputPhraseTimeOut;
            this.phraseView = phraseView;
            // Clearing the current timer stops Update from following a timer from an earlier game,
            // and ResetFill sets the bar back to full at once in the regular colour.
            currentTimer = null;
            ResetFill();
        }

        private void ResetFill()
        {
            SetFillColor(regularBarColor);
            targetValue = 1;
            SetFillValue(targetValue);
        }

        public void Pause()
        {
            // The tick-tock is stopped only if a main timer was running, but all four timers are
            // paused either way.
            if (guessPhraseTimer.IsRunning() || inputPhraseTimer.IsRunning())
            {
                Singleton<SoundEffects>.Instance.StopTickTock();
            }

            guessPhraseTimer.Pause();
            guessPhraseTimerLowTime.Pause();

            inputPhraseTimer.Pause();
            inputPhraseTimerLowTime.Pause();
        }

        public void Resume()
        {
            guessPhraseTimer.Resume();
            guessPhraseTimerLowTime.Resume();

            inputPhraseTimer.Resume();
            inputPhraseTimerLowTime.Resume();

            // The tick-tock restarts only when a main timer is running and its own low-time timer
            // is not.
            if ((guessPhraseTimer.IsRunning() && !guessPhraseTimerLowTime.IsRunning()) || (inputPhraseTimer.IsRunning() && !inputPhraseTimerLowTime.IsRunning()))
            {
                Singleton<SoundEffects>.Instance.PlayTickTock();
            }
        }

        #region Guess phrase timer

        public void GameStarted(float showLetterTimerTime)
        {
            ResetFill();
            // For example, a 10-second reveal gives a 15-second guess timer, and its low-time
            // timer is set for 12 seconds.
            guessPhraseTimer.Initialize(showLetterTimerTime + extraTimeBeforeLosing, GuessPhraseTimedOut);
            guessPhraseTimer.Run();
            currentTimer = guessPhraseTimer;

            guessPhraseTimerLowTime.Initialize(guessPhraseTimer.TotalTime() - lowTimeTime, () =>
            {
                RunningOutOfTime();
                // Reaching low time while guessing both changes the bar (sound and colour) and
                // notifies the caller.
                onRunningOutOfTimeWhenGuessing();
            });
            guessPhraseTimerLowTime.Run();
        }

        private void Update()
        {
            if (currentTimer != null)
            {
                // Without a current timer the last target is kept, so the bar stays where it is.
                targetValue = currentTimer.NormalizedTimeLeft();
            }

            SetFillValue(targetValue, easingSpeed);
        }

        private void RunningOutOfTime()
        {
            Singleton<SoundEffects>.Instance.PlayTickTock();
            // Low time starts the tick-tock and switches the fill to the out-of-time colour.
            SetFillColor(outOfTimeBarColor);
        }

        private void SetFillColor(Color color)
        {
            fill.GetComponent<UnityEngine.UI.Image>().color = color;
        }

        private void GuessPhraseTimedOut()
        {
            // A guess timeout stops all four timers and detaches the bar before calling back.
            Stop();
            currentTimer = null;
            onGuessPhraseTimeOut();
        }

        #endregion

        #region Input phrase timer

        public void CrunchPhrase()
        {
            // The timers are only initialized here, and StartCrunchTimer runs them; the bar
            // switches to the input timer immediately.
            inputPhraseTimer.Initialize(SecondsToInputPhrase(), InputPhraseTimedOut);

            inputPhraseTimerLowTime.Initialize(SecondsToInputPhrase() - lowTimeTime, () =>
            {
                RunningOutOfTime();
            });

            currentTimer = inputPhraseTimer;
            // The colour is reset in case the guess phase had reached low time.
            SetFillColor(regularBarColor);
        }

        public void StartCrunchTimer()
        {
            inputPhraseTimer.Run();
            inputPhraseTimerLowTime.Run();
        }

        private void InputPhraseTimedOut()
        {
            // Unlike the guess timeout, this does not call Stop; it only detaches the bar and
            // silences the tick-tock before the callback.
            currentTimer = null;
            Singleton<SoundEffects>.Instance.StopTickTock();
            onInputPhraseTimeOut();
        }

        /// <summary>
        /// Ends the guess phase by stopping its two timers and the sound; currentTimer stays on the
        /// guess timer until CrunchPhrase switches it.
        /// </summary>
        public void StoppedShowingLetters()
        {
            Singleton<Models.SoundEffects>.Instance.StopTickTock();

            guessPhraseTimer.Stop();
            guessPhraseTimerLowTime.Stop();
        }

        // Add 5 extra seconds to the input phrase timer due to a wrong letter completion
        public void GiveMoreTimeToCompleteWrongLetters()
        {
            // The added 5 seconds take the bar out of its final 3 seconds, so the sound stops and
            // the colour resets.
            Singleton<Models.SoundEffects>.Instance.StopTickTock();
            SetFillColor(regularBarColor);
            inputPhraseTimer.Add(extraTimeAfterFirstSubmit);

            // If low time has not yet been reached, the low-time timer is pushed back by the same
            // amount. Otherwise it is created again to fire 3 seconds before the new end. For
            // example, 2 seconds left becomes 7, and low time fires in 4.
            if (inputPhraseTimerLowTime.IsRunning())
            {
                inputPhraseTimerLowTime.Add(extraTimeAfterFirstSubmit);
            }
            else
            {
                inputPhraseTimerLowTime.Initialize(inputPhraseTimer.TimeLeft() - lowTimeTime, () =>
                {
                    RunningOutOfTime();
                });
                inputPhraseTimerLowTime.Run();
            }
        }

        #endregion

        public void Stop()
        {
            if (guessPhraseTimer.IsRunning() || inputPhraseTimer.IsRunning())
            {
                // HasInstance guards the sound call, so Stop can run even when no sound singleton
                // exists.
                if (Singleton<Models.SoundEffects>.HasInstance())
                {
                    Singleton<Models.SoundEffects>.Instance.StopTickTock();
                }
            }

            guessPhraseTimer.Stop();
            guessPhraseTimerLowTime.Stop();
            inputPhraseTimer.Stop();
            inputPhraseTimerLowTime.Stop();
        }

        public bool IsInputPhraseTimerRunning()
        {
            return inputPhraseTimer.IsRunning();
        }

        private void SetFillValue(float value, float lerp = 1)
        {
            // Moves the width toward value times the usable width; with lerp 1 it jumps straight
            // there. For example, a border of 310 and a value of 0.5 give a target of 150.
            float size = Mathf.Lerp(fill.sizeDelta.x, (border.sizeDelta.x - borderPadding) * value, lerp);
            fill.sizeDelta = new Vector2(size, fill.sizeDelta.y);
            fill.gameObject.SetActive(size > minFillSize);
        }

        private float SecondsToInputPhrase()
        {
            // With full-phrase typing, the time depends on the phrase's letter count. Otherwise it
            // depends on the letters still blank. For example, 14 letters give 21 seconds, while 4
            // letters left give 15.
            if (Singleton<Models.Settings>.Instance.TypeFullPhrasesEnabled)
            {
                int phraseLength = phraseView.NumberOfLetters();

                if (phraseLength < 10)
                {
                    return 16;
                }
                else if (phraseLength >= 10 && phraseLength <= 12)
                {
                    return 18;
                }
                else if (phraseLength >= 13 && phraseLength <= 15)
                {
                    return 21;
                }
                else if (phraseLength >= 16 && phraseLength <= 19)
                {
                    return 24;
                }
                else if (phraseLength >= 20 && phraseLength <= 24)
                {
                    return 27;
                }
                else if (phraseLength >= 25 && phraseLength <= 29)
                {
                    return 29;
                }
                else if (phraseLength >= 30 && phraseLength <= 34)
                {
                    return 31;
                }
                else if (phraseLength >= 35 && phraseLength <= 39)
                {
                    return 33;
                }
                else
                {
                    return 35;
                }
            }
            else
            {
                // From 0 to 3 letters left, the answer is 13 seconds; 13 or more letters left get
                // 25.
                switch (phraseView.LettersLeft())
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        return 13;
                    case 4:
                        return 15;
                    case 5:
                        return 17;
                    case 6:
                        return 18;
                    case 7:
                        return 19;
                    case 8:
                        return 20;
                    case 9:
                    case 10:
                        return 21;
                    case 11:
                    case 12:
                        return 23;
                    default:
                        return 25;
                }
            }
        }

        public void SetGuessTimerSpeed(float speed, float showLetterTimerTimeLeft)
        {
            // The new remaining time is the reveal time left plus 3 seconds plus 2/speed. For
            // example, 4 seconds left at speed 2 gives 9. The timer's speed is the old time left
            // divided by this, so 18 seconds left would give speed 2.
            float newTotalTime = showLetterTimerTimeLeft + lowTimeTime + 2/speed;

            float oldTimeLeft = guessPhraseTimer.TimeLeft();
            float timerSpeed = oldTimeLeft / newTotalTime;
            guessPhraseTimer.SetSpeed(timerSpeed);

            float newLowTime = guessPhraseTimer.TimeLeft() - (lowTimeTime);
            // The low-time timer is rebuilt from scratch, and any value under 0.2, including a
            // negative one, becomes 0.1.
            if (newLowTime < 0.2f)
            {
                newLowTime = 0.1f;
            }
            guessPhraseTimerLowTime.Stop();
            guessPhraseTimerLowTime.Initialize(newLowTime, () =>
            {
                RunningOutOfTime();
                onRunningOutOfTimeWhenGuessing();
            });
            guessPhraseTimerLowTime.Run();
        }
    }
}
