/*
 * Holds the game's English UI text. EnglishStrings implements IStrings with fixed labels plus a
 * few methods that build text from numbers or IDs, and Strings.Current hands that one instance out
 * to callers.
 */
using System;
using UnityEngine;
using Player;
using Puzzles;
using Storage;
using Utilities;

namespace UI
{
	public sealed class EnglishStrings : IStrings
	{
		public string BackButtonLabel
		{
			get
			{
				return "Back";
			}
		}

		public string CreditsButtonLabel
		{
			get
			{
				return "Credits";
			}
		}

		public string MusicVolumeLabel
		{
			get
			{
				return "Music volume";
			}
		}

		public string EffectsVolumeLabel
		{
			get
			{
				return "Effects volume";
			}
		}

		public string AutoMouseDraggingLabel
		{
			get
			{
				return "Auto mouse dragging";
			}
		}

		public string OffText
		{
			get
			{
				return "Off";
			}
		}

		public string OnText
		{
			get
			{
				return "On";
			}
		}

		public string DisplayModeLabel
		{
			get
			{
				return "Display mode";
			}
		}

		public string WindowedModeText
		{
			get
			{
				return "Windowed";
			}
		}

		public string FullscreenModeText
		{
			get
			{
				return "Fullscreen";
			}
		}

		public string ResolutionLabel
		{
			get
			{
				return "Resolution";
			}
		}

		public string GetResolutionDescription(int width, int height)
		{
			// For example, 1920 and 1080 give "1920 x 1080".
			return width + " x " + height;
		}

		public string MaximumCellSizeLabel
		{
			get
			{
				return "Maximum cell size";
			}
		}

		public string ColorThemeLabel
		{
			get
			{
				// Label for the first theme slot; AlternateThemeLabel names the second.
				return "Color theme A";
			}
		}

		public string AlternateThemeLabel
		{
			get
			{
				return "Color theme B";
			}
		}

		public string ThemeSwapIntervalLabel
		{
			get
			{
				return "Swap themes";
			}
		}

		/// <summary>
		/// Zero or any negative interval reads Disabled, 1 reads Every puzzle, and 3 gives Every 3
		/// puzzles.
		/// </summary>
		public string GetThemeSwapIntervalText(int interval)
		{
			if (interval <= 0)
			{
				
				return "Disabled";
			}
			else if (interval == 1)
			{
				return "Every puzzle";
			}
			else
			{
				return "Every " + interval + " puzzles";
			}
		}

		public string EditThemeLabel
		{
			get
			{
				return "Edit";
			}
		}

		public string GetColorThemeName(string colorThemeID)
		{
			// Preset theme IDs map to a display name equal to the ID; any other ID is treated as a
			// custom theme and looked up by its index.
			switch (colorThemeID)
			{
				case "Dark":
					return "Dark";
				case "Light":
					return "Light";
				case "Wine":
					return "Wine";
				case "Cool":
					return "Cool";
				case "Rosy":
					return "Rosy";
				case "Desert":
					return "Desert";
				case "Deuteranopia":
					return "Deuteranopia";
				case "Protanopia":
					return "Protanopia";
				case "Tritanopia":
					return "Tritanopia";

				default: // Custom
					
					int customIndex = Storage.ThemesData.GetCustomThemeIndex(colorThemeID);

					if (customIndex > -1)
					{
						// Indices are zero-based, so index 0 is shown as Custom 1.
						return "Custom " + (customIndex + 1);
					}
					else
					{
						return "Dark"; // this shouldn't normally happen, but this is a safe fallback if it does
					}
			}
		}

		/// <summary>
		/// Background and UI get fixed names; every other enum value is shown by its integer value,
		/// so value 2 reads Root color 3 and any negative value reads Root color...
		/// </summary>
		public string GetNameOfEditableColor(EditableColor editableColor)
		{
			switch (editableColor)
			{
				case EditableColor.Background:
					return "Background color";
				
				case EditableColor.UI:
					return "Interface color";

				default:
					int col = (int)editableColor;

					if (col < 0)
					{
						return "Root color...";
					}
					else
					{
						return "Root color " + (col + 1);
					}
			}
		}

		public string HueSliderLabel
		{
			get
			{
				return "Hue";
			}
		}

		public string SaturationSliderLabel
		{
			get
			{
				return "Saturation";
			}
		}

		public string BrightnessSliderLabel
		{
			get
			{
				return "Brightness";
			}
		}

		public string PresetLabel
		{
			get
			{
				return "Preset theme";
			}
		}
		public string ResetColorButtonLabel
		{
			get
			{
				return "Reset color";
			}
		}

		public string ResetThemeButtonLabel
		{
			get
			{
				return "Reset theme";
			}
		}

		public string ResetThemeConfirmationText
		{
			get
			{
				return "Load all colors from preset?";
			}
		}

		public string YesText
		{
			get
			{
				return "Yes";
			}
		}

		public string NoText
		{
			get
			{
				return "No";
			}
		}

		public string ColorThemePreviewerLabel
		{
			get
			{
				return "Preview";
			}
		}

		/// <summary>
		/// Both demo texts put a blank line between paragraphs by joining Environment.NewLine
		/// twice.
		/// </summary>
		public string GetDemoText()
		{
			return "Thank you for playing the demo!" + Environment.NewLine + Environment.NewLine + "The full version contains 500 delicious handcrafted puzzles." + Environment.NewLine + Environment.NewLine + "Happy chaining!";
		}

		/// <summary>
		/// Variant of the demo text that also names where the full version can be obtained.
		/// </summary>
		public string GetDemoTextForNonStoreHost()
		{
			return "Thank you for playing Cardinal Chains!" + Environment.NewLine + Environment.NewLine + "The full version contains 500 delicious handcrafted puzzles and is available on itch.io, Steam, Google Play and the App Store." + Environment.NewLine + Environment.NewLine + "Happy chaining!";
		}

		public string ThankYouForPlayingText
		{
			get
			{
				return "Thank you for playing!";
			}
		}
	}

	/// <summary>
	/// Current always returns the single EnglishStrings instance created with this class, so every
	/// caller shares one object.
	/// </summary>
	public static class Strings
	{
		public static IStrings Current
		{
			get
			{
				return englishLocalization;
			}
		}

		/// <summary>
		/// Built once, when Strings is first used.
		/// </summary>
		readonly static IStrings englishLocalization = new EnglishStrings();

	}
}
