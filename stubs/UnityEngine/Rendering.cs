// Stand-in of Unity's rendering types (Camera, renderers, meshes, materials, fonts, sprites, textures, sprite atlases) for running the game's scripts outside Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> _all = new List<Camera>();

        public float fieldOfView = 60f;

        public Camera()
        {
            _all.Add(this);
        }

        /// <summary>The first enabled camera tagged "MainCamera", as Unity finds it.</summary>
        public static Camera main
        {
            get
            {
                _all.RemoveAll(c => c == null);
                foreach (Camera c in _all)
                {
                    if (c.isActiveAndEnabled && !c.gameObject.Dormant && c.gameObject.tag == "MainCamera")
                        return c;
                }
                return null;
            }
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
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

        public static Texture2D whiteTexture
        {
            get { return new Texture2D(4, 4) { name = "UnityWhite" }; }
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }
    }

    public class Font : Object
    {
        public int fontSize = 14;

        public Font()
        {
        }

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
            set { _triangles = value != null ? (int[])value.Clone() : new int[0]; }
        }

        public int vertexCount
        {
            get { return _vertices.Length; }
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
        bool _ownCopies;

        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { _materials = new[] { value }; _ownCopies = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = value != null ? (Material[])value.Clone() : new Material[0]; _ownCopies = false; }
        }

        /// <summary>Like Unity: reading makes this renderer its own copies of the shared materials.</summary>
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; _ownCopies = true; }
        }

        public Material[] materials
        {
            get { Instance(); return sharedMaterials; }
            set { sharedMaterials = value; _ownCopies = true; }
        }

        void Instance()
        {
            if (_ownCopies)
                return;
            for (int i = 0; i < _materials.Length; i++)
            {
                if (_materials[i] != null)
                    _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
            }
            _ownCopies = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];

        public bool useWorldSpace = true;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public float widthMultiplier
        {
            get { return startWidth; }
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

        public Vector3 GetPosition(int index)
        {
            return index >= 0 && index < _positions.Length ? _positions[index] : Vector3.zero;
        }

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < _positions.Length; i++)
                _positions[i] = positions[i];
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, _positions.Length);
            System.Array.Copy(_positions, positions, n);
            return n;
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize;
        public float characterSize = 1f;
        public Color color = Color.white;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly List<Sprite> _sprites = new List<Sprite>();

        public SpriteAtlas()
        {
        }

        /// <summary>An atlas packed with these sprites (Unity packs them in the editor).</summary>
        public SpriteAtlas(params Sprite[] sprites)
        {
            _sprites.AddRange(sprites);
        }

        public int spriteCount
        {
            get { return _sprites.Count; }
        }

        /// <summary>The packed sprite of that name, or null, as Unity answers.</summary>
        public Sprite GetSprite(string name)
        {
            return _sprites.Find(s => s != null && s.name == name);
        }

        public int GetSprites(Sprite[] sprites)
        {
            int n = Mathf.Min(sprites.Length, _sprites.Count);
            _sprites.CopyTo(0, sprites, 0, n);
            return n;
        }
    }
}
