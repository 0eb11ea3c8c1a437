using System.Collections.Generic;
using UnityEngine;
using General;
using Storage;
using Utilities;
using UI.Options;

namespace Puzzles
{
    [DisallowMultipleComponent]
    public class PuzzleLoader : MonoBehaviour
    {
        [SerializeField] private SolutionManager solutionManager;
        [SerializeField] private EdgeLoader edgeLoader;
        [SerializeField] private ColorThemeEditor colorThemeEditor;

        [SerializeField, Space] private Vector3 digitRotationPortrait;
        [SerializeField] private Vector3 digitRotationPortraitUpsideDown;
        [SerializeField] private Vector3 digitRotationLandscapeLeft;
        [SerializeField] private Vector3 digitRotationLandscapeRight;

        [SerializeField, Space] private MeshFilter staticElementRendererPrefab;
        [SerializeField] private MeshFilter colorableElementRendererPrefab;

        [SerializeField] private Mesh rootMesh;
        [SerializeField] private Mesh[] digitMeshes = new Mesh[10];

        [SerializeField, Space] private ColorConfiguration specialColorConfiguration;
        [SerializeField] private ColorConfiguration darkColorConfiguration;

        private const int puzzleIndexForSpecialColorConfiguration = 500;


        // Helpers to create cell background:
        private MeshFilter cellBackgroundsRenderer; // Renderer for the background of each cell.
        private int[,] cellToBackgroundVertex = new int[0, 0]; // Gets the start index of the 4 vertices of cell background for the given coordinates.
        private Color32[] cellBackgroundsColors = new Color32[0]; // Array containing the colors of the background. If this array is updated, UpdateColorsAndOrientation must also be called.
        private Dictionary<Coords, Color32> rootToTint = new Dictionary<Coords, Color32>(); // Gets the tint color of a root.
        private HashSet<Coords> potentialEdgesToChange = new HashSet<Coords>(); // Set of the potential edges that can change when a cell changes its solution state. All data in the set is in the coordinates of the edges of the puzzle (see where this structure is cleared and updated to understand everything).
        private List<Coords> allRoots = new List<Coords>(); // All the coordinates of points within the puzzle that are roots.
        
        // Helpers for fade effects:
        private Dictionary<Coords, FadeEffect> fadingCells = new Dictionary<Coords, FadeEffect>();
        /// <summary>
        /// Passed by ref together with fadingCells on every fade update, and cleared with it on
        /// reload.
        /// </summary>
        private Dictionary<Coords, FadeEffect> fadingCellsAux = new Dictionary<Coords, FadeEffect>();
        

        private MeshFilter digitPortraitRenderer; // Renderer to display the digits.
        private MeshFilter digitPortraitUpsideDownRenderer;
        private MeshFilter digitLandscapeLeftRenderer;
        private MeshFilter digitLandscapeRightRenderer;

        private Puzzle puzzle;
        private Material digitMaterial;

        
        // Custom theme colors:
        private ColorConfiguration customColorConfig;
        
        public Bounds CurrentPuzzleBounds { get; private set; } // Bounds of the current puzzle. Note that this doesn't involve the edges of the puzzle.
        public Bounds CurrentPuzzleBoundsWithEdges { get; private set; } // Same but includes the edges of the puzzle.

        public ColorConfiguration ColorConfig { get; private set; }

        public string LoadedColorThemeID { get; private set; }




        private void Awake()
        {
            // The dark theme applies until the first load picks a theme.
            ColorConfig = darkColorConfiguration;
            LoadedColorThemeID = "Dark";

            // This is a copy, so setting the digit color per puzzle leaves the prefab's shared
            // material unchanged. It is destroyed in OnDestroy.
            digitMaterial = new Material(staticElementRendererPrefab.GetComponent<MeshRenderer>().sharedMaterial);

            // Owned instance that custom themes are loaded into. It is reused across loads and
            // destroyed in OnDestroy.
            customColorConfig = ScriptableObject.CreateInstance<ColorConfiguration>();
            
            // Paired with the unsubscription in OnDestroy.
            solutionManager.OnSolutionChanged += OnSolutionDataChanged;
        }


        private void Update()
        {
            // Advances fades by the configured fade time every frame. Loads call the same method
            // with immediate set.
            UpdateColorsAndOrientation(false);
        }


