/*
 * Represents one border between two neighboring cells, drawn as a quad inside a combined mesh. The
 * constructor appends the quad's CombineInstance and remembers where its vertices start.
 * StartNewFadeEffectIfNecessary is then polled: it works out which root's path, if any, crosses
 * this edge and returns a FadeEffect only when that root changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Puzzles;
using Utilities;
using Storage;

namespace Puzzles
{
	public class DynamicBorderEdge
	{
		private readonly ICellSolutionData backCellStatus;
		private readonly ICellSolutionData frontCellStatus;
		private readonly DirectionUtilities.Direction backToFrontDirection;

		private readonly int startVertexInMesh;

		private Coords? currentPredecessorRoot = null;

		public DynamicBorderEdge(ICellSolutionData backCellStatus, ICellSolutionData frontCellStatus, DirectionUtilities.Direction backToFrontDirection, Mesh quadMesh, List<CombineInstance> meshCombines, Vector3 position)
		{
			this.backCellStatus = backCellStatus;
			this.frontCellStatus = frontCellStatus;
			this.backToFrontDirection = backToFrontDirection;
			// Each combined quad adds 4 vertices, so this edge starts at four times the number of
			// quads added before it. With 3 earlier edges it starts at 12. This must be read
			// before the Add below.
			this.startVertexInMesh = meshCombines.Count * 4;
							
			CombineInstance ci = new CombineInstance();
			ci.mesh = quadMesh;
			// A horizontal back-to-front direction separates left and right cells, so it gets the
			// vertical edge size.
			ci.transform = Matrix4x4.TRS(position, Quaternion.identity, DirectionUtilities.IsHorizontal(backToFrontDirection) ? VisualConstants.verticalEdgeSize : VisualConstants.horizontalEdgeSize);
			meshCombines.Add(ci);
		}

		public FadeEffect StartNewFadeEffectIfNecessary(PuzzleLoader loader, ColorConfiguration colorConfig, Color32[] colorableEdgesColors)
		{
			Coords? newPredecessorRoot = null;
			// A back cell pointing across the edge takes priority over a front cell pointing back.
			// If neither points across, the root is null.
			if (backCellStatus.PotentialSuccessor == backToFrontDirection)
				newPredecessorRoot = backCellStatus.PotentialRootCoords;
			else if (frontCellStatus.PotentialSuccessor == DirectionUtilities.Mirror(backToFrontDirection))
				newPredecessorRoot = frontCellStatus.PotentialRootCoords;

			// The nullable comparison treats two nulls as equal, so null is returned unless the
			// crossing root actually changed.
			if (currentPredecessorRoot != newPredecessorRoot)
			{
				currentPredecessorRoot = newPredecessorRoot;
				// With no root the edge fades to the hard edge color. Otherwise it fades to the
				// root cell's default background blended toward the soft edge color by
				// SoftEdgeOpacity.
				return new FadeEffect(!currentPredecessorRoot.HasValue ? colorConfig.HardEdgeColor : Color32.Lerp(loader.GetCellBackgroundDefaultColor(currentPredecessorRoot.Value), colorConfig.SoftEdgeColor, colorConfig.SoftEdgeOpacity), startVertexInMesh, colorableEdgesColors);
			}
			else
				return null;
		}
	}
}
