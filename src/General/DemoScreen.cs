using System.Collections;
using TMPro;
using UnityEngine;
using Puzzles;
using Storage;
using UI;

namespace General
{
    /// <summary>
    /// Responsible for displaying a "demo" screen to the player.
    /// </summary>
    public class DemoScreen : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private PlayManager playManager = null;

        [SerializeField]
        private PuzzleLoader puzzleLoader = null;

        [SerializeField]
        private FadeManager fadeManager = null;

        [SerializeField]
        private bool isNonStoreDemo = false;

        [SerializeField]
        private CanvasGroup demoScreenCanvasGroup = null;

        [SerializeField]
        private TextMeshProUGUI text = null;

        private static DemoScreen instance = null;         // Used by the static methods to know what the enumerator needs to change.

        private const float fadeOutTime = 0.5f;            // How long it takes for this item to fade out when displayed.
        private const float fadeInTime = 0.5f;             // How long it takes for this item to fade back in.
        private const float demoScreenShowDuration = 5f;   // The time that we show the demo screen.

        private Coroutine demoRoutine = null;              // The routine currently running.
        private IStrings localization = null;              // The last detected strings object in use, so the strings (hopefully) don't have to be changed all the time.

        #endregion

        #region Main methods

        /// <summary>
        /// Called on the frame when the script is being enabled.
        /// </summary>
        private void Start()
        {
            // The most recently started instance is the one the static members use.
            instance = this;
            localization = Strings.Current;
            // Set once here and refreshed at the start of each routine only when the strings
            // object has changed.
            text.text = (isNonStoreDemo ? localization.GetDemoTextForNonStoreHost() : localization.GetDemoText());
            ClearDemoScreen();
        }

        /// <summary>
        /// Called when the class instance is being removed.
        /// </summary>
        private void OnDestroy()
        {
            ClearDemoScreen();
        }

        /// <summary>
        /// Returns whether the screen is being displayed at the moment.
        /// </summary>
        public static bool IsVisible
        {
            get { return (instance != null && instance.demoRoutine != null); }       // Returns if the demo screen is being visually shown at all
        }

        /// <summary>
        /// Shows a demo screen to the player if this is a demo version of the game.
        /// </summary>
        /// <param name="puzzleToStartAfterDemoScreen">If the player is navigating from the world select screen, we can pass in a puzzle index to start after the demo screen.</param>
        public static void ShowDemoScreen(int? puzzleToStartAfterDemoScreen = null)
        {
            if (instance != null && instance.playManager != null && instance.playManager.IsDemoVersion)
            {
                instance.ShowDemoScreenImpl(puzzleToStartAfterDemoScreen);
            }
        }

        private void ShowDemoScreenImpl(int? puzzleToStartAfterDemoScreen)
        {
            // A call made while the screen is running is ignored, and the puzzle index it passes
            // is dropped.
            if (demoRoutine == null)
            {
                demoRoutine = StartCoroutine(DemoRoutine(puzzleToStartAfterDemoScreen));
                ScreenStack.UpdateTopScreen();
            }
        }

        /// <summary>
        /// Hides the screen quickly.
        /// </summary>
        private void ClearDemoScreen()
        {
            // Restores full volume and alpha and hides the screen. Run from Start and OnDestroy,
            // so an interrupted routine leaves nothing muted or faded.
            StorageManager.AudioListenerVolumeMultiplier = 1f;
            if (fadeManager != null)
            {
                fadeManager.GlobalAlphaMultiplier = 1f;
            }
            if (demoScreenCanvasGroup != null)
            {
                demoScreenCanvasGroup.alpha = 0;
                demoScreenCanvasGroup.interactable = false;
                demoScreenCanvasGroup.blocksRaycasts = false;
            }

            if (demoRoutine != null)
            {
                StopCoroutine(demoRoutine);
            }
            // IsVisible becomes false before the screen stack is updated.
            demoRoutine = null;

            ScreenStack.UpdateTopScreen();
        }

