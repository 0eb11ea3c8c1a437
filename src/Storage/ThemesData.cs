/*
 * Keeps the player's theme settings in a single static instance saved as JSON: the current theme,
 * the alternate theme, the swap interval and the custom editable configs. Initialize must run
 * first. It maps the built-in ColorConfiguration assets by ID in display order and loads the file.
 * SanitizeValues then pads the custom slots, appends their IDs to the display order and builds the
 * ID-to-order map. Setters and lookups depend on that map. Setters mark the data dirty, and
 * SaveToStorage writes only after loading. Custom configs are handed out as copies, and changes go
 * through the index-based setters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Puzzles;
using Utilities;

namespace Storage
{
[Serializable]
public sealed class ThemesData
{
	private const string dataFileName = "/data_themes.json";

//================================
//     CONSTANTS
//================================

	public const string darkThemeID = "Dark";
	public const string lightThemeID = "Light";
	public const string wineThemeID = "Wine";
	public const string coolThemeID = "Cool";
	public const string rosyThemeID = "Rosy";
	public const string desertThemeID = "Desert";
	public const string deuteranopiaThemeID = "Deuteranopia";
	public const string protanopiaThemeID = "Protanopia";
	public const string tritanopiaThemeID = "Tritanopia";
	private const string customThemeIDPrefix = "Custom";

	/// <summary>
	/// Upper bound for the swap interval, enforced by the setter and on load.
	/// </summary>
	public const int themeSwapIntervalMaxValue = 999;
	/// <summary>
	/// Minimum number of custom slots. Loaded data with fewer is padded up to this.
	/// </summary>
	private const int defaultNumberOfCustomColorThemes = 5;

	/// <summary>
	/// A position in this list is a theme's display order. Built-in IDs come first, and
	/// SanitizeValues appends the custom IDs once, since Initialize runs only while hasLoaded is
	/// false.
	/// </summary>
	private static List<string> themeDisplayOrder = new List<string>()
	{
		darkThemeID,
		lightThemeID,
		wineThemeID,
		coolThemeID,
		rosyThemeID,
		desertThemeID,
		deuteranopiaThemeID,
		protanopiaThemeID,
		tritanopiaThemeID,
	};



//================================
//     DATA FIELDS
//================================

	[SerializeField] private int themeSwapInterval = 1;
	[SerializeField] private string colorTheme = darkThemeID;
	[SerializeField] private string alternateColorTheme = lightThemeID;
	/// <summary>
	/// Stored custom themes. After load there is one per slot, with no null entries.
	/// </summary>
	[SerializeField] private EditableColorConfig[] customColorConfigs = new EditableColorConfig[0];



//================================
//     FIELDS AND PROPERTIES
//================================

	private static ThemesData data = new ThemesData();
	private static bool hasLoaded = false;
	private static bool isDirty = false;

	/// <summary>
	/// The Dark config is the fallback for empty custom slots and out-of-range custom indices.
	/// </summary>
	private static ColorConfiguration darkColorConfig;
	private static EditableColorConfig darkEditableColorConfig;
	private static int firstCustomThemeDisplayOrder = 0; // smallest display order that corresponds to a custom theme rather than a built-in.
	/// <summary>
	/// Empty until SanitizeValues fills it. Until then the theme setters reject every ID.
	/// </summary>
	private static Dictionary<string, int> themeIDToDisplayOrder = new Dictionary<string, int>();
	private static Dictionary<string, ColorConfiguration> builtInThemeIDToColorConfig = new Dictionary<string, ColorConfiguration>();



//================================
//     PROPERTIES AND METHODS
//================================

	public static int ThemeSwapInterval
	{
		get
		{
			return data.themeSwapInterval;
		}
		set
		{
			// The value is clamped before comparing, for example 1500 becomes 999. Zero turns
			// swapping off.
			value = Mathf.Clamp(value, 0, themeSwapIntervalMaxValue);
			if (value != data.themeSwapInterval)
			{
				data.themeSwapInterval = value;
				isDirty = true;
			}
		}
	}

	public static string ColorTheme
	{
		get
		{
			return data.colorTheme;
		}
		set
		{
			// Null or unknown IDs are ignored, and an unchanged ID does not mark the data dirty.
			if (value != data.colorTheme && value != null && themeIDToDisplayOrder.ContainsKey(value))
			{
				data.colorTheme = value;
				isDirty = true;
			}
		}
	}

	public static string AlternateColorTheme
	{
		get
		{
			return data.alternateColorTheme;
		}
		set
		{
			if (value != data.alternateColorTheme && value != null && themeIDToDisplayOrder.ContainsKey(value))
			{
				data.alternateColorTheme = value;
				isDirty = true;
			}
		}
	}

	public static int EditableColorThemesCount
	{
		get
		{
			// Before loading it reports at least the default slot count. After loading
			// SanitizeValues guarantees the array has at least that many.
			return hasLoaded ? data.customColorConfigs.Length : Mathf.Max(defaultNumberOfCustomColorThemes, data.customColorConfigs == null ? 0 : data.customColorConfigs.Length);
		}
	}
	
	public static void Initialize(ColorConfiguration[] builtInColorConfigs)
	{
		if (!hasLoaded)
		{
			LoadBuiltInConfigs(builtInColorConfigs);
			
			data = StorageUtilities.LoadFromFile<ThemesData>(dataFileName, useDecipher: false); // assigns the loaded data to 'data' variable!
			// This must follow LoadBuiltInConfigs, because filling empty slots needs
			// darkColorConfig.
			SanitizeValues();
			hasLoaded = true;
		}
	}

	public static void SaveToStorage()
	{
		if (hasLoaded)
			StorageUtilities.SaveToFileIfDirty(data, dataFileName, ref isDirty, useCipher: false, prettyPrint: true);
	}
	
	private static void LoadBuiltInConfigs(ColorConfiguration[] builtInColorConfigs)
	{
		// Load built-in color configs from separate ScriptableObject files
		Dictionary<string, ColorConfiguration> builtInThemeIDToColorConfigScriptableObject = new Dictionary<string, ColorConfiguration>();
		if (builtInColorConfigs != null)
		{
			for (int i = 0; i < builtInColorConfigs.Length; i++)
			{
				// Null assets and empty IDs are skipped. For duplicate IDs the later asset wins.
				if (builtInColorConfigs[i] != null && !string.IsNullOrEmpty(builtInColorConfigs[i].BuiltInThemeID))
					builtInThemeIDToColorConfigScriptableObject[builtInColorConfigs[i].BuiltInThemeID] = builtInColorConfigs[i];
			}
		}

		// Build conversion dictionary in display order.
		for (int i = 0; i < themeDisplayOrder.Count; i++)
		{
			// Only IDs listed in themeDisplayOrder are kept, and they are inserted in display
			// order.
			ColorConfiguration cc;
			if (builtInThemeIDToColorConfigScriptableObject.TryGetValue(themeDisplayOrder[i], out cc))
				builtInThemeIDToColorConfig[themeDisplayOrder[i]] = cc;
		}

		// The Dark asset is required: the indexer throws KeyNotFoundException if it was not
		// supplied.
		darkColorConfig = builtInThemeIDToColorConfig[darkThemeID];
		darkEditableColorConfig = new EditableColorConfig(darkColorConfig);
	}

	private static void SanitizeValues()
	{
		// Array.Resize creates the array when it is null and pads with nulls, which the loop below
		// fills. Longer arrays are kept as they are.
		if (data.customColorConfigs == null || data.customColorConfigs.Length < defaultNumberOfCustomColorThemes)
			Array.Resize(ref data.customColorConfigs, defaultNumberOfCustomColorThemes);
		
		for (int i = 0; i < data.customColorConfigs.Length; i++)
		{
			if (data.customColorConfigs[i] == null)
				data.customColorConfigs[i] = new EditableColorConfig(darkColorConfig);
		}
		
		// With the 9 built-ins and 5 slots, Custom1 to Custom5 take orders 9 to 13.
		firstCustomThemeDisplayOrder = themeDisplayOrder.Count;
		for (int i = 0; i < data.customColorConfigs.Length; i++)
			themeDisplayOrder.Add(GenerateArbitraryCustomThemeID(i));
		themeIDToDisplayOrder = GeneralUtilities.IListToDictionaryWithIndexedValues(themeDisplayOrder);
		
		data.themeSwapInterval = Mathf.Clamp(data.themeSwapInterval, 0, themeSwapIntervalMaxValue);
		// Missing or unknown theme IDs fall back to Dark and Light.
		if (data.colorTheme == null || !themeIDToDisplayOrder.ContainsKey(data.colorTheme))
			data.colorTheme = darkThemeID;
		if (data.alternateColorTheme == null || !themeIDToDisplayOrder.ContainsKey(data.alternateColorTheme))
			data.alternateColorTheme = lightThemeID;
	}

	public static string GetThemeForPuzzle(int puzzleIndex)
	{
		if (!ShouldUseAlternateThemeForPuzzle(puzzleIndex))
			return data.colorTheme;
		else
			return data.alternateColorTheme;
	}

	public static bool ShouldUseAlternateThemeForPuzzle(int puzzleIndex)
	{
		// With an interval of 3, puzzles 0 to 2 give quotient 0 and use the main theme. Puzzles 3
		// to 5 give quotient 1 and use the alternate. Puzzles 6 to 8 return to the main theme.
		return data.themeSwapInterval > 0 && IntUtils.Mod(puzzleIndex / data.themeSwapInterval, 2) != 0;
	}

	public static string GenerateArbitraryCustomThemeID(int index)
	{
		// Index 0 gives "Custom1".
		return customThemeIDPrefix + (index + 1);
	}

	public static ColorConfiguration GetBuiltInColorConfiguration(string builtInThemeID)
	{
		ColorConfiguration ret;
		if (builtInThemeID != null && builtInThemeIDToColorConfig.TryGetValue(builtInThemeID, out ret))
			return ret;
		else
			return null;
	}

	public static EditableColorConfig GetThemeConfigCopyWithID(string themeID)
	{
		ColorConfiguration cc;
		// A built-in ID is copied into a new editable config. Any other ID is treated as custom,
		// and an unknown one resolves to index -1, which yields a copy of Dark.
		if (themeID != null && builtInThemeIDToColorConfig.TryGetValue(themeID, out cc))
			return new EditableColorConfig(cc);
		else
			return GetCustomConfigCopyWithIndex(GetCustomThemeIndex(themeID));
	}

	public static EditableColorConfig GetCustomConfigCopyWithIndex(int index)
	{
		// Callers always get a copy and never the stored instance. Out-of-range indices get a copy
		// of Dark.
		if (index < 0 || index >= data.customColorConfigs.Length)
			return darkEditableColorConfig.MakeCopy();
		else
			return data.customColorConfigs[index].MakeCopy();
	}
	
	public static HSV32 GetColorInCustomConfig(int customThemeIndex, EditableColor editableColor)
	{
		if (customThemeIndex >= 0 && customThemeIndex < data.customColorConfigs.Length)
			return data.customColorConfigs[customThemeIndex].GetEditableColor(editableColor);
		else
			return darkEditableColorConfig.GetEditableColor(editableColor);
	}
	
	public static void SetColorInCustomConfig(int customThemeIndex, EditableColor editableColor, HSV32 colorValue)
	{
		// Writes the color and marks the data dirty only for a valid slot whose color actually
		// changes.
		if (customThemeIndex >= 0 && customThemeIndex < data.customColorConfigs.Length && colorValue != data.customColorConfigs[customThemeIndex].GetEditableColor(editableColor))
		{
			data.customColorConfigs[customThemeIndex].SetEditableColor(editableColor, colorValue);
			isDirty = true;
		}
	}

	public static void CopyToCustomConfig(int customThemeIndex, IEditableColorConfig toCopy)
	{
		if (customThemeIndex >= 0 && customThemeIndex < data.customColorConfigs.Length)
		{
			// Marks the data dirty without checking whether anything changed.
			data.customColorConfigs[customThemeIndex].CopyEditableConfig(toCopy);
			isDirty = true;
		}
	}

	public static int ThemeIDToDisplayOrder(string themeID)
	{
		int ret;
		if (themeID != null && themeIDToDisplayOrder.TryGetValue(themeID, out ret))
			return ret;
		else
			return -1;
	}

	public static string DisplayOrderToThemeID(int themeOrder)
	{
		if (themeOrder < 0 || themeOrder >= themeDisplayOrder.Count)
			return null;
		else
			return themeDisplayOrder[themeOrder];
	}

	public static int GetCustomThemeIndex(string customThemeID)
	{
		int index = ThemeIDToDisplayOrder(customThemeID);
		// Built-in IDs sit below firstCustomThemeDisplayOrder and give -1. For example, "Custom2"
		// at order 10 gives 1.
		if (index <= -1 || index < firstCustomThemeDisplayOrder)
			return -1;
		else
			return index - firstCustomThemeDisplayOrder;
	}
	
	public static string GetNextColorThemeID(string themeID, bool towardsNext, string skipThemeID_1 = null)
	{
		// If the first step lands on skipThemeID_1, a second step moves one further. Stepping
		// forward from Dark while skipping Light gives Wine. The result is null only if both steps
		// land on the skipped ID.
		for (int attempt = 0; attempt < 2; attempt++) // after the first attempt, we can try again if we skip one theme ID. (We assume there are at least three themes.)
		{
			int themeDisplayOrderIndex;
			// A null or unknown ID jumps to the first theme instead of stepping from it.
			if (themeID == null || !themeIDToDisplayOrder.TryGetValue(themeID, out themeDisplayOrderIndex))
				themeID = themeDisplayOrder[0];
			else
			{
				// The ends wrap explicitly: next after the last theme is the first, and previous
				// before the first is the last.
				if (towardsNext && themeDisplayOrderIndex == themeDisplayOrder.Count - 1)
					themeID = themeDisplayOrder[0];
				else if (!towardsNext && themeDisplayOrderIndex == 0)
					themeID = themeDisplayOrder[themeDisplayOrder.Count - 1];
				else
					themeID = themeDisplayOrder[IntUtils.Mod(towardsNext ? themeDisplayOrderIndex + 1 : themeDisplayOrderIndex - 1, themeDisplayOrder.Count)];
			}

			if (themeID != skipThemeID_1)
				return themeID;
		}

		return null;
	}
	
	/// <summary>
	/// Picks one of two copies by a fixed priority: first non-null, then having custom configs,
	/// then a non-default swap interval, then a non-default main theme, then a non-default
	/// alternate theme. Ties go to b.
	/// </summary>
	public static ThemesData PickBestThemesData(ThemesData a, ThemesData b)
	{
		// Null check first
		if (a == null)
			return b ?? new ThemesData();
		if (b == null)
			return a;

		// Prefer data that has custom color configs
		var aConfigsCount = a.customColorConfigs != null ? a.customColorConfigs.Length : 0;
		var bConfigsCount = b.customColorConfigs != null ? b.customColorConfigs.Length : 0;
		// Decides only when exactly one side has configs, and prefers that side.
		if ((aConfigsCount == 0) != (bConfigsCount == 0))
			return bConfigsCount > 0 ? b : a;

		// Prefer non-default theme settings
		if (a.themeSwapInterval != b.themeSwapInterval)
			return a.themeSwapInterval == 1 ? b : a;
		if (a.colorTheme != b.colorTheme)
			return a.colorTheme != darkThemeID ? a : b;
		// If a's alternate theme is not Light, a wins. Otherwise b wins, including when the two
		// are identical.
		return a.alternateColorTheme != lightThemeID ? a : b;
	}
}
}
