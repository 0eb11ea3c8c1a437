using Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UI;

namespace General
{
    /// <summary>
    /// Involved in the displaying of a "credits" screen that can be pulled up from anywhere. Also responsible for the various menu button sounds.
    /// </summary>
    public class CreditsScreen : MonoBehaviour
    {
        #region Serialized fields

        [SerializeField]
        private PlayManager playManager = null;

        [SerializeField]
        private GlobalAudioSource globalAudioSource = null;

        [SerializeField]
        private MusicAudioSource musicAudioSource = null;

        [SerializeField]
        private CreditsScreenRoller creditsScreenRoller = null;

        [SerializeField, Space]
        private GameObject creditsCanvasGameObject = null;

        [SerializeField]
        private CanvasGroup creditsCanvasGroup = null;

        [SerializeField, Range(0f, 10f), Space]
        private float fadeCreditsVel = 1f;

        [SerializeField, Range(0f, 10f)]
        private float fadeSubscreenVel = 4f;

        [SerializeField]
        private RectTransform menuBar = null;

        [SerializeField]
        private RectTransform scrollingTextArea = null;

        [SerializeField]
        private RectTransform fixedTextArea = null;

        [SerializeField, Range(0f, 10f)]
        private float backButtonDisplayTimeOnInput = 3f;

        [SerializeField, Range(0f, 10f)]
        private float timeToIgnoreBackButtonAfterReactivation = 0.25f;

        [SerializeField]
        private Button backButton = null;

        [SerializeField]
        private CanvasRenderer backButtonRenderer = null;

        [SerializeField, Space]
        private TextMeshProUGUI backButtonLabel = null;

        [SerializeField]
        private TextMeshProUGUI thankYouText = null;

        [SerializeField]
        private Color targetBackgroundColor = Color.black;

        #endregion

        #region Private fields

        // Whether the credits should be visible.
        private bool shouldActivate = false;

        // The puzzle that we should start after the next credits screen deactivation. This is used at the end of the game.
        private int? puzzleToStartAfterNextDeactivation = null;

        // How much the credits screen is currently faded in.
        private float creditsOpacity = 0f;

        // How much the non-credits screens are faded out as a multiplier.
        private float subscreenAlphaMultiplier = 1f;

        // Whether to skip a single fade cycle, in order to ensure canvases are enabled this frame.
        private bool skipFadeCycle = false;

        // Whether the cursor was visible by default.
        private bool cursorDefaultVisibility = true;

        // Whether the back button has been pressed since the last time we opened the credits screen.
        private bool pressedBackButtonSinceLastActivation = false;

        // The back button's original colors, restored once the screen has warmed up.
        private ColorBlock backButtonColors;

        // The latest localization object in use.
        private IStrings localization;

        // Whether the credits screen is okay to use.
        private bool warmedUp = false;

        // The screen-space position of the mouse at the last frame.
        private Vector3 lastMousePosition;

        // The latest time of when the back button was enabled.
        private float lastBackButtonReactivationTime = float.MinValue;

        // The latest detected input timestamp or float.MinValue if there has been no input.
        private float lastInputDetected = float.MinValue;

        #endregion

        #region Public and protected methods

        public bool IsCreditsScreenVisible
        {
            // Stays true through the fade-out after shouldActivate is cleared, so the canvas stays
            // active and blocks raycasts until the opacity reaches 0.
            get { return (shouldActivate || creditsOpacity > 0f); }
        }

        public float SubscreenOpacityMultiplier
        {
            get { return subscreenAlphaMultiplier; }
        }

        public Color CreditsBackgroundColor
        {
            get { return targetBackgroundColor; }
        }

        public float CreditsScreenOpacity
        {
            get { return creditsOpacity; }
        }

        private void Awake()
        {
            // The original colors are kept for the restore in LateUpdate. Until then the disabled
            // tint is opaque white, so a non-interactable button is drawn untinted during the
            // first frames.
            backButtonColors = backButton.colors;
            ColorBlock newColors = backButtonColors;
            newColors.disabledColor = new Color(1f, 1f, 1f, 1f);
            backButton.colors = newColors;
        }

        private void Start()
        {
            cursorDefaultVisibility = Cursor.visible;
        }

        private void LateUpdate()
        {
            // Toggle, the back button and the other public entry points do nothing until warmedUp
            // is set below, after the first adapt pass.
            if (Time.frameCount < 2)
            {
                // Wait two frames.
                return;
            }
            else if (!warmedUp)
            {
                // Runs once: the real disabled tint comes back together with the non-interactable
                // state, so the hidden back button uses it from here on.
                backButton.colors = backButtonColors;
                backButton.interactable = false;
            }

            AdaptCreditsScreen();
            warmedUp = true;
        }

