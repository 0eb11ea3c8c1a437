using UnityEngine;
using UnityEngine.UI;
using General;
using Utilities;


namespace UI
{
	/// <summary>
	/// Constrains the RectTransform's size to the Image's sprite's resolution in pixels (the size of the sprite may be larger or smaller after resizing the device's resolution).
	/// The RectTransform's pivot's position (relative to the entire screen) does not change, only its expansion (size) turns smaller when needed.
	/// </summary>
	public class ImageSizeLimiter : MonoBehaviour
	{
		[SerializeField]
		private UIManager uiManager;

		[SerializeField]
		private RectTransform rectTransform;
		[SerializeField]
		private Image image;

		[SerializeField]
		private bool belongsToLandscapeUI;

		/// <summary>
		/// Shared by all instances and holds the frame of the last check. Only the first instance
		/// to run in a frame queries the UI area.
		/// </summary>
		private static int latestUiAreaAndDeviceTiltCheckID = -1;
		/// <summary>
		/// Frame in which the shared area or tilt last changed. Each instance compares its own copy
		/// against it to know when to resize.
		/// </summary>
		private static int latestUiAreaAndDeviceTiltUpdateID = -1;
		/// <summary>
		/// Differs from the shared start value of -1, so the first call always passes the change
		/// check.
		/// </summary>
		private int localUiAreaAndDeviceTiltUpdateID = -2;

		private Vector2 defaultSizeInViewport;
		private Vector2 pivot;
		private Vector2 pivotPosInViewport;
		private Sprite lastSprite;

		private static Rect uiArea;
		private static bool isDeviceTiltLandscape;



		private void Start()
		{
			defaultSizeInViewport = Vec2Utils.Abs(rectTransform.anchorMax - rectTransform.anchorMin);
			pivot = rectTransform.pivot;
			// Pivot point in viewport units, kept fixed while resizing. Anchors 0.2 to 0.6 with
			// pivot 0.5 give 0.4.
			pivotPosInViewport = new Vector2((1f - pivot.x) * rectTransform.anchorMin.x + pivot.x * rectTransform.anchorMax.x, (1f - pivot.y) * rectTransform.anchorMin.y + pivot.y * rectTransform.anchorMax.y);

			LimitSizeToSpriteResolution();
		}

		private void Update()
		{
			LimitSizeToSpriteResolution();
		}

		/// <summary>
		/// Adjusts the RectTransform's size (expansion) so that the Image's sprite's resolution (a number of pixels) is not exceeded.
		/// </summary>
		private void LimitSizeToSpriteResolution()
		{
			CheckUiAreaOrDeviceTiltChanged();

			Sprite currentSprite = image.sprite;

			// Anchors are recomputed only when the sprite or the shared area or tilt changed.
			if (lastSprite != currentSprite || localUiAreaAndDeviceTiltUpdateID != latestUiAreaAndDeviceTiltUpdateID)
			{
				lastSprite = currentSprite;
				localUiAreaAndDeviceTiltUpdateID = latestUiAreaAndDeviceTiltUpdateID;

				if (currentSprite != null)
				{
					Vector2 spriteSize = currentSprite.rect.size;
					// Sprite pixels as a fraction of the UI area. Width and height of the area are
					// swapped when this element's layout and the device tilt disagree. E.g. 256 px
					// over a 1024 px area gives 0.25.
					Vector2 currentSizeInViewport = belongsToLandscapeUI == isDeviceTiltLandscape ? new Vector2(spriteSize.x / uiArea.width, spriteSize.y / uiArea.height) : new Vector2(spriteSize.x / uiArea.height, spriteSize.y / uiArea.width);

					// Only ever shrinks: the size never exceeds what the authored anchors give.
					Vector2 newSizeInViewport = Vector2.Min(defaultSizeInViewport, currentSizeInViewport);
					Vector2 anchorMin = new Vector2(pivotPosInViewport.x - pivot.x * newSizeInViewport.x, pivotPosInViewport.y - pivot.y * newSizeInViewport.y);
					Vector2 anchorMax = new Vector2(pivotPosInViewport.x + (1f - pivot.x) * newSizeInViewport.x, pivotPosInViewport.y + (1f - pivot.y) * newSizeInViewport.y);

					rectTransform.anchorMin = anchorMin;
					rectTransform.anchorMax = anchorMax;
				}
			}
		}

		private void CheckUiAreaOrDeviceTiltChanged()
		{
			// Executed once per frame
			if (latestUiAreaAndDeviceTiltCheckID != Time.frameCount)
			{
				latestUiAreaAndDeviceTiltCheckID = Time.frameCount;

				// Global variables used for limiting the size of the UI elements
				Rect newUIArea = uiManager.GetUIArea();
				bool newIsDeviceTiltLandscape = ScreenManager.IsDeviceTiltLandscape;

				if (uiArea != newUIArea || isDeviceTiltLandscape != newIsDeviceTiltLandscape)
				{
					uiArea = newUIArea;
					isDeviceTiltLandscape = newIsDeviceTiltLandscape;

					latestUiAreaAndDeviceTiltUpdateID = Time.frameCount;
				}
			}
		}
	}
}
