/*
 * Chooses the phrase for the next stage according to the game mode GeneralProgress reports and
 * keeps it as the current phrase. Level and time modes ask their parameters for a random phrase
 * and pass the previous phrase's catSubPair, or null on the first pick. Daily challenges use the
 * stage's custom phrase when there are custom stages.
 */
namespace Models
{
    public class PhraseSelector : PhraseCrunchScreen
    {
        private Phrases.Phrase currentPhrase;

        public Phrases.Phrase PickOne(bool forceRandom = false)
        {
            if (Core.Singleton<GeneralProgress>.Instance.IsLevelCrunch())
            {
                currentPhrase = Core.Singleton<LevelCrunchParameters>.Instance.PickRandomPhrase(
                    currentPhrase != null ? currentPhrase.catSubPair : null,
                    Core.Singleton<LevelCrunchProgress>.Instance.CurrentLevel.Index,
                    Core.Singleton<LevelCrunchProgress>.Instance.CurrentStage,
	                forceRandom);
            }
            else if (Core.Singleton<GeneralProgress>.Instance.IsTimeCrunch())
            {
                currentPhrase = Core.Singleton<TimeCrunchParameters>.Instance.PickRandomPhrase(
                    currentPhrase != null ? currentPhrase.catSubPair : null,
                    Core.Singleton<TimeCrunchProgress>.Instance.CurrentStage);
            }
            else if (Core.Singleton<GeneralProgress>.Instance.IsDailyChallenge())
            {
                if (Core.Singleton<DailyChallengeProgress>.Instance.HasCustomStages())
                {
                    currentPhrase = Core.Singleton<DailyChallengeProgress>.Instance.CustomPhraseForCurrentStage();
                } else
                {
                    currentPhrase = Core.Singleton<DailyChallengeParameters>.Instance.PickRandomPhrase(Core.Singleton<DailyChallengeProgress>.Instance.CurrentStage);
                }
            }

            // When no mode matches, currentPhrase keeps its previous value; forced random picks
            // are not logged.
            if (!forceRandom)
                Core.D.Log("Picked: " + currentPhrase.text, false);

            return currentPhrase;
        }

        /// <summary>
        /// The next PickOne passes this phrase's catSubPair.
        /// </summary>
        public void SetAsCurrent(Phrases.Phrase phrase)
        {
            currentPhrase = phrase;
        }

        public Phrases.Phrase Current
        {
            get { return currentPhrase; }
        }
    }
}