        // ====================================== COLOR PURPOSES ======================================
        private void UpdateColorsAndOrientation(bool immediate)
        {
            // Handle all the color fade effects related to cell backgrounds before sending the array of colors to the mesh, if necessary:
            FadeEffect.UpdateAllFadeEffects(immediate ? 0 : ColorConfig.ColorFadeTime, cellBackgroundsColors, ref fadingCells, ref fadingCellsAux);

            // No renderer exists between ClearData and the next load of a non-null puzzle.
            if (cellBackgroundsRenderer != null)
            {
                // Unity requires colors32 to have one entry per vertex. cellBackgroundsColors is
                // built with exactly this mesh's vertex count.
                cellBackgroundsRenderer.sharedMesh.colors32 = cellBackgroundsColors;
            }


            // Display proper digits mesh depending on the orientation of the device:
            AdaptToCameraOrientation();
        }


        // ================================== "SELF-DESTRUCTION" ===================================
        private void OnDestroy()
        {
            // Unity's null comparison also skips a manager that was already destroyed during
            // teardown.
            if (solutionManager != null) solutionManager.OnSolutionChanged -= OnSolutionDataChanged;

            ClearData();
            
            // Clean up all materials created:
            GeneralUtilities.SmartDestroy(digitMaterial);
            GeneralUtilities.SmartDestroy(customColorConfig);
        }


        // ================================== LOAD PURPOSE ====================================
        private void ClearData()
        {
            // Clean up the meshes of the renderers since we create them:
            DestroyRenderer(ref cellBackgroundsRenderer);
            DestroyRenderer(ref digitPortraitRenderer);
            DestroyRenderer(ref digitPortraitUpsideDownRenderer);
            DestroyRenderer(ref digitLandscapeLeftRenderer);
            DestroyRenderer(ref digitLandscapeRightRenderer);
            
            // Clear memory:
            cellToBackgroundVertex = new int[0, 0];
            cellBackgroundsColors = new Color32[0];
            rootToTint.Clear();
            potentialEdgesToChange.Clear();
            allRoots.Clear();
            fadingCells.Clear();
            fadingCellsAux.Clear();

            CurrentPuzzleBounds = new Bounds();
            CurrentPuzzleBoundsWithEdges = new Bounds();

            puzzle = null;
        }

        private static void DestroyRenderer(ref MeshFilter renderer)
        {
            if (renderer != null)
            {
                GeneralUtilities.SmartDestroy(renderer.sharedMesh);
                GeneralUtilities.SmartDestroy(renderer.gameObject);
            }
            // The field is reset even when the renderer was already gone, so later null checks see
            // no renderer.
            renderer = null;
        }




        public void LoadPuzzle(Puzzle newPuzzle, int puzzleIndex)
        {
            // Destroys the previous puzzle's renderers and meshes before any new ones are built.
            ClearData();
            puzzle = newPuzzle;

            // Runs even with no puzzle, so the edge loader below always receives the current
            // ColorConfig.
            UpdateColorConfig(puzzleIndex);

            if (puzzle != null)
            {
                float width = puzzle.Cols;
                float height = puzzle.Rows;
                
                // The size and centers of this bounds DEPENDS on the fixed height and width of the cells!!! Watch out for this if it changes!
                // (0.06f is the width and height of the edges in their normal state).
                CurrentPuzzleBounds = new Bounds(0.5f * new Vector2(width, -height), new Vector2(width, height));
                // Rows grow downward, so the center has negative y. For example, 4 columns by 3
                // rows gives center (2, -1.5) and size (4, 3); here edgeWidth is added to both
                // width and height.
                CurrentPuzzleBoundsWithEdges = new Bounds(0.5f * new Vector2(width, -height), new Vector2(width + VisualConstants.edgeWidth, height + VisualConstants.edgeWidth));

                // Configure material with the color for all roots and digits:
                digitMaterial.color = ColorConfig.DigitColor;

                // Create various renderers and keep them hidden until needed:
                digitPortraitRenderer = GenerateDigitMesh(Quaternion.Euler(digitRotationPortrait));
                digitPortraitUpsideDownRenderer = GenerateDigitMesh(Quaternion.Euler(digitRotationPortraitUpsideDown));
                digitLandscapeLeftRenderer = GenerateDigitMesh(Quaternion.Euler(digitRotationLandscapeLeft));
                digitLandscapeRightRenderer = GenerateDigitMesh(Quaternion.Euler(digitRotationLandscapeRight));

                // Needs CurrentPuzzleBounds set above, since the background mesh takes its bounds
                // from them.
                MakeCellBackgrounds();

                // Must follow MakeCellBackgrounds, which fills allRoots, the vertex lookup and the
                // color array that root tints are written into.
                AssignRootColors(puzzleIndex);

                // First update call should be immediate without fade effect:
                UpdateColorsAndOrientation(true);
            }
            
            // Now also load the border edges:
            edgeLoader.LoadPuzzle(puzzle, ColorConfig);
        }
        
