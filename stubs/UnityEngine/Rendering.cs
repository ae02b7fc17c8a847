// Stand-in for the Unity 4 engine's rendering and media types: cameras map points but draw
// nothing, renderers and materials hold their settings, textures hold blank pixels, sound is silent.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private bool m_orthographic;
        private float m_orthographicSize = 5f;
        private float m_fieldOfView = 60f;
        private Color m_backgroundColor = Color.black;

        /// <summary>The active, enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
                {
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public static Camera mainCamera
        {
            get { return main; }
        }

        /// <summary>The camera rendering now; nothing renders here, so none.</summary>
        public static Camera current
        {
            get { return null; }
        }

        public bool orthographic
        {
            get { return m_orthographic; }
            set { m_orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        public Color backgroundColor
        {
            get { return m_backgroundColor; }
            set { m_backgroundColor = value; }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>
        /// Render draws nothing in this stub, unlike Unity, where it renders the camera's view at
        /// once.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>Half the view's height at the given depth.</summary>
        private float HalfHeight(float depth)
        {
            return m_orthographic ? m_orthographicSize : depth * Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            if (half == 0f)
            {
                return new Vector3(0f, 0f, local.z);
            }
            return new Vector3((local.x / (half * aspect) + 1f) * 0.5f * Screen.width, (local.y / half + 1f) * 0.5f * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * half * aspect, (position.y / Screen.height * 2f - 1f) * half, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Renderer : Component
    {
        private bool m_enabled = true;
        private Material m_material;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public Material material
        {
            get
            {
                if (m_material == null)
                {
                    m_material = new Material((Shader)null);
                }
                return m_material;
            }
            set { m_material = value; }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[0];
        private Color m_startColor = Color.white;
        private Color m_endColor = Color.white;
        private float m_startWidth = 1f;
        private float m_endWidth = 1f;

        public void SetColors(Color start, Color end)
        {
            m_startColor = start;
            m_endColor = end;
        }

        public void SetWidth(float start, float end)
        {
            m_startWidth = start;
            m_endWidth = end;
        }

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_positions, count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }
    }

    public sealed class TextMesh : Component
    {
        private string m_text = string.Empty;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }

    /// <summary>Screen text; the host lists enabled ones with the GUI lines.</summary>
    public sealed class GUIText : Behaviour
    {
        private string m_text = string.Empty;
        private Font m_font;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public Font font
        {
            get { return m_font; }
            set { m_font = value; }
        }
    }

    public sealed class GUITexture : Behaviour
    {
        private Texture m_texture;
        private Rect m_pixelInset;

        public Texture texture
        {
            get { return m_texture; }
            set { m_texture = value; }
        }

        public Rect pixelInset
        {
            get { return m_pixelInset; }
            set { m_pixelInset = value; }
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// This stub always hands back a new shader with the given name, unlike Unity, where Find
        /// gives null when no shader has that name.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        private Shader m_shader;
        private Texture m_mainTexture;
        private Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        private Vector2 m_mainTextureScale = new Vector2(1f, 1f);

        public Material(Shader shader)
        {
            m_shader = shader;
        }

        public Shader shader
        {
            get { return m_shader; }
            set { m_shader = value; }
        }

        public Texture mainTexture
        {
            get { return m_mainTexture; }
            set { m_mainTexture = value; }
        }

        public Vector2 mainTextureOffset
        {
            get
            {
                Vector2 offset;
                return m_offsets.TryGetValue("_MainTex", out offset) ? offset : Vector2.zero;
            }
            set { m_offsets["_MainTex"] = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return m_mainTextureScale; }
            set { m_mainTextureScale = value; }
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            m_offsets[propertyName] = offset;
        }
    }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public int width
        {
            get { return m_width; }
        }

        public int height
        {
            get { return m_height; }
        }
    }

    /// <summary>Holds blank pixels; EncodeToPNG writes a real PNG of them.</summary>
    public sealed class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color[width * height];
        }

        /// <summary>Copies the active render target's pixels, which are blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x;
                    int py = destY + y;
                    if (px >= 0 && py >= 0 && px < m_width && py < m_height)
                    {
                        m_pixels[py * m_width + px] = Color.black;
                    }
                }
            }
        }

        /// <summary>
        /// Apply does nothing here, unlike Unity, where it uploads the pixel changes to the GPU.
        /// This stub keeps its pixels only in memory.
        /// </summary>
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = m_height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_width; x++)
                {
                    Color c = m_pixels[y * m_width + x];
                    raw.WriteByte(ToByte(c.r));
                    raw.WriteByte(ToByte(c.g));
                    raw.WriteByte(ToByte(c.b));
                    raw.WriteByte(ToByte(c.a));
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(zlib);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            PutInt(header, 0, m_width);
            PutInt(header, 4, m_height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float f)
        {
            return (byte)Mathf.Clamp(Mathf.RoundToInt(f * 255f), 0, 255);
        }

        private static void PutInt(byte[] buffer, int at, int value)
        {
            buffer[at] = (byte)(value >> 24);
            buffer[at + 1] = (byte)(value >> 16);
            buffer[at + 2] = (byte)(value >> 8);
            buffer[at + 3] = (byte)value;
        }

        private static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            PutInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            PutInt(chunk, data.Length + 8, (int)~crc);
            png.Write(chunk, 0, chunk.Length);
        }
    }

    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored in this stub, unlike Unity, where it sets the bits of the
        /// depth buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            m_width = width;
            m_height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public sealed class Font : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset(string text)
        {
            m_text = text;
        }

        public string text
        {
            get { return m_text; }
        }
    }

    /// <summary>Plays nothing; it holds what it was asked to play.</summary>
    public sealed class AudioSource : Behaviour
    {
        private AudioClip m_clip;
        private float m_volume = 1f;
        private bool m_loop;
        private bool m_isPlaying;

        public AudioClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public float volume
        {
            get { return m_volume; }
            set { m_volume = value; }
        }

        public bool loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        public bool isPlaying
        {
            get { return m_isPlaying; }
        }

        /// <summary>
        /// Here isPlaying stays true until Stop, even for a clip that does not loop, unlike Unity,
        /// where it turns false when a non-looping clip ends.
        /// </summary>
        public void Play()
        {
            m_isPlaying = m_clip != null;
        }

        public void Stop()
        {
            m_isPlaying = false;
        }
    }

    public sealed class RenderSettings
    {
        public static Color ambientLight { get; set; }
    }

    public sealed class StaticBatchingUtility
    {
        /// <summary>
        /// Combine does nothing in this stub, unlike Unity, which merges the static meshes under
        /// the root into batches.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }
}
