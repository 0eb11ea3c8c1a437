/*
 * Passes begin-drag, drag and end-drag events to the base ScrollRect only when the event data is
 * non-null and its pointer id is zero or above. In Unity's event system mouse buttons use negative
 * ids, so only touch pointers scroll.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace UI
{
    public class SmartScrollRect : ScrollRect
    {
        public override void OnBeginDrag(PointerEventData eventData)
        {
            // Filter fake events (see Input.SimulateMouseWithTouches)
            if (eventData != null && eventData.pointerId >= 0)
            {
                // All three handlers filter alike, so the base never sees part of a filtered drag.
                base.OnBeginDrag(eventData);
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            // Filter fake events (see Input.SimulateMouseWithTouches)
            if (eventData != null && eventData.pointerId >= 0)
            {
                base.OnDrag(eventData);
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            // Filter fake events (see Input.SimulateMouseWithTouches)
            if (eventData != null && eventData.pointerId >= 0)
            {
                base.OnEndDrag(eventData);
            }
        }
    }
}
