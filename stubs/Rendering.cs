// Stand-in for the Unity engine (no Unity on this machine): meshes, materials, shader globals, renderers and an
// orthographic camera. The data is kept and combined for real (so the host can read colours and shapes back);
// nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] meshVertices = new Vector3[0];
        private int[] meshTriangles = new int[0];
        private Color32[] meshColors = new Color32[0];

        public Bounds bounds { get; set; }

        public int vertexCount { get { return meshVertices.Length; } }

        public Vector3[] vertices
        {
            get { return (Vector3[])meshVertices.Clone(); }
            set { meshVertices = (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])meshTriangles.Clone(); }
            set { meshTriangles = (int[])value.Clone(); RecalculateBounds(); }
        }

        public Color32[] colors32
        {
            get { return (Color32[])meshColors.Clone(); }
            set { meshColors = value == null ? new Color32[0] : (Color32[])value.Clone(); }
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            meshVertices = inVertices.ToArray();
        }

        /// <summary>
        /// The submesh argument is ignored and the list replaces the mesh's only triangle list,
        /// unlike Unity, which sets the triangles of the given submesh.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh, bool calculateBounds = true)
        {
            meshTriangles = inTriangles.ToArray();
            if (calculateBounds)
                RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(meshVertices[0], Vector3.zero);
            foreach (Vector3 vertex in meshVertices)
                b.Encapsulate(vertex);
            bounds = b;
        }

        // appends the meshes one after the other, moved by their matrices; colours are kept when every part has them
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true, bool hasLightmapData = false)
        {
            // mergeSubMeshes and hasLightmapData are ignored here, so the result always has one
            // triangle list, unlike Unity, which keeps one submesh per part when mergeSubMeshes is
            // false.
            List<Vector3> allVertices = new List<Vector3>();
            List<int> allTriangles = new List<int>();
            List<Color32> allColors = new List<Color32>();
            bool allHaveColors = combine.Length > 0;
            foreach (CombineInstance part in combine)
            {
                int offset = allVertices.Count;
                allVertices.AddRange(part.mesh.meshVertices.Select(v => useMatrices ? part.transform.MultiplyPoint3x4(v) : v));
                allTriangles.AddRange(part.mesh.meshTriangles.Select(t => t + offset));
                allHaveColors &= part.mesh.meshColors.Length == part.mesh.meshVertices.Length;
                allColors.AddRange(part.mesh.meshColors);
            }
            meshVertices = allVertices.ToArray();
            meshTriangles = allTriangles.ToArray();
            meshColors = allHaveColors ? allColors.ToArray() : new Color32[0];
            RecalculateBounds();
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIDs = new Dictionary<string, int>();
        private static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();
        private static readonly Dictionary<int, Color> globalColors = new Dictionary<int, Color>();

        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        /// <summary>
        /// IDs here are 1, 2, 3 in order of first request, so a name maps to the same ID within a
        /// run as in Unity, but the numbers differ from Unity's.
        /// </summary>
        public static int PropertyToID(string name)
        {
            if (!propertyIDs.TryGetValue(name, out int id))
                propertyIDs[name] = id = propertyIDs.Count + 1;
            return id;
        }

        public static void SetGlobalFloat(int nameID, float value)
        {
            globalFloats[nameID] = value;
        }

        public static void SetGlobalColor(int nameID, Color value)
        {
            globalColors[nameID] = value;
        }

        public static float GetGlobalFloat(string name)
        {
            return globalFloats.TryGetValue(PropertyToID(name), out float value) ? value : 0f;
        }

    }

    public class Material : Object
    {
        private readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Material(Shader shader)
        {
            name = shader == null ? "Material" : shader.name;
            color = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<int, Color> entry in source.colors)
                colors[entry.Key] = entry.Value;
        }

        public Color color
        {
            get { return GetColor(Shader.PropertyToID("_Color")); }
            set { SetColor(Shader.PropertyToID("_Color"), value); }
        }

        public void SetColor(int nameID, Color value)
        {
            colors[nameID] = value;
        }

        public Color GetColor(int nameID)
        {
            return colors.TryGetValue(nameID, out Color value) ? value : Color.clear;
        }
    }

    public sealed class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored and not stored, unlike Unity, where it sets the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture.name };
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        private Material instancedMaterial;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        // like Unity, the first read makes this renderer's own copy of its shared material
        public Material material
        {
            get
            {
                if (instancedMaterial == null && sharedMaterial != null)
                    sharedMaterial = instancedMaterial = new Material(sharedMaterial);
                return instancedMaterial;
            }
            set { sharedMaterial = instancedMaterial = value; }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    // an orthographic camera looking along its forward axis; x grows to its right and y upwards on screen
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = Color.black;
        public int eventMask { get; set; } = -1;

        /// <summary>
        /// This aspect is read-only and always follows the screen size, unlike Unity, where it can
        /// be set.
        /// </summary>
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Both conversions use the orthographic formula even when orthographic is false, unlike
        /// Unity, which projects with perspective then.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width, (local.y / (2f * orthographicSize) + 0.5f) * Screen.height, local.z);
        }
    }
}
