/*
 * Drives the global color and opacity of the scene. An outside caller runs ProcessFadeCycle each
 * frame, which eases UI and background colors from the values held at the last puzzle load toward
 * the current color config and pushes them to shader globals and the camera. OnPuzzleLoaded
 * restarts that ease, and a puzzle-completed event starts a coroutine whose flash intensity tints
 * the background and dims the game UI. Credits, options menu and next-puzzle button state are
 * blended in on every cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Audio;
using Puzzles;
using UI.Options;
using Utilities;
using General;

namespace UI
{
	public class UIFader : MonoBehaviour
	{
        [SerializeField]
		private PuzzleLoader puzzleLoader;

		[SerializeField]
		private OptionsMenuManager optionsMenuManager;

		[SerializeField]
		private CreditsScreen creditsScreen;

		[SerializeField]
		private SolutionManager solutionManager;

		[SerializeField]
		private Camera cam;

		[SerializeField]
		private NextPuzzleButtonAnimator nextPuzzleButtonAnimator;
		
		[SerializeField,
		Range(0f, 1f)]
		private float maxBackgroundFlashOpacity = 0.5f;

		/// <summary>
		/// The last colors are the start points of the current fade, snapshotted by OnPuzzleLoaded;
		/// the current colors are the values most recently applied.
		/// </summary>
		private Color lastGameUIColor;
        private Color lastMenuUIColor;
        private Color lastBackgroundColor;
        private Color lastPuzzleCompleteColor;
        private Color nextPuzzleButtonFlashColor;
        private Color currentGameUIColor;
        private Color currentMenuUIColor;
        private Color currentBackgroundColor;

		private float colorFadePercentage;
		private float colorDampVel;
		private float puzzleCompletedFlashIntensity;

		public bool IsFadingInPuzzleCompleteEffect
		{
			get;
			private set;
		}

		/// <summary>
		/// float.MaxValue means ProcessFadeCycle has not run yet.
		/// </summary>
		private float firstFadeCycleTime = float.MaxValue;

		private int globalGameUIColorPropertyID;
		private int globalGameUIOpacityPropertyID;
		private int globalMenuUIColorPropertyID;

		public float GlobalGameUIOpacity
		{
			get;
			private set;
		}

		private Coroutine puzzleCompletedFlashRoutine;
		/// <summary>
		/// Cleared to cut the flash's fade-in and pause short; the fade-out runs regardless.
		/// </summary>
		private bool puzzleCompletedFlashRoutineShouldPlay;

        // Use this for initialization
        void Awake()
        {
			globalGameUIColorPropertyID = Shader.PropertyToID("globalGameUIColor");
			globalGameUIOpacityPropertyID = Shader.PropertyToID("globalGameUIOpacity");
			globalMenuUIColorPropertyID = Shader.PropertyToID("globalMenuUIColor");

			lastGameUIColor = lastMenuUIColor = currentGameUIColor = currentMenuUIColor = Color.white;
			// Starting from the camera's scene color means the first fade begins from what is
			// already on screen.
			lastBackgroundColor = currentBackgroundColor = lastPuzzleCompleteColor = nextPuzzleButtonFlashColor = cam.backgroundColor;
			
			Shader.SetGlobalColor(globalGameUIColorPropertyID, currentGameUIColor);
			Shader.SetGlobalColor(globalMenuUIColorPropertyID, currentMenuUIColor);
			Shader.SetGlobalFloat(globalGameUIOpacityPropertyID, 0f);
			
			solutionManager.OnPuzzleCompleted += OnPuzzleCompletedHandler;
        }

        private void OnDestroy()
        {
            if (puzzleCompletedFlashRoutine != null)
            {
				StopCoroutine(puzzleCompletedFlashRoutine);
			}

			puzzleCompletedFlashRoutineShouldPlay = false;
			puzzleCompletedFlashRoutine = null;
			IsFadingInPuzzleCompleteEffect = false;

			if (solutionManager != null)
			{
				solutionManager.OnPuzzleCompleted -= OnPuzzleCompletedHandler;
			}
        }

        public void ProcessFadeCycle(float fadeInTime)
        {
			if (firstFadeCycleTime >= float.MaxValue)
            {
				// Remember the time at which this function was first called.
				firstFadeCycleTime = Time.time;
			}

			// Eases from 0 toward 1 after each load and serves as the blend factor for the three
			// color lerps below.
			colorFadePercentage = FloatUtils.SafeSmoothDamp(colorFadePercentage, 1f, ref colorDampVel, fadeInTime, float.PositiveInfinity, Time.deltaTime);
				
			// Lerp the game UI color.
			currentGameUIColor = Color.Lerp(lastGameUIColor, (Color)puzzleLoader.ColorConfig.GameUIColor, colorFadePercentage);
			currentMenuUIColor = Color.Lerp(lastMenuUIColor, (Color)puzzleLoader.ColorConfig.MenuUIColor, colorFadePercentage);
			Shader.SetGlobalColor(globalGameUIColorPropertyID, currentGameUIColor);
			Shader.SetGlobalColor(globalMenuUIColorPropertyID, currentMenuUIColor);

			// Lerp the background color and apply it to the camera.
			currentBackgroundColor = Color.Lerp(lastBackgroundColor, (Color)puzzleLoader.ColorConfig.BackgroundColor, colorFadePercentage);
			
			// Layers from inner to outer: base background, then the next-button flash scaled by
			// maxBackgroundFlashOpacity, then the puzzle-complete color by flash intensity, then
			// the credits color by credits opacity, so the credits screen is applied last.
			Color cameraBackgroundColor =
				Color.Lerp(
					Color.Lerp(
						Color.Lerp(currentBackgroundColor, nextPuzzleButtonFlashColor, nextPuzzleButtonAnimator == null ? 0f : nextPuzzleButtonAnimator.NextPuzzleBackgroundFlashOpacity * maxBackgroundFlashOpacity),
						lastPuzzleCompleteColor,
						puzzleCompletedFlashIntensity
					),
					creditsScreen.CreditsBackgroundColor,
					creditsScreen.CreditsScreenOpacity
				);
			
			cam.backgroundColor = cameraBackgroundColor;

			// Increase the global UI opacity for the fade in period.
			GlobalGameUIOpacity = Mathf.SmoothStep(0f, 1f, (Time.time - firstFadeCycleTime) / fadeInTime) * (1f - puzzleCompletedFlashIntensity) * optionsMenuManager.UIOpacityMultiplier * creditsScreen.SubscreenOpacityMultiplier;
			// The fade-in is timed from the first call ever, not from each load, and at full flash
			// intensity the factor (1 - intensity) hides the game UI entirely. Example: fadeInTime
			// 0.5 with 0.25 s elapsed gives SmoothStep 0.5.
			Shader.SetGlobalFloat(globalGameUIOpacityPropertyID, GlobalGameUIOpacity);
		}

		public void OnPuzzleLoaded()
		{
			// Restarts the color ease from whatever is showing now, so a load mid-fade continues
			// from the current colors instead of jumping.
			colorFadePercentage = 0f;
			colorDampVel = 0f;

			lastGameUIColor = currentGameUIColor;
			lastMenuUIColor = currentMenuUIColor;
			lastBackgroundColor = currentBackgroundColor;

			// Lets a running flash skip its remaining fade-in and pause and go straight to fading
			// out.
			puzzleCompletedFlashRoutineShouldPlay = false;
		}

		private void OnPuzzleCompletedHandler(object sender, EventArgs e)
		{
			lastPuzzleCompleteColor = (Color)puzzleLoader.ColorConfig.PuzzleCompleteColor;
			nextPuzzleButtonFlashColor = (Color)puzzleLoader.ColorConfig.NextPuzzleButtonFlashColor;

			// A new completion restarts the flash from zero intensity rather than stacking
			// coroutines.
			if (puzzleCompletedFlashRoutine != null)
			{
				StopCoroutine(puzzleCompletedFlashRoutine);
			}

			puzzleCompletedFlashRoutineShouldPlay = true;
			IsFadingInPuzzleCompleteEffect = true;
			puzzleCompletedFlashRoutine = StartCoroutine(PuzzleCompletedFlashRoutine(
				puzzleLoader.ColorConfig.PuzzleCompleteFlashFadeInTime,
				puzzleLoader.ColorConfig.PuzzleCompleteFlashFadePauseTime,
				puzzleLoader.ColorConfig.PuzzleCompleteFlashFadeOutTime));
		}

		private IEnumerator PuzzleCompletedFlashRoutine(float lastPuzzleCompleteFlashFadeInTime, float lastPuzzleCompleteFlashFadePauseTime, float lastPuzzleCompleteFlashFadeOutTime)
        {
			// Fade in
			puzzleCompletedFlashIntensity = 0f;
			float startTime = Time.time;

			if (lastPuzzleCompleteFlashFadeInTime > 0f)
			{
				while (Time.time - startTime <= lastPuzzleCompleteFlashFadeInTime && puzzleCompletedFlashRoutineShouldPlay)
				{
					puzzleCompletedFlashIntensity = Mathf.SmoothStep(0f, 1f, (Time.time - startTime) / lastPuzzleCompleteFlashFadeInTime);
					yield return null;
				}
			}

			// Sets full intensity only when the fade-in ran its course; if it was cut short, the
			// intensity stays where it was and the fade-out starts from there. A zero fade-in time
			// lands here and jumps straight to 1.
			if (Time.time - startTime >= lastPuzzleCompleteFlashFadeInTime)
			{
				puzzleCompletedFlashIntensity = 1f;
			}

			IsFadingInPuzzleCompleteEffect = false;

			// Pause
			startTime = Time.time;

			while (Time.time - startTime <= lastPuzzleCompleteFlashFadePauseTime && puzzleCompletedFlashRoutineShouldPlay)
			{
				yield return null;
			}

			// Fade out
			if (lastPuzzleCompleteFlashFadeOutTime > 0f)
            {
				startTime = Time.time;
				float startIntensity = puzzleCompletedFlashIntensity;

				// Not gated by puzzleCompletedFlashRoutineShouldPlay, so an interrupted flash
				// still fades out rather than snapping off.
				while (Time.time - startTime <= lastPuzzleCompleteFlashFadeOutTime)
				{
					puzzleCompletedFlashIntensity = Mathf.SmoothStep(startIntensity, 0f, (Time.time - startTime) / lastPuzzleCompleteFlashFadeOutTime);
					yield return null;
				}
			}

			puzzleCompletedFlashIntensity = 0f;

			puzzleCompletedFlashRoutineShouldPlay = false;
			puzzleCompletedFlashRoutine = null;
		}
	}

}
