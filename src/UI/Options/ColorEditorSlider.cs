/*
 * A slider that turns a whole drag into one color-edit report. The editor records the color as it
 * was when a press began, and when the pointer is released or the slider is disabled, that stored
 * value goes back to the color theme editor as a single end-of-press event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;
using Puzzles;
using UI.Options;
using Storage;

namespace UI.Options
{
	public class ColorEditorSlider : Slider
    {
		[SerializeField]
		private ColorThemeEditor colorThemeEditor;

		private HSV32? lastColorOnPressStart;
		private int themeToEditIndexOnPressStart;
		private EditableColor colorToEditOnPressStart;

        protected override void OnDisable()
        {
            base.OnDisable();

            if (Application.isPlaying)
            {
				// When the options menu closes, sliders are disabled. Make sure any editor sliders record releases as expected.
				HandleRelease();
			}
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
			base.OnPointerUp(eventData);

			// Right and middle mouse ids sit below kMouseLeftId, so only left-button and touch
			// releases end a press.
			if (eventData != null && eventData.pointerId >= PointerInputModule.kMouseLeftId)
            {
				HandleRelease();
			}
		}

		/// <summary>
		/// Only the first call of a press is kept; later calls are ignored until a release clears
		/// lastColorOnPressStart.
		/// </summary>
		public void HandlePotentialPressStart(HSV32 oldColorValue, int themeToEditIndex, EditableColor editedColor)
        {
			if (lastColorOnPressStart == null)
            {
				lastColorOnPressStart = oldColorValue;
				themeToEditIndexOnPressStart = themeToEditIndex;
				colorToEditOnPressStart = editedColor;
			}
		}

		private void HandleRelease()
        {
			if (lastColorOnPressStart != null)
            {
				HSV32 oldValue = lastColorOnPressStart.GetValueOrDefault();
				// Cleared before the editor call so that a release seen by both OnPointerUp and
				// OnDisable is reported once.
				lastColorOnPressStart = null;

				colorThemeEditor.HandleSliderPressEnded(oldValue, themeToEditIndexOnPressStart, colorToEditOnPressStart);
			}
		}
    }

}