        private MeshFilter GenerateDigitMesh(Quaternion rotation)
        {
            var combines = new List<CombineInstance>();

            var scale = new Vector3(VisualConstants.digitScale, VisualConstants.digitScale, 1);
            
            // Create digit meshes:
            for (int row = 0; row < puzzle.Rows; row++)
            {
                for (int col = 0; col < puzzle.Cols; col++)
                {
                    if (puzzle.IsPlayableCell(row, col))
                    {
                        int digit = puzzle.Cell(row, col);
                        
                        // This is the cell center, with rows going down along negative y. With
                        // cellSize 1, row 1, col 2 sits at (2.5, -1.5).
                        var offset = new Vector3((col + 0.5f) * VisualConstants.cellSize, (-row - 0.5f) * VisualConstants.cellSize, VisualConstants.cellDepth);
                        // Playable non-root cells must hold 0 to 9, the index range of
                        // digitMeshes.
                        combines.Add(GeneralUtilities.MakeCombineInstance(digit == Puzzle.root ? rootMesh : digitMeshes[digit], Matrix4x4.TRS(offset, rotation, scale)));
                    }
                }
            }
            
            // Combine:
            var mesh = new Mesh();
            // Merges into one submesh using each instance's transform, without lightmap data. With
            // no playable cells the mesh is empty.
            mesh.CombineMeshes(combines.ToArray(), true, true, false);

            // Create renderer from the meshes:
            var renderer = Instantiate(staticElementRendererPrefab, transform);
            renderer.sharedMesh = mesh;
            // All four orientation renderers share digitMaterial, so one color change applies to
            // them all.
            renderer.GetComponent<MeshRenderer>().sharedMaterial = digitMaterial;

            return renderer;
        }
        
        private void MakeCellBackgrounds()
        {
            cellBackgroundsRenderer = Instantiate(colorableElementRendererPrefab, transform);

            // Create the mesh that will contain the colorable cells:
            cellToBackgroundVertex = new int[puzzle.Rows, puzzle.Cols];
            var vertices = new List<Vector3>(puzzle.Rows * puzzle.Cols * 4); // 4 per cell.
            var triangles = new List<int>(puzzle.Rows * puzzle.Cols * 6); // 2 triangles per cell * 3 unique vertices per triangle.

            for (int row = 0; row < puzzle.Rows; row++)
            {
                float rowLowCord = -(row + 1) * VisualConstants.cellSize;
                float rowHighCord = -row * VisualConstants.cellSize;

                for (int col = 0; col < puzzle.Cols; col++)
                {
                    if (puzzle.IsPlayableCell(row, col))
                    {
                        // Add vertices and triangles for this cell:
                        int startVertexIndex = vertices.Count;
                        // Start of this cell's four consecutive vertices. SetBackgroundColor
                        // relies on that layout.
                        cellToBackgroundVertex[row, col] = startVertexIndex;

                        if (puzzle.Cell(row, col) == Puzzle.root)
                        {
                            allRoots.Add(new Coords(row, col));
                        }

                        float colLowCoord = col * VisualConstants.cellSize;
                        float colHighCoord = (col + 1) * VisualConstants.cellSize;

                        // Z for the background-cell vertices is 3:
                        vertices.Add(new Vector3(colLowCoord, rowLowCord, VisualConstants.cellBackgroundDepth));
                        vertices.Add(new Vector3(colHighCoord, rowHighCord, VisualConstants.cellBackgroundDepth));
                        vertices.Add(new Vector3(colHighCoord, rowLowCord, VisualConstants.cellBackgroundDepth));
                        vertices.Add(new Vector3(colLowCoord, rowHighCord, VisualConstants.cellBackgroundDepth));

                        // Corners are added as bottom-left 0, top-right 1, bottom-right 2 and
                        // top-left 3. The two triangles share the 0-1 diagonal and are wound the
                        // same way.
                        triangles.Add(startVertexIndex + 0);
                        triangles.Add(startVertexIndex + 1);
                        triangles.Add(startVertexIndex + 2);
                        triangles.Add(startVertexIndex + 1);
                        triangles.Add(startVertexIndex + 0);
                        triangles.Add(startVertexIndex + 3);
                    }
                }
            }

            cellBackgroundsRenderer.sharedMesh = new Mesh();
            cellBackgroundsRenderer.sharedMesh.SetVertices(vertices);
            // Bounds are not computed here because they are set by hand next.
            cellBackgroundsRenderer.sharedMesh.SetTriangles(triangles, 0, false);

            // Update bounds to the puzzle bounds. Note that we maintain z=1 to keep depth.
            cellBackgroundsRenderer.sharedMesh.bounds = new Bounds(CurrentPuzzleBounds.center, new Vector3(CurrentPuzzleBounds.size.x, CurrentPuzzleBounds.size.y, 1));

            // Now create the full (modifiable) array of colors for the mesh:
            cellBackgroundsColors = GeneralUtilities.MakeArrayOfValue(vertices.Count, ColorConfig.InactiveCellBackgroundColor);
        }

