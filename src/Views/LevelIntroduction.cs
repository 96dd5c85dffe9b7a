/*
 * Base class for one level's introduction popup. Subclasses override MustShow and Show, call
 * Continue when the player is done, and read user data and the current level through the two
 * helper properties. The default MustShow returns false, so a plain instance is never chosen.
 */
using UnityEngine;
using Models;
using Core;

namespace Views
{
    public class LevelIntroduction : MonoBehaviour
    {
        public delegate void OnContinue();
        public event OnContinue onContinue;

        [SerializeField] private GameObject title = null;
        public GameObject Title { get { return title; } }

        /// <summary>
        /// Raising the event does nothing when no listener has been added.
        /// </summary>
        protected void Continue()
        {
            if(onContinue != null)
            {
                onContinue();
            }
        }

        //Virtual
        public virtual bool MustShow()
        {
            return false;
        }

        public virtual void Show(PopupView view)
        {
            
        }

        protected UserData userData
        {
            get
            {
                return User.Data;
            }
        }

        protected Level level
        {
            get
            {
                return Singleton<LevelCrunchProgress>.Instance.CurrentLevel;
            }
        }
    }
}
