/*
 * Shows a number as combined digit meshes, fitted each frame into one of four orientation rects.
 * SetNumber builds a horizontal row for upright tilts and a vertical column for landscape.
 * LateUpdate picks the mesh that matches the current tilt, scales it to fit the active rect
 * without distortion, then places and rotates the filter to match. Until SetNumber runs, no mesh
 * is shown.
 */
using UnityEngine;
using Utilities;
using System.Collections.Generic;
using General;


namespace UI
{
	public class LevelCounter : MonoBehaviour
	{
		[SerializeField]
		private MeshFilter meshFilter;
		[SerializeField]
		private MeshRenderer meshRenderer;

		[Space]
		[SerializeField, Range(1, 10)]
		private int numberOfDigits = 4;
		[SerializeField, Range(0.0f, 1.0f)]
		private float horizontalSymbolSpacing = 0.1f;
		[SerializeField, Range(0.0f, 1.0f)]
		private float verticalSymbolSpacing = 0.1f;

		[Space]
		[SerializeField]
		private Mesh[] digitMeshes = new Mesh[10];

		[SerializeField]
		private RectTransform counterRectPortrait;
		[SerializeField]
		private RectTransform counterRectPortraitUpsideDown;
		[SerializeField]
		private RectTransform counterRectLandscapeLeft;
		[SerializeField]
		private RectTransform counterRectLandscapeRight;

		[SerializeField]
		private Vector3 symbolRotationPortrait;

		private Mesh portraitMesh, landscapeMesh;

		private Vector2 digitZeroSize, spacing;

		private float currentHeightInVerticalExpansion;


		private void Awake()
		{
			// Digit zero's bounds set the cell size for every digit, so all digits share one grid.
			digitZeroSize = digitMeshes[0].bounds.size;

			spacing = new Vector2(horizontalSymbolSpacing * digitZeroSize.x, verticalSymbolSpacing);
		}

		private void OnDestroy()
		{
			ClearData();
		}

		private void LateUpdate()
		{
			UpdatePositionAndScale();
		}



		private void ClearData()
		{
			// Destroys the previous number's meshes before new ones replace them.
			portraitMesh.SmartDestroy();
			landscapeMesh.SmartDestroy();
		}

		private void UpdatePositionAndScale()
		{
			Mesh mesh = ScreenManager.IsDeviceTiltPortrait ? portraitMesh : landscapeMesh;

			meshFilter.sharedMesh = mesh;
			// Null before the first SetNumber call, so the filter is cleared and placement is
			// skipped.
			if (mesh == null)
			{
				return;
			}


			Bounds bounds = mesh.bounds;
			float boundsRatio = bounds.size.x / bounds.size.y;


			RectTransform activeUI = GetActiveUI();
			Vector2 rectSize = activeUI.rect.size;
			if (!ScreenManager.IsDeviceTiltPortrait)
			{
				// In landscape the height is capped at the rect width times the column's height in
				// mesh units.
				rectSize.y = Mathf.Min(rectSize.y, rectSize.x * currentHeightInVerticalExpansion);
			}

			Vector3 counterSize = new Vector3(rectSize.x, rectSize.y, 1.0f);
			// Fits the counter inside the rect while keeping the mesh ratio: a 200 by 100 rect
			// with ratio 4 gives 200 by 50, and with ratio 1 gives 100 by 100.
			if (rectSize.y * boundsRatio >= rectSize.x)
			{
				counterSize.y = rectSize.x / boundsRatio;
			}
			else
			{
				counterSize.x = rectSize.y * boundsRatio;
			}


			meshFilter.transform.position = activeUI.transform.position + GetCounterOffset(counterSize);

			meshFilter.transform.rotation = activeUI.transform.rotation;

			// Maps mesh units so the hand-set bounds come out at the fitted counter size.
			meshFilter.transform.localScale = new Vector3(counterSize.x / bounds.size.x, counterSize.y / bounds.size.y, 1.0f);
		}



