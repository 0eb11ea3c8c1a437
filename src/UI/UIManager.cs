/*
 * Keeps the on-screen game UI matched to device orientation and camera view. Every LateUpdate
 * after the first two frames, AdaptUI activates the one canvas root for the current tilt, enables
 * its raycaster only when the game screen is on top, and sizes and positions that root to fill the
 * camera view within the safe area, recomputing only when an input changed. The class also answers
 * button clicks and plays sounds for solution manager events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Player;
using UI.Options;
using General;
using Audio;
using Puzzles;
using Utilities;

namespace UI
{
	public class UIManager : MonoBehaviour
	{
		[SerializeField]
		private PuzzleSwitcher puzzleSwitcher;

		[SerializeField]
		private Camera cam;

		[SerializeField]
		private GlobalAudioSource globalAudioSource;

		[SerializeField]
		private SolutionManager solutionManager;

		[SerializeField]
		private UIFader uiFader;

		[SerializeField]
		private OptionsMenuManager optionsManager;

		// UI canvas
		[SerializeField]
		private GameObject portraitUI;

		[SerializeField]
		private GameObject portraitUpsideDownUI;

		[SerializeField]
		private GameObject landscapeLeftUI;

		[SerializeField]
		private GameObject landscapeRightUI;

		[SerializeField]
		private GraphicRaycaster portraitRaycaster;

		[SerializeField]
		private GraphicRaycaster portraitUpsideDownRaycaster;

		[SerializeField]
		private GraphicRaycaster landscapeLeftRaycaster;

		[SerializeField]
		private GraphicRaycaster landscapeRightRaycaster;

		[SerializeField,
		Range(0f, 0.25f)]
		private float uiMargin = 0.03f;

		/// <summary>
		/// Quit is ignored while the global game UI opacity is below this, for example during
		/// fade-in or a completion flash.
		/// </summary>
		private const float minUIOpacityForInteraction = .2f;

		/// <summary>
		/// Inputs of the last layout pass; AdaptUI compares against them to skip recomputing when
		/// nothing changed.
		/// </summary>
		private RectTransform previousActiveUI;
		private Rect previousUIArea;
		private Vector2 previousCameraPos;
		private Quaternion previousCameraRot;
		private float previousCameraOrthoSize;
		private float previousCameraAspect;
		private bool ignoreRaycastsOnNextFrame;
		private bool warmedUp;

        private void Awake()
        {
            solutionManager.OnConnectedCellPressStarted += OnConnectedCellPressStartedHandler;
            solutionManager.OnPuzzleCompleted += OnPuzzleCompletedHandler;
        }

        private void OnDestroy()
        {
            if (solutionManager != null)
            {
                solutionManager.OnConnectedCellPressStarted -= OnConnectedCellPressStartedHandler;
                solutionManager.OnPuzzleCompleted -= OnPuzzleCompletedHandler;
            }
        }

        // Called after other scripts have called their Update(), but before rendering.
        void LateUpdate()
        {
            if (Time.frameCount < 2)
            {
				// Loading puzzles can be unstable on the first frame.
                return;
            }

            AdaptUI();
			// warmedUp stays false until the first AdaptUI has run, which forces that pass to lay
			// out regardless of the cached values.
			warmedUp = true;
		}

		private void AdaptUI()
		{
			GeneralUtilities.SetActiveIfNecessary(portraitUI, ScreenManager.DeviceTilt == ScreenOrientation.Portrait);
			GeneralUtilities.SetActiveIfNecessary(portraitUpsideDownUI, ScreenManager.DeviceTilt == ScreenOrientation.PortraitUpsideDown);
			GeneralUtilities.SetActiveIfNecessary(landscapeLeftUI, ScreenManager.DeviceTilt == ScreenOrientation.LandscapeLeft);
			GeneralUtilities.SetActiveIfNecessary(landscapeRightUI, ScreenManager.DeviceTilt == ScreenOrientation.LandscapeRight);
			
			// Enable raycasting only when the options menu is closed.
			GetActiveRaycaster().enabled = ScreenStack.TopScreen == ScreenStack.ScreenType.GAME && !ignoreRaycastsOnNextFrame;
			// The ignore flag lasts for only one pass; on the next frame the screen stack decides
			// again.
			ignoreRaycastsOnNextFrame = false;
			
			// Position the UI in place.
			RectTransform activeUI = (RectTransform)GetActiveUI().transform;
			Rect uiArea = GetUIAreaRelative();

			// Don't update this unless something changed.
			if (!warmedUp || activeUI != previousActiveUI || uiArea != previousUIArea ||
				cam.transform.position.Vec2() != previousCameraPos || cam.transform.rotation != previousCameraRot || cam.orthographicSize != previousCameraOrthoSize || cam.aspect != previousCameraAspect)
			{
				previousActiveUI = activeUI;
				previousUIArea = uiArea;
				previousCameraPos = cam.transform.position.Vec2();
				previousCameraRot = cam.transform.rotation;
				previousCameraOrthoSize = cam.orthographicSize;
				previousCameraAspect = cam.aspect;

				// Full view size in world units: an orthographic size of 5 with aspect 2 gives 20
				// by 10.
				Vector2 worldSizeUnrotated = 2 * new Vector2(
					cam.orthographicSize * cam.aspect,
					cam.orthographicSize);

				Vector2 localSizeUnrotated = Quaternion.Inverse(cam.transform.rotation) * worldSizeUnrotated;
				// Rotating into the UI root's frame and taking absolute values means a root turned
				// 90 degrees gets width and height swapped, with both still positive.
				Vector2 localSize = (activeUI.transform.rotation * localSizeUnrotated).Abs();
				// uiArea is read as fractions of the view: a size of 0.94 by 0.9 on a 20 by 10
				// view leaves 18.8 by 9.
				Vector2 sizeAfterMargin = Vector2.Scale(localSize, uiArea.size);

				activeUI.transform.position = cam.transform.position.Vec2();
				// Offsets the root from the view center by how far the area's center sits from
				// 0.5, moving along the root's own axes.
				activeUI.transform.Translate(((uiArea.center.x - 0.5f) * localSize.x), ((uiArea.center.y - 0.5f) * localSize.y), 0);
				activeUI.sizeDelta = sizeAfterMargin;
			}
		}

		private GameObject GetActiveUI()
		{
			switch (ScreenManager.DeviceTilt)
			{
				// Any other tilt value falls back to the portrait root; GetActiveRaycaster does
				// the same, so the two stay paired.
				default:
				case ScreenOrientation.Portrait:
					return portraitUI;
				case ScreenOrientation.PortraitUpsideDown:
					return portraitUpsideDownUI;
				case ScreenOrientation.LandscapeLeft:
					return landscapeLeftUI;
				case ScreenOrientation.LandscapeRight:
					return landscapeRightUI;
			}
		}

		private GraphicRaycaster GetActiveRaycaster()
		{
			switch (ScreenManager.DeviceTilt)
			{
				default:
				case ScreenOrientation.Portrait:
					return portraitRaycaster;
				case ScreenOrientation.PortraitUpsideDown:
					return portraitUpsideDownRaycaster;
				case ScreenOrientation.LandscapeLeft:
					return landscapeLeftRaycaster;
				case ScreenOrientation.LandscapeRight:
					return landscapeRightRaycaster;
			}
		}

        private void OnPuzzleCompletedHandler(object sender, EventArgs e)
        {
            globalAudioSource.PlayPuzzleCompletedSound();
        }

		private void OnConnectedCellPressStartedHandler(object sender, EventArgs e)
		{
			globalAudioSource.PlayRandomCellPressSound();
		}

		private void OnSocialButtonClick()
        {
			
        }

		/// <summary>
		/// Disables the raycaster at once and keeps it off through the next AdaptUI pass, after
		/// which the normal rules apply.
		/// </summary>
		public void IgnoreRaycastsDuringFrame()
        {
			GetActiveRaycaster().enabled = false;
			ignoreRaycastsOnNextFrame = true;
		}

		/// <summary>
		/// Both area getters use the same uiMargin; AdaptUI lays out with the screen-space variant.
		/// </summary>
		public Rect GetUIArea()
		{
			return Utilities.UIUtilities.GetSafeAreaWithMargins(uiMargin);
		}

		public Rect GetUIAreaRelative()
		{
			return Utilities.UIUtilities.GetSafeAreaWithMarginsScreenSpace(uiMargin);
		}

        public void OnClickRestartPuzzleButton()
        {
            puzzleSwitcher.RestartCurrentPuzzleIfPossible();
        }

		public void OnClickQuitButton()
        {
			if (uiFader.GlobalGameUIOpacity >= minUIOpacityForInteraction)
            {
				Application.Quit();
			}
		}

		public void OnClickGameCenterButton()
        {
			// Same game, same function.
			OnSocialButtonClick();
		}

		public void OnClickGPGSButton()
        {
			OnSocialButtonClick();
        }

		public void OnClickOptionsButton()
        {
			optionsManager.Toggle(playSound: true);
		}

	}
}
