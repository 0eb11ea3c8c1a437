using UI.Options;
using UnityEngine;
using General;


namespace UI
{
	public class BackButtonHandler : MonoBehaviour
	{
		[SerializeField]
		private OptionsMenuManager optionsMenuManager;
		[SerializeField]
		private CreditsScreen creditsScreen;


		/// <summary>
		/// Starts true to match the value set in Awake, so the flag is written only when the top
		/// screen really changes.
		/// </summary>
		private bool lastTopScreenIsGameOrInit = true;


		private void Awake()
		{
			Input.backButtonLeavesApp = true; // LateUpdate() adapts this to the top screen and handles the Back button on the other screens.
		}

		private void LateUpdate()
		{
			bool universalScreenFlowButtonInputActive = ScreenStack.TopScreen == ScreenStack.ScreenType.GAME || ScreenStack.TopScreen == ScreenStack.ScreenType.INIT; // In any case, we want the Back button to adapt and either close the app or not

			// Flips the app-exit behaviour only when moving between game/init and any other
			// screen.
			if (universalScreenFlowButtonInputActive != lastTopScreenIsGameOrInit)
			{
				Input.backButtonLeavesApp = universalScreenFlowButtonInputActive;
				lastTopScreenIsGameOrInit = universalScreenFlowButtonInputActive;
			}

			if (Input.GetButtonDown("Cancel") && !Input.GetMouseButton(0) && Input.touchCount <= 0) // If the Back button is pressed without touch or click inputs
			{
				// Redirect the Back button input to the Back button of UI screens
				switch (ScreenStack.TopScreen)
				{
					case ScreenStack.ScreenType.OPTIONS:
						optionsMenuManager.OnClickBackButton();
						break;
					case ScreenStack.ScreenType.CREDITS:
						creditsScreen.OnClickBackButton(false);
						break;
				}
			}
		}
	}
}
