using UnityEngine;

namespace General
{
    //handles fade-in and and out of the puzzle, UI and options menu
    public class FadeManager : MonoBehaviour
    {
        //how long it takes for the puzzle to fade out in seconds
        [SerializeField]
        [Range(0f, 10f)]
        private float fadeOutTime = 0.10f;

        //how long it takes for the puzzle to fade in in seconds
        [SerializeField]
        [Range(0f, 10f)]
        private float fadeInTime = 0.20f;

        //how long it takes for the puzzle to fade in in seconds after a device tilt change (screen orientation change)
        [SerializeField]
        [Range(0f, 10f)]
        private float deviceTiltFadeInTime = 0.5f;

        //UIFader
        [SerializeField]
        private UI.UIFader uiFader = null;

        //time in seconds where no UI fading is performed after app launch
        [SerializeField]
        [Range(0f, 10f)]
        private float waitBeforeFirstUpdate = 1f;

        //PuzzleSwitcher
        [SerializeField]
        private Player.PuzzleSwitcher puzzleSwitcher = null;

        //minimum amount of frames that have to advance before even considering to make the UI visible
        //the faders need at least two updates in order for UI elements to get their relative sizes (UnityEngine.UI.LayoutGroup stuff), but choosing five updates to be sure that all stuff is initialized, etc.
        public const int minFramesBeforeFirstVisibleUpdate = 5;

        //track time since very first update
        private float? timeOnFirstUpdate = null;

        //cache for globalAlpha multiplier
        private float globalAlphaMultiplier = 1f;

        //globalAlpha shader property id
        private int globalAlphaPropertyID = 0;

        //true iff the puzzle was freshly loaded in this frame
        private bool firstUpdateAfterPuzzleLoaded = false;

        //globalAlphaMultiplier property (does clamping)
        public float GlobalAlphaMultiplier
        {
            get { return globalAlphaMultiplier; }
            // Values outside 0..1 are clamped, e.g. 1.5 becomes 1 and -0.2 becomes 0.
            set { globalAlphaMultiplier = Mathf.Clamp01(value); }
        }

        private void Awake()
        {
            // The ID is cached so per-frame updates skip the string lookup, and the name must
            // match the global shader property. Starting at 1 lets shaders read full visibility
            // before the first Update.
            globalAlphaPropertyID = Shader.PropertyToID("globalAlpha");
            Shader.SetGlobalFloat(globalAlphaPropertyID, 1.0f);
        }

        private void Update()
        {
            //make UI visible at once when transitioning away from INIT screen
            if(ScreenStack.TopScreen == ScreenStack.ScreenType.INIT && Time.frameCount > minFramesBeforeFirstVisibleUpdate)
                ScreenStack.UpdateTopScreen();

            // Runs after the INIT check, so the fade cycle sees the updated top screen in the same
            // frame.
            ProcessFadeCycle();
        }

        /// <summary>
        /// Fading starts on the first frame where waitBeforeFirstUpdate seconds have passed since
        /// the first call and frameCount exceeds minFramesBeforeFirstVisibleUpdate.
        /// </summary>
        private void ProcessFadeCycle()
        {
            //handle fading due to device tilt change
            ProcessOrientationChangesAndGlobalAlpha();

            //handle other forms of fading unless app just launched or a puzzle was loaded in this frame
            bool shouldPerformFade = !IsInWaitTimeAfterLaunch() && !firstUpdateAfterPuzzleLoaded;
            // Cleared right after being read, so a puzzle load skips exactly one fade cycle.
            firstUpdateAfterPuzzleLoaded = false;

            if(shouldPerformFade)
            {
                //let fade manager know when the UI, which includes level counter is visible...
                uiFader.ProcessFadeCycle(fadeInTime);

                //...as well as when current and next puzzles should be visible
                puzzleSwitcher.ProcessFadeCycle(fadeOutTime, fadeInTime);
            }
        }

        /// <summary>
        /// Runs every frame, also during the launch wait and on load frames. While
        /// LastDeviceTiltChange is still float.MinValue the ratio is huge and SmoothStep returns 1.
        /// </summary>
        private void ProcessOrientationChangesAndGlobalAlpha()
        {
            //fade from black to restore normal puzzle view
            float fadeAlpha = Mathf.SmoothStep(0f, 1f, (Time.time - ScreenManager.LastDeviceTiltChange) / deviceTiltFadeInTime);
            // Example: 0.25 s after a tilt with a 0.5 s fade-in gives t = 0.5, SmoothStep 0.5, and
            // a multiplier of 0.8 yields 0.4.
            fadeAlpha *= GlobalAlphaMultiplier;

            //recurreing updates ends the fading process
            Shader.SetGlobalFloat(globalAlphaPropertyID, fadeAlpha);
        }

        //return true iff the app just launched recently (no UI fading should occur then)
        private bool IsInWaitTimeAfterLaunch()
        {
            //record time of very first Update
            if(!timeOnFirstUpdate.HasValue)
                timeOnFirstUpdate = Time.time;

            //check whether in wait time interval after launch
            return Time.time - timeOnFirstUpdate < waitBeforeFirstUpdate || Time.frameCount <= minFramesBeforeFirstVisibleUpdate;
        }

        //call when the current puzzle has changed (in wake of a new puzzle being loaded)
        public void OnPuzzleLoaded(int index)
        {
            //fade has to restart as well
            firstUpdateAfterPuzzleLoaded = true;
            uiFader.OnPuzzleLoaded();
            puzzleSwitcher.OnPuzzleLoaded(index);
        }

        //call when the device tilt changed (screen orientation)
        public void AdaptToOrientationChange()
        {
            // Called in the frame of the tilt change, when elapsed time is 0, so with a nonzero
            // deviceTiltFadeInTime the alpha drops to 0 at once instead of one frame later.
            ProcessOrientationChangesAndGlobalAlpha();
        }
    }
}
