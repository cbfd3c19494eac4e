// Stand-in for the engine (UnityEngine): plain, written from how the game calls it. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// These are fixed here, while Unity's Camera has fieldOfView and nearClipPlane as settable
        /// properties with these defaults.
        /// </summary>
        private const float FieldOfView = 60f;
        private const float NearClipPlane = 0.3f;
        private Matrix4x4? _projection;

        public float farClipPlane = 1000f;
        public DepthTextureMode depthTextureMode;

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // Perspective from the field of view, the screen's aspect and the clip planes, until set.
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue)
                {
                    return _projection.Value;
                }
                float f = 1f / MathF.Tan(FieldOfView * Mathf.Deg2Rad * 0.5f);
                float n = NearClipPlane, far = farClipPlane;
                return new Matrix4x4
                {
                    m00 = f * pixelHeight / pixelWidth,
                    m11 = f,
                    m22 = -(far + n) / (far - n),
                    m23 = -2f * far * n / (far - n),
                    m32 = -1f
                };
            }
            set => _projection = value;
        }

        // World to view space; the view looks down -z, so z is flipped.
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20;
                m.m21 = -m.m21;
                m.m22 = -m.m22;
                m.m23 = -m.m23;
                return m;
            }
        }

        public void ResetProjectionMatrix()
        {
            _projection = null;
        }
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
        public Color color = Color.white;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Material()
        {
        }

        public Material(Material source)
        {
            _values = new Dictionary<string, object>(source._values);
        }

        public bool SetPass(int pass) => true;
        public void SetTexture(string name, Texture value) => _values[name] = value;
        public void SetMatrix(string name, Matrix4x4 value) => _values[name] = value;
        public void SetFloat(string name, float value) => _values[name] = value;
        public void SetColor(string name, Color value) => _values[name] = value;
        public float GetFloat(string name) => _values.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public Color GetColor(string name) => _values.TryGetValue(name, out object v) && v is Color c ? c : default;
    }

    public class MaterialPropertyBlock
    {
        private Dictionary<string, object> _values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => _values[name] = value;
        public void SetColor(string name, Color value) => _values[name] = value;
        public float GetFloat(string name) => _values.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public Color GetColor(string name) => _values.TryGetValue(name, out object v) && v is Color c ? c : default;

        internal void CopyTo(MaterialPropertyBlock other)
        {
            other._values = new Dictionary<string, object>(_values);
        }
    }

    public class Renderer : Component
    {
        private MaterialPropertyBlock _block;
        private bool _ownMaterial;

        public bool enabled = true;
        public Material sharedMaterial;

        // An instance of the shared material made on first use, as the engine does.
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    _ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterial = true;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block = new MaterialPropertyBlock();
            properties.CopyTo(_block);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            (_block ?? new MaterialPropertyBlock()).CopyTo(dest);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public struct EmitParams
        {
            public Vector3 position;
        }

        /// <summary>
        /// Once set, isPlaying never turns false here, since nothing is simulated and there is no
        /// Stop, unlike Unity, where a finished system stops playing.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true)
        {
            isPlaying = true;
            if (withChildren)
                foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true;
        }

        // Nothing is drawn.
        public void Emit(EmitParams emitParams, int count)
        {
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        DefaultHDR = 9
    }

    public struct RenderBuffer
    {
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> _pool = new List<RenderTexture>();
        private readonly int _depth;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            _depth = depth;
            this.format = format;
        }

        public RenderTextureFormat format { get; }
        public RenderBuffer colorBuffer => new RenderBuffer();
        public RenderBuffer depthBuffer => new RenderBuffer();

        // Frees the texture's GPU copy; nothing is drawn here, so there is none to free.
        public void Release()
        {
        }

        // Reuses a released texture of the same size and format, else makes one.
        public static RenderTexture GetTemporary(int width, int height, int depth = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            RenderTexture rt = _pool.Find(t => t.width == width && t.height == height && t._depth == depth && t.format == format);
            if (rt == null)
            {
                return new RenderTexture(width, height, depth, format);
            }
            _pool.Remove(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !_pool.Contains(temp))
            {
                // A pooled texture stays here until it is reused, unlike Unity, which frees
                // temporaries left unused for a few frames.
                _pool.Add(temp);
            }
        }
    }

    // Immediate-mode drawing: nothing is drawn.
    public static class GL
    {
        public const int TRIANGLE_STRIP = 5;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies no pixels here, unlike Unity, which draws the source into dest, through the
        /// material when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        public static void SetRenderTarget(RenderBuffer colorBuffer, RenderBuffer depthBuffer)
        {
        }

        public static void SetRenderTarget(RenderBuffer[] colorBuffers, RenderBuffer depthBuffer)
        {
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
