/*
 * Keeps an orthographic camera framed on the current puzzle bounds and turned to match the device
 * tilt, leaving room for the UI area and for clearance margins. UpdateCamera does all the work and
 * runs from Awake, Start, every Update and ResetCamera. It reads the bounds from puzzleLoader and
 * the UI area from uiManager. A second overlay camera gets the main camera's background colour in
 * Awake and is hidden once, after frame four.
 */
using UnityEngine;
using Utilities;
using Puzzles;
using General;
using Storage;
using UI;

namespace Player
{
    public class CameraController : MonoBehaviour
    {
        [SerializeField] private Camera cam = default;
        [SerializeField] private Camera initOverlayCamera = default;
        [SerializeField] private UIManager uiManager = default;
        [SerializeField] private PuzzleLoader puzzleLoader = default;
        [SerializeField] [Range(0.0f, 0.25f)] private float minWideSideClearance = 0.15f;
        [SerializeField] [Range(0.0f, 0.25f)] private float minNarrowSideClearance = default;

        private const float lookDistance = 10.0f;

        private bool disabledInitCamera = false;

        private void Awake()
        {
            initOverlayCamera.backgroundColor = cam.backgroundColor;
            // An event mask of zero sends mouse events from this camera to no layer.
            cam.eventMask = 0;
            UpdateCamera();
        }

        private void Start()
        {
            UpdateCamera();
        }

        private void Update()
        {
            // The flag makes this a one-time switch, so SetActive is not called again every frame.
            if (!disabledInitCamera && Time.frameCount > 4)
            {
                initOverlayCamera.gameObject.SetActive(false);
                disabledInitCamera = true;
            }

            UpdateCamera();
        }

        public void ResetCamera()
        {
            UpdateCamera();
        }

        private void UpdateCamera()
        {
            Bounds puzzleBounds = puzzleLoader.CurrentPuzzleBoundsWithEdges;
            Rect uiArea = uiManager.GetUIAreaRelative();
            float camRotation, excessOrientedWidth, excessOrientedHeight;

            if (ScreenManager.IsDeviceTiltLandscape)
            {
                // With the camera turned by ±90 degrees, the puzzle's x and y extents swap on
                // screen. Swapping them here lets the rest of the method treat width and height as
                // screen-oriented.
                puzzleBounds.size = new Vector3(puzzleBounds.size.y, puzzleBounds.size.x, 0.0f);
                camRotation = ScreenManager.DeviceTilt == ScreenOrientation.LandscapeRight ? 90 : -90;
                // Screen fraction that the puzzle may not use along this axis. It is twice the
                // larger UI margin, because the camera stays centred on the puzzle, plus a
                // clearance share of the UI area. Example: xMin 0.1, xMax 0.95, width 0.85,
                // clearance 0.15 gives 2 × (0.1 + 0.1275) = 0.455.
                excessOrientedWidth = 2.0f * (Mathf.Max(uiArea.xMin, 1.0f - uiArea.xMax) + uiArea.width * minWideSideClearance);
                excessOrientedHeight = 2.0f * (Mathf.Max(uiArea.yMin, 1.0f - uiArea.yMax) + uiArea.height * minNarrowSideClearance);
            }
            else
            {
                camRotation = ScreenManager.DeviceTilt == ScreenOrientation.PortraitUpsideDown ? 180 : 0;
                excessOrientedWidth = 2.0f * (Mathf.Max(uiArea.xMin, 1.0f - uiArea.xMax) + uiArea.width * minNarrowSideClearance);
                excessOrientedHeight = 2.0f * (Mathf.Max(uiArea.yMin, 1.0f - uiArea.yMax) + uiArea.height * minWideSideClearance);
            }

            float width = Mathf.Abs(puzzleBounds.size.x), height = Mathf.Abs(puzzleBounds.size.y);
            // The puzzle is scaled up to fill only the remaining fraction. A width of 6 with
            // excess 0.455 needs 6 / 0.545 ≈ 11.0, and the result is never below
            // LocalData.CameraMinSize.
            float widthRequiredByPuzzle = Mathf.Max(LocalData.CameraMinSize, width / (1.0f - excessOrientedWidth));
            float heightRequiredByPuzzle = Mathf.Max(LocalData.CameraMinSize, height / (1.0f - excessOrientedHeight));

            // orthographicSize is half the visible height. Taking the larger of the height need
            // and the width need, converted by aspect, makes both axes fit.
            cam.orthographicSize = Mathf.Max(0.5f * heightRequiredByPuzzle,
                CameraUtilities.HorizontalToVerticalOrthographicSize(0.5f * widthRequiredByPuzzle, cam.aspect));
            // Sits lookDistance units behind the puzzle centre on z and rolls about z only.
            cam.transform.position = puzzleBounds.center - new Vector3(0, 0, lookDistance);
            cam.transform.rotation = Quaternion.Euler(0, 0, camRotation);
        }
    }
}
