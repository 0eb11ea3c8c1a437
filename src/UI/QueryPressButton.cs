/*
 * Button that reports in one call whether it is pressed and interactable.
 */
using UnityEngine.UI;


namespace UI
{
	public class QueryPressButton : Button
	{
		public bool IsPressedAndInteractable()
		{
			return IsPressed() && IsInteractable();
		}
	}
}