        /// <summary>
        /// Handles adapting this screen, such as text, to whatever's needed.
        /// </summary>
        private void AdaptCreditsScreen()
        {
            AdaptText();
            AdaptBackButton();
            HandleFading();
            AdaptCanvas();

            // This follows shouldActivate, not visibility, so the credits song stops as soon as
            // the screen is closed, even while it is still fading out.
            musicAudioSource.ShouldPlayCreditsSong = shouldActivate;
        }
        
        /// <summary>
        /// Adjusts text within this screen.
        /// </summary>
        private void AdaptText()
        {
            // This is a reference comparison, so the labels are only rewritten when a different
            // strings object becomes current.
            if (localization != Strings.Current)
            {
                localization = Strings.Current;

                backButtonLabel.text = localization.BackButtonLabel;
                thankYouText.text = localization.ThankYouForPlayingText;
            }
        }

        /// <summary>
        /// Makes the back button disappear or appear after some idle time.
        /// </summary>
        private void AdaptBackButton()
        {
            if (IsCreditsScreenVisible)
            {
                // It's important for the (colorblind?) player(s) to know that the back button text is disabled alongside everything else in the displayed screen.
                backButtonLabel.color = backButtonRenderer.GetColor();

                // Input only counts once the screen is fully faded in, so the back button cannot
                // appear during a fade.
                if (creditsOpacity >= 1f)
                {
                    // Detect input since the last chance.
                    if (Input.mousePresent)
                    {
                        // lastMousePosition is still last frame's value here, because it is
                        // refreshed further down.
                        if (lastMousePosition != Input.mousePosition || Input.GetMouseButton((int)InputConstants.MouseButton.Left))
                        {
                            lastInputDetected = Time.unscaledTime;
                        }
                    }
                    if (Input.touchSupported && Input.touchCount > 0)
                    {
                        lastInputDetected = Time.unscaledTime;
                    }
                }

                // Show or hide the back button.
                bool shouldActivateBackButton = (creditsOpacity >= 1f && (Time.unscaledTime - lastInputDetected) <= backButtonDisplayTimeOnInput);
                // For example, with a display time of 3, the button stays interactable for 3 s
                // after the last input. With no input, float.MinValue makes the difference huge,
                // so the button stays hidden.
                if (backButton.interactable != shouldActivateBackButton)
                {
                    backButton.interactable = shouldActivateBackButton;

                    if (shouldActivateBackButton)
                    {
                        // OnClickBackButton uses this as the start of the ignore window.
                        lastBackButtonReactivationTime = Time.unscaledTime;
                    }
                }
            }

            // Hide the cursor if it's not needed.
            if (Input.mousePresent)
            {
                // This is refreshed every frame, even while the credits are hidden, so the first
                // comparison after opening uses a current position.
                lastMousePosition = Input.mousePosition;
            }
            
            // The cursor is never shown if it was hidden by default. While the credits are
            // visible, it is shown only when the back button is usable or back was pressed, which
            // keeps it visible during the closing fade.
            bool wantedCursorVisibility = (cursorDefaultVisibility && (!IsCreditsScreenVisible || backButton.interactable || pressedBackButtonSinceLastActivation));
            if (Cursor.visible != wantedCursorVisibility)
            {
                Cursor.visible = wantedCursorVisibility;
            }
        }

        /// <summary>
        /// Fades rendered objects in or out.
        /// </summary>
        private void HandleFading()
        {
            // This is set when the canvas object is switched on or off, so the fade does not
            // advance on the frame that happens.
            if (skipFadeCycle)
            {
                skipFadeCycle = false;
                return;
            }

            // Subscreen fading in/out.
            subscreenAlphaMultiplier = Mathf.MoveTowards(subscreenAlphaMultiplier, (IsCreditsScreenVisible ? 0 : 1), fadeSubscreenVel * Time.deltaTime);

            // Screen fading in/out.
            creditsOpacity = Mathf.MoveTowards(creditsOpacity, (shouldActivate && subscreenAlphaMultiplier <= 0f ? 1 : 0), fadeCreditsVel * Time.deltaTime);
        }

        /// <summary>
        /// Adjusts the credits screen canvas object and the component values within it.
        /// </summary>
        private void AdaptCanvas()
        {
            // Clicks stop as soon as the screen is closed, but raycasts stay blocked until the
            // fade-out ends, so the screens underneath cannot be clicked through.
            creditsCanvasGroup.alpha = creditsOpacity;
            creditsCanvasGroup.interactable = shouldActivate;
            creditsCanvasGroup.blocksRaycasts = IsCreditsScreenVisible;

            // SetActive.
            if (creditsCanvasGameObject.activeSelf != IsCreditsScreenVisible)
            {
                skipFadeCycle = true;
                creditsCanvasGameObject.SetActive(IsCreditsScreenVisible);
                ScreenStack.UpdateTopScreen();

                if (IsCreditsScreenVisible)
                {
                    // Start the ending sequence.
                    creditsScreenRoller.Commence();
                }
                else
                {
                    creditsScreenRoller.Terminate();
                }
            }
        }

