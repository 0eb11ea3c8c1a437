/*
 * Drives auto-repeat for one held HoldableButton at a time. Starting a press resets the counters
 * and fires the press action immediately. Each LateUpdate adds the curve value at the seconds
 * held, times the frame time, to an accumulator, and fires whenever the total passes a whole
 * number while keeping the fraction. Counters reset when the menu is hidden, the button is
 * released or it stops being interactable.
 */
using System;
using UnityEngine;
using Utilities;

namespace UI.Options
{
    public class HoldableButtonsManager : MonoBehaviour
    {
        [SerializeField]
        private OptionsMenuManager optionsMenuManager;


        /// <summary>
        /// Only one button is tracked, and a new press replaces it.
        /// </summary>
        private HoldableButton currentHeld;

        private double pressCounter;

        private double timeCounter;


        public void OnHoldableButtonPressStarted(HoldableButton held)
		{
            currentHeld = held;
            pressCounter = 0;
            timeCounter = 0;

            if (held != null) { held.PerformPressAction(); }
        }

        public void OnHoldableButtonPressEnded(HoldableButton held)
		{
            // Releasing a button other than the tracked one leaves the hold state alone but still
            // fires that button's end callback.
            if (currentHeld == held)
			{
                currentHeld = null;
                pressCounter = 0;
                timeCounter = 0;
			}

            if (held != null) { held.PerformEndPressAction(); }
		}

        private void LateUpdate()
		{
            if (!optionsMenuManager.IsOptionsMenuVisible)
			{
                currentHeld = null;
                pressCounter = 0;
                timeCounter = 0;
                return;
			}

            if (currentHeld == null || currentHeld.PressSpeedCurve == null || !currentHeld.IsPressedAndInteractable())
			{
                pressCounter = 0;
                timeCounter = 0;
                return;
			}

            // Each frame's step is clamped to [0, 1], so negative curve values add nothing and at
            // most one repeat fires per frame. Example: a curve value of 4 at 60 fps adds about
            // 0.067 per frame, firing about every 15 frames, which is 4 per second.
            pressCounter += DoubleUtils.Clamp(currentHeld.PressSpeedCurve.Evaluate((float)timeCounter) * Time.deltaTime, 0d, 1d);
            timeCounter += Time.deltaTime;
            // Truncation keeps the fraction, so 1.05 fires once and leaves 0.05 toward the next
            // repeat.
            double progressValue = Math.Truncate(pressCounter);
            pressCounter -= progressValue;

            if (progressValue >= 1) { currentHeld.PerformPressAction(); }
		}
    }
}
