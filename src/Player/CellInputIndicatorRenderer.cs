/*
 * Draws a square outline of four quads in one mesh, and eases its thickness and opacity toward
 * targets on each call. Init must run first, because it creates the mesh and the vertex and color
 * arrays that the other methods write into. FadeIn moves the outline and eases it toward a color
 * and width. FadeOut eases it back to transparent and a resting width.
 */
using Utilities;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Player
{
public class CellInputIndicatorRenderer : MonoBehaviour
{
	[SerializeField] private MeshFilter indicatorRenderer; // required

	/// <summary>
	/// These start far from any real value, so the first FadeOut call always renders instead of
	/// being skipped as already settled.
	/// </summary>
	private float lastRenderedSmoothWidth = int.MinValue, lastRenderedFadeInPercentage = int.MinValue;

	private const string indicatorSortingLayer = "CellIndicator";

	private Mesh mesh;
	private Vector3[] verts;
	private Color32[] colors;
	private float smoothWidth, smoothWidthVel;
	private Color32 lastTargetColor;
	private float fadeInPercentage, fadeVel;

	public void Init(float fadedOutIndicatorWidth)
	{
		this.mesh = new Mesh();
		this.verts = new Vector3[4*4];

		this.smoothWidth = fadedOutIndicatorWidth;
		// Vertices are assigned before triangles because Unity rejects triangle indices past the
		// current vertex count; vertexCount is also 16 only after this.
		this.RemakeMesh(this.smoothWidth);

		this.mesh.triangles = GeneralUtilities.MakeTrianglesForQuadMesh(4);

		this.lastTargetColor = new Color32(0, 0, 0, 0);
		this.colors = this.mesh.colors32 = GeneralUtilities.MakeArrayOfValue<Color32>(this.mesh.vertexCount, this.lastTargetColor);

		this.indicatorRenderer.sharedMesh = this.mesh;

		this.indicatorRenderer.GetComponent<MeshRenderer>().sortingLayerName = CellInputIndicatorRenderer.indicatorSortingLayer;
	}

	public void Cleanup()
	{
		GeneralUtilities.SmartDestroy(this.mesh, false);
	}

	public void ResetTargetWidthAndColor(float fadedOutIndicatorWidth)
	{
		this.smoothWidth = fadedOutIndicatorWidth;
		this.lastTargetColor = new Color32(0, 0, 0, 0);
		this.smoothWidthVel = this.fadeInPercentage = this.fadeVel = 0f;
	}

	public void FadeIn(Vector2 position, float targetWidth, float widthFadeInTime, Color32 targetColor, float colorFadeInTime)
	{
		this.indicatorRenderer.transform.position = position;
		this.lastTargetColor = targetColor;
		this.UpdateColor(1f, colorFadeInTime);
		this.UpdateWidth(targetWidth, widthFadeInTime);
	}

	public void FadeOut(float fadedOutIndicatorWidth, float widthFadeOutTime, float colorFadeOutTime)
	{
		// Once both the eased fade and the last drawn fade are zero, colors are no longer
		// refilled, so an idle outline does no per-frame work.
		if( this.fadeInPercentage != 0f || this.lastRenderedFadeInPercentage != 0f )
		{
			this.UpdateColor(0f, colorFadeOutTime);
		}

		if( this.smoothWidth != fadedOutIndicatorWidth || this.lastRenderedSmoothWidth != fadedOutIndicatorWidth )
		{
			this.UpdateWidth(fadedOutIndicatorWidth, widthFadeOutTime);
		}
	}

	private void UpdateWidth(float targetWidth, float widthChangeTime)
	{
		// A change time of zero or less snaps to the target; otherwise smoothWidthVel carries the
		// easing velocity across calls.
		this.smoothWidth = ( widthChangeTime <= 0f ) ? targetWidth : FloatUtils.SafeSmoothDamp(this.smoothWidth, targetWidth, ref this.smoothWidthVel, widthChangeTime, float.PositiveInfinity, Time.deltaTime);

		this.RemakeMesh(this.smoothWidth);
		this.lastRenderedSmoothWidth = this.smoothWidth;
	}

	private void UpdateColor(float targetFadeInPercentage, float colorChangeTime)
	{
		this.fadeInPercentage = ( colorChangeTime <= 0f ) ? targetFadeInPercentage : FloatUtils.SafeSmoothDamp(this.fadeInPercentage, targetFadeInPercentage, ref this.fadeVel, colorChangeTime, float.PositiveInfinity, Time.deltaTime);

		Color32 fadeOutColor = this.lastTargetColor;
		fadeOutColor.a = 0;
		// Only alpha differs between the two ends: at fade 0.5, a target alpha of 200 becomes 100
		// and RGB stay the target's.
		Color32 currentColor = Color.Lerp(fadeOutColor, this.lastTargetColor, this.fadeInPercentage);
		GeneralUtilities.Fill(this.colors, currentColor);
		this.mesh.colors32 = this.colors;
		this.lastRenderedFadeInPercentage = this.fadeInPercentage;
	}

	/// <summary>
	/// The outer extent stays 1.06 on each axis and width sets the frame thickness. With width 0.1,
	/// edgeOffset is 0.48, so the north quad spans y 0.43 to 0.53. The side quads are 0.86 tall and
	/// fill exactly the gap between the top and bottom quads.
	/// </summary>
	private void RemakeMesh(float width)
	{
		// pull from both sides to preserve center
		float edgeOffset = (1.06f-width)/2f;

		// make edges
		Vector2 horizontalEdgeScale = new Vector2(1.06f, width), verticalEdgeScale = new Vector2(width, 1.06f - 2f*width);
		this.RemakeEdge(0, new Vector2(0f, edgeOffset), horizontalEdgeScale); // north
		this.RemakeEdge(4, new Vector2(-edgeOffset, 0f), verticalEdgeScale); // west
		this.RemakeEdge(8, new Vector2(edgeOffset, 0f), verticalEdgeScale); // east
		this.RemakeEdge(12, new Vector2(0f, -edgeOffset), horizontalEdgeScale); // south
		this.mesh.vertices = this.verts;
	}

	private void RemakeEdge(int startIndex, Vector2 position, Vector2 scale)
	{
		// Corners go to startIndex..startIndex+3 as bottom-left, top-right, bottom-right,
		// top-left; reordering them changes which corners the triangles from Init connect.
		Vector3 bl = position - scale*0.5f, ur = position + scale*0.5f;
		this.verts[startIndex] = bl;
		this.verts[++startIndex] = ur;
		this.verts[++startIndex] = new Vector3(ur.x, bl.y);
		this.verts[++startIndex] = new Vector3(bl.x, ur.y);
	}
}
}
