using System.Collections;
using System.Collections.ObjectModel;
using Puzzles;
using Utilities;
using UnityEngine;
using General;

namespace Player
{
    /// <summary>
    /// Has a set of predefined trajectories which it can use to show input on various puzzles.
    /// </summary>
    public class TutorialInputIndicator : MonoBehaviour
    {
        #region Serialized and private fields

        [SerializeField]
        private PuzzleLoader puzzleLoader = null;

        [SerializeField]
        private SolutionManager solutionManager = null;

        [SerializeField]
        private PuzzleRawInputHandler inputHandler = null;

        [SerializeField]
        private Transform indicatorParent = null;

        [SerializeField]
        private Renderer indicatorRenderer = null;

        [SerializeField, Range(0f, 10f)]
        private float waitAfterFirstLoad = 2.5f;

        [SerializeField, Range(0.001f, 10f)]
        private float waitBeforeFadeIn = 0.5f;

        [SerializeField, Range(0.001f, 10f)]
        private float pathStartTime = 0.5f;

        [SerializeField, Range(0.001f, 10f)]
        private float pathEndTime = 0.5f;

        [SerializeField, Range(0.001f, 10f)]
        private float waitBetweenPathSegments = 0.1f;

        [SerializeField, Range(0.001f, 10f)]
        private float moveSpeed = 1f;

        [SerializeField, Range(0f, 100f)]
        private float worldSizeMultiplier = 0.5f;

        [SerializeField, Range(0f, 10f)]
        private float colorFadeInTime = 0.2f;

        [SerializeField, Range(0f, 10f)]
        private float colorFadeOutTime = 0.1f;

        [SerializeField, Space]
        private Path[] allPaths = new Path[0];

        // The sorting layer to use for the indicator.
        private const string indicatorSortingLayer = "Tutorial";

        // The material used by the indicator renderer.
        private Material indicatorMaterial = null;

        // Whether the player performed any inputting between the start of the move routine and now.
        private bool detectedInputSinceMoveStart = false;

        // How much the indicator has faded in [0.0, 1.0].
        private float fadeInPercentage = 0f;

        // The current velocity used by the fade SmoothDamp calls.
        private float fadeVel = 0f;

        // The loaded path to use.
        private ReadOnlyCollection<Vector3> path = null;

        // The time at which the first puzzle was loaded.
        private float firstLoadTime = float.MinValue;

        #endregion

        #region Public and protected methods

        /// <summary>
        /// Called by the puzzle loader when the game has finished loading a new puzzle.
        /// </summary>
        public void OnPuzzleLoaded(Puzzle newPuzzle, int puzzleIndex)
        {
            // Stopping every coroutine here keeps a MoveRoutine from the previous puzzle from
            // walking the new path.
            ClearIndicator();

            detectedInputSinceMoveStart = false;
            fadeInPercentage = fadeVel = 0f;
            path = null;

            // float.MinValue marks "never loaded", so only the first load sets the time. Later
            // loads find the delay already used up.
            if (firstLoadTime <= float.MinValue)
            {
                firstLoadTime = Time.time;
            }

            // Prepare a loaded path if applicable.
            if (newPuzzle != null && puzzleIndex >= 0 && puzzleIndex < allPaths.Length)
            {
                // Paths are indexed by puzzle index. A puzzle past the end of allPaths gets no
                // routine, and the renderer stays disabled by ClearIndicator.
                path = allPaths[puzzleIndex].GetPoints();

                // Show the indicator for this puzzle's path.
                indicatorRenderer.enabled = true;
                StartCoroutine(MoveRoutine());
            }
        }

        /// <summary>
        /// Called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            indicatorRenderer.sortingLayerName = indicatorSortingLayer;

            // Create and store a material that we can control the alpha of.
            indicatorMaterial = indicatorRenderer.material;

            ClearIndicator();
        }

        /// <summary>
        /// Called once per frame, after all Update calls.
        /// </summary>
        private void LateUpdate()
        {
            // Make the parent object's rotation opposite of the tilt in order to ensure the indicator appears flat to the player.
            indicatorParent.localRotation = Quaternion.Euler(0f, 0f, ScreenManager.DeviceTiltAsAngle);

            // Snapping the fade to zero while another screen is on top also makes
            // ShouldRestartMoveRoutine true. Any running wait then ends, and the routine goes back
            // to waiting.
            if (ScreenStack.TopScreen != ScreenStack.ScreenType.GAME && fadeInPercentage > 0f)
            {
                FadeSizeAndColor(false, true);
            }
        }

        /// <summary>
        /// Called when the MonoBehaviour will be destroyed.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();
            if (indicatorRenderer != null)
            {
                indicatorRenderer.enabled = false;
                indicatorRenderer.material = null;
            }

            // This is the per-renderer copy taken from Renderer.material in Awake. It belongs to
            // this component and has to be destroyed with it.
            indicatorMaterial.SmartDestroy();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Hides the indicator and prepares it for a new routine.
        /// </summary>
        private void ClearIndicator()
        {
            StopAllCoroutines();

            indicatorRenderer.enabled = false;
            FadeSizeAndColor(false, true);
        }

        /// <summary>
        /// The main routine for loading a puzzle's tutorial path.
        /// </summary>
        private IEnumerator MoveRoutine()
        {
            // Delay the tutorial once when the game first starts.
            yield return new WaitUntil(() => Time.time - firstLoadTime >= waitAfterFirstLoad);

            // Main loop.
            while (true)
            {
                // The flag is reset only here. After an input, the indicator fades out fully, the
                // waits abort, and a new cycle starts with the flag cleared.
                detectedInputSinceMoveStart = false;

                // Wait for the indicator to be in a presentable state.
                while (ShouldRestartMoveRoutine())
                {
                    // This fades gradually rather than snapping, so a hide that was already under
                    // way finishes smoothly.
                    FadeSizeAndColor(false, false);
                    yield return null;
                }

                // Delay the start of the routine.
                yield return WaitSubroutine(waitBeforeFadeIn, false);

                // Go through each point of the path and move towards it.
                yield return PathSubroutine();

                // Delay after full path.
                yield return WaitSubroutine(pathEndTime, false);
            }
        }

