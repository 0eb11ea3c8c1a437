/*
 * Lets the player edit one color at a time in a custom color theme. It offers hue, saturation and
 * brightness sliders, buttons that reset a color or the whole theme to a chosen preset, and
 * undo/redo kept separately for each theme. On Start, and on every LateUpdate while the options
 * menu is visible, ProcessUpdate reads the edited color from ThemesData and pushes it into the
 * sliders and value labels; localized texts are rewritten only when the language or the selection
 * changed. Slider callbacks write straight into ThemesData, and the slider reports its press start
 * and end so that HandleSliderPressEnded records one undo action for the whole drag. The static
 * ThemeToEditIndex, ThemeToEditID and CurrentColorToEdit are read by the previewer and picker
 * components, and edits to the theme of the current puzzle notify the options menu manager.
 */
using System;
using Audio;
using General;
using Puzzles;
using Storage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace UI.Options
{
    public class ColorThemeEditor : MonoBehaviour
    {
        [SerializeField]
        private OptionsMenuManager optionsMenuManager;

        [SerializeField]
        private PlayManager playManager;

        [SerializeField]
        private GlobalAudioSource globalAudioSource;

        [SerializeField]
        [Space]
        private TextMeshProUGUI colorInEditText;

        [SerializeField]
        private Button undoButton;

        [SerializeField]
        private Button redoButton;

        [SerializeField]
        private ColorEditorSlider hueSlider;

        [SerializeField]
        private TextMeshProUGUI hueSliderLabel;

        [SerializeField]
        private TextMeshProUGUI hueSliderValueIndicator;

        [SerializeField]
        private ColorEditorSlider saturationSlider;

        [SerializeField]
        private TextMeshProUGUI saturationSliderLabel;

        [SerializeField]
        private TextMeshProUGUI saturationSliderValueIndicator;

        [SerializeField]
        private ColorEditorSlider brightnessSlider;

        [SerializeField]
        private TextMeshProUGUI brightnessSliderLabel;

        [SerializeField]
        private TextMeshProUGUI brightnessSliderValueIndicator;

        [SerializeField]
        private TextMeshProUGUI presetLabel;

        [SerializeField]
        private TextMeshProUGUI presetText;

        [SerializeField]
        private TextMeshProUGUI resetColorLabel;

        [SerializeField]
        private TextMeshProUGUI resetThemeLabel;

        public static bool IsExpanded { get; set; }

        public static int ThemeToEditIndex { get; private set; }

        public static string ThemeToEditID { get; private set; }

        /// <summary>
        /// The setter rejects values whose integer is at or above maxEditableRootColors. Until the
        /// first Awake computes that limit, it is int.MinValue and every value is rejected.
        /// OnClickColorToEditChange assigns the backing field directly.
        /// </summary>
        public static EditableColor CurrentColorToEdit { get => colorToEdit; set { if ((int)value < maxEditableRootColors) { colorToEdit = value; } } }

        private IStrings localization;

        /// <summary>
        /// Held true while UpdateSliders writes slider values, so any change callbacks those writes
        /// trigger return early instead of counting as user edits.
        /// </summary>
        private bool ignoreSliderUpdates;

        /// <summary>
        /// Starts at int.MinValue so it differs from the initial colorToEdit, letting the first
        /// pass fill the color name label.
        /// </summary>
        private EditableColor lastColorToEdit = (EditableColor)int.MinValue;

        private HSV32 lastSliderValueIndicatorsColor = new HSV32(0, 0, 0, 0);

        private const int defaultMaxEditableRootColors = 9;

        /// <summary>
        /// Static and shared by all instances, with int.MinValue meaning not yet computed. The
        /// first Awake sets it to the larger of 9 and the highest number of Puzzle.root symbols
        /// found in any single puzzle.
        /// </summary>
        private static int maxEditableRootColors = int.MinValue;

        private static EditableColor colorToEdit = EditableColor.Background;

        /// <summary>
        /// The preset whose colors the reset buttons copy from, cycled by OnClickPresetChanged.
        /// </summary>
        private string lastPreset = "Dark";

        /// <summary>
        /// Starts true so the preset label is written on the first pass.
        /// </summary>
        private bool presetChanged = true;

        /// <summary>
        /// One stack per editable theme, indexed by theme index. It is empty until Start and is
        /// grown on demand by RegisterUndoAction.
        /// </summary>
        private UndoRedoStack[] undoStacks = new UndoRedoStack[0];


        private void Awake()
        {
            // Every Awake selects custom theme 0, while the root color count below is computed
            // only once.
            ThemeToEditIndex = 0;
            ThemeToEditID = ThemesData.GenerateArbitraryCustomThemeID(ThemeToEditIndex);
            if (maxEditableRootColors < 0)
			{
                maxEditableRootColors = defaultMaxEditableRootColors;
                // Example: puzzles holding 4, 12 and 7 root symbols give 12. If every puzzle holds
                // fewer than 9, the limit stays 9.
                for (int i = 0; i < playManager.Puzzles.Count; ++i)
				{
                    int editableRootColorsInPuzzle = 0;
                    foreach (int symbol in playManager.Puzzles.GetPuzzle(i).Data)
					{
                        if (symbol == Puzzle.root) { ++editableRootColorsInPuzzle; }
					}
                    maxEditableRootColors = Math.Max(maxEditableRootColors, editableRootColorsInPuzzle);
				}
			}
        }

        private void Start()
        {
            // ProcessUpdate runs once here so the labels and sliders are filled before the menu is
            // first shown.
            undoStacks = GeneralUtilities.MakeArrayOfDefaults<UndoRedoStack>(ThemesData.EditableColorThemesCount);
            ProcessUpdate();
        }

        private void LateUpdate()
        {
            if (optionsMenuManager.IsOptionsMenuVisible) { ProcessUpdate(); }
        }


        private void ProcessUpdate()
        {
            // Compares references to detect a language switch. The field starts null, so the first
            // call sees a change once Strings.Current is set.
            bool localizationChanged = localization != Strings.Current;
            localization = Strings.Current;

            AdaptButtonLabels(localizationChanged);
            AdaptButtonTextsAndInteractivity(localizationChanged);
        }

        private void AdaptButtonLabels(bool localizationChanged)
		{
            if (!localizationChanged) { return; }

            hueSliderLabel.text = localization.HueSliderLabel;
            saturationSliderLabel.text = localization.SaturationSliderLabel;
            brightnessSliderLabel.text = localization.BrightnessSliderLabel;
            presetLabel.text = localization.PresetLabel;
            resetColorLabel.text = localization.ResetColorButtonLabel;
            resetThemeLabel.text = localization.ResetThemeButtonLabel;
        }

        private void AdaptButtonTextsAndInteractivity(bool localizationChanged)
        {
            // The color name is rewritten only when the language or the edited color changed since
            // the previous pass.
            if (localizationChanged || lastColorToEdit != colorToEdit) { colorInEditText.text = localization.GetNameOfEditableColor(colorToEdit); }
            lastColorToEdit = colorToEdit;

            // Undo/Redo
            // ********
            UndoRedoStack currentStack = (ThemeToEditIndex < undoStacks.Length) ? undoStacks[ThemeToEditIndex] : null;
            // Each button is enabled only when the edited theme has a stack and that stack holds
            // an action in its direction.
            undoButton.interactable = currentStack != null && currentStack.CanUndo;
            redoButton.interactable = currentStack != null && currentStack.CanRedo;


            // Preset Text
            // ********
            if (lastPreset == ThemeToEditID)
			{
                // reset to "Dark" if current preset is the custom edited theme
                lastPreset = "Dark"; 
                presetChanged = true;
			}

            // presetChanged is cleared right after, so the label is written once per change rather
            // than every frame.
            if (localizationChanged || presetChanged) { presetText.text = localization.GetColorThemeName(lastPreset); }
            presetChanged = false;


            // Sliders
            // ********
            HSV32 colorToEditValue = ThemesData.GetColorInCustomConfig(ThemeToEditIndex, colorToEdit);
            // Values are re-read from ThemesData every pass, so changes from undo, reset or a
            // theme switch show up without any extra notification.
            UpdateSliders(colorToEditValue);
            UdpdateSliderValueIndicators(colorToEditValue);
        }

        private void UpdateSliders(HSV32 color)
        {
            // Each slider is assigned only when its value differs, which avoids needless writes
            // during a drag.
            ignoreSliderUpdates = true;
            if (hueSlider.value != color.H) { hueSlider.value = color.H; }
            if (saturationSlider.value != color.S) { saturationSlider.value = color.S; }
            if (brightnessSlider.value != color.V) { brightnessSlider.value = color.V; }
            ignoreSliderUpdates = false;
        }

        private void UdpdateSliderValueIndicators(HSV32 color)
        {
            // Indicator text is rebuilt only for components that differ from the cached color, and
            // the cache is then replaced.
            if (lastSliderValueIndicatorsColor.H != color.H) { hueSliderValueIndicator.text = color.H.ToString(); }
            if (lastSliderValueIndicatorsColor.S != color.S) { saturationSliderValueIndicator.text = color.S.ToString(); }
            if (lastSliderValueIndicatorsColor.V != color.V) { brightnessSliderValueIndicator.text = color.V.ToString(); }
            lastSliderValueIndicatorsColor = color;
        }


        public void OnOptionsMenuVisibilityChanged(bool visible)
		{
            if (visible) { ProcessUpdate(); }
        }

        public void SetThemeToEdit(string customThemeID)
		{
            // An unknown ID (index -1) leaves the selection unchanged, and the same ID returns at
            // once.
            if (ThemeToEditID == customThemeID) { return; }
            int index = ThemesData.GetCustomThemeIndex(customThemeID);
            if (index > -1)
			{
                ThemeToEditIndex = index;
                ThemeToEditID = customThemeID;
			}
		}


        public void OnClickColorToEditChange(bool isRightButton)
		{
            if (!IsExpanded) { return; }
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            // The counted root color limit and the direction are passed so the selection steps
            // within the editable range.
            colorToEdit = EditableColorUtilities.AdvanceEditableColor(colorToEdit, maxEditableRootColors, isRightButton);
		}

        public void OnClickPresetChanged(bool isRightButton)
		{
            if (!IsExpanded) { return; }
            globalAudioSource.PlayOptionsRegularButtonSound(true);
            // The edited theme's own ID is passed along; if it still comes back as the preset,
            // AdaptButtonTextsAndInteractivity resets the preset to "Dark".
            lastPreset = ThemesData.GetNextColorThemeID(lastPreset, isRightButton, ThemeToEditID);
            presetChanged = true;
        }

        public void OnClickUndoRedo(bool isRedo)
		{
            if (!IsExpanded || ThemeToEditIndex >= undoStacks.Length) { return; }

            UndoRedoStack pickedStack = undoStacks[ThemeToEditIndex];
            if (pickedStack == null || !(isRedo ? pickedStack.CanRedo : pickedStack.CanUndo)) { return; }

            globalAudioSource.PlayOptionsRegularButtonSound(true);
            // If the next action concerns a different color than the one shown, the first press
            // only switches the shown color to that one and returns. A second press then performs
            // the undo or redo, so the player sees which color changes.
            ColorEditUndoAction colorEditAction = ((isRedo) ? pickedStack.PeekRedo() : pickedStack.PeekUndo()) as ColorEditUndoAction;
            if (colorEditAction != null && colorEditAction.editedColor != CurrentColorToEdit)
            {
                CurrentColorToEdit = colorEditAction.editedColor;
                return;
            }

            // The modification is flagged for every undo or redo performed, whether the action is
            // a color edit or a theme reset.
            FlagModified(ThemeToEditIndex);
            if (isRedo) { pickedStack.Redo(); }
            else { pickedStack.Undo(); }
        }

        public void OnClickResetColor()
		{
            if (!IsExpanded) { return; }
            globalAudioSource.PlayOptionsRegularButtonSound(true);

            HSV32 previous = ThemesData.GetColorInCustomConfig(ThemeToEditIndex, CurrentColorToEdit);
            // The default comes from the selected preset, not the theme's own history. No undo
            // action is recorded when the color already equals it.
            HSV32 defaultValue = ThemesData.GetThemeConfigCopyWithID(lastPreset).GetEditableColor(CurrentColorToEdit);

            if (previous != defaultValue)
			{
                ThemesData.SetColorInCustomConfig(ThemeToEditIndex, CurrentColorToEdit, defaultValue);

                UndoRedoHistoryAction action = new ColorEditUndoAction(ThemeToEditIndex, CurrentColorToEdit, previous, defaultValue);
                RegisterUndoAction(ThemeToEditIndex, action, true);
			}
		}

        public void OnClickResetTheme()
		{
            if (!IsExpanded) { return; }
            globalAudioSource.PlayOptionsRegularButtonSound(true);

            EditableColorConfig previous = ThemesData.GetCustomConfigCopyWithIndex(ThemeToEditIndex);
            EditableColorConfig defaults = ThemesData.GetThemeConfigCopyWithID(lastPreset);

            // The copy of the previous config is kept inside the undo action so the whole theme
            // can be restored.
            if (!EditableColorUtilities.ConfigsMatch(previous, defaults))
			{
                ThemesData.CopyToCustomConfig(ThemeToEditIndex, defaults);

                UndoRedoHistoryAction action = new ColorThemeResetUndoAction(ThemeToEditIndex, previous, defaults);
                RegisterUndoAction(ThemeToEditIndex, action, true);
			}
		}


        public void OnHueSliderChanged(float hue)
		{
            // Flag pairs select the component: (true, false) is hue, (false, true) is saturation
            // and (false, false) is brightness.
            OnColorEditSliderChanged(true, false, hue, hueSlider);
		}

        public void OnSaturationSliderChanged(float saturation)
		{
            OnColorEditSliderChanged(false, true, saturation, saturationSlider);
        }

        public void OnBrightnessSliderChanged(float brightness)
        {
            OnColorEditSliderChanged(false, false, brightness, brightnessSlider);
        }

        /// <summary>
        /// Uses the theme and color captured at press start, so the action targets where the drag
        /// happened even if the selection changed meanwhile. No action is recorded when the drag
        /// ended at its starting value. flagModified is false because OnColorEditSliderChanged
        /// already flagged each step.
        /// </summary>
        public void HandleSliderPressEnded(HSV32 lastColorOnPressStart, int themeToEditIndexOnPressStart, EditableColor colorToEditOnPressStart)
		{
            HSV32 current = ThemesData.GetColorInCustomConfig(themeToEditIndexOnPressStart, colorToEditOnPressStart);
            if (current == lastColorOnPressStart) { return; }

            RegisterUndoAction(themeToEditIndexOnPressStart, new ColorEditUndoAction(themeToEditIndexOnPressStart,
                colorToEditOnPressStart, lastColorOnPressStart, current), false);
		}


        private void OnColorEditSliderChanged(bool hue, bool saturation, float sliderValue, ColorEditorSlider slider)
        {
            if (!IsExpanded || ignoreSliderUpdates) { return; }

            var previous = ThemesData.GetColorInCustomConfig(ThemeToEditIndex, colorToEdit);
            // Receives the value before this step, so on the first change of a press the slider
            // can remember the pre-drag color. It is called on every change.
            slider.HandlePotentialPressStart(previous, ThemeToEditIndex, colorToEdit);
            var current = previous;
            // The casts drop the fraction, for example 127.9 becomes 127, so tiny slider moves may
            // produce no change.
            if (hue) { current.H = (short)sliderValue; }
            else if (saturation) { current.S = (byte)sliderValue; }
            else { current.V = (byte)sliderValue; }

            // Only ThemesData is written here. The undo entry is added when the press ends.
            if (previous != current)
            {
                ThemesData.SetColorInCustomConfig(ThemeToEditIndex, colorToEdit, current);
                FlagModified(ThemeToEditIndex);
            }
        }

        private void RegisterUndoAction(int colorThemeIndex, UndoRedoHistoryAction action, bool flagModified)
		{
            // Grows the array so the index exists, for example from length 0 at index 2 to length
            // 3, with the new slots null until filled below.
            if (colorThemeIndex >= undoStacks.Length) { Array.Resize(ref undoStacks, colorThemeIndex + 1); }
            if (undoStacks[colorThemeIndex] == null) { undoStacks[colorThemeIndex] = new UndoRedoStack(); }

            undoStacks[colorThemeIndex].RegisterAction(action);
            if (flagModified) { FlagModified(colorThemeIndex); }
        }

        private void FlagModified(int colorThemeIndex)
		{
            // Notifies only when the edited theme is the custom theme assigned to the current
            // puzzle. An index of -1 means that puzzle's theme is not custom.
            int currentThemeIndex = ThemesData.GetCustomThemeIndex(ThemesData.GetThemeForPuzzle(playManager.CurrentPuzzleIndex));
            if (currentThemeIndex > -1 && currentThemeIndex == colorThemeIndex) { optionsMenuManager.NotifyCurrentColorThemeModified(); }
		}
    }
}
