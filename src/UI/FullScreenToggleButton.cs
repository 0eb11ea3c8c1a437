/*
 * A Button whose pointer-down override only passes the event on to the base Button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace UI
{
	public class FullScreenToggleButton : Button
	{
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
		}
	}
}
