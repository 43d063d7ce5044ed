// Stand-in for the Unity engine: renderers, materials, sprites, textures, cameras and animation
// components. Plain, no rendering: the components only keep their fields.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Material : Object
    {
        Color m_Color = new Color(1f, 1f, 1f, 1f);
        /// <summary>
        /// Unity has no parameterless Material constructor; it needs a Shader or a source Material.
        /// </summary>
        public Material() { }
        public Material(Material source) { if (!(source is null)) { m_Color = source.m_Color; name = source.name; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;
        [NonSerialized] bool m_OwnsMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>This renderer's own material: the shared one is copied on first use, and a
        /// renderer without one gets a new one.</summary>
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial || m_Material is null)
                {
                    m_Material = m_Material is null ? new Material() : new Material(m_Material);
                    m_OwnsMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnsMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = new Color(1f, 1f, 1f, 1f);
        int m_SortingOrder;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Sprite : Object
    {
        Rect m_Rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Only the rect is kept and the texture and pivot are dropped, whereas a Unity Sprite
            // exposes both.
            return new Sprite { m_Rect = rect };
        }

        public Rect rect { get { return m_Rect; } }
    }

    public class Texture : Object
    {
        int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Nothing is rendered: the pixels stay one colour.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A valid PNG of this size (8-bit RGBA, every pixel opaque white).</summary>
        public byte[] EncodeToPNG()
        {
            int w = Math.Max(1, width), h = Math.Max(1, height);
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var ihdr = new byte[13];
                BigEndian(ihdr, 0, (uint)w);
                BigEndian(ihdr, 4, (uint)h);
                ihdr[8] = 8;  // bit depth
                ihdr[9] = 6;  // colour type RGBA
                Chunk(png, "IHDR", ihdr);

                using (var raw = new MemoryStream())
                {
                    using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                    {
                        var row = new byte[1 + w * 4];
                        for (int i = 1; i < row.Length; i++) row[i] = 255; // filter 0, white opaque
                        for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
                    }
                    Chunk(png, "IDAT", raw.ToArray());
                }
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint[] s_CrcTable;

        static uint Crc(byte[] data, uint crc)
        {
            if (s_CrcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                s_CrcTable = t;
            }
            foreach (byte x in data) crc = s_CrcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            byte[] typeBytes = { head[4], head[5], head[6], head[7] };
            uint crc = Crc(data, Crc(typeBytes, 0xFFFFFFFFu)) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            BigEndian(tail, 0, crc);
            s.Write(tail, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped, whereas Unity keeps it as the depth-buffer bit count.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public class Camera : Behaviour
    {
        float m_OrthographicSize = 5f;
        Color m_BackgroundColor = new Color(0f, 0f, 0f, 1f);
        RenderTexture m_TargetTexture;

        /// <summary>Half the visible height in world units.</summary>
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        /// <summary>Draws nothing.</summary>
        public void Render() { }

        /// <summary>Orthographic: pixels from the screen centre, times 2 * orthographicSize / Screen.height,
        /// around the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The camera's rotation and its orthographic flag are ignored, so the result matches
            // Unity only for an unrotated orthographic camera.
            float w = Screen.width, h = Screen.height;
            float unit = h > 0f ? 2f * orthographicSize / h : 0f;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - w / 2f) * unit, c.y + (p.y - h / 2f) * unit, c.z + p.z);
        }
    }

    public class Animation : Behaviour
    {
        /// <summary>Plays nothing.</summary>
        public bool Play() { return true; }
    }

    public class Animator : Behaviour
    {
        float m_Speed = 1f;
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
    }
}
