// Stand-in of Unity's rendering types (Camera, renderers, meshes, materials, fonts, sprites, textures, sprite atlases) for running the game's scripts outside Unity.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new shader here, unlike Unity, where Shader.Find returns null for a
            // shader it cannot find.
            return new Shader { name = name };
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }
    }

    public class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>A sprite over a part of a texture; pivot is relative (0..1) as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        int[] _triangles = new int[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            // Triangles are stored without checking that each index falls inside the vertex array,
            // unlike Unity, which logs an error and rejects indices that point past the vertices.
            set { _triangles = value != null ? (int[])value.Clone() : new int[0]; }
        }
    }

    public class MeshFilter : Component
    {
        Mesh _mesh;
        bool _ownCopy;

        public Mesh sharedMesh
        {
            get { return _mesh; }
            set { _mesh = value; _ownCopy = false; }
        }

        /// <summary>Like Unity: the first read makes this filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (_mesh == null)
                {
                    _mesh = new Mesh();
                    _ownCopy = true;
                }
                else if (!_ownCopy)
                {
                    _mesh = new Mesh { name = _mesh.name + " Instance", vertices = _mesh.vertices, triangles = _mesh.triangles };
                    _ownCopy = true;
                }
                return _mesh;
            }
            set { _mesh = value; _ownCopy = true; }
        }
    }

    public class Renderer : Component
    {
        Material[] _materials = new Material[0];

        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { _materials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        public float startWidth = 1f;
        public float endWidth = 1f;

        public float widthMultiplier
        {
            get { return startWidth; }
            // Setting it overwrites both end widths, and reading it gives startWidth, unlike
            // Unity, where widthMultiplier is its own factor applied on top of the width curve.
            set { startWidth = endWidth = value; }
        }

        public int positionCount
        {
            get { return _positions.Length; }
            set { System.Array.Resize(ref _positions, Mathf.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= _positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            _positions[index] = position;
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Font font;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        /// <summary>No sprites are packed here (the art is missing): null, as Unity answers for a name it does not hold.</summary>
        public Sprite GetSprite(string name)
        {
            return null;
        }
    }
}
