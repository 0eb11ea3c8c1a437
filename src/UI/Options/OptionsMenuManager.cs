/*
 * Opens and closes the options menu with a staged fade: the puzzle dims first, the menu fades in
 * only once the puzzle has reached its dimmed opacity, and on close the menu fades out before the
 * puzzle returns. Each LateUpdate it fits the menu bar, scroll area and credits regions to the
 * safe area, advances the fades, then pushes the result into the canvas group and activates or
 * deactivates the canvas. Button handlers only flip shouldActivate, so every visible change goes
 * through that per-frame cycle. Theme changes made while the menu is open are applied by reloading
 * the puzzle graphics when it closes.
 */
using System;
using UnityEngine;

using Audio;
using General;
using Player;
using Puzzles;
using Storage;
using UI;
using Utilities;

using Math = System.Math;

namespace UI.Options
{
    /// <summary>
    /// Controls the visibility of the UI elements and defines the behaviours of their buttons.
    /// </summary>
    public class OptionsMenuManager : MonoBehaviour
    {
        [SerializeField] private GlobalAudioSource globalAudioSource = default;
        [SerializeField] private CreditsScreen creditsScreen = default;
        [SerializeField] private PlayManager playManager = default;
        [SerializeField] private Puzzles.PuzzleLoader puzzleLoader = default;

