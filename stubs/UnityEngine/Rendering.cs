// Plain stand-in for the Unity engine API: textures, materials, renderers and cameras, which keep the values set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D sWhite;

        private Color[] mPixels;
        private readonly Color mFill;

        public Texture2D(int width, int height) : this(width, height, Color.clear) { }

        private Texture2D(int width, int height, Color fill)
        {
            this.width = width;
            this.height = height;
            mFill = fill;
        }

        public static Texture2D whiteTexture
        {
            get { return sWhite ?? (sWhite = new Texture2D(4, 4, Color.white) { name = "WhiteTexture" }); }
        }

        /// <summary>
        /// Pixels are allocated on first use, so the many blank placeholders cost nothing.
        /// </summary>
        private Color[] pixels()
        {
            if (mPixels == null)
            {
                mPixels = new Color[width * height];
                Array.Fill(mPixels, mFill);
            }
            return mPixels;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels()[y * width + x] = color;
            }
        }

        /// <summary>
        /// In Unity, Apply uploads the changed pixels to the GPU. Here it does nothing: SetPixel
        /// writes straight into the array that EncodeToPNG reads.
        /// </summary>
        public void Apply() { }

        /// <summary>
        /// Not a real image codec: width and height as two little-endian ints, then RGBA bytes row by row.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            Color[] source = pixels();
            byte[] data = new byte[8 + source.Length * 4];
            BitConverter.TryWriteBytes(new Span<byte>(data, 0, 4), width);
            BitConverter.TryWriteBytes(new Span<byte>(data, 4, 4), height);
            for (int i = 0; i < source.Length; ++i)
            {
                Color32 c = source[i];
                data[8 + i * 4] = c.r;
                data[9 + i * 4] = c.g;
                data[10 + i * 4] = c.b;
                data[11 + i * 4] = c.a;
            }
            return data;
        }

        /// <summary>
        /// This stub gives exactly the bytes of EncodeToPNG, whereas Unity's EncodeToJPG returns
        /// JPG-encoded data.
        /// </summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }

        internal override void onCloned()
        {
            mPixels = mPixels == null ? null : (Color[])mPixels.Clone();
        }
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
        public Font() { }

        public Font(string name) { this.name = name; }
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        private Material[] mMaterials = new Material[1];

        public bool enabled { get; set; } = true;

        public Material material { get { return mMaterials.Length > 0 ? mMaterials[0] : null; } set { setFirst(value); } }

        public Material[] materials
        {
            get { return (Material[])mMaterials.Clone(); }
            set { mMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        private void setFirst(Material value)
        {
            if (mMaterials.Length == 0)
            {
                mMaterials = new Material[1];
            }
            mMaterials[0] = value;
        }

        internal override void onCloned() { mMaterials = (Material[])mMaterials.Clone(); }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] mPositions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return mPositions.Length; }
            set { Array.Resize(ref mPositions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= mPositions.Length)
            {
                Array.Resize(ref mPositions, index + 1);
            }
            mPositions[index] = position;
        }

        public Vector3 GetPosition(int index) { return mPositions[index]; }

        internal override void onCloned()
        {
            base.onCloned();
            mPositions = (Vector3[])mPositions.Clone();
        }
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> sCameras = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float depth { get; set; }
        public bool allowHDR { get; set; }
        public int cullingMask { get; set; } = -1;

        /// <summary>
        /// The first enabled camera on an active object, or null.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in sCameras)
                {
                    if (camera.isActiveAndEnabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        internal override void onAddedToScene() { sCameras.Add(this); }

        internal override void markDestroyed()
        {
            base.markDestroyed();
            sCameras.Remove(this);
        }

        internal static void clearRegistry() { sCameras.Clear(); }

        private float tanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        private float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        /// <summary>
        /// A perspective ray from the near plane through a screen point (origin bottom-left, y up).
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = position.x / Screen.width * 2f - 1f;
            float ny = position.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(nx * tanHalfFov * aspect, ny * tanHalfFov, 1f);
            Transform t = transform;
            return new Ray(t.position + t.rotation * (local * nearClipPlane), t.rotation * local);
        }

        /// <summary>
        /// Screen x and y of a world point, and its depth along the view direction as z.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float z = local.z;
            if (Mathf.Abs(z) < 1e-6f)
            {
                z = 1e-6f;
            }
            float x = (local.x / (z * tanHalfFov * aspect) + 1f) * 0.5f * Screen.width;
            float y = (local.y / (z * tanHalfFov) + 1f) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }
    }
}
