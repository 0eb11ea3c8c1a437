/*
 * A ScriptableObject that holds one color theme: the colors for the background, UI, cells, press
 * and tutorial indicators and edges, fade and flash durations, and an array of root colors, all
 * exposed read-only. LoadEditableColorConfig rewrites most of these from an IEditableColorConfig.
 * It derives them from that config's BG and UI colors and its root list. Fields it does not touch
 * keep their serialized values, such as the flash color, indicator colors, soft-edge opacity,
 * timings and theme ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Utilities;

namespace Puzzles
{	
	public class ColorConfiguration : ScriptableObject
	{
	//================================
	//     DATA FIELDS
	//================================

		[SerializeField] private string builtInThemeID = string.Empty;
		[SerializeField] private bool canBeReplacedBySpecial = false;

		[SerializeField] private Color32 backgroundColor = new Color32(36, 30, 30, 255);
		[SerializeField] private Color32 puzzleCompleteColor = Color.white;
		[SerializeField] private Color32 gameUiColor = Color.white;
		[SerializeField] private Color32 menuUiColor = Color.white;
		[SerializeField] private Color32 nextPuzzleButtonFlashColor = Color.red;
		[SerializeField] private Color32 inactiveCellBackgroundColor = new Color32(36, 30, 30, 255);
		[SerializeField] private Color32 digitColor = Color.white;
		[SerializeField] private Color32 pressedCellColor = Color.white;
		[SerializeField] private Color32 invalidPressedCellColor = Color.white;
		[SerializeField] private Color32 highlitCellColor = Color.white;
		[SerializeField] private Color32 invalidHighlitCellColor = Color.white;
		[SerializeField] private Color32 validPressIndicatorColorMultiplier = new Color32(190, 190, 190, 110);
		[SerializeField] private Color32 invalidPressIndicatorColor = new Color32(100, 100, 100, 110);
		[SerializeField] private Color32 pressIndicatorFadeOutColor = Color.white;
		[SerializeField] private Color32 tutorialIndicatorColor = new Color32(240, 240, 240, 225);
		/// <summary>
		/// Same RGB as the tutorial indicator color but with zero alpha, so fading toward it
		/// changes only opacity.
		/// </summary>
		[SerializeField] private Color32 tutorialIndicatorFadeOutColor = new Color32(240, 240, 240, 0);
		[SerializeField] private Color32 hardEdgeColor = Color.white;
		[SerializeField] private Color32 softEdgeColor = Color.white;
		/// <summary>
		/// DynamicBorderEdge uses this as the Lerp factor from a root cell's default background
		/// color toward SoftEdgeColor. At 0 an edge takes the cell color, and at 1 it takes
		/// SoftEdgeColor.
		/// </summary>
		[SerializeField, Range(0f, 1f)] private float softEdgeOpacity;

		/// <summary>
		/// The Inspector slider limits each of these durations to the range 0 to 10.
		/// </summary>
		[SerializeField, Range(0f, 10f)] private float colorFadeTime = 0.35f;
		[SerializeField, Range(0f, 10f)] private float puzzleCompleteFlashFadeInTime = 0.4f;
		[SerializeField, Range(0f, 10f)] private float puzzleCompleteFlashFadePauseTime = 0.9f;
		[SerializeField, Range(0f, 10f)] private float puzzleCompleteFlashFadeOutTime = 0.7f;

		/// <summary>
		/// Starts empty, but LoadEditableColorConfig sets it to null when the editable config has
		/// no root list.
		/// </summary>
		[SerializeField] private Color32[] rootColors = new Color32[0];

	//================================
	//    FIELD ACCESSING PROPERTIES
	//================================

		public bool CanBeReplacedBySpecial
		{
			get
			{
				return canBeReplacedBySpecial;
			}
		}

		public string BuiltInThemeID
		{
			get
			{
				return builtInThemeID;
			}
		}

        public Color32 BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
        }

        public Color32 PuzzleCompleteColor
        {
            get
            {
                return puzzleCompleteColor;
            }
        }

		public Color32 GameUIColor
		{
			get
			{
				return gameUiColor;
			}
		}

		public Color32 MenuUIColor
		{
			get
			{
				return menuUiColor;
			}
		}

		public Color32 NextPuzzleButtonFlashColor
		{
			get
			{
				return nextPuzzleButtonFlashColor;
			}
		}

		public Color32 InactiveCellBackgroundColor
		{
			get
			{
				return inactiveCellBackgroundColor;
			}
		}

		public Color32 DigitColor
		{
			get
			{
				return digitColor;
			}
		}

		public Color32 PressedCellColor
		{
			get
			{
				return pressedCellColor;
			}
		}

		public Color32 InvalidPressedCellColor
		{
			get
			{
				return invalidPressedCellColor;
			}
		}

		public Color32 HighlitCellColor
		{
			get
			{
				return highlitCellColor;
			}
		}

		public Color32 InvalidHighlitCellColor
		{
			get
			{
				return invalidHighlitCellColor;
			}
		}

		public Color32 ValidPressIndicatorColorMultiplier
		{
			get
			{
				return validPressIndicatorColorMultiplier;
			}
		}

		public Color32 InvalidPressIndicatorColor
		{
			get
			{
				return invalidPressIndicatorColor;
			}
		}

		public Color32 PressIndicatorFadeOutColor
		{
			get
			{
				return pressIndicatorFadeOutColor;
			}
		}

		public Color32 TutorialIndicatorColor
		{
			get
			{
				return tutorialIndicatorColor;
			}
		}

		public Color32 TutorialIndicatorFadeOutColor
		{
			get
			{
				return tutorialIndicatorFadeOutColor;
			}
		}

		public Color32 HardEdgeColor
		{
			get
			{
				return hardEdgeColor;
			}
		}

		public Color32 SoftEdgeColor
		{
			get
			{
				return softEdgeColor;
			}
		}

		public float SoftEdgeOpacity
		{
			get
			{
				return softEdgeOpacity;
			}
		}

		public float ColorFadeTime
		{
			get
			{
				return colorFadeTime;
			}
		}

		public float PuzzleCompleteFlashFadeInTime
		{
			get
			{
				return puzzleCompleteFlashFadeInTime;
			}
		}

		public float PuzzleCompleteFlashFadePauseTime
		{
			get
			{
				return puzzleCompleteFlashFadePauseTime;
			}
		}

		public float PuzzleCompleteFlashFadeOutTime
		{
			get
			{
				return puzzleCompleteFlashFadeOutTime;
			}
		}

		public ReadOnlyCollection<Color32> GetRootColors()
		{
			// Gives null, not an empty collection, when rootColors is null. Array.AsReadOnly wraps
			// the array rather than copying it, so later in-place writes by
			// LoadEditableColorConfig show through an earlier returned view.
			return rootColors == null ? null : Array.AsReadOnly<Color32>(rootColors);
		}
		
	//================================
	//    METHODS
	//================================

		public void LoadEditableColorConfig(IEditableColorConfig editable)
		{
			// A null config leaves every field unchanged.
			if (editable == null)
				return;
            // BG drives the background and inactive-cell colors. UI drives the game UI, digits,
            // edges, pressed, highlighted and press-fade colors.
            backgroundColor = editable.BG;
			gameUiColor = editable.UI;
			digitColor = editable.UI;
			var roots = editable.Roots;
			if (roots != null)
			{
				// The array is reused when the length matches, so existing read-only views stay
				// live. A different count allocates a new array, which those views no longer see.
				if (rootColors == null || rootColors.Length != roots.Count)
					rootColors = new Color32[roots.Count];
				for (int i = 0; i < roots.Count; i++)
					rootColors[i] = roots[i];
			}
			else
				rootColors = null;
			// If background and game UI are at least 100 apart by ColourDistance, the menu reuses
			// the UI color. Otherwise GeneralUtilities.ContrastColor chooses using the dark
			// (36,30,30) and light (240,240,240) candidates.
			menuUiColor = GeneralUtilities.ColourDistance(backgroundColor, gameUiColor) >= 100f ? gameUiColor : GeneralUtilities.ContrastColor(backgroundColor, new Color32(36, 30, 30, 255), new Color32(240, 240, 240, 255));
			inactiveCellBackgroundColor = editable.BG;
			hardEdgeColor = softEdgeColor = pressedCellColor = highlitCellColor = pressIndicatorFadeOutColor = editable.UI;
			Color32 c = editable.UI;
			// The invalid-state colors are the UI color at 40% of its alpha, truncated by the byte
			// cast, for example 255 becomes 102.
			c.a = (byte)(0.4f * c.a);
			invalidPressedCellColor = invalidHighlitCellColor = c;
			// The puzzle-complete color comes from BG through HSV conversion.
			HSV d = editable.BG;
			d.V += d.V < 0.5f ? 0f : -0f;
			puzzleCompleteColor = d;
		}
	}
}
