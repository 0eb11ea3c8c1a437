using General;
using Puzzles;
using Storage;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Options
{
    /// <summary>Script component responsible for updating the visuals of the options menu buttons and handling the inputs made to them.</summary>
    public class OptionButtonsHandler : MonoBehaviour
    {
        [SerializeField]
        [Range(0f, 10f)]
        private float colorEditorFadeTime = 0.2f;
        [SerializeField]
        [Range(0f, 10f)]
        private float scrollbarFadeTime = 0.1f;
        [SerializeField]
        private OptionsMenuManager optionsMenuManager;
        [SerializeField]
        private ColorThemeEditor colorThemeEditor;
        [SerializeField]
        private PlayManager playManager;
        [SerializeField]
        private PuzzleLoader puzzleLoader;
        [SerializeField]
        private StorageManager storageManager;
        [SerializeField]
        private Audio.GlobalAudioSource globalAudioSource;
        [SerializeField]
        private ResolutionChecker resolutionChecker;
        [SerializeField]
        private Player.PuzzleSwitcher puzzleSwitcher;
        [SerializeField]
        private TMPro.TextMeshProUGUI backButtonLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI creditsButtonLabel;
        [SerializeField]
        private ScrollRect optionsScrollRect;
        [SerializeField]
        private VerticalLayoutGroup optionsContentLayout;
        [SerializeField]
        private CanvasGroup optionButtonsCanvasGroup;
        [SerializeField]
        private CanvasGroup scrollbarCanvasGroup;
        [SerializeField]
        [Space]
        private TMPro.TextMeshProUGUI musicVolumeLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI musicVolumeText;
        [SerializeField]
        private Button musicVolumeDecreaseButton;
        [SerializeField]
        private Button musicVolumeIncreaseButton;
        [SerializeField]
        private TMPro.TextMeshProUGUI effectsVolumeLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI effectsVolumeText;
        [SerializeField]
        private Button effectsVolumeDecreaseButton;
        [SerializeField]
        private Button effectsVolumeIncreaseButton;
        [SerializeField]
        [Space]
        private TMPro.TextMeshProUGUI maximumCellSizeLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI maximumCellSizeText;
        [SerializeField]
        private Button maximumCellSizeDecreaseButton;
        [SerializeField]
        private Button maximumCellSizeIncreaseButton;
        [SerializeField]
        [Space]
        private GameObject displayModeButton;
        [SerializeField]
        private TMPro.TextMeshProUGUI displayModeLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI displayModeText;
        [SerializeField]
        [Space]
        private GameObject resolutionButton;
        [SerializeField]
        private TMPro.TextMeshProUGUI resolutionLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI resolutionText;
        [SerializeField]
        [Space]
        private GameObject autoMouseDragButton;
        [SerializeField]
        private TMPro.TextMeshProUGUI autoMouseDragLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI autoMouseDragText;
        [SerializeField]
        [Space]
        private TMPro.TextMeshProUGUI colorThemeLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI colorThemeActivationIndicator;
        [SerializeField]
        private TMPro.TextMeshProUGUI colorThemeText;
        [SerializeField]
        private Button colorThemeEditButton;
        [SerializeField]
        private CanvasRenderer colorThemeEditButtonRenderer;
        [SerializeField]
        private Image colorThemeEditButtonImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI colorThemeEditButtonText;
        [SerializeField]
        private TMPro.TextMeshProUGUI alternateThemeLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI alternateThemeActivationIndicator;
        [SerializeField]
        private CanvasGroup alternateThemeCanvasGroup;
        [SerializeField]
        private Button alternateThemeNextButton;
        [SerializeField]
        private TMPro.TextMeshProUGUI alternateThemeText;
        [SerializeField]
        private Button alternateThemeEditButton;
        [SerializeField]
        private CanvasRenderer alternateThemeEditButtonRenderer;
        [SerializeField]
        private Image alternateThemeEditButtonImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI alternateThemeEditButtonText;
        [SerializeField]
        private CanvasGroup themeSwapIntervalCanvasGroup;
        [SerializeField]
        private TMPro.TextMeshProUGUI themeSwapIntervalLabel;
        [SerializeField]
        private TMPro.TextMeshProUGUI themeSwapIntervalText;
        [SerializeField]
        private RectTransform lastTransformBeforeColorEditor;
        [SerializeField]
        private RectTransform colorEditorTransform;
        [SerializeField]
        private CanvasGroup colorEditorCanvasGroup;
		
        /// <summary>
        /// Also used as the number of volume steps. Each step displays as 10%.
        /// </summary>
        private const int cellSizeLevels = 10;
        /// <summary>
        /// Example: level 10 maps to cameraMinSizeMinValue; level 0 maps to cameraMinSizeMinValue +
        /// 10 × 2/3 ≈ +6.67.
        /// </summary>
        private const float cameraSizeIncreasePerLevel = 2f / 3f;
        /// <summary>
        /// The options menu cycles the interval through 0..20, wrapping at both ends.
        /// </summary>
        private const int themeSwapIntervalLevels = 20;

        private IStrings localization;
        private bool mousePresentOnce;
        /// <summary>
        /// -1 never matches a real level, so the first UpdateSlider call always writes the text.
        /// </summary>
        private int lastUIMusicVolume = -1, lastUIEffectsVolume = -1, lastMaximumCellSize = -1, lastThemeSwapIntervalValue = -1;
        private bool? lastShouldUseAlternateThemeForPuzzle, lastSwapIntervalInteractable;
        /// <summary>
        /// float.MinValue makes the first color fade already complete, since SmoothStep clamps to
        /// 1.
        /// </summary>
        private float lastAlternateThemeInteractivityChanged = float.MinValue, lastSwapIntervalInteractivityChanged = float.MinValue;
        private string lastColorTheme, lastAlternateTheme;
        private ColorBlock referenceTextColors;
        private Color lastAlternateThemeTextColor, lastSwapIntervalTextColor;
        /// <summary>
        /// Differs from the initial IsExpanded of false, so the warm-up pass runs the fade routine
        /// once to hide the editor.
        /// </summary>
        private bool lastShowColorEditor = true;
        /// <summary>
        /// Forces the resolution text to be written on the first update.
        /// </summary>
        private int lastResWidth = int.MinValue, lastResHeight = int.MinValue;
        private enum ThemeSlot { NONE, COLOR_THEME, ALTERNATE_THEME }
        private ThemeSlot themeSlotToEdit, lastThemeSlotToEdit;
        private float colorEditorScrollPadding;
        private Coroutine colorEditorFadeRoutine;
        private bool warmedUp;

        private void Awake()
        {
            displayModeButton.SetActive(true);
            resolutionButton.SetActive(true);
            // If the editor is the last child, the bottom padding lies below it; otherwise the
            // spacing to the next child does.
            colorEditorScrollPadding = optionsScrollRect.content.GetChild(optionsScrollRect.content.childCount - 1) == colorEditorTransform ? optionsContentLayout.padding.bottom : optionsContentLayout.spacing;
            // Label fades reuse the button's ColorBlock colors and fade duration.
            referenceTextColors = alternateThemeNextButton.colors;
            lastAlternateThemeTextColor = alternateThemeText.color;
        }

        private void OnDestroy()
        {
            if (colorEditorFadeRoutine != null)
                StopCoroutine(colorEditorFadeRoutine);
            colorEditorFadeRoutine = null;
        }

        private void LateUpdate()
        {
            // Nothing runs before frame 2. After one warm-up pass with immediate = true, updates
            // run only while the menu is visible.
            if (Time.frameCount < 2)
                return;
            if (!warmedUp || optionsMenuManager.IsOptionsMenuVisible)
            {
                ProcessUpdate(!warmedUp);
                warmedUp = true;
            }
        }

        /// <summary>Called when <see cref = "LateUpdate" /> is performed, but only if the options menu is visible, or during initialization, to prevent unnecessary UI updates.</summary>
        /// <param name = "immediate">Whether to skip visual animations (this is <see langword="true" /> only during initialization).</param>
        private void ProcessUpdate(bool immediate)
        {
            HandleAutoMouseDragVisibility();

            // A language change is detected by reference: a different IStrings instance counts as
            // changed.
            var localizationChanged = localization != Strings.Current;
            localization = Strings.Current;
            AdaptButtonLabels(localizationChanged);
            AdaptButtonTextsAndInteractivity(localizationChanged, immediate);
        }

        /// <summary>Handles the visibility of the "Auto Drag Items" setting button.</summary>
        private void HandleAutoMouseDragVisibility()
        {
            if (!mousePresentOnce)
            {
                _ = Input.mousePresent;
                autoMouseDragButton.SetActive(true);
                // OnClickAutoMouseDragButton ignores clicks until this has run.
                mousePresentOnce = true;
            }
        }

        /// <summary>Updates the labels of the options menu buttons if the localization language changed.</summary>
        /// <param name = "localizationChanged">Whether the localization language changed since <see cref = "ProcessUpdate" /> was last called.</param>
        private void AdaptButtonLabels(bool localizationChanged)
        {
            if (!localizationChanged)
                return;

            backButtonLabel.text = localization.BackButtonLabel;
            creditsButtonLabel.text = localization.CreditsButtonLabel;
            musicVolumeLabel.text = localization.MusicVolumeLabel;
            effectsVolumeLabel.text = localization.EffectsVolumeLabel;
            autoMouseDragLabel.text = localization.AutoMouseDraggingLabel;
            maximumCellSizeLabel.text = localization.MaximumCellSizeLabel;
            displayModeLabel.text = localization.DisplayModeLabel;
            resolutionLabel.text = localization.ResolutionLabel;
            colorThemeLabel.text = localization.ColorThemeLabel;
            colorThemeEditButtonText.text = localization.EditThemeLabel;
            alternateThemeLabel.text = localization.AlternateThemeLabel;
            alternateThemeEditButtonText.text = localization.EditThemeLabel;
            themeSwapIntervalLabel.text = localization.ThemeSwapIntervalLabel;
        }

        /// <summary>Updates the texts and they enabled statuses of the values of the options menu buttons according to the saved settings.</summary>
        /// <param name = "localizationChanged">Whether the localization language changed since <see cref = "ProcessUpdate" /> was last called.</param>
        /// <param name = "immediate">Whether to skip visual animations (this is <see langword="true" /> only during initialization).</param>
        private void AdaptButtonTextsAndInteractivity(bool localizationChanged, bool immediate)
        {
            // Auto Drag
            autoMouseDragText.text = LocalData.AutoMouseDrag ? localization.OnText : localization.OffText;
            // Music Volume
            UpdateSlider(ref lastUIMusicVolume, RealVolumeToUIVolume(LocalData.MusicVolume), 0, cellSizeLevels, musicVolumeText, musicVolumeDecreaseButton, musicVolumeIncreaseButton, cellSizeLevels, true);
            // Effects Volume
            UpdateSlider(ref lastUIEffectsVolume, RealVolumeToUIVolume(LocalData.EffectsVolume), 0, cellSizeLevels, effectsVolumeText, effectsVolumeDecreaseButton, effectsVolumeIncreaseButton, cellSizeLevels, true);
            // Maximum Cell Size
            UpdateSlider(ref lastMaximumCellSize, CameraMinSizeToMaximumCellSize(LocalData.CameraMinSize), 1, cellSizeLevels, maximumCellSizeText, maximumCellSizeDecreaseButton, maximumCellSizeIncreaseButton);
            // Display Mode
            displayModeText.text = Screen.fullScreen ? localization.FullscreenModeText : localization.WindowedModeText;
            // Resolution
            if (localizationChanged || lastResWidth != Screen.width || lastResHeight != Screen.height)
                resolutionText.text = localization.GetResolutionDescription(Screen.width, Screen.height);
            // Cached every call, so the text is rebuilt only when the size or the language
            // changes.
            lastResWidth = Screen.width;
            lastResHeight = Screen.height;

            // Theme Swap Interval
            UpdateThemeSwapIntervalUI(localizationChanged, immediate);
            // The indicators mark which slot applies to the current puzzle.
            var useAlternateTheme = ThemesData.ShouldUseAlternateThemeForPuzzle(playManager.CurrentPuzzleIndex);
            if (localizationChanged || lastShouldUseAlternateThemeForPuzzle != useAlternateTheme)
            {
                colorThemeActivationIndicator.enabled = !useAlternateTheme;
                alternateThemeActivationIndicator.enabled = useAlternateTheme;
            }
            lastShouldUseAlternateThemeForPuzzle = useAlternateTheme;

            // Color Themes
            var alternateInteractable = ThemesData.ThemeSwapInterval > 0;
            var altTextColor = alternateInteractable ? referenceTextColors.normalColor : referenceTextColors.disabledColor;
            if (alternateThemeText.color != altTextColor)
            {
                // Blends from the color captured when interactivity changed. Example: 0.05 s into
                // a 0.1 s fade, SmoothStep(0, 1, 0.5) = 0.5.
                alternateThemeLabel.color = alternateThemeText.color = immediate ? altTextColor : Color.Lerp(lastAlternateThemeTextColor, altTextColor, Mathf.SmoothStep(0f, 1f, (Time.time - lastAlternateThemeInteractivityChanged) / referenceTextColors.fadeDuration));
            }

            if (localizationChanged || ThemesData.ColorTheme != lastColorTheme)
                HandleThemeUIChange(ThemeSlot.COLOR_THEME, ThemesData.ColorTheme, colorThemeText, colorThemeEditButton);
            lastColorTheme = ThemesData.ColorTheme;
            if (localizationChanged || ThemesData.AlternateColorTheme != lastAlternateTheme)
                HandleThemeUIChange(ThemeSlot.ALTERNATE_THEME, ThemesData.AlternateColorTheme, alternateThemeText, alternateThemeEditButton);
            lastAlternateTheme = ThemesData.AlternateColorTheme;
            
            UpdateThemeEditButtonColors();
            // The editor follows the slot's current theme ID every frame, so a theme change in
            // that slot retargets it.
            if (themeSlotToEdit != ThemeSlot.NONE)
                colorThemeEditor.SetThemeToEdit(themeSlotToEdit == ThemeSlot.COLOR_THEME ? ThemesData.ColorTheme : ThemesData.AlternateColorTheme);
            ColorThemeEditor.IsExpanded = themeSlotToEdit != ThemeSlot.NONE;

            // Switching directly between slots replays the fade, unless the content is scrolled
            // beyond the reachable range.
            var forceFade = lastThemeSlotToEdit != themeSlotToEdit && lastThemeSlotToEdit != ThemeSlot.NONE && themeSlotToEdit != ThemeSlot.NONE && GetCurrentScroll() <= GetMaxScroll(false);
            lastThemeSlotToEdit = themeSlotToEdit;
            if (lastShowColorEditor != ColorThemeEditor.IsExpanded || forceFade)
            {
                lastShowColorEditor = ColorThemeEditor.IsExpanded;
                // The old routine must stop before the new one starts. Otherwise it would clear
                // colorEditorFadeRoutine on finishing.
                if (colorEditorFadeRoutine != null)
                    StopCoroutine(colorEditorFadeRoutine);
                colorEditorFadeRoutine = StartCoroutine(FadeColorEditorRoutine(ColorThemeEditor.IsExpanded, immediate));
            }
            
            // Option buttons ignore clicks while any editor fade is running.
            optionButtonsCanvasGroup.blocksRaycasts = colorEditorFadeRoutine == null;
        }

        /// <summary>The coroutine that makes the color theme editor appear or disappear.</summary>
        /// <param name = "activate">Whether to show or hide the editor.</param>
        /// <param name = "immediate">Whether to skip visual animations (this is <see langword="true" /> only during initialization).</param>
        private IEnumerator FadeColorEditorRoutine(bool activate, bool immediate)
        {
            // Input is enabled or disabled at once, before any alpha change.
            colorEditorCanvasGroup.interactable = activate;
            colorEditorCanvasGroup.blocksRaycasts = activate;
            var startTime = Time.time;
            var scrollbarStartAlpha = scrollbarCanvasGroup.alpha;
            // Order: the scrollbar fades out, the editor fades and scrolls, then the scrollbar
            // fades back in.
            while (!FadeHelper(scrollbarCanvasGroup, scrollbarStartAlpha, 0f, startTime, scrollbarFadeTime, immediate))
                yield return null;
            if (activate && !colorEditorTransform.gameObject.activeSelf)
            {
                colorEditorTransform.gameObject.SetActive(true);
                // Waits a frame after activation so the layout includes the editor before
                // GetMaxScroll reads its offsets.
                yield return null;
            }

            startTime = Time.time;
            var startAlpha = colorEditorCanvasGroup.alpha;
            var targetAlpha = activate ? 1 : 0;
            var startY = GetCurrentScroll();
            var targetY = GetMaxScroll(activate);
            for (;;)
            {
                var t = (Time.time - startTime) / colorEditorFadeTime;
                colorEditorCanvasGroup.alpha = immediate ? targetAlpha : Mathf.SmoothStep(startAlpha, targetAlpha, t);
                // Opening always scrolls towards the editor. Closing scrolls only if the content
                // is now past the new maximum.
                if (!immediate && (activate || startY > targetY))
                    optionsScrollRect.content.anchoredPosition = new Vector2(optionsScrollRect.content.anchoredPosition.x, Mathf.SmoothStep(startY, targetY, t));
                if (immediate || t >= 1f)
                    break;
                yield return null;
            }
            if (!activate && colorEditorTransform.gameObject.activeSelf)
            {
                colorEditorTransform.gameObject.SetActive(false);
                // Waits a frame so layout drops the editor before the scrollbar returns.
                yield return null;
            }

            startTime = Time.time;
            scrollbarStartAlpha = scrollbarCanvasGroup.alpha;
            while (!FadeHelper(scrollbarCanvasGroup, scrollbarStartAlpha, 1f, startTime, scrollbarFadeTime, immediate))
                yield return null;
            // Cleared only at the end. AdaptButtonTextsAndInteractivity keeps raycasts blocked
            // until then.
            colorEditorFadeRoutine = null;
        }

        private float GetCurrentScroll()
        {
            return optionsScrollRect.content.anchoredPosition.y;
        }

        private float GetMaxScroll(bool editorActive)
        {
            // Example: padding 20, bottom offset -900 and viewport 600 give 320. Content shorter
            // than the viewport gives 0.
            return Mathf.Max(0f, colorEditorScrollPadding + Mathf.Abs(editorActive ? colorEditorTransform.offsetMin.y : lastTransformBeforeColorEditor.offsetMin.y) - optionsScrollRect.viewport.rect.height);
        }

        /// <summary>Helper method for animating changes to scrollbar alpha.</summary>
        /// <param name = "toUpdate">The object to update.</param>
        /// <param name = "startAlpha">The value to start from.</param>
        /// <param name = "targetAlpha">The destination value.</param>
        /// <param name = "startTime">The time when the animatio nstarted.</param>
        /// <param name = "fadeDuration">How long the animation should last.</param>
        /// <param name = "immediate">Whether to skip visual animations (this is <see langword="true" /> only during initialization).</param>
        /// <returns>Whether the animation is done.</returns>
        private static bool FadeHelper(CanvasGroup toUpdate, float startAlpha, float targetAlpha, float startTime, float fadeDuration, bool immediate)
        {
            var t = (Time.time - startTime) / fadeDuration;
            toUpdate.alpha = immediate ? targetAlpha : Mathf.SmoothStep(startAlpha, targetAlpha, t);
            return immediate || t >= 1f;
        }

        /// <summary>Used to determine what maximum cell size UI value corresponds to a camera size setting in the range <c>[5; 5 + <see cref = "cameraSizeIncreasePerLevel" /> * <see cref = "cellSizeLevels" />]</c>.</summary>
        /// <param name = "cameraMinSize">The camera size setting.</param>
        /// <returns>The corresponding value that should be displayed as the maximum cell size in the options menu.</returns>
        private static int CameraMinSizeToMaximumCellSize(float cameraMinSize)
        {
            // Example: a camera size 2 above the minimum gives 10 - round(2 / (2/3)) = 10 - 3 = 7.
            return cellSizeLevels - Mathf.RoundToInt((cameraMinSize - VisualConstants.cameraMinSizeMinValue) / cameraSizeIncreasePerLevel);
        }

        /// <summary>Used to determine what camera size setting should be saved if a maximum cell size UI value is chosen.</summary>
        /// <param name = "maximumCellSize">The maximum cell size setting.</param>
        /// <returns>The corresponding camera size.</returns>
        private static float MaximumCellSizeToCameraMinSize(int maximumCellSize)
        {
            // Example: level 7 gives the minimum + 3 × 2/3 = minimum + 2.
            return VisualConstants.cameraMinSizeMinValue + (cellSizeLevels - maximumCellSize) * cameraSizeIncreasePerLevel;
        }

        /// <summary>Used to determine what music or effects volume settings should be saved if a volume UI value is chosen. Inverse of <see cref = "RealVolumeToUIVolume" />.</summary>
        /// <param name = "uiVolume">The volume UI volume setting in the range <c>[0; <see cref = "cellSizeLevels" />]</c>.</param>
        /// <returns>The corresponding music or effects volume value between <c>0.0001</c> (inaudible) and <c>1</c> (maximum).</returns>
        private static float UIVolumeToRealVolume(int uiVolume)
        {
            // Example: level 5 gives 0.0001 + 0.9999 × 0.5 = 0.50005. Level 0 gives the 0.0001
            // floor, which counts as muted.
            return Mathf.Lerp(0.0001f, 1f, 1f * uiVolume / cellSizeLevels);
        }

        /// <summary>Used to determine what volume UI value corresponds to a music or effects volume setting in the range <c>[0.0001; 1]</c>. Inverse of <see cref = "UIVolumeToRealVolume" />.</summary>
        /// <param name = "realVolume">The music or effects volume setting between <c>0.0001</c> and <c>1</c> (values below are handled as the minimum and values above 1 are handled as the maximum).</param>
        /// <returns>The corresponding UI volume value between 0 (lowest, muted) and <see cref = "cellSizeLevels" /> (highest, maximum).</returns>
        private static int RealVolumeToUIVolume(float realVolume)
        {
            // InverseLerp clamps, so values outside [0.0001, 1] map to 0 or 10. Example: 0.50005
            // gives 5.
            return Mathf.RoundToInt(Mathf.InverseLerp(0.0001f, 1f, realVolume) * cellSizeLevels);
        }

        /// <summary>Updates a value text and the possibley enabled statuses of its decrease and increase buttons.</summary>
        /// <param name = "lastValue">The previously displayed value.</param>
        /// <param name = "currentValue">The value that should be displayed now.</param>
        /// <param name = "minValue">The minimum allowed value of the setting.</param>
        /// <param name = "maxValue">The maximum allowed value of the setting.</param>
        /// <param name = "valueText">The <c>Text (TMP)</c> component that displays the value.</param>
        /// <param name = "decreaseBtn">The "<c>Button</c>" component of the decrease button.</param>
        /// <param name = "increaseBtn">The "<c>Button</c>" component of the increase button.</param>
        /// <param name = "displayValueMultiplier">An optional multiplier that should be used when displaying the value.</param>
        /// <param name = "displayPercentageSign">Whether to display the percentage sign after the value.</param>
        private static void UpdateSlider(ref int lastValue, int currentValue, int minValue, int maxValue, TMPro.TextMeshProUGUI valueText, Button decreaseBtn, Button increaseBtn, int displayValueMultiplier = 1, bool displayPercentageSign = false)
        {
            // Text and button states change only when the level changes. A language change does
            // not affect these numeric texts.
            if (lastValue == currentValue)
                return;
            lastValue = currentValue;

            // Example: level 7 with multiplier 10 and the percent sign shows "70%".
            valueText.text = (currentValue * displayValueMultiplier) + (displayPercentageSign ? "%" : "");
            decreaseBtn.interactable = currentValue > minValue;
            increaseBtn.interactable = currentValue < maxValue;
        }

        private void UpdateThemeSwapIntervalUI(bool localizationChanged, bool immediate)
        {
            if (localizationChanged || lastThemeSwapIntervalValue != ThemesData.ThemeSwapInterval)
                themeSwapIntervalText.text = localization.GetThemeSwapIntervalText(ThemesData.ThemeSwapInterval);
            
            // The alternate slot shows Off at interval 0, so its text and interactivity must
            // follow interval changes.
            if (lastThemeSwapIntervalValue != ThemesData.ThemeSwapInterval)
            {
                HandleThemeUIChange(ThemeSlot.ALTERNATE_THEME, ThemesData.AlternateColorTheme, alternateThemeText, alternateThemeEditButton);
                alternateThemeCanvasGroup.interactable = ThemesData.ThemeSwapInterval > 0;
                alternateThemeCanvasGroup.blocksRaycasts = ThemesData.ThemeSwapInterval > 0;
                lastAlternateThemeInteractivityChanged = Time.time;
                lastAlternateThemeTextColor = alternateThemeText.color;
            }

            // While swapping is on and both slots hold the same theme, the interval control is
            // locked.
            var swapIntervalInteractable = ThemesData.ThemeSwapInterval < 1 || ThemesData.ColorTheme != ThemesData.AlternateColorTheme;
            if (lastSwapIntervalInteractable != swapIntervalInteractable)
            {
                themeSwapIntervalCanvasGroup.interactable = swapIntervalInteractable;
                themeSwapIntervalCanvasGroup.blocksRaycasts = swapIntervalInteractable;
                lastSwapIntervalInteractivityChanged = Time.time;
                lastSwapIntervalTextColor = themeSwapIntervalText.color;
            }

            var textColor = swapIntervalInteractable ? referenceTextColors.normalColor : referenceTextColors.disabledColor;
            if (themeSwapIntervalText.color != textColor)
            {
                themeSwapIntervalLabel.color = themeSwapIntervalText.color = immediate ? textColor : Color.Lerp(lastSwapIntervalTextColor, textColor, Mathf.SmoothStep(0f, 1f, (Time.time - lastSwapIntervalInteractivityChanged) / referenceTextColors.fadeDuration));
            }
            lastThemeSwapIntervalValue = ThemesData.ThemeSwapInterval;
            lastSwapIntervalInteractable = swapIntervalInteractable;
        }

        private void HandleThemeUIChange(ThemeSlot changedSlot, string themeID, TMPro.TextMeshProUGUI themeText, Button editButton)
        {
            // The alternate slot shows the Off text whenever swapping is disabled.
            var isAltThemeOffText = ThemesData.ThemeSwapInterval < 1 && changedSlot == ThemeSlot.ALTERNATE_THEME;
            themeText.text = isAltThemeOffText ? localization.OffText : localization.GetColorThemeName(themeID);

            // Only custom themes can be edited. A slot losing that closes the editor.
            var editable = !isAltThemeOffText && ThemesData.GetCustomThemeIndex(themeID) > -1;
            editButton.interactable = editable;
            if (themeSlotToEdit == changedSlot && !editable)
                themeSlotToEdit = ThemeSlot.NONE;
        }

        private void UpdateThemeEditButtonColors()
        {
            colorThemeEditButtonImage.fillCenter = themeSlotToEdit == ThemeSlot.COLOR_THEME;
            alternateThemeEditButtonImage.fillCenter = themeSlotToEdit == ThemeSlot.ALTERNATE_THEME;
            // The selected, filled edit button uses BackgroundColor for its text; the other uses
            // MenuUIColor.
            colorThemeEditButtonText.color = colorThemeEditButtonRenderer.GetColor() * (themeSlotToEdit == ThemeSlot.COLOR_THEME ? puzzleLoader.ColorConfig.BackgroundColor : puzzleLoader.ColorConfig.MenuUIColor);
            alternateThemeEditButtonText.color = alternateThemeEditButtonRenderer.GetColor() * (themeSlotToEdit == ThemeSlot.ALTERNATE_THEME ? puzzleLoader.ColorConfig.BackgroundColor : puzzleLoader.ColorConfig.MenuUIColor);
        }

        /// <summary>Called when the options menu was just shown or hidden.</summary>
        /// <param name = "visible">Whether the options menu is shown.</param>
        public void OnOptionsMenuVisibilityChanged(bool visible)
        {
            // Showing the menu forces a full update with no animations.
            if (visible)
                ProcessUpdate(true);
        }

        #region CollectionSystem
        /// <summary>Called when the display mode setting button is clicked.</summary>
        public void OnClickDisplayButton()
        {
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            resolutionChecker.ToggleFullscreen();
        }

        /// <summary>Called when the resolution setting button is clicked.</summary>
        /// <param name = "advance">Whether the next resolution setting should be chosen or the last, the meaningful difference being which arrow was clicked.</param>
        public void OnClickResolutionButton(bool advance)
        {
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            resolutionChecker.SwitchResolution(advance);
        }

        /// <summary>Called when the music volume setting button is clicked.</summary>
        /// <param name = "increaseVolume">Becomes <see langword="true" /> if the right arrow button is clicked.</param>
        public void OnClickMusicVolumeButton(bool increaseVolume)
        {
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            // Rounding through the UI level snaps the volume to exact steps. Example: 0.37 gives
            // level 4, then 5, then 0.50005. Past either end, Lerp clamps the result.
            LocalData.MusicVolume = UIVolumeToRealVolume(RealVolumeToUIVolume(LocalData.MusicVolume) + (increaseVolume ? 1 : -1));
            storageManager.ApplyCurrentSoundSettings();
        }

        /// <summary>Called when the effects volume setting button is clicked.</summary>
        /// <param name = "increaseVolume">Becomes <see langword="true" /> if the right arrow button is clicked.</param>
        public void OnClickEffectsVolumeButton(bool increaseVolume)
        {
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            LocalData.EffectsVolume = UIVolumeToRealVolume(RealVolumeToUIVolume(LocalData.EffectsVolume) + (increaseVolume ? 1 : -1));
            storageManager.ApplyCurrentSoundSettings();
        }

        /// <summary>Called when the maximum cell size setting button is clicked.</summary>
        /// <param name = "increaseCellSize">Becomes <see langword="true" /> if the right arrow button is clicked.</param>
        public void OnClickMaxCellSizeButton(bool increaseCellSize)
        {
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            // Levels beyond 1..10 map outside the valid camera range; the CameraMinSize setter
            // clamps them.
            LocalData.CameraMinSize = MaximumCellSizeToCameraMinSize(CameraMinSizeToMaximumCellSize(LocalData.CameraMinSize) + (increaseCellSize ? 1 : -1));
        }
        #endregion

        #region MiscSystem
        /// <summary>Called when the auto-mouse-drag setting button is clicked.</summary>
        public void OnClickAutoMouseDragButton()
        {
            // Ignored until HandleAutoMouseDragVisibility has run at least once.
            if (mousePresentOnce)
            {
                globalAudioSource.PlayOptionsRegularButtonSound(true);
                LocalData.AutoMouseDrag = !LocalData.AutoMouseDrag;
            }
        }

        public void OnClickColorThemeChange(bool isRightButton)
        {
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            ThemesData.ColorTheme = ThemesData.GetNextColorThemeID(ThemesData.ColorTheme, isRightButton, null);
        }

        public void OnClickAlternateThemeChange(bool isRightButton)
        {
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            ThemesData.AlternateColorTheme = ThemesData.GetNextColorThemeID(ThemesData.AlternateColorTheme, isRightButton, null);
        }

        public void OnClickThemeSwapIntervalChange(bool isRightButton)
        {
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            var interval = ThemesData.ThemeSwapInterval;
            // Wraps at both ends: left from 0 goes to 20, right from 20 goes to 0. A stored
            // interval above 20 goes to 0 on right and to 20 on left.
            if (!isRightButton && ThemesData.ThemeSwapInterval <= 0)
                ThemesData.ThemeSwapInterval = themeSwapIntervalLevels;
            else if (isRightButton && ThemesData.ThemeSwapInterval >= themeSwapIntervalLevels)
                ThemesData.ThemeSwapInterval = 0;
            else
                ThemesData.ThemeSwapInterval = Mathf.Clamp(ThemesData.ThemeSwapInterval + (isRightButton ? 1 : -1), 0, themeSwapIntervalLevels);
            if (interval <= 0 && ThemesData.ThemeSwapInterval > 0 && ThemesData.ColorTheme == ThemesData.AlternateColorTheme)
                ThemesData.AlternateColorTheme = ThemesData.ColorTheme == "Light" ? "Dark" : "Light"; // Making sure theme swapping isn't turned on while the two themes are the same
        }

        public void OnEndClickOnPotentialThemeChangingButton()
        {
            // Graphics reload only when the loaded theme differs from the one now chosen for the
            // current puzzle.
            if (puzzleLoader.LoadedColorThemeID != ThemesData.GetThemeForPuzzle(playManager.CurrentPuzzleIndex))
                puzzleSwitcher.ReloadPuzzleGraphics();
        }

        public void OnClickEditTheme(bool isAlternateTheme)
        {
            if (ThemesData.GetCustomThemeIndex(isAlternateTheme ? ThemesData.AlternateColorTheme : ThemesData.ColorTheme) > -1)
            {
                globalAudioSource.PlayOptionsRegularButtonSound(true);
                var thisSlot = isAlternateTheme ? ThemeSlot.ALTERNATE_THEME : ThemeSlot.COLOR_THEME;
                // Clicking the slot already being edited closes the editor.
                themeSlotToEdit = themeSlotToEdit == thisSlot ? ThemeSlot.NONE : thisSlot;
            }
        }
        #endregion
    }
}