        private void AssignRootColors(int seedForRandomness)
        {
            var rootColors = ColorConfig.GetRootColors();
            // A null root color list counts as zero colors. No more entries are taken than there
            // are roots, so the shuffle only mixes colors that can appear.
            int maxColors = Mathf.Min(allRoots.Count, rootColors?.Count ?? 0);

            // There is always at least one slot, so the modulo below never divides by zero. That
            // slot is white when no root colors are available.
            Color32[] colors = new Color32[Mathf.Max(1, maxColors)];
            for (int i = 0; i < maxColors; i++)
            {
                colors[i] = rootColors[i];
            }

            if (maxColors < 1)
            {
                colors[0] = Color.white;
            }

            // Seeded with the puzzle index, so the shuffle depends on the puzzle rather than on
            // when it is loaded.
            colors.Shuffle(new ConsistentRandom(seedForRandomness));

            // Assign colors to roots:
            int currentColorIndex = -1;
            foreach (var coords in allRoots)
            {
                // Colors cycle when there are more roots than colors. With 5 roots and 3 shuffled
                // colors, the roots get colors 0, 1, 2, 0, 1 in allRoots order.
                var newColor = colors[(++currentColorIndex) % colors.Length];
                SetBackgroundColor(coords, newColor);
                rootToTint[coords] = newColor;
            }
        }

        private void AdaptToCameraOrientation()
        {
            if (digitPortraitRenderer != null)
            {
                // Only the renderer matching the device tilt is shown. For any other tilt value,
                // none of them is.
                digitPortraitRenderer.gameObject.SetActiveIfNecessary(ScreenManager.DeviceTilt == ScreenOrientation.Portrait);
            }
            if (digitPortraitUpsideDownRenderer != null)
            {
                digitPortraitUpsideDownRenderer.gameObject.SetActiveIfNecessary(ScreenManager.DeviceTilt == ScreenOrientation.PortraitUpsideDown);
            }
            if (digitLandscapeLeftRenderer != null)
            {
                digitLandscapeLeftRenderer.gameObject.SetActiveIfNecessary(ScreenManager.DeviceTilt == ScreenOrientation.LandscapeLeft);
            }
            if (digitLandscapeRightRenderer != null)
            {
                digitLandscapeRightRenderer.gameObject.SetActiveIfNecessary(ScreenManager.DeviceTilt == ScreenOrientation.LandscapeRight);
            }
        }

