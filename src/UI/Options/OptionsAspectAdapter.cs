/*
 * Switches the options screen's color editor between a portrait and a landscape layout whenever
 * ScreenManager reports a change of device tilt. On its first pass and after each change, it shows
 * the matching preview, sets the editor's minimum height and horizontal anchors from the
 * serialized values, moves the controls below the portrait preview, and refreshes the previewer
 * now in use.
 */
using UnityEngine;
using UnityEngine.UI;

using General;
using Utilities;

namespace UI.Options
{
    /// <summary>
    /// Applies landscape or portrait configurations depending on the device form-factor.
    /// </summary>
    public class OptionsAspectAdapter : MonoBehaviour
    {
        [SerializeField] private LayoutElement colorEditorLayoutElement = default;
        [SerializeField] private ColorThemePreviewer landscapeColorThemePreviewer = default;
        [SerializeField] private ColorThemePreviewer portraitColorThemePreviewer = default;

        [SerializeField] private float colorEditorMinSizeLandscape = 0.0f;
        [SerializeField] private float colorEditorMinSizePortrait = 0.0f;

        [SerializeField] private RectTransform colorEditorControlsParent = default;
        [SerializeField] private RectTransform colorEditorControlsOffset = default;

        [SerializeField] private float colorEditorLandscapeAnchorMinX = 0.0f;
        [SerializeField] private float colorEditorLandscapeAnchorMaxX = 0.0f;
        [SerializeField] private float colorEditorPortraitAnchorMinX = 0.0f;
        [SerializeField] private float colorEditorPortraitAnchorMaxX = 0.0f;

        [SerializeField] private RectTransform colorEditorLandscapePreview = default;
        [SerializeField] private RectTransform colorEditorPortraitPreview = default;

        /// <summary>
        /// Orientation last applied; compared each frame against ScreenManager.
        /// </summary>
        private bool isPortrait;
        /// <summary>
        /// Forces the first layout pass even when the orientation matches the field's default.
        /// </summary>
        private bool warmedUp;

        //MonoBehaviour's methods
        private void LateUpdate()
        {
            // Nothing is adjusted during frames 0 and 1.
            if (Time.frameCount < 2)
                return;

            // Relayout happens only on the first eligible frame or on a change of tilt, not every
            // frame.
            if (warmedUp == false || isPortrait != ScreenManager.IsDeviceTiltPortrait)
            {
                isPortrait = ScreenManager.IsDeviceTiltPortrait;

                //Preview
                GeneralUtilities.SetActiveIfNecessary(colorEditorLandscapePreview.gameObject, !isPortrait);
                GeneralUtilities.SetActiveIfNecessary(colorEditorPortraitPreview.gameObject, isPortrait);

                //Editor area
                colorEditorLayoutElement.minHeight = isPortrait ? colorEditorMinSizePortrait : colorEditorMinSizeLandscape;

                // Only the X anchors change; Y is copied from the current value.
                colorEditorControlsParent.anchorMin = new Vector2(
                    isPortrait ? colorEditorPortraitAnchorMinX : colorEditorLandscapeAnchorMinX, colorEditorControlsParent.anchorMin.y);

                colorEditorControlsParent.anchorMax = new Vector2(
                    isPortrait ? colorEditorPortraitAnchorMaxX : colorEditorLandscapeAnchorMaxX, colorEditorControlsParent.anchorMax.y);

                // In portrait the controls are shifted down by the portrait preview's height, e.g.
                // a height of 200 puts them at y -200; in landscape they sit at 0.
                colorEditorControlsOffset.anchoredPosition = new Vector2(0.0f, isPortrait ? -colorEditorPortraitPreview.sizeDelta.y : 0.0f);

                (isPortrait ? portraitColorThemePreviewer : landscapeColorThemePreviewer).UpdateImmediately();
                
                // Later frames relayout only when the tilt changes.
                warmedUp = true;
            }
        }
    }
}