        /// <summary>
        /// Handles moving the indicator through all points of our current path.
        /// </summary>
        private IEnumerator PathSubroutine()
        {
            // A path with fewer than two points has no segments, so a cycle only waits. The loop
            // also stops as soon as a restart is due.
            for (int i = 0; i < path.Count - 1 && !ShouldRestartMoveRoutine(); i++)
            {
                // The points are stored in cell units and are converted every cycle, so they
                // follow the current cell layout.
                Vector2 start = PathPointToWorldCoordinates(path[i]), end = PathPointToWorldCoordinates(path[i + 1]);
                indicatorParent.position = start;

                // Delay the start of the path.
                yield return WaitSubroutine((i == 0 ? pathStartTime : waitBetweenPathSegments), true);

                // Move towards the next point in the path.
                float duration = (end - start).magnitude / moveSpeed;
                // Duration is segment length divided by moveSpeed. For example, 2 world units at
                // moveSpeed 1 take 2 s. SmoothStep clamps progress, so a last frame slightly past
                // the duration stays at the end point.
                yield return WaitSubroutine(duration, true, ((float progress) =>
                {
                    indicatorParent.position = Vector2.Lerp(start, end, Mathf.SmoothStep(0f, 1f, progress));
                }));
                // This snaps to the exact end, because the wait may stop short of progress 1.
                indicatorParent.position = end;
            }
        }

        /// <summary>
        /// Similar to <see langword="yield return new WaitForSeconds(duration)" />, but stops the wait early if <see cref="ShouldRestartMoveRoutine()" /> evaluates to <see langword="true" />.
        /// </summary>
        /// <param name="action">Happens once per waiting frame. Takes in the percentage of the way that we are through the wait.</param>
        private IEnumerator WaitSubroutine(float duration, bool fadeIn, System.Action<float> action = null)
        {
            // Time.time - startTime starts at 0, so even a zero duration runs one frame.
            for (float startTime = Time.time; Time.time - startTime <= duration && !ShouldRestartMoveRoutine(); )
            {
                // As soon as the player starts inputting, we stop the routine and start anew.
                if (!detectedInputSinceMoveStart)
                {
                    // Any selected cell counts as player input. The flag stays set until the next
                    // cycle of MoveRoutine.
                    if (solutionManager.SelectedCell != null)
                    {
                        detectedInputSinceMoveStart = true;
                    }
                }

                // Additional update.
                action?.Invoke(((Time.time - startTime) / duration));

                // Fade the indicator in or out.
                FadeSizeAndColor(fadeIn && ShouldPresentIndicator(), false);

                yield return null;
            }
        }

        /// <summary>
        /// Converts a point in <see cref="path" /> relative to the puzzle size to world-space coordinates.
        /// </summary>
        private Vector2 PathPointToWorldCoordinates(Vector2 pathPoint)
        {
            // x is the column and y is the row. The int casts truncate fractional parts toward
            // zero.
            return inputHandler.CellToWorldCoordinates(new Coords((int)pathPoint.y, (int)pathPoint.x));
        }

        /// <summary>
        /// Checks whether the indicator should currently be presented, based on the top screen, the input, and puzzle progress.
        /// </summary>
        private bool ShouldPresentIndicator()
        {
            // The indicator stays hidden once the puzzle reaches 100% completion.
            return (!detectedInputSinceMoveStart && ScreenStack.TopScreen == ScreenStack.ScreenType.GAME && solutionManager.GetCompletionPercentage(false) < 100);
        }

        /// <summary>
        /// Checks whether the current movement routine should be stopped or continued.
        /// </summary>
        private bool ShouldRestartMoveRoutine()
        {
            // A restart waits for the fade-out to reach zero, so the indicator never pops off
            // mid-fade.
            return (!ShouldPresentIndicator() && fadeInPercentage <= 0f);
        }

        /// <summary>
        /// Adjusts the indicator transform and material to match the current faded-in amount.
        /// </summary>
        private void FadeSizeAndColor(bool fadeIn, bool immediate)
        {
            // Apply size.
            const float baseSize = 1f;
            // Scale is reapplied on every call, so changes to worldSizeMultiplier take effect
            // live. z stays 1.
            float scale = (worldSizeMultiplier * baseSize);
            indicatorParent.localScale = new Vector3(scale, scale, 1f); 
            
            // Apply color.
            float targetPercentage = (fadeIn ? 1 : 0);
            float maxTime = (fadeIn ? colorFadeInTime : colorFadeOutTime);
            ColorConfiguration colors = puzzleLoader.ColorConfig;

            // The fade time depends on direction: colorFadeInTime toward 1 and colorFadeOutTime
            // toward 0.
            fadeInPercentage = immediate ? targetPercentage : fadeInPercentage.SafeSmoothDamp(targetPercentage, ref fadeVel, maxTime, float.PositiveInfinity, Time.deltaTime);
            // With no color config the indicator is fully transparent. With the default colors,
            // alpha runs from 0 at fade 0 to 225 at fade 1.
            indicatorMaterial.color = (colors == null ? Color.clear : Color.Lerp(colors.TutorialIndicatorFadeOutColor, colors.TutorialIndicatorColor, fadeInPercentage));
        }

        #endregion
    }
}