        [SerializeField] private PuzzleSwitcher puzzleSwitcher = default;
        /// <summary>
        /// Opacity the puzzle fades to while the menu is visible.
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f)] private float puzzleOpacityWhenActive = 0.0f;

        /// <summary>
        /// Puzzle and menu fades move at these rates per second; the UI fade uses uiFadeTime as its
        /// smoothing time instead.
        /// </summary>
        [SerializeField, Range(0.0f, 10.0f), Space] private float puzzleFadeVel = 4.0f;
        [SerializeField, Range(0.0f, 10.0f)] private float uiFadeTime = 0.5f;
        [SerializeField, Range(0.0f, 10.0f)] private float optionsMenuFadeVel = 4.0f;
        [SerializeField, Range(0.0f, 1.0f)] private float uiOpacityWhenActive = 0.25f;

        /// <summary>
        /// Margin handed to UIUtilities, chosen by whether the screen is wider than tall.
        /// </summary>
        [SerializeField, Range(0.0f, 0.25f)] private float minPortraitHorizontalMargin = 0.03f;
        [SerializeField, Range(0.0f, 0.25f)] private float minLandscapeHorizontalMargin = 0.06f;

        [SerializeField, Space] private OptionButtonsHandler optionsButtonsHandler = default;
        [SerializeField] private ColorThemeEditor colorThemeEditor = default;

        [SerializeField] private GameObject optionsCanvasGameObject = default;
        [SerializeField] private CanvasGroup optionsCanvasGroup = default;
        [SerializeField] private RectTransform menuBar = default;
        [SerializeField] private RectTransform menuBarSeparator = default;
        [SerializeField] private RectTransform scrollingRegion = default;
        [SerializeField] private RectTransform optionsScrollArea = default;

        /// <summary>
        /// State requested by the buttons; the visible state trails it through the fades.
        /// </summary>
        private bool shouldActivate;

        /// <summary>
        /// Reaching 0 is what finally makes the menu count as hidden.
        /// </summary>
        private float optionsOpacity = 0.0f;
        private float puzzleOpacityMultiplier = 1.0f;
        private float uiOpacityMultiplier = 1.0f;
        private float uiFadeVel;
        /// <summary>
        /// Raised when the canvas is toggled so the next fade step is skipped.
        /// </summary>
        private bool skipFadeCycle;

        /// <summary>
        /// Last areas applied, so anchors are rewritten only when they change.
        /// </summary>
        private Rect lastSafeArea;
        private Rect lastUIArea;

        /// <summary>
        /// Set by theme edits while the menu is open; checked when it closes.
        /// </summary>
        private bool themeReloadPendingAfterModification;

        /// <summary>
        /// Becomes true after the first LateUpdate pass; button handlers do nothing before that.
        /// </summary>
        private bool warmedUp;

        //External references setters
        public bool IsOptionsMenuVisible { get { return shouldActivate || optionsOpacity > 0.0f; } }

        /// <summary>
        /// 1 while the menu is closed and moving toward puzzleOpacityWhenActive while it is
        /// visible.
        /// </summary>
        public float PuzzleOpacityMultiplier { get { return puzzleOpacityMultiplier; } }

        public float UIOpacityMultiplier { get { return uiOpacityMultiplier; } }

        //MonoBehaviour's methods
        private void LateUpdate()
        {
            // Nothing is adapted during frames 0 and 1.
            if (Time.frameCount < 2)
                return;

            AdaptOptionsMenu();

            warmedUp = true;   
        }

        //General methods
        private void AdaptOptionsMenu()
        {
            // Resize runs before fading, and fading before the canvas update that can toggle
            // activation.
            ResizeIfNecessary();
            HandleFading();
            AdaptCanvas();
        }
        
        private void ResizeIfNecessary()
        {
            // The UI area is the safe area narrowed by the margin chosen for the current
            // orientation.
            Rect safeArea = UIUtilities.GetSafeAreaSmartScreenSpace();
            Rect uiArea = UIUtilities.GetSafeAreaWithMarginsScreenSpace(Screen.width > Screen.height ? minLandscapeHorizontalMargin : minPortraitHorizontalMargin);
            
            // The first pass always applies anchors, even when the areas match the default Rect
            // values.
            if (warmedUp == false || safeArea != lastSafeArea || uiArea != lastUIArea)
            {
                // Both Y values are the top of the safe area, so the menu bar is anchored to that
                // top edge across the UI area's width.
                Vector2 minUI = new Vector2(uiArea.xMin, safeArea.yMax);
                Vector2 maxUI = new Vector2(uiArea.xMax, safeArea.yMax);

                menuBar.anchorMin = minUI;
                menuBar.anchorMax = maxUI;
                
                creditsScreen.ResizeCreditsMenuBar(minUI, maxUI);

                // The separator spans the full safe-area width, unlike the bar that uses the
                // narrower UI area.
                menuBarSeparator.anchorMin = new Vector2(safeArea.xMin, safeArea.yMax);
                menuBarSeparator.anchorMax = new Vector2(safeArea.xMax, safeArea.yMax);
                
                scrollingRegion.anchorMin = safeArea.min;
                scrollingRegion.anchorMax = safeArea.max;

                // The scroll area takes the safe area's full height and the UI area's width.
                Vector2 minScrolling = new Vector2(uiArea.xMin, safeArea.yMin);
                Vector2 maxScrolling = new Vector2(uiArea.xMax, safeArea.yMax);

                optionsScrollArea.anchorMin = minScrolling;
                optionsScrollArea.anchorMax = maxScrolling;

                creditsScreen.ResizeCreditsFixedTextArea(minScrolling, maxScrolling);
                // The credits scrolling text takes the UI area's width and its parent's full
                // height from 0 to 1.
                creditsScreen.ResizeCreditsScrollingTextArea(new Vector2(uiArea.xMin, 0.0f), new Vector2(uiArea.xMax, 1.0f));
            }
            
            // Stored every frame, so the next comparison is against what was just measured.
            lastSafeArea = safeArea;
            lastUIArea = uiArea;
        }

        private void HandleFading()
        {
            if (skipFadeCycle) //This is set to 'true' when the Options canvas gets activated/deactivated.
            {
                //Skip one frame when the opacities are evaluated to make sure the resizing code has a chance to run first,
                //which may influence the 'right' value when the canvas is becoming visible.
                skipFadeCycle = false;
                return;
            }

            // Moves linearly: at puzzleFadeVel 4, going from 1 to 0 takes a quarter of a second.
            puzzleOpacityMultiplier = Mathf.MoveTowards(
                puzzleOpacityMultiplier, IsOptionsMenuVisible ? puzzleOpacityWhenActive : 1.0f, puzzleFadeVel * Time.deltaTime);

            uiOpacityMultiplier = FloatUtils.SafeSmoothDamp(
                uiOpacityMultiplier, IsOptionsMenuVisible ? uiOpacityWhenActive : 1.0f, ref uiFadeVel, uiFadeTime, float.PositiveInfinity, Time.deltaTime);

            // The menu fades in only after the puzzle has reached its dimmed level; while it is
            // still above 0 IsOptionsMenuVisible stays true, so on close the puzzle waits for the
            // menu to vanish.
            optionsOpacity = Mathf.MoveTowards(
                optionsOpacity, (shouldActivate && (puzzleOpacityMultiplier <= puzzleOpacityWhenActive)) ? 1.0f : 0.0f, optionsMenuFadeVel * Time.deltaTime);
        }

        private void AdaptCanvas()
        {
            // The credits screen can further scale the menu's opacity down.
            optionsCanvasGroup.alpha = optionsOpacity * creditsScreen.SubscreenOpacityMultiplier;
            optionsCanvasGroup.interactable = shouldActivate; //This will prevent a raycast even if the options are disappearing.
            optionsCanvasGroup.blocksRaycasts = IsOptionsMenuVisible; //This distinction is important to allow puzzle switching.
            
            // The canvas changes activation only when its state disagrees with the visibility
            // computed this frame.
            if (optionsCanvasGameObject.activeSelf != IsOptionsMenuVisible)
            {
                skipFadeCycle = true;
                optionsCanvasGameObject.SetActive(IsOptionsMenuVisible);
                // The screen stack and both handlers are told about the change in the same frame.
                ScreenStack.UpdateTopScreen();
                
                optionsButtonsHandler.OnOptionsMenuVisibilityChanged(IsOptionsMenuVisible);
                colorThemeEditor.OnOptionsMenuVisibilityChanged(IsOptionsMenuVisible);

                if (IsOptionsMenuVisible == false)
                {
                    SaveOnCloseIfLossIsPossible();

                    // Reloads if a theme was edited while open or if the loaded theme no longer
                    // matches the one stored for the current puzzle.
                    if (themeReloadPendingAfterModification || puzzleLoader.LoadedColorThemeID != ThemesData.GetThemeForPuzzle(playManager.CurrentPuzzleIndex))
                    {
                        themeReloadPendingAfterModification = false;
                        puzzleSwitcher.ReloadPuzzleGraphics();
                    }
                }
            }
        }

        private void SaveOnCloseIfLossIsPossible()
        {
            //nop
        }

        public void OnPuzzleLoaded(int puzzleIndex)
        {
            // A newly loaded puzzle already has current graphics, so a pending reload is dropped.
            themeReloadPendingAfterModification = false;
        }

        public void NotifyCurrentColorThemeModified()
        {
            // Edits made while the menu is closed set no flag.
            if (IsOptionsMenuVisible)
                themeReloadPendingAfterModification = true;
        }
        
        //Methods caled by the attached UI buttons
        public void Toggle(bool playSound)
        {
            // Clicks before the first LateUpdate pass are ignored.
            if (warmedUp == false)
                return;

            if (playSound)
            {
                // The sound follows the state before the flip: closing plays the back sound,
                // opening the open sound.
                if (shouldActivate)
                {
                    globalAudioSource.PlayBackButtonSound();
                }
                else
                {
                    globalAudioSource.PlayOpenMenuButtonSound();
                }
            }
            
            shouldActivate = !shouldActivate;
        }
        
        public void OnClickBackButton()
        {
            if (warmedUp == false)
                return;

            // Only closes the menu; a back click while it is closed does nothing.
            if (shouldActivate)
            {
                globalAudioSource.PlayBackButtonSound();
                shouldActivate = false;
            }
        }
        
        public void OnClickCreditsButton()
        {
            if (warmedUp == false)
                return;

            // Credits open on top of the options and lower their opacity through
            // SubscreenOpacityMultiplier.
            creditsScreen.Toggle(playSound : true);
        }        
    }
}
