/*
 * Holds an editable copy of the background, UI and root colors as HSV32 values, filled from a
 * ColorConfiguration or from another editable config. EditableColor values other than Background
 * and UI are read as root indices by both the getter and the setter. The helper class steps
 * through those values in a loop and compares two configs by value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Utilities;

namespace Puzzles {
    [Serializable]
    public class EditableColorConfig : IEditableColorConfig {
        [SerializeField] HSV32 bg;
        [SerializeField] HSV32 ui;
        [SerializeField] HSV32[] roots;

        public HSV32 BG => bg;

        public HSV32 UI => ui;

        /// <summary>
        /// Wraps the live array without copying it, so later SetEditableColor or copy calls show
        /// through. Null when there are no roots.
        /// </summary>
        public ReadOnlyCollection<HSV32> Roots => (roots != null) ? Array.AsReadOnly(roots) : null;

        public EditableColorConfig() { }

        public EditableColorConfig(ColorConfiguration config) : this() {
            CopyColorConfig(config);
        }

        public HSV32 GetEditableColor(EditableColor editableColor) {
            switch (editableColor) {
                case EditableColor.Background:
                    return bg;
                case EditableColor.UI:
                    return ui;
                default:
                    int rootIndex = (int)editableColor;
                    // An index outside the roots array yields HSV32(0, 0, 0, 255) instead of
                    // throwing.
                    if (roots == null || rootIndex < 0 || rootIndex >= roots.Length)
                        return new HSV32(0, 0, 0, 255);
                    return roots[rootIndex];
            }
        }

        public EditableColorConfig MakeCopy() {
            // The new instance starts with null roots, so the copy always gets its own array and
            // never shares this one.
            EditableColorConfig ret = new EditableColorConfig();
            ret.CopyEditableConfig(this);
            return ret;
        }

        /// <summary>
        /// Root colors arrive as Color32 and are converted to HSV32 on assignment. The existing
        /// array is reused when its length matches. A null config resets both colors to default
        /// HSV32 and drops the roots.
        /// </summary>
        public void CopyColorConfig(ColorConfiguration config) {
            if (config != null) {
                bg = config.BackgroundColor;
                ui = config.GameUIColor;
                ReadOnlyCollection<Color32> rootColors = config.GetRootColors();
                if (rootColors != null) {
                    if (roots == null || roots.Length != rootColors.Count)
                        roots = new HSV32[rootColors.Count];
                    for (int ii = 0; ii < rootColors.Count; ++ii)
                        roots[ii] = rootColors[ii];
                } else
                    roots = null;
            } else {
                bg = ui = new HSV32();
                roots = null;
            }
        }

        public void CopyEditableConfig(IEditableColorConfig other) {
            // A null source is treated as an empty config, which gives default colors and no
            // roots.
            if (other == null)
                other = new EditableColorConfig();
            bg = other.BG;
            ui = other.UI;
            ReadOnlyCollection<HSV32> rootColors = other.Roots;
            if (rootColors != null) {
                if (roots == null || roots.Length != rootColors.Count)
                    roots = new HSV32[rootColors.Count];
                for (int ii = 0; ii < rootColors.Count; ++ii)
                    roots[ii] = rootColors[ii];
            } else
                roots = null;
        }

        public void SetEditableColor(EditableColor editableColor, HSV32 colorValue) {
            switch (editableColor) {
                case EditableColor.Background:
                    bg = colorValue;
                    break;
                case EditableColor.UI:
                    ui = colorValue;
                    break;
                default:
                    int rootIndex = (int)editableColor;
                    if (rootIndex >= 0) {
                        // Array.Resize also creates the array when roots is null. For example,
                        // setting root 4 on a two-element array grows it to five, and the new
                        // entries stay default HSV32. Negative indices are ignored.
                        if (roots == null || rootIndex >= roots.Length)
                            Array.Resize(ref roots, rootIndex + 1);
                        roots[rootIndex] = colorValue;
                    }
                    break;
            }
        }
    }

    public static class EditableColorUtilities {
        /// <summary>
        /// Wraps around in both directions. Stepping forward from root maxEditableRoots - 1 or
        /// higher returns Background, and stepping back from Background returns root
        /// maxEditableRoots - 1; e.g. with 3 roots, forward from root 2 gives Background. All other
        /// values move by one in enum order.
        /// </summary>
        public static EditableColor AdvanceEditableColor(this EditableColor current, int maxEditableRoots, bool towardsNext) {
            int currEnum = (int)current;
            if (towardsNext && currEnum >= maxEditableRoots - 1)
                return EditableColor.Background;
            if (!towardsNext && current == EditableColor.Background)
                return (EditableColor)(maxEditableRoots  - 1);
            return towardsNext ? (EditableColor)(currEnum + 1) : (EditableColor)(currEnum - 1);
        }

        public static bool ConfigsMatch(IEditableColorConfig a, IEditableColorConfig b) {
            // Reference equality covers two nulls or the same instance. Otherwise both colors and
            // the root lists are compared.
            return a == b
                || (a != null && b != null
                 && a.BG == b.BG && a.UI == b.UI
                 && GeneralUtilities.ListElementsMatch(a.Roots, b.Roots));
        }
    }
}
