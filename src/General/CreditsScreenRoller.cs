using System.Collections;
using UnityEngine;

namespace General
{
    /// <summary>
    /// Handles scrolling a large block of text or elements.
    /// </summary>
    public class CreditsScreenRoller : MonoBehaviour
    {
        #region Serialized and private fields

        [SerializeField]
        private CreditsScreen creditsScreen = null;

        [SerializeField, Space]
        private float totalScrollTime = 10f;

        [SerializeField]
        private float fadeTime = 0.75f;

        [SerializeField]
        private float timeBeforeScroll = 5f;

        [SerializeField]
        private float timeBeforeThankYou = 1f;

        [SerializeField]
        private float thankYouDuration = 5f;

        [SerializeField]
        private float timeBeforeCopyright = 1f;

        [SerializeField]
        private float copyrightDuration = 3f;

        [SerializeField]
        private float endWaitTime = 2f;

        [SerializeField, Space]
        private float scrollContentHeight = 0f;

        [SerializeField]
        private RectTransform scrollContentViewport = null;

        [SerializeField]
        private RectTransform scrollContentParent = null;

        [SerializeField]
        private CanvasGroup scrollContentCanvasGroup = null;

        [SerializeField]
        private CanvasGroup thankYouTextCanvasGroup = null;

        [SerializeField]
        private CanvasGroup copyrightCanvasGroup = null;

        // The routine to use to roll the ending credits.
        private Coroutine rollRoutine = null;

        #endregion

        #region Unity methods

        /// <summary>
        /// Called on the first frame.
        /// </summary>
        private void Start()
        {
            ResetContents();
        }

        /// <summary>
        /// Called when the MonoBehaviour will be destroyed.
        /// </summary>
        private void OnDestroy()
        {
            // The coroutine is stopped so it does not run on against destroyed objects or report
            // back afterward.
            StopRollRoutine();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Stops the running rolling coroutine.
        /// </summary>
        private void StopRollRoutine()
        {
            if (rollRoutine != null)
            {
                StopCoroutine(rollRoutine);
            }
            // The field is cleared in both cases, so Commence can start a new roll.
            rollRoutine = null;
        }

        /// <summary>
        /// Resets everything to its initial visual values.
        /// </summary>
        private void ResetContents()
        {
            // A y of -1 matches the scroll's Lerp start value, so the first scroll frame does not
            // jump.
            scrollContentParent.anchoredPosition = new Vector2(scrollContentParent.anchoredPosition.x, -1f);
            scrollContentCanvasGroup.alpha = 0f;
            thankYouTextCanvasGroup.alpha = 0f;
            copyrightCanvasGroup.alpha = 0f;
        }

        #endregion

        #region Public and protected methods

        /// <summary>
        /// Rolls the final credits.
        /// </summary>
        public void Commence()
        {
            // Calls made while a roll is running are ignored. Terminate or a finished roll must
            // clear rollRoutine first.
            if (rollRoutine == null)
            {
                rollRoutine = StartCoroutine(RollRoutine());
            }
        }

        /// <summary>
        /// Resets the credits immediately, in case the player went back from the credits screen.
        /// </summary>
        public void Terminate()
        {
            StopRollRoutine();
            ResetContents();
        }

        /// <summary>
        /// Actually rolls the final credits.
        /// </summary>
        private IEnumerator RollRoutine()
        {
            ResetContents();

            // All waits and fades use scaled time. With the defaults, the sequence takes about
            // 5+10+1+0.75+5+0.75+1+0.75+3+0.75+2 = 30 s.
            yield return new WaitForSeconds(timeBeforeScroll);

            // Scroll credits.
            scrollContentCanvasGroup.alpha = 1f;

            float startTime = Time.time;
            float scrollPercentage = 0f;
            while (scrollPercentage < 1f)
            {
                scrollPercentage = (Time.time - startTime) / totalScrollTime;
                // Lerp clamps, so the last pass lands exactly on the end offset. The end is
                // content height + viewport height + 1, which puts the content fully past the
                // viewport. For example, with 10 s of scroll time, the content is halfway after 5
                // s.
                float currentUpOffset = Mathf.Lerp(-1f, scrollContentHeight + scrollContentViewport.rect.height + 1f, scrollPercentage);

                scrollContentParent.anchoredPosition = new Vector2(scrollContentParent.anchoredPosition.x, currentUpOffset);

                yield return null;
            }

            scrollContentCanvasGroup.alpha = 0f;

            // Then, show "THANK YOU FOR PLAYING."
            yield return new WaitForSeconds(timeBeforeThankYou);

            startTime = Time.time;
            while (!FadeHelper(thankYouTextCanvasGroup, 0f, 1f, startTime, fadeTime))
            {
                yield return null;
            }

            yield return new WaitForSeconds(thankYouDuration);

            startTime = Time.time;
            while (!FadeHelper(thankYouTextCanvasGroup, 1f, 0f, startTime, fadeTime))
            {
                yield return null;
            }

            // Then copyright notice.
            yield return new WaitForSeconds(timeBeforeCopyright);

            startTime = Time.time;
            while (!FadeHelper(copyrightCanvasGroup, 0f, 1f, startTime, fadeTime))
            {
                yield return null;
            }

            yield return new WaitForSeconds(copyrightDuration);

            startTime = Time.time;
            while (!FadeHelper(copyrightCanvasGroup, 1f, 0f, startTime, fadeTime))
            {
                yield return null;
            }

            // Finish the credits roll and fire an event.
            yield return new WaitForSeconds(endWaitTime);

            // This is cleared before reporting, so a later Commence can start a fresh roll and
            // StopRollRoutine no longer targets this finished coroutine.
            rollRoutine = null;
            ResetContents();

            creditsScreen.ReportCreditsRollFinished();
        }

        /// <summary>
        /// Changes the alpha value gradually, and returns whether the fade is complete.
        /// </summary>
        private static bool FadeHelper(CanvasGroup toUpdate, float startAlpha, float targetAlpha, float startTime, float fadeDuration)
        {
            // SmoothStep clamps the percentage. For example, with a fadeTime of 0.75, the alpha is
            // 0.5 at 0.375 s. When this returns true, the alpha already equals the target.
            float fadePercentage = (Time.time - startTime) / fadeDuration;
            toUpdate.alpha = Mathf.SmoothStep(startAlpha, targetAlpha, fadePercentage);
            return (fadePercentage >= 1f);
        }

        #endregion
    }
}
