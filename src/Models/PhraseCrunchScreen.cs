/*
 * A screen type with virtual hooks for subclasses. It links an optional Header to itself, reopens
 * the store if it was showing when the screen was disabled, and moves the layout between keyboard
 * and no-keyboard poses by sampling animation clips. Subclasses also get shortcut properties for
 * the shared singletons.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Models
{
    public class PhraseCrunchScreen : Core.Screen
    {
        [SerializeField]
        private Views.Header header;
        private bool wasShowingStore;
        private bool keepContentAsIfKeyboardWasOpen;

        public PhraseCrunchScreen()
        {
        }

        public virtual void Start()
        {
            if (header != null) {
                header.SetScreen(this); 
            }
        }

		protected void UpdateKeyboardOffset(string withoutKeyboardClipName, string withKeyboardClipName)
		{
			Animation animation = GetComponent<Animation>();

			bool keyboardVisible = TouchScreenKeyboard.visible;

            string withKeyboardClipNameAndroid = withKeyboardClipName + " Android";
            // When the Animation component has a clip with the same name plus " Android", that
            // clip takes priority.
            if (animation.GetClip(withKeyboardClipNameAndroid) != null) {
                withKeyboardClipName = withKeyboardClipNameAndroid;
            }

			// keepContentAsIfKeyboardWasOpen holds the keyboard pose after the keyboard hides. The
			// layout returns to the no-keyboard pose only when the second check sees no touch and
			// no pressed mouse button.
			if (keyboardVisible || keepContentAsIfKeyboardWasOpen) {
				// SampleAnimation at time 0 sets the object to the clip's first frame instead of
				// playing the clip.
				animation.GetClip(withKeyboardClipName).SampleAnimation(gameObject, 0);
				keepContentAsIfKeyboardWasOpen = true;
			}
			if (!keyboardVisible && Input.touchCount == 0 && !Input.GetMouseButton(0)) {
				animation.GetClip(withoutKeyboardClipName).SampleAnimation(gameObject, 0);
				keepContentAsIfKeyboardWasOpen = false;
			}
		}

        public override void AfterEnable()
        { 
            if (wasShowingStore) {
                // wasShowingStore is captured in BeforeDisable, so on re-enable this reopens the
                // store and runs OnShowStore. OnHideStore is passed as the close callback.
                Singleton<Views.Store>.Instance.Show(OnHideStore);
                OnShowStore();
            }
        }

        public override void BeforeDisable()
        {
            wasShowingStore = Singleton<Views.Store>.Instance.IsShowing();
        }

        public override bool CanGoBack()
        {
            return (header != null && header.CanGoBack());
        }

        public virtual bool ShowStoreButton()
        {
            return (header != null && header.ShowStoreButton());
        }

        public virtual void OnShowStore()
        {
        }

        public virtual void OnHideStore()
        {
        }

        protected bool WasShowingStore()
        {
            return wasShowingStore;
        }

        public void FocusOn(InputField field)
        {
            Util.SelectAndActivate(field);
        }

        protected User user
        {
            get {
                return Singleton<User>.Instance;
            }
        }

        protected UserData userData
        {
            get {
                return User.Data;
            }
        }

        protected ScreenManager screens
        {
            get {
                return Singleton<ScreenManager>.Instance;
            }
        }

        protected SoundEffects sounds
        {
            get {
                return Singleton<SoundEffects>.Instance;
            }
        }

        protected Popup popup
        {
            get {
                return Singleton<Popup>.Instance;
            }
        }
    }
}
