/*
 * A reward that grants a fixed number of lives. Give adds them to User.Data, while GivesLives and
 * LivesToReward let callers show the amount before it is given.
 */
namespace Models
{
    namespace MissionRewards
    {
        public class FreeLives : MissionReward
        {
            private int amount;

            public FreeLives(int amount)
            {
                this.amount = amount;
            }

            public override bool GivesLives()
            {
                return true;
            }

            public override int LivesToReward()
            {
                return amount;
            }

            public override void Give()
            {
                User.Data.AddLives(amount);
            }

            public override string Description()
            {
                // Returns null, as the MissionReward base does, so callers get no text for this
                // reward.
                return null;
            }
        }
    }
}