        /// <summary>
        /// Starts a new puzzle that has been requested from within the credits screen while it was still active.
        /// </summary>
        private void StartRequestedPuzzleIfApplicable()
        {
            // The value is cleared after starting, so a pending puzzle starts only once.
            if (puzzleToStartAfterNextDeactivation != null)
            {
                playManager.StartNumberedPuzzle(puzzleToStartAfterNextDeactivation.GetValueOrDefault());
                puzzleToStartAfterNextDeactivation = null;
            }
        }

        /// <summary>
        /// These values are normalized anchors (0 to 1) of the parent rect.
        /// </summary>
        public void ResizeCreditsMenuBar(Vector2 anchorMin, Vector2 anchorMax)
        {
            menuBar.anchorMin = anchorMin;
            menuBar.anchorMax = anchorMax;
        }

        public void ResizeCreditsScrollingTextArea(Vector2 anchorMin, Vector2 anchorMax)
        {
            scrollingTextArea.anchorMin = anchorMin;
            scrollingTextArea.anchorMax = anchorMax;
        }

        public void ResizeCreditsFixedTextArea(Vector2 anchorMin, Vector2 anchorMax)
        {
            fixedTextArea.anchorMin = anchorMin;
            fixedTextArea.anchorMax = anchorMax;
        }

        /// <summary>
        /// Toggles the credit screen on/off.
        /// </summary>
        /// <param name="playSound">Whether to play the on-/off-sound when the screen becomes un/hidden.</param>
        public void Toggle(bool playSound)
        {
            if (!warmedUp)
            {
                return;
            }

            if (playSound)
            {
                // Play a sound.
                if (shouldActivate)
                {
                    globalAudioSource.PlayBackButtonSound();
                }
                else
                {
                    globalAudioSource.PlayOpenMenuButtonSound();
                }
            }

            // Toggle.
            shouldActivate = !shouldActivate;
            // The canvas is applied right away instead of waiting for the next LateUpdate.
            AdaptCanvas();

            // Input handling.
            if (shouldActivate)
            {
                pressedBackButtonSinceLastActivation = false;
                // Both values are reset, so the back button and cursor stay hidden until fresh
                // input after this opening.
                lastInputDetected = float.MinValue;

                if (Input.mousePresent)
                {
                    // This baseline stops the mouse's current position from counting as movement.
                    lastMousePosition = Input.mousePosition;
                }
            }
            else
            {
                // The credits screen was toggled off.
                StartRequestedPuzzleIfApplicable();
            }
        }

        /// <summary>
        /// Handles logic related to the credits back button itself being depressed.
        /// </summary>
        public void OnClickBackButton(bool isOnScreenButtonClick)
        {
            if (!warmedUp)
            {
                return;
            }

            if (shouldActivate)
            {
                // Some time must have passed if we just restored the button.
                if (!isOnScreenButtonClick || (Time.unscaledTime - lastBackButtonReactivationTime) > timeToIgnoreBackButtonAfterReactivation)
                {
                    pressedBackButtonSinceLastActivation = true;

                    globalAudioSource.PlayBackButtonSound();
                    shouldActivate = false;
                    AdaptCanvas();

                    StartRequestedPuzzleIfApplicable();
                }
            }
        }

        /// <summary>
        /// Called by <see cref="CreditsScreenRoller" /> when the credits roll is done.
        /// </summary>
        public void ReportCreditsRollFinished()
        {
            if (!warmedUp)
            {
                return;
            }

            // This does nothing if the player already closed the screen.
            if (shouldActivate)
            {
                shouldActivate = false;
                AdaptCanvas();

                StartRequestedPuzzleIfApplicable();
            }
        }

        /// <summary>
        /// Displays the credits screen in a special faded-in state, a pre-requisite for starting the end-of-game credits sequence.
        /// </summary>
        public void ShowEndingCredits(int puzzleToStartAfterCredits)
        {
            if (!warmedUp)
            {
                return;
            }

            // The puzzle is stored even when the screen is already open. It starts on the next
            // close, whatever path causes it.
            puzzleToStartAfterNextDeactivation = puzzleToStartAfterCredits;

            // Prepare the "ending" alpha state.
            if (!shouldActivate)
            {
                // The screen opens silently.
                Toggle(false);
            }
        }

        #endregion
    }
}