        private void OnSolutionDataChanged(object sender, SolutionChangedEventArgs args)
        {
            if (args == null) return;

            // Trigger the colors' change on the required cell backgrounds.
            potentialEdgesToChange.Clear(); // Keep only the edges around the changed cells in here.
            foreach (var tuple in args.changedCells)
            {
                var pointCoords = tuple.Key;

                // Changed cells outside the background grid are skipped. With no puzzle loaded the
                // grid is 0 by 0, so every change is ignored here.
                if (pointCoords.row >= 0 && pointCoords.row < cellToBackgroundVertex.Rows() &&
                    pointCoords.col >= 0 && pointCoords.col < cellToBackgroundVertex.Cols())
                {
                    // This is a cell within the puzzle:
                    var rootCoords = tuple.Value.PotentialRootCoords;
                    // The fade runs toward the tint of the cell's potential root. A cell that lost
                    // its pipe has itself as root, which has no tint unless it is a root cell, so
                    // it fades to the inactive color.
                    fadingCells[pointCoords] = new FadeEffect(GetCellBackgroundDefaultColor(rootCoords), cellToBackgroundVertex[pointCoords.row, pointCoords.col], cellBackgroundsColors);
                        
                    // Add potential edges to the update list:
                    potentialEdgesToChange.Add(new Coords(2 * pointCoords.row, 2 * pointCoords.col + 1));
                    potentialEdgesToChange.Add(new Coords(2 * pointCoords.row + 1, 2 * pointCoords.col));
                    potentialEdgesToChange.Add(new Coords(2 * pointCoords.row + 1, 2 * pointCoords.col + 2));
                    potentialEdgesToChange.Add(new Coords(2 * pointCoords.row + 2, 2 * pointCoords.col + 1));
                }
            }

            // Now we are ready to adapt the possible edges:
            edgeLoader.AdaptBorderEdgesToSolutionDataChange(potentialEdgesToChange, this, ColorConfig, args.isPartOfLoadProcess);

            // Progress restored while loading is shown at once, with no fade.
            if (args.isPartOfLoadProcess)
            {
                UpdateColorsAndOrientation(true);
            }
        }


        private void SetBackgroundColor(Coords cellCoords, Color32 color)
        {
            SetBackgroundColor(cellToBackgroundVertex[cellCoords.row, cellCoords.col], color);
        }
        
        /// <summary>
        /// Writes the four vertices of one cell, which MakeCellBackgrounds adds consecutively from
        /// startVertexIndex.
        /// </summary>
        private void SetBackgroundColor(int startVertexIndex, Color32 color)
        {
            cellBackgroundsColors[startVertexIndex++] = color;
            cellBackgroundsColors[startVertexIndex++] = color;
            cellBackgroundsColors[startVertexIndex++] = color;
            cellBackgroundsColors[startVertexIndex] = color;
        }
        
        
        private void UpdateColorConfig(int puzzleIndex) // Call this function when final puzzle is loaded to update color configuration.
        {
            // Check the most appropriate color configuration for the current puzzle loaded:
            GetPreferredColorConfig(puzzleIndex, out var config, out var custom, out var themeID);
            
            // Copy custom theme if necessary and assign it:
            if (custom != null)
            {
                // Custom themes go into the owned instance, so ColorConfig never refers to the
                // object returned by ThemesData.
                customColorConfig.LoadEditableColorConfig(custom);
                config = customColorConfig;
            }
            
            ColorConfig = config;
            LoadedColorThemeID = themeID;
        }
        
        private void GetPreferredColorConfig(int puzzleIndex, out ColorConfiguration config, out IEditableColorConfig custom, out string themeID)
        {
            themeID = ThemesData.GetThemeForPuzzle(puzzleIndex);
            
            var customThemeIndex = ThemesData.GetCustomThemeIndex(themeID);
            // A non-negative index marks a custom theme. The built-in lookup and the special
            // override are skipped for it.
            if (customThemeIndex > -1)
            {
                config = null;
                custom = ThemesData.GetCustomConfigCopyWithIndex(customThemeIndex);
            }
            else
            {
                config = ThemesData.GetBuiltInColorConfiguration(themeID);
                custom = null;
                if (config == null)
                {
                    // Theme IDs without a built-in configuration fall back to the dark one.
                    config = darkColorConfiguration;
                }
                
                // Now see whether we have a special configuration for special puzzle #500:
                if (puzzleIndex == puzzleIndexForSpecialColorConfiguration && specialColorConfiguration != null)
                {
                    // The special configuration only replaces built-in themes that allow it, and
                    // only on its puzzle index.
                    if (config == null || config.CanBeReplacedBySpecial)
                    {
                        config = specialColorConfiguration;
                    }
                }
            }
        }

        /// <summary>
        /// Root cells return their assigned tint. Any other coordinates get the inactive background
        /// color.
        /// </summary>
        public Color32 GetCellBackgroundDefaultColor(Coords coords)
        {
            if (rootToTint.TryGetValue(coords, out var val))
            {
                return val;
            }
            
            return ColorConfig.InactiveCellBackgroundColor;
        }
    }
}
