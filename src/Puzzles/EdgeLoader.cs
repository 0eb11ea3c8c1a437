/*
 * Builds the border meshes for a loaded puzzle and animates the colors of the edges between
 * playable cells. LoadPuzzle walks every lattice corner of the grid and puts each quad into one of
 * two meshes. The static mesh holds corners and the edges on the outline of the playable region.
 * The colorable mesh gets its vertex colors from colorableEdgesColors.
 * AdaptBorderEdgesToSolutionDataChange starts fade effects for changed edges, and Update advances
 * them each frame and writes the color array back into the mesh. ClearData releases everything
 * LoadPuzzle created; it runs before each load and on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

namespace Puzzles {
    public class EdgeLoader : MonoBehaviour {
        [SerializeField] SolutionManager solutionManager;
        [SerializeField] MeshFilter staticElementRendererPrefab;
        [SerializeField] MeshFilter colorableElementRendererPrefab;
        [SerializeField] Mesh quadMesh;

        MeshFilter staticEdgesRenderer;
        MeshFilter colorableEdgesRenderer;
        Material staticEdgeRendererMaterial;
        float colorFadeTime;
        /// <summary>
        /// One color per vertex of the colorable mesh. Fade effects write into this array, and it
        /// is assigned to the mesh again after every update because the mesh holds its own copy.
        /// </summary>
        Color32[] colorableEdgesColors = new Color32[0];

        // Utility data structures for solution animation while puzzle is controlled
        DynamicBorderEdge[,] colorableEdges = new DynamicBorderEdge[0, 0]; // Index into specific border edge mesh object
        /// <summary>
        /// Edges that are currently fading. fadingEdgesAux is only scratch space that
        /// FadeEffect.UpdateAllFadeEffects swaps with this map on each update, so either field may
        /// hold the live set.
        /// </summary>
        Dictionary<DynamicBorderEdge, FadeEffect> fadingEdges = new Dictionary<DynamicBorderEdge, FadeEffect>();
        Dictionary<DynamicBorderEdge, FadeEffect> fadingEdgesAux = new Dictionary<DynamicBorderEdge, FadeEffect>();

        Puzzle puzzle;

        void Awake() {
            // Copies the prefab's material so that setting the hard edge color in LoadPuzzle
            // changes only this instance and not the shared asset.
            staticEdgeRendererMaterial = new Material(staticElementRendererPrefab.GetComponent<MeshRenderer>().sharedMaterial);
        }

        void Update() {
            UpdateColors(false);
        }

        void OnDestroy() {
            ClearData();
            staticEdgeRendererMaterial.SmartDestroy();
        }

        void UpdateColors(bool immediate) {
            // With immediate set, a fade time of 0 makes every effect jump to its target color and
            // finish, which empties fadingEdges at once.
            FadeEffect.UpdateAllFadeEffects(immediate ? 0 : colorFadeTime, colorableEdgesColors, ref fadingEdges, ref fadingEdgesAux);
            if (colorableEdgesRenderer != null)
                colorableEdgesRenderer.sharedMesh.colors32 = colorableEdgesColors;
        }

        /// <summary>
        /// The combined meshes were created with new Mesh in MakeRenderer, so they are destroyed
        /// separately from their GameObjects. Resetting the lookup and the fade maps keeps Update
        /// and AdaptBorderEdgesToSolutionDataChange from touching edges of the previous puzzle.
        /// </summary>
        void ClearData() {
            if (staticEdgesRenderer != null) {
                staticEdgesRenderer.sharedMesh.SmartDestroy();
                staticEdgesRenderer.gameObject.SmartDestroy();
            }
            if (colorableEdgesRenderer != null) {
                colorableEdgesRenderer.sharedMesh.SmartDestroy();
                colorableEdgesRenderer.gameObject.SmartDestroy();
            }
            staticEdgesRenderer = colorableEdgesRenderer = null;
            colorableEdgesColors = new Color32[0];

            colorableEdges = new DynamicBorderEdge[0, 0];
            fadingEdges.Clear();
            fadingEdgesAux.Clear();

            puzzle = null;
        }

        public void LoadPuzzle(Puzzle newPuzzle, ColorConfiguration colors) {
            ClearData();
            puzzle = newPuzzle;
            // With a null puzzle or color configuration nothing is built, and the cleared, empty
            // state remains.
            if (puzzle != null && colors != null) {
                colorFadeTime = colors.ColorFadeTime;
                // The local list colorableEdges collects colorable quads and is passed to each
                // DynamicBorderEdge. The field of the same name, reached through this, is the
                // doubled-grid lookup.
                List<CombineInstance> staticEdges = new List<CombineInstance>(), colorableEdges = new List<CombineInstance>();

                this.colorableEdges = new DynamicBorderEdge[2 * puzzle.Rows + 1, 2 * puzzle.Cols + 1];
                for (int r = 0; r < puzzle.Rows + 1; ++r) {
                    for (int c = 0; c < puzzle.Cols + 1; ++c) {
                        // Corners step by cellSize, with rows going down the negative y axis.
                        Vector3 p = new Vector3(c * VisualConstants.cellSize, -r * VisualConstants.cellSize, VisualConstants.edgeDepth);
                        // Each flag tells whether one of the up to four cells around the corner is
                        // playable. Cells outside the grid count as not playable, and the bounds
                        // tests run first so IsPlayableCell never indexes outside data.
                        bool northWest = r > 0 && c > 0 && puzzle.IsPlayableCell(r - 1, c - 1);
                        bool northEast = r > 0 && c < puzzle.Cols && puzzle.IsPlayableCell(r - 1, c);
                        bool southWest = r < puzzle.Rows && c > 0 && puzzle.IsPlayableCell(r, c - 1);
                        bool southEast = r < puzzle.Rows && c < puzzle.Cols && puzzle.IsPlayableCell(r, c);

                        // The horizontal edge right of p separates northEast from southEast, and
                        // the vertical edge below p separates southWest from southEast. If exactly
                        // one side is playable, the edge becomes a static outline quad. If both
                        // sides are playable, it becomes a colorable DynamicBorderEdge in the
                        // lookup. If neither is, nothing is drawn. A colorable edge requires
                        // southEast, so r < Rows and c < Cols, which keeps the indices inside the
                        // lookup.
                        if (northWest || northEast || southWest || southEast) // Regardless of whether they are soft or hard, intersections are always static
                            staticEdges.Add(QuadInstance(p, VisualConstants.edgeIntersectionSize));

                        // Horizontal edge
                        if (northEast != southEast) // If they are the same, the edge should be invisible, do nothing
                            staticEdges.Add(QuadInstance(new Vector3(p.x + 0.5f, p.y, p.z), VisualConstants.horizontalEdgeSize));
                        else if (southEast)
                            this.colorableEdges[2 * r, 2 * c + 1] = new DynamicBorderEdge(
                                solutionManager.GetCellStatus(new Coords(r - 1, c)),
                                solutionManager.GetCellStatus(new Coords(r, c)),
                                DirectionUtilities.Direction.SOUTH, quadMesh, colorableEdges, new Vector3(p.x + 0.5f, p.y, p.z));

                        // Vertical edge
                        if (southWest != southEast)
                            staticEdges.Add(QuadInstance(new Vector3(p.x, p.y - 0.5f, p.z), VisualConstants.verticalEdgeSize));
                        else if (southEast)
                            this.colorableEdges[2 * r + 1, 2 * c] = new DynamicBorderEdge(
                                solutionManager.GetCellStatus(new Coords(r, c - 1)),
                                solutionManager.GetCellStatus(new Coords(r, c)),
                                DirectionUtilities.Direction.EAST, quadMesh, colorableEdges, new Vector3(p.x, p.y - 0.5f, p.z));
                    }
                }

                // Static quads share one material colored with the hard edge color. Every
                // colorable vertex starts at that same color, so fades begin from it.
                staticEdgesRenderer = MakeRenderer(staticElementRendererPrefab, transform, staticEdges);
                staticEdgeRendererMaterial.color = colors.HardEdgeColor;
                staticEdgesRenderer.GetComponent<MeshRenderer>().sharedMaterial = staticEdgeRendererMaterial;

                colorableEdgesRenderer = MakeRenderer(colorableElementRendererPrefab, transform, colorableEdges);
                colorableEdgesRenderer.sharedMesh.colors32 = colorableEdgesColors = GeneralUtilities.MakeArrayOfValue(colorableEdgesRenderer.sharedMesh.vertexCount, colors.HardEdgeColor);
            }
        }

        /// <summary>
        /// Places one unrotated, scaled copy of quadMesh at position, for mesh combining.
        /// </summary>
        CombineInstance QuadInstance(Vector3 position, Vector3 scale) {
            return new CombineInstance {
                mesh = quadMesh,
                transform = Matrix4x4.TRS(position, Quaternion.identity, scale)
            };
        }

        // Returns new mesh object
        static MeshFilter MakeRenderer(MeshFilter prefab, Transform parent, List<CombineInstance> meshCombines) {
            MeshFilter mf = Instantiate(prefab, parent);
            Mesh m = new Mesh();
            // Merges all quads into a single submesh with their transforms applied, so each mesh
            // is drawn by one renderer.
            m.CombineMeshes(meshCombines.ToArray(), true, true);
            mf.sharedMesh = m;
            return mf;
        }

        /// <summary>
        /// Coordinates use the doubled-grid layout of the lookup. Positions outside it, or holding
        /// no colorable edge, are skipped. An edge that is already fading has its effect replaced.
        /// During loading the colors are applied at once instead of fading. A null set does
        /// nothing, not even that update.
        /// </summary>
        public void AdaptBorderEdgesToSolutionDataChange(HashSet<Coords> potentialEdgesToChange,
                                                         PuzzleLoader loader, ColorConfiguration colorConfig,
                                                         bool isPartOfLoadProcess) {
            if (potentialEdgesToChange != null) {
                foreach (Coords edgeLocation in potentialEdgesToChange) {
                    if (edgeLocation.row >= 0 && edgeLocation.row < colorableEdges.Rows()
                     && edgeLocation.col >= 0 && edgeLocation.col < colorableEdges.Cols()) {
                        DynamicBorderEdge possibleEdge = colorableEdges[edgeLocation.row, edgeLocation.col];
                        // The is-pattern fails for null, so only edges that return a new effect
                        // are tracked.
                        if (possibleEdge != null && possibleEdge.StartNewFadeEffectIfNecessary(loader, colorConfig, colorableEdgesColors) is FadeEffect fadeEffect)
                            fadingEdges[possibleEdge] = fadeEffect;
                    }
                }
                if (isPartOfLoadProcess)
                   UpdateColors(true);
            }
        }
    }
}
