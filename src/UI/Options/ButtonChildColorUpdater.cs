/*
 * Mirrors colors between UI elements: each frame while the options menu is visible, every
 * renderer's current color is copied onto the graphic at the same index.
 */
using UnityEngine;
using UnityEngine.UI;
using Puzzles;
using UI.Options;
using Storage;
using Utilities;

namespace UI.Options
{
	public class ButtonChildColorUpdater : MonoBehaviour
	{
		[SerializeField]
		private OptionsMenuManager optionsMenuManager;

		[SerializeField]
		private CanvasRenderer[] copyColorFrom = new CanvasRenderer[0];

		[SerializeField]
		private Graphic[] copyColorTo = new Graphic[0];

        void Awake()
        {
            
        }

        void LateUpdate()
        {
            if (optionsMenuManager.IsOptionsMenuVisible)
            {
				// Kinda slow, but we're only doing it while the options menu is open.
				for (int i = 0; i < copyColorFrom.Length; i++)
                {
					// Pairs are matched by index, so copyColorTo needs at least as many entries as
					// copyColorFrom.
					copyColorTo[i].color = copyColorFrom[i].GetColor();
				}
			}
        }
    }

}
