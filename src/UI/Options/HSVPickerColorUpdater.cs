/*
 * Tints the HSV picker so it matches the color being edited: the three knobs and the gradient
 * backgrounds of the saturation and value sliders. Awake gives each background its own material
 * copy so setting gradient colors does not change the shared material, and OnDestroy detaches and
 * destroys those copies. UpdateColors runs at Start and on every LateUpdate while the options menu
 * is visible. It redraws only what a changed component affects: hue changes redraw all three,
 * saturation changes redraw saturation and value, and value changes redraw only value.
 */
using Puzzles;
using Storage;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace UI.Options
{
    public class HSVPickerColorUpdater : MonoBehaviour
    {
        [SerializeField]
        private OptionsMenuManager optionsMenuManager;

        [SerializeField]
        private Image saturationBG;

        [SerializeField]
        private Image valueBG;
        
        [SerializeField]
        private Image hueKnob;

        [SerializeField]
        private Image saturationKnob;

        [SerializeField]
        private Image valueKnob;


        private Material saturationMat;
        private Material valueMat;

        /// <summary>
        /// Starting from white, the first update redraws only the parts whose components differ
        /// from white.
        /// </summary>
        private HSV lastColor = (HSV)Color.white;

        private int color1ID;
        private int color2ID;


        private void Awake()
		{
            // Property IDs are looked up once. _Color and _Color2 are set as the two ends of each
            // gradient.
            color1ID = Shader.PropertyToID("_Color");
            color2ID = Shader.PropertyToID("_Color2");

            saturationMat = new Material(saturationBG.material);
            valueMat = new Material(valueBG.material);

            saturationBG.material = saturationMat;
            valueBG.material = valueMat;
        }

        private void Start()
        {
            UpdateColors();
        }

        private void LateUpdate()
        {
            if (optionsMenuManager.IsOptionsMenuVisible) { UpdateColors(); }
        }

        private void OnDestroy()
        {
            // The images are checked because they may already be destroyed when this runs.
            if (saturationBG != null) { saturationBG.material = null; }
            if (valueBG != null) { valueBG.material = null; }
            GeneralUtilities.SmartDestroy(saturationMat, false);
            GeneralUtilities.SmartDestroy(valueMat, false);
        }


        private void UpdateColors()
		{
            HSV colorToEdit = (HSV)ThemesData.GetColorInCustomConfig(ColorThemeEditor.ThemeToEditIndex, ColorThemeEditor.CurrentColorToEdit);

            if (lastColor.H != colorToEdit.H)
			{
                UpdateHue(colorToEdit);
                UpdateSaturation(colorToEdit);
                UpdateValue(colorToEdit);
            }
            else if (lastColor.S != colorToEdit.S)
			{
                UpdateSaturation(colorToEdit);
                UpdateValue(colorToEdit);
            }
            else if (lastColor.V != colorToEdit.V) { UpdateValue(colorToEdit); }


            lastColor = colorToEdit;
		}

        private void UpdateHue(HSV color)
		{
            // The hue knob shows the pure hue at full saturation and brightness.
            color.S = 1;
            color.V = 1;
            if (hueKnob != null) { hueKnob.color = (Color)color; }
        }

        private void UpdateSaturation(HSV color)
		{
            // The saturation knob shows the edited saturation at full brightness. The gradient
            // runs from saturation 0 (white at full brightness) to 1 (the pure hue).
            color.V = 1;
            if (saturationKnob != null) { saturationKnob.color = (Color)color; }

            color.S = 0;
            saturationMat.SetColor(color1ID, (Color)color);
            color.S = 1;
            saturationMat.SetColor(color2ID, (Color)color);
        }

        private void UpdateValue(HSV color)
		{
            // The value knob shows the full edited color. The gradient runs from value 0, which is
            // black, to value 1.
            if (valueKnob != null) { valueKnob.color = (Color)color; }

            color.V = 0;
            valueMat.SetColor(color1ID, (Color)color);
            color.V = 1;
            valueMat.SetColor(color2ID, (Color)color);
        }
    }
}
