using UI.Options;
using UnityEngine;

namespace General
{
    //track which screen is shown and which to modify if needed
    public class ScreenStack : MonoBehaviour
    {
        //describe all screen types
        public enum ScreenType
        {
            GAME,//the regular puzzle
            OPTIONS,//the options menu
            CREDITS,//the credits screen
            DEMO,//demo screen
            INIT//initialisation screen (all UI elements are hidden in this mode)
        }

        //cache of the top screen (second update suffices to make sure that all systems are up and running, debug preload is in the mix)
        private static ScreenType topScreen = ScreenType.INIT;

        //screen stack instance (assuming one stack only, of course)
        private static ScreenStack instance = null;

        //OptionsMenuManager
        [SerializeField]
        private OptionsMenuManager optionsMenuManager = null;

        //CreditsScreen
        [SerializeField]
        private CreditsScreen creditsScreen = null;

        //access to cached top screen (should be updated before access)
        public static ScreenType TopScreen { get { return topScreen; } }

        private void Awake()
        {
            // Static instance, so the last ScreenStack to wake is the one UpdateTopScreen uses.
            instance = this;
        }

        //update cached top screen
        public static void UpdateTopScreen()
        {
            // Without an instance the cached value stays as it is, INIT at launch.
            if (instance != null)
                instance.UpdateTopScreenImpl();
        }

        //implementation of UpdateTopScreen
        private void UpdateTopScreenImpl()
        {
            //test for first frames (elements either don't know their relative sizes or all get equal widths/heights yet)
            if (Time.frameCount <= FadeManager.minFramesBeforeFirstVisibleUpdate)
            {
                // Uses the same frame limit as FadeManager, which keeps calling UpdateTopScreen
                // while the top screen is INIT.
                topScreen = ScreenType.INIT;
                return;
            }

            //order of check should represent order of displaying (top screen first)
            if (DemoScreen.IsVisible)
            {
                // Checks run from the topmost screen down, so a visible demo screen hides the
                // credits and options state.
                topScreen = ScreenType.DEMO;
                return;
            }
            if (creditsScreen != null && creditsScreen.IsCreditsScreenVisible)
            {
                topScreen = ScreenType.CREDITS;
                return;
            }
            if (optionsMenuManager != null && optionsMenuManager.IsOptionsMenuVisible)
            {
                topScreen = ScreenType.OPTIONS;
                return;
            }

            //nothing else is visible
            topScreen = ScreenType.GAME;
        }
    }
}
