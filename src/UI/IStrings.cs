/*
 * Lists every text the game shows in one language, either as fixed labels or as methods that build
 * a text from a value such as a resolution, an interval, a theme ID or an editable color.
 */
using Puzzles;

namespace UI
{
	// The texts shown to the player in one language (see Strings.Current)
	public interface IStrings
	{
		string BackButtonLabel { get; }

		string CreditsButtonLabel { get; }

		string MusicVolumeLabel { get; }

		string EffectsVolumeLabel { get; }

		string AutoMouseDraggingLabel { get; }

		string OffText { get; }

		string OnText { get; }

		string DisplayModeLabel { get; }

		string WindowedModeText { get; }

		string FullscreenModeText { get; }

		string ResolutionLabel { get; }

		/// <summary>
		/// width and height are in pixels.
		/// </summary>
		string GetResolutionDescription(int width, int height);

		string MaximumCellSizeLabel { get; }

		string ColorThemeLabel { get; }

		string AlternateThemeLabel { get; }

		string ThemeSwapIntervalLabel { get; }

		string GetThemeSwapIntervalText(int interval);

		string EditThemeLabel { get; }

		string GetColorThemeName(string colorThemeID);

		/// <summary>
		/// Besides Background and UI, the value can be a root index 0, 1, 2 and so on, which has no
		/// named enum member.
		/// </summary>
		string GetNameOfEditableColor(EditableColor editableColor);

		string HueSliderLabel { get; }

		string SaturationSliderLabel { get; }

		string BrightnessSliderLabel { get; }

		string PresetLabel { get; }

		string ResetColorButtonLabel { get; }

		string ResetThemeButtonLabel { get; }

		string ColorThemePreviewerLabel { get; }

		string GetDemoText();

		/// <summary>
		/// A second demo text, separate from GetDemoText.
		/// </summary>
		string GetDemoTextForNonStoreHost();

		string ThankYouForPlayingText { get; }
	}
}
