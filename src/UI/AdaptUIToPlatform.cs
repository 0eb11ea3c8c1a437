/*
 * Turns the assigned quit button object on when the component wakes; the other three button
 * objects are not changed here.
 */
using UnityEngine;


namespace UI
{
	public class AdaptUIToPlatform : MonoBehaviour
	{
		[SerializeField]
		private GameObject quitButton;
		[SerializeField]
		private GameObject gameCenterButton;
		[SerializeField]
		private GameObject gpgsButton;
		[SerializeField]
		private GameObject fullscreenToggleButton;


		private void Awake()
		{
			quitButton.SetActive(true);
		}
	}
}
