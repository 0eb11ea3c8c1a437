/*
 * A button that reports pointer down and up to a HoldableButtonsManager. The manager calls
 * PerformPressAction once on press and again repeatedly while the button is held, and
 * PerformEndPressAction on release. The empty OnDrag makes this button handle drag events, so they
 * do not pass to a parent handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Options
{
    public class HoldableButton : Button, IDragHandler
    {
        [SerializeField]
        private HoldableButtonsManager manager;

        /// <summary>
        /// Evaluated at the seconds held, giving repeats per second. The default constant 1 repeats
        /// about once a second.
        /// </summary>
        [SerializeField]
        private AnimationCurve pressSpeedCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);

        [SerializeField]
        private ButtonClickedEvent pressCallback;

        [SerializeField]
        private ButtonClickedEvent endPressCallback;

        public AnimationCurve PressSpeedCurve => pressSpeedCurve;

        public bool IsPressedAndInteractable() => IsPressed() && IsInteractable();

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            // kMouseLeftId is -1 and touch IDs start at 0, so left mouse and touches start a hold,
            // while right and middle mouse do not.
            if (eventData != null && eventData.pointerId >= PointerInputModule.kMouseLeftId && IsInteractable() && manager != null) { manager.OnHoldableButtonPressStarted(this); }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            // Release is reported even when the button is not interactable, so the end callback
            // still runs.
            if (eventData != null && eventData.pointerId >= PointerInputModule.kMouseLeftId && manager != null) { manager.OnHoldableButtonPressEnded(this); }
        }

        public void OnDrag(PointerEventData eventData) { }

        public void PerformPressAction() => pressCallback?.Invoke();
        public void PerformEndPressAction() => endPressCallback?.Invoke();
    }
}