		public void SetNumber(int number)
		{
			ClearData();

			portraitMesh = CreateCounterMesh(number, true);
			landscapeMesh = CreateCounterMesh(number, false);
			// Column height used by the landscape height cap.
			currentHeightInVerticalExpansion = landscapeMesh.bounds.size.y;

			UpdatePositionAndScale();
		}


		private Mesh CreateCounterMesh(int number, bool expandsHorizontally)
		{
			// Negative numbers, and numbers with more than numberOfDigits digits, show as 0; with
			// 4 digits, 10000 becomes 0.
			if (number < 0 || number >= Mathf.Pow(10, numberOfDigits))
			{
				number = 0;
			}

			List<CombineInstance> combineInstances = new List<CombineInstance>();
			float sizeCounter = 0f;
			if (number == 0)
			{
				combineInstances.Add(CreateSymbol(digitMeshes[0], expandsHorizontally, ref sizeCounter));
			}
			else
			{
				// Takes digits from the least significant one up, so for 42 the 2 is placed first
				// and the 4 beside it.
				for (int i = number; i > 0; i /= 10)
				{
					combineInstances.Add(CreateSymbol(digitMeshes[i % 10], expandsHorizontally, ref sizeCounter));
				}
			}

			Mesh mesh = new Mesh();
			mesh.CombineMeshes(combineInstances.ToArray(), true, true, false);

			Vector3 meshSize = Vector3.zero;
			if (combineInstances.Count > 0)
			{
				// Removes the spacing added after the last digit: two digits of width 1 with
				// spacing 0.1 give 2.1.
				meshSize = expandsHorizontally ? new Vector3(sizeCounter - spacing.x, digitZeroSize.y) : new Vector3(digitZeroSize.x, sizeCounter - spacing.y);
			}
			mesh.bounds = new Bounds(meshSize * 0.5f, meshSize);

			return mesh;
		}

		private CombineInstance CreateSymbol(Mesh symbol, bool expandsHorizontally, ref float sizeCounter)
		{
			// Row symbols advance toward negative x and column symbols toward positive y, each
			// centred in its cell.
			Vector3 symbolTranslation = expandsHorizontally ? new Vector3(-sizeCounter - digitZeroSize.x * 0.5f, 0.0f, 0.0f) : new Vector3(0.0f, sizeCounter + digitZeroSize.y * 0.5f, 0.0f);
			sizeCounter += expandsHorizontally ? digitZeroSize.x + spacing.x : digitZeroSize.y + spacing.y;

			return symbol.MakeCombineInstance(Matrix4x4.TRS(symbolTranslation, Quaternion.Euler(symbolRotationPortrait), Vector3.one));
		}

		private RectTransform GetActiveUI()
		{
			switch (ScreenManager.DeviceTilt)
			{
				case ScreenOrientation.PortraitUpsideDown:
					return counterRectPortraitUpsideDown;
				case ScreenOrientation.LandscapeLeft:
					return counterRectLandscapeLeft;
				case ScreenOrientation.LandscapeRight:
					return counterRectLandscapeRight;
				case ScreenOrientation.Portrait:
				default:
					return counterRectPortrait;
			}
		}

		/// <summary>
		/// Half-size offsets from the rect position, with width and height exchanged for the two
		/// landscape tilts.
		/// </summary>
		private Vector3 GetCounterOffset(Vector3 counterSize)
		{
			switch (ScreenManager.DeviceTilt)
			{
				case ScreenOrientation.PortraitUpsideDown:
					return 0.5f * new Vector3(-counterSize.x, -counterSize.y, 0.0f);
				case ScreenOrientation.LandscapeLeft:
					return 0.5f * new Vector3(-counterSize.y, -counterSize.x, 0.0f);
				case ScreenOrientation.LandscapeRight:
					return 0.5f * new Vector3(counterSize.y, -counterSize.x, 0.0f);
				case ScreenOrientation.Portrait:
				default:
					return 0.5f * new Vector3(counterSize.x, -counterSize.y, 0.0f);
			}
		}
	}
}