        /// <summary>
        /// Handles making the appropriate changes on the demo screen over time.
        /// </summary>
        /// <param name="puzzleToStartAfterDemoScreen">Passed on to the parameter in <see cref="ShowDemoScreenImpl" />.</param>
        private IEnumerator DemoRoutine(int? puzzleToStartAfterDemoScreen)
        {
            // Initial demo screen configuration..
            StorageManager.AudioListenerVolumeMultiplier = 1f;
            fadeManager.GlobalAlphaMultiplier = 1f;
            demoScreenCanvasGroup.alpha = 0f;
            demoScreenCanvasGroup.interactable = true;
            // Raycasts are blocked from the start, while alpha is still 0, so nothing behind can
            // be pressed during the fades.
            demoScreenCanvasGroup.blocksRaycasts = true;

            ScreenStack.UpdateTopScreen();

            // Update the language if needed.
            if (localization != Strings.Current)
            {
                localization = Strings.Current;
                text.text = (isNonStoreDemo ? localization.GetDemoTextForNonStoreHost() : localization.GetDemoText());
            }

            // Start fading out sound, and after the fade is done, we navigate to the puzzle.
            float fadeStart = Time.time;
            // Sound and the global alpha fade together. The last step may stop short of 0, so both
            // are pinned exactly after the loop.
            while (Time.time - fadeStart <= fadeOutTime)
            {
                float soundPercentage = Mathf.SmoothStep(1f, 0f, (Time.time - fadeStart) / fadeOutTime);
                StorageManager.AudioListenerVolumeMultiplier = soundPercentage;
                fadeManager.GlobalAlphaMultiplier = soundPercentage;
                yield return null;
            }

            StorageManager.AudioListenerVolumeMultiplier = 0f;
            fadeManager.GlobalAlphaMultiplier = 0f;
            // Falls back to opaque black when no color configuration is loaded.
            text.color = (puzzleLoader.ColorConfig != null ? puzzleLoader.ColorConfig.MenuUIColor : new Color32(0, 0, 0, 255));

            // Start fading in the demo screen.
            fadeStart = Time.time;
            // Uses the fade-out duration; both are 0.5 s, so every fade has the same length.
            while (Time.time - fadeStart <= fadeOutTime)
            {
                demoScreenCanvasGroup.alpha = Mathf.SmoothStep(0f, 1f, (Time.time - fadeStart) / fadeOutTime);
                yield return null;
            }
            demoScreenCanvasGroup.alpha = 1f;

            // Keep it for 5 seconds.
            yield return new WaitForSeconds(demoScreenShowDuration);

            // Fade out demo screen.
            fadeStart = Time.time;
            while (Time.time - fadeStart <= fadeOutTime)
            {
                demoScreenCanvasGroup.alpha = Mathf.SmoothStep(1f, 0f, (Time.time - fadeStart) / fadeOutTime);
                yield return null;
            }
            demoScreenCanvasGroup.alpha = 0f;

            // Start navigating to the puzzle if applicable.
            if (puzzleToStartAfterDemoScreen != null)
            {
                // The puzzle starts while the screen is hidden and sound is still muted, before
                // anything fades back in.
                playManager.StartNumberedPuzzle(puzzleToStartAfterDemoScreen.GetValueOrDefault());
            }

            // Fade in sound.
            fadeStart = Time.time;
            while (Time.time - fadeStart <= fadeInTime)
            {
                float soundPercentage = Mathf.SmoothStep(0f, 1f, (Time.time - fadeStart) / fadeInTime);
                StorageManager.AudioListenerVolumeMultiplier = soundPercentage;
                fadeManager.GlobalAlphaMultiplier = soundPercentage;
                yield return null;
            }

            StorageManager.AudioListenerVolumeMultiplier = 1f;
            fadeManager.GlobalAlphaMultiplier = 1f;

            // Wrap up.
            demoRoutine = null;
            ClearDemoScreen();
        }
        #endregion

    }
}
