/*
 * Plays a hint animation after a puzzle is solved. First the next-puzzle button flashes through a
 * global shader colour, then a background flash and a hand indicator fade in and out; this repeats
 * numberOfFlashes times, with a sound at each peak. The puzzle-completed event starts the
 * coroutine, and LateUpdate keeps the indicator near the top-right corner of the UI area. Clearing
 * animationRoutineShouldPlay, from StopCurrentAnimation or when a menu screen is on top, makes the
 * coroutine skip further fade-ins and fade out.
 */
using System.Collections;
using General;
using UnityEngine;
using Utilities;
using System;
using Puzzles;
using Audio;


namespace UI
{
	public class NextPuzzleButtonAnimator : MonoBehaviour
	{
		[SerializeField]
		private PlayManager playManager;
		[SerializeField]
		private FadeManager fadeManager;
		[SerializeField]
		private PuzzleLoader puzzleLoader;
		[SerializeField]
		private SolutionManager solutionManager;

		[SerializeField]
		private UIManager uiManager;
		[SerializeField]
		private GlobalAudioSource globalAudioSource;
		[SerializeField]
		private Camera cam;
		[SerializeField]
		private Transform indicatorParent;
		[SerializeField]
		private Renderer indicatorRenderer;

		[SerializeField, Range(0.0f, 0.5f)]
		private float handIndicatorHorizontalSideOffset = 0.05f;
		[SerializeField, Range(0.0f, 0.5f)]
		private float handIndicatorVerticalSideOffset = 0.05f;
		[SerializeField, Range(0.0f, 100.0f)]
		private float handIndicatorWorldSizeMultiplier = 0.5f;

		[Space]
		[SerializeField]
		private int maxPuzzleIndex = 10;
		[SerializeField, Range(0, 10)]
		private int numberOfFlashes = 3;
		[SerializeField, Range(0.01f, 10.0f)]
		private float buttonFlashFadeInDuration = 0.5f;
		[SerializeField, Range(0.01f, 10.0f)]
		private float buttonFlashFadeOutDuration = 0.5f;
		[SerializeField, Range(0.01f, 10.0f)]
		private float backgroundFlashFadeInDuration = 0.5f;
		[SerializeField, Range(0.01f, 10.0f)]
		private float backgroundFlashFadeOutDuration = 0.5f;
		[SerializeField, Range(0.0f, 10.0f)]
		private float waitUntilFirstFlash = 0.5f;

		private const string indicatorSortingLayer = "Tutorial";

		private Material indicatorMaterial;

		private int nextPuzzleButtonOverrideColorPropertyID;

		private Coroutine animationRoutine;
		private bool animationRoutineShouldPlay;


		public float NextPuzzleButtonFlashOpacity { get; private set; }
		public float NextPuzzleBackgroundFlashOpacity { get; private set; }



		private void Awake()
		{
			indicatorRenderer.sortingLayerName = indicatorSortingLayer;
			// Reading material gives this renderer its own material instance, which OnDestroy
			// destroys.
			indicatorMaterial = indicatorRenderer.material;
			indicatorRenderer.enabled = false;

			nextPuzzleButtonOverrideColorPropertyID = Shader.PropertyToID("nextPuzzleButtonOverrideColor");
			// Resets the global button colour and hides the indicator, so nothing shows before the
			// first completion.
			SetButtonFlashOpacity(0f);
			SetBackgroundFlashOpacity(0f);
			SetHandIndicatorOpacity(0f);

			solutionManager.OnPuzzleCompleted += OnPuzzleCompletedHandler;
		}

		private void LateUpdate()
		{
			float size = handIndicatorWorldSizeMultiplier * 1.0f;
			indicatorParent.localScale = new Vector3(size, size, 1.0f);

			indicatorParent.localRotation = Quaternion.Euler(0.0f, 0.0f, ScreenManager.DeviceTiltAsAngle);
			Rect relativeUIArea = uiManager.GetUIAreaRelative();
			// Viewport point inset from the UI area's top-right corner; an area spanning 0 to 1
			// with offsets of 0.05 gives (0.95, 0.95).
			Vector2 indicatorPosVP = new Vector2(relativeUIArea.xMax - relativeUIArea.width * handIndicatorHorizontalSideOffset, relativeUIArea.yMax - relativeUIArea.height * handIndicatorVerticalSideOffset);
			indicatorParent.localPosition = VectorUtils.Vec2(cam.ViewportToWorldPoint(indicatorPosVP));

			// Hide indicator when menu screen opens
			if (ScreenStack.TopScreen != ScreenStack.ScreenType.GAME)
			{
				// Only clears the play flag, so a running animation fades out rather than stopping
				// at once.
				StopCurrentAnimation();
			}
		}

		private void OnDestroy()
		{
			if (solutionManager != null)
			{
				solutionManager.OnPuzzleCompleted -= OnPuzzleCompletedHandler;
			}

			if (animationRoutine != null)
			{
				StopCoroutine(animationRoutine);
			}
			animationRoutineShouldPlay = false;
			animationRoutine = null;

			if (indicatorRenderer != null)
			{
				indicatorRenderer.enabled = false;
				indicatorRenderer.material = null; // Ensure that no references to renderer materials remain
			}
			indicatorMaterial.SmartDestroy();
		}

