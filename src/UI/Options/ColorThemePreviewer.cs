/*
 * Shows a live preview of the custom theme being edited, using the static selection on
 * ColorThemeEditor. The background, UI icons, digit, edges and a sample cell are colored from
 * ThemesData. It updates on Start, on UpdateImmediately and on every LateUpdate while the options
 * menu is visible. Each graphic's color is assigned only when its cached HSV value changes, and
 * the theme name only when the language or the edited theme ID changes.
 */
using Puzzles;
using Storage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace UI.Options
{
	public class ColorThemePreviewer : MonoBehaviour
	{
		[SerializeField]
		private OptionsMenuManager optionsMenuManager;

		[SerializeField]
		private Graphic background;

		[SerializeField]
		private Graphic[] edges = new Graphic[0];

		[SerializeField]
		private TextMeshProUGUI previewText;

		[SerializeField]
		private TextMeshProUGUI themeText;

		[SerializeField]
		private Graphic[] interfaceIcons = new Graphic[0];

		[SerializeField]
		private Graphic cell;

		[SerializeField]
		private Graphic digit;

		private IStrings localization;

		/// <summary>
		/// Per-target caches starting at the default HSV32. A graphic keeps its scene color until a
		/// read value differs from its cache.
		/// </summary>
		private HSV32 lastBG;
		private HSV32 lastUI;
		private HSV32 lastCell;
		private HSV32 lastDigit;
		private HSV32 lastEdge;
		private string lastThemeToEditID;


		public void UpdateImmediately()
		{
			Adapt();
		}

		private void Start()
		{
			Adapt();
		}

		private void LateUpdate()
		{
			if (optionsMenuManager.IsOptionsMenuVisible) { Adapt(); }
		}


		private void Adapt()
		{
			bool localizationChanged = localization != Strings.Current;
			localization = Strings.Current;

			AdaptLabels(localizationChanged);
			AdaptColors(localizationChanged);
		}

		private void AdaptLabels(bool localizationChanged)
		{
			if (!localizationChanged) { return; }
			previewText.text = localization.ColorThemePreviewerLabel;
		}

		private void AdaptColors(bool localizationChanged)
		{
			int themeIndex = ColorThemeEditor.ThemeToEditIndex;

			SetColorIfNecessary(ref lastBG, ThemesData.GetColorInCustomConfig(themeIndex, EditableColor.Background), background);
			SetColorIfNecessary(ref lastUI, ThemesData.GetColorInCustomConfig(themeIndex, EditableColor.UI), interfaceIcons);
			// The sample cell shows whichever color is being edited. A negative enum value gives a
			// clear color instead.
			SetColorIfNecessary(ref lastCell, (int)ColorThemeEditor.CurrentColorToEdit >= 0 ? ThemesData.GetColorInCustomConfig(themeIndex, ColorThemeEditor.CurrentColorToEdit) : (HSV32)Color.clear, cell);
			// The digit and edges reuse the UI color, each with its own cache.
			SetColorIfNecessary(ref lastDigit, ThemesData.GetColorInCustomConfig(themeIndex, EditableColor.UI), digit);
			SetColorIfNecessary(ref lastEdge, ThemesData.GetColorInCustomConfig(themeIndex, EditableColor.UI), edges);


			if (localizationChanged || lastThemeToEditID != ColorThemeEditor.ThemeToEditID)
			{
				themeText.text = localization.GetColorThemeName(ColorThemeEditor.ThemeToEditID);
				lastThemeToEditID = ColorThemeEditor.ThemeToEditID;
			}
		}


		/// <summary>
		/// HSV32 values are compared first, and the conversion and graphic.color write happen only
		/// on a change.
		/// </summary>
		private static void SetColorIfNecessary(ref HSV32 previous, HSV32 current, Graphic graphic)
		{
			if (previous != current)
			{
				previous = current;
				graphic.color = (Color)current;
			}
		}

		private static void SetColorIfNecessary(ref HSV32 previous, HSV32 current, Graphic[] graphics)
		{
			if (previous != current)
			{
				previous = current;
				// A single cached value covers the whole array. An empty array just updates the
				// cache.
				foreach (Graphic graphic in graphics) { graphic.color = (Color)current; }
			}
		}
	}
}
