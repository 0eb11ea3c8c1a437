using System.Collections;
using System.Collections.Generic;
using Utilities;
using UnityEngine;

namespace General
{
    //makes sure that the application remains above a certain resolution as long as possible
    //handle fullscreen toggling and resolution switching
    public class ResolutionChecker : MonoBehaviour
    {
        //comparer for resolution struct that tests only widths and heights, but not refresh rates
        private class ResolutionComparerIgnoringRefreshRate : System.Collections.Generic.IComparer<Resolution>
        {
            /// <summary>
            /// Orders by width, then height, so sizes differing only in refresh rate compare equal.
            /// Example: 1280x720 &lt; 1280x800 &lt; 1920x1080.
            /// </summary>
            public int Compare(Resolution x, Resolution y)
            {
                int comparison = x.width.CompareTo(y.width);
                if (comparison == 0)
                    return x.height.CompareTo(y.height);
                else
                    return comparison;
            }

            /// <summary>
            /// The comparer holds no state, so one shared instance serves every sort and search.
            /// </summary>
            public static ResolutionComparerIgnoringRefreshRate defaultComparer = new ResolutionComparerIgnoringRefreshRate();
        }

        //minimum width and height in pixels screen mode changes shouldn't fall below if possible
        [SerializeField]
        [Range(1, 500)]
        private int minRes = 240;

        //cache of pending actions, executed next update
        private bool pendingFullscreenToggle = false;
        /// <summary>
        /// 0 means no request, 1 next and -1 previous; the last request before the routine picks it
        /// up wins.
        /// </summary>
        private int pendingResolutionSwitch = 0;

        //minimum resolution
        public int MinRes { get { return minRes; } }

        //request app to become fullscreen or windowed on next update
        public void ToggleFullscreen()
        {
            // Several calls before the routine handles the flag collapse into a single toggle.
            pendingFullscreenToggle = true;
        }

        //request app to become higher or lower resolution application wide on next update
        public void SwitchResolution(bool next)
        {
            pendingResolutionSwitch = next ? 1 : -1;
        }