		private void OnPuzzleCompletedHandler(object sender, EventArgs e)
		{
			// Animates only for puzzle indices from 0 up to maxPuzzleIndex - 1, or for any index
			// of 0 or more when maxPuzzleIndex is negative; with 10, puzzle 9 animates and puzzle
			// 10 does not.
			if (playManager.CurrentPuzzleIndex >= 0 && (maxPuzzleIndex < 0 || playManager.CurrentPuzzleIndex < maxPuzzleIndex))
			{
				if (animationRoutine != null)
				{
					// A repeated completion restarts the animation from the beginning instead of
					// running two coroutines.
					StopCoroutine(animationRoutine);
				}
				animationRoutineShouldPlay = true;
				animationRoutine = StartCoroutine(AnimationRoutine());
			}
		}

		/// <summary>
		/// Makes the currently running animation coroutine (if there is one) fade out and finish. Does not reset the values of the flash opacitiy variables and values used by the shader.
		/// </summary>
		public void StopCurrentAnimation()
		{
			animationRoutineShouldPlay = false;
		}


		private void SetButtonFlashOpacity(float opacity)
		{
			// Without a colour configuration the flash uses opaque white, with only its alpha
			// taken from opacity.
			Color color = puzzleLoader.ColorConfig != null ? puzzleLoader.ColorConfig.NextPuzzleButtonFlashColor : new Color32(255, 255, 255, 255);
			color.a = NextPuzzleButtonFlashOpacity = opacity;
			Shader.SetGlobalColor(nextPuzzleButtonOverrideColorPropertyID, color);
		}

		private void SetBackgroundFlashOpacity(float opacity)
		{
			NextPuzzleBackgroundFlashOpacity = opacity;
		}

		private void SetHandIndicatorOpacity(float opacity)
		{
			ColorConfiguration colorConfig = puzzleLoader.ColorConfig;
			// Opacity blends from the fade-out colour at 0 to the indicator colour at 1; without a
			// configuration the indicator is fully transparent.
			indicatorMaterial.color = colorConfig == null ? Color.clear : Color.Lerp(colorConfig.TutorialIndicatorFadeOutColor, colorConfig.TutorialIndicatorColor, opacity);
		}

		private IEnumerator AnimationRoutine()
		{
			SetButtonFlashOpacity(0f);
			SetBackgroundFlashOpacity(0f);
			SetHandIndicatorOpacity(0f);
			indicatorRenderer.enabled = true;


			// WaitForSeconds and Time.time both follow scaled time, so a time scale of zero holds
			// the animation.
			yield return new WaitForSeconds(waitUntilFirstFlash);


			// Once the play flag is cleared no new flash starts, while the flash in progress still
			// fades out.
			for (int i = 0; i < numberOfFlashes && animationRoutineShouldPlay; i++)
			{
				float startTime = Time.time;
				// Fade-ins stop early when the flag clears, and the next fade-out starts from
				// whatever opacity was reached.
				while (Time.time - startTime <= buttonFlashFadeInDuration && animationRoutineShouldPlay)
				{
					SetButtonFlashOpacity(Mathf.SmoothStep(0f, 1f, (Time.time - startTime) / buttonFlashFadeInDuration));
					yield return null;
				}
				if (animationRoutineShouldPlay)
				{
					// Full opacity and the sound happen only while the flag is still set.
					SetButtonFlashOpacity(1f);
					globalAudioSource.PlayNextPuzzleButtonFlashSound();
				}

				startTime = Time.time;
				float startOpacity = NextPuzzleButtonFlashOpacity;
				// Fade-outs ignore the flag, so the button always returns to zero.
				while (Time.time - startTime <= buttonFlashFadeOutDuration)
				{
					SetButtonFlashOpacity(Mathf.SmoothStep(startOpacity, 0f, (Time.time - startTime) / buttonFlashFadeOutDuration));
					yield return null;
				}
				SetButtonFlashOpacity(0f);

				startTime = Time.time;
				while (Time.time - startTime <= backgroundFlashFadeInDuration && animationRoutineShouldPlay)
				{
					float opacity = Mathf.SmoothStep(0f, 1f, (Time.time - startTime) / backgroundFlashFadeInDuration);
					SetBackgroundFlashOpacity(opacity);
					SetHandIndicatorOpacity(opacity);
					yield return null;
				}
				if (animationRoutineShouldPlay)
				{
					SetHandIndicatorOpacity(1f);
					SetBackgroundFlashOpacity(1f);
					globalAudioSource.PlayNextPuzzleButtonFlashSound();
				}
				else
				{
					// When stopped, the hand indicator is hidden at once while the background
					// still fades out below.
					SetHandIndicatorOpacity(0f);
				}

				startTime = Time.time;
				startOpacity = NextPuzzleBackgroundFlashOpacity;
				while (Time.time - startTime <= backgroundFlashFadeOutDuration)
				{
					float opacity = Mathf.SmoothStep(startOpacity, 0f, (Time.time - startTime) / backgroundFlashFadeOutDuration);
					SetBackgroundFlashOpacity(opacity);
					SetHandIndicatorOpacity(animationRoutineShouldPlay ? opacity : 0f);
					yield return null;
				}
				SetBackgroundFlashOpacity(0f);
				SetHandIndicatorOpacity(0f);
			}


			// This cleanup also runs after an early stop, which leaves the routine free to start
			// again.
			indicatorRenderer.enabled = false;


			animationRoutineShouldPlay = false;
			animationRoutine = null;
		}
	}
}