        private void Start()
        {
            // Runs as a coroutine so each step can wait for a screen change to take effect on a
            // later frame.
            StartCoroutine(ResolutionCheckerRoutine());
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        //schedule checker's OnUpdate late enough to not mess with VideoSettingsPerformer
        private IEnumerator ResolutionCheckerRoutine()
        {
            //skip first update
            yield return null;

            //correct size to be within a wanted interval
            EnforceMinimumResolution(minRes);

            //skip another frame
            yield return null;

            //track previous settings
            bool lastIsFullscreen = Screen.fullScreen;
            // Only width and height are tracked. -1 marks no remembered size for the other mode,
            // which makes SwitchToLastOrBestResolution fall back to the best resolution.
            Resolution lastResolution = new Resolution() { width = Screen.width, height = Screen.height };
            Resolution lastFullscreenRes = !Screen.fullScreen ? new Resolution() { width = -1, height = -1 } : lastResolution;
            Resolution lastWindowedRes = Screen.fullScreen ? new Resolution() { width = -1, height = -1 } : lastResolution;

            //check and make sure resolution is okay
            while (true)
            {
                //check for fullscreen toggle from play manager
                if (pendingFullscreenToggle)
                {
                    // Only one branch runs per pass, so a fullscreen toggle takes precedence and a
                    // pending resolution switch waits for a later pass.
                    Screen.fullScreen = !Screen.fullScreen;
                    pendingFullscreenToggle = false;

                    //skip update (toggling the fullscreen mode happens delayed)
                    yield return null;

                    //try to restore last saved resolution or switch to the best other one
                    SwitchToLastOrBestResolution(Screen.fullScreen ? lastFullscreenRes : lastWindowedRes, minRes);

                    //wait for effect to take place
                    yield return null;
                }
                //check whether fullscreen was toggled not by play manager
                else if (Screen.fullScreen != lastIsFullscreen)
                {
                    //try to restore last saved resolution or switch to the best one
                    SwitchToLastOrBestResolution(Screen.fullScreen ? lastFullscreenRes : lastWindowedRes, minRes);

                    //wait for effect to take place
                    yield return null;
                }
                else if (pendingResolutionSwitch != 0)
                {
                    //switch resolution towards next higher or lower resolution (test against desktop resolution as the limit)
                    AdvanceResolution(pendingResolutionSwitch > 0, minRes);

                    //reset to prevent ongoing resolution switching
                    pendingResolutionSwitch = 0;

                    //wait for effect to take place
                    yield return null;
                }
                //check for size changes from outside
                else if ((Screen.width != lastResolution.width || Screen.height != lastResolution.height))
                {
                    //correct size to be within a wanted interval
                    EnforceMinimumResolution(minRes);

                    //wait for effect to take place
                    yield return null;
                }

                //track settings
                lastIsFullscreen = Screen.fullScreen;
                // Recorded after whichever branch ran, so the next pass compares against the
                // settled state; each mode keeps its own last size, so toggling back restores it.
                lastResolution = new Resolution() { width = Screen.width, height = Screen.height };
                lastFullscreenRes = Screen.fullScreen ? lastResolution : lastFullscreenRes;
                lastWindowedRes = !Screen.fullScreen ? lastResolution : lastWindowedRes;

                //skip update
                yield return null;
            }
        }

        //make sure application resolution is larger or equal than the min resolution (and never larger than the current best resolution)
        private static void EnforceMinimumResolution(int minimumResolution)
        {
            //get all resolution on this device
            Resolution[] resolutions = Screen.resolutions;

            //test for error values
            if (resolutions == null || resolutions.Length <= 0)
                return;

            //find best possible resolution (in case current minimum res is above that)
            Resolution bestResolution = GetBestResolution(resolutions);

            //check for res violation and fix
            int sizeLimitX = Mathf.Min(bestResolution.width, minimumResolution);
            // Limits never exceed the best supported size. Example: best 1920x1080 and minRes 240
            // give 240x240, so a 200x600 window becomes 240x600; with best 200x150 the limits drop
            // to 200x150.
            int sizeLimitY = Mathf.Min(bestResolution.height, minimumResolution);
            if (Screen.width < sizeLimitX || Screen.height < sizeLimitY)
                Screen.SetResolution(Mathf.Max(Screen.width, sizeLimitX), Mathf.Max(Screen.height, sizeLimitY), Screen.fullScreen);
        }

        //switch to last or best resolution, with a lower limit of min resolution
        private static void SwitchToLastOrBestResolution(Resolution lastRes, int minimumResolution)
        {
            //get all resolution on this device
            Resolution[] resolutions = Screen.resolutions;

            //test for error values
            if (resolutions == null || resolutions.Length <= 0)
                return;

            //find best possible resolution
            Resolution bestResolution = GetBestResolution(resolutions);

            //first determine lower limit, respecting that current best resolution might be lower than min resolution
            int lowerLimitX = Mathf.Min(bestResolution.width, minimumResolution);
            // A remembered size with a non-positive side, the -1 marker, is replaced by the best
            // resolution, then each axis is raised to at least these limits.
            int lowerLimitY = Mathf.Min(bestResolution.height, minimumResolution);

            //if last res is existent and okay, switch to that one, otherwise to best one
            Resolution target = lastRes.width > 0 && lastRes.height > 0 ? lastRes : bestResolution;

            //limit target resolution
            target.width = Mathf.Max(target.width, lowerLimitX);
            target.height = Mathf.Max(target.height, lowerLimitY);

            //make target resolution work
            if (Screen.width != target.width || Screen.height != target.height)
                Screen.SetResolution(target.width, target.height, Screen.fullScreen);
        }

        //switch towards the next higher or lower resolution under the current fullscreen mode
        //if minimum resolution is above the highest possible one, that one is kept all the time
        //refresh rates are ignored however
        private static void AdvanceResolution(bool switchTowardsNext, int minimumResolution)
        {
            //get all resolution on this device
            Resolution[] leftoverResolutions = Screen.resolutions;

            //test for empty results
            if (leftoverResolutions == null || leftoverResolutions.Length <= 0)
                return;

            //sort from smallest to largest width and height
            System.Array.Sort(leftoverResolutions, ResolutionComparerIgnoringRefreshRate.defaultComparer);

            //find absolute largest possible resolution (in case that current minimum res is above that)
            Resolution bestResolution = leftoverResolutions[leftoverResolutions.Length - 1];

            //determine size limit (to respect that best resolution might be limited already)
            int sizeLimitX = Mathf.Min(bestResolution.width, minimumResolution);
            int sizeLimitY = Mathf.Min(bestResolution.height, minimumResolution);

            //throw away resolutions that wouldn't fit into vertical screen estate and which are doubles
            List<Resolution> applicableResolutions = new List<Resolution>();
            // After sorting, same-size modes sit next to each other, so comparing with the
            // previous entry keeps one per size; sizes below the limits are dropped. The best size
            // always passes, so the list is never empty here.
            for (int resI = 0; resI < leftoverResolutions.Length; resI++)
            {
                if (leftoverResolutions[resI].width >= sizeLimitX && leftoverResolutions[resI].height >= sizeLimitY &&
                    (resI == 0 || leftoverResolutions[resI].width != leftoverResolutions[resI - 1].width || leftoverResolutions[resI].height != leftoverResolutions[resI - 1].height))
                {
                    applicableResolutions.Add(leftoverResolutions[resI]);
                }
            }

            //prepare result
            Resolution newResolution = bestResolution;

            //choose next resolution if current one is not within range, choose biggest resolution otherwise
            if (applicableResolutions.Count > 0)
            {
                //sorting makes sure that binary search works
                Resolution currentResolution = new Resolution() { width = Screen.width, height = Screen.height };
                // The list keeps the sorted order that BinarySearch with the same comparer
                // requires. A negative result is the complement of the insertion point, the index
                // of the next larger size. Example: sizes 800x600, 1280x720, 1920x1080 and a
                // current 1000x700 give ~1; next picks 1280x720, previous 800x600.
                int currentResIndex = applicableResolutions.BinarySearch(currentResolution, ResolutionComparerIgnoringRefreshRate.defaultComparer);
                // Example: a current 1280x720 found at index 1 moves to 1920x1080 for next or
                // 800x600 for previous.
                if (currentResIndex >= 0)
                {
                    //choose next or previous larger resolution once the selected one is found
                    newResolution = applicableResolutions[(currentResIndex + (switchTowardsNext ? 1 : -1)).Mod(applicableResolutions.Count)];
                }
                else
                {
                    //if that doesn't work, use the next larger resolution from the given resolution as a replacement
                    //or the smallest valid one if there is no next larger resolution
                    newResolution = applicableResolutions[(~currentResIndex + (switchTowardsNext ? 0 : -1)).Mod(applicableResolutions.Count)];
                }
            }

            //switch to next resolution
            if (Screen.width != newResolution.width || Screen.height != newResolution.height)
                Screen.SetResolution(newResolution.width, newResolution.height, Screen.fullScreen);
        }

        //return resolution with the highest resolution, 1x1 if result is empty
        private static Resolution GetBestResolution(Resolution[] resolutions)
        {
            //prepare result
            Resolution bestResolution = new Resolution() { width = 1, height = 1 };

            //test for faulty results
            if (resolutions != null && resolutions.Length > 0)
            {
                //find highest resolution amongst the supported ones
                for (int index = 0; index < resolutions.Length; index++)
                {
                    // Starting at 1x1 lets any real mode win; among equal sizes the first one
                    // found is kept.
                    if (ResolutionComparerIgnoringRefreshRate.defaultComparer.Compare(resolutions[index], bestResolution) > 0)
						bestResolution = resolutions[index];
                }
            }

            return bestResolution;
        }
    }
}
