// Stand-in for the Unity 4 engine: the camera. Projection maths is real (OpenGL conventions, as
// Unity: view space looks down -Z). Rendering draws no geometry: it clears the target to the
// background colour.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public sealed class Camera : Behaviour
    {
        float m_Aspect = -1f;
        bool m_bCustomProjection;
        Matrix4x4 m_Projection;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(49 / 255f, 77 / 255f, 121 / 255f, 5 / 255f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public RenderTexture targetTexture;
        /// <summary>Normalized viewport rect.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>First enabled camera (of an active GameObject) tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in allCameras)
                    if (c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        /// <summary>The camera rendering right now (inside Render calls), else null.</summary>
        public static Camera current { get; private set; }

        public static Camera[] allCameras
        {
            get { return System.Array.FindAll((Camera[])FindObjectsOfType(typeof(Camera)), c => c.enabled); }
        }

        /// <summary>The player setting is forward; deferred falls back to forward for orthographic cameras.</summary>
        public RenderingPath actualRenderingPath
        {
            get
            {
                RenderingPath p = renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath;
                return orthographic && (p == RenderingPath.DeferredLighting || p == RenderingPath.DeferredShading) ? RenderingPath.Forward : p;
            }
        }

        /// <summary>rect (clamped to 0..1) in pixels of the target texture, or of the screen.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                float x0 = Mathf.Clamp01(rect.xMin), y0 = Mathf.Clamp01(rect.yMin);
                float x1 = Mathf.Clamp01(rect.xMax), y1 = Mathf.Clamp01(rect.yMax);
                return new Rect(x0 * w, y0 * h, Mathf.Max(0f, x1 - x0) * w, Mathf.Max(0f, y1 - y0) * h);
            }
        }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        /// <summary>pixelWidth / pixelHeight until set.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_bCustomProjection) return m_Projection;
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float a = aspect;
                return Matrix4x4.Ortho(-orthographicSize * a, orthographicSize * a, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
            }
            set { m_Projection = value; m_bCustomProjection = true; }
        }

        /// <summary>World to view space: the transform's position and rotation (no scale), Z flipped.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        /// <summary>x, y in 0..1 over the viewport; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 e = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 c = projectionMatrix * new Vector4(e.x, e.y, e.z, 1f);
            float w = Mathf.Abs(c.w) < 1e-20f ? 1e-20f : c.w;
            return new Vector3((c.x / w + 1f) * 0.5f, (c.y / w + 1f) * 0.5f, -e.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        Vector3 ScreenToViewport(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3(r.width > 0f ? (p.x - r.x) / r.width : 0f, r.height > 0f ? (p.y - r.y) / r.height : 0f, p.z);
        }

        // View-space points on the near and far plane under the viewport point.
        void Unproject(Vector3 viewport, out Vector3 nearPt, out Vector3 farPt)
        {
            Matrix4x4 inv = projectionMatrix.inverse;
            float nx = viewport.x * 2f - 1f, ny = viewport.y * 2f - 1f;
            nearPt = inv.MultiplyPoint(new Vector3(nx, ny, -1f));
            farPt = inv.MultiplyPoint(new Vector3(nx, ny, 1f));
        }

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 a, b;
            Unproject(position, out a, out b);
            float dz = b.z - a.z;
            float t = Mathf.Abs(dz) < 1e-20f ? 0f : (-position.z - a.z) / dz;
            return cameraToWorldMatrix.MultiplyPoint3x4(a + (b - a) * t);
        }

        /// <summary>Starts on the near plane.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 a, b;
            Unproject(position, out a, out b);
            Matrix4x4 m = cameraToWorldMatrix;
            Vector3 wa = m.MultiplyPoint3x4(a);
            return new Ray(wa, m.MultiplyPoint3x4(b) - wa);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewport(position)); }

        // The colour a clear leaves: SolidColor and Skybox clear to backgroundColor (no sky is
        // drawn); Depth and Nothing keep the colour buffer.
        bool ClearsColour { get { return clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox; } }

        /// <summary>Renders into targetTexture, or the screen: clears its viewport (no geometry is drawn), then sends OnPostRender.</summary>
        public void Render()
        {
            Camera prev = current;
            current = this;
            try
            {
                if (ClearsColour)
                {
                    Surface s = targetTexture != null ? targetTexture.Surface : RenderTexture.ScreenSurface;
                    s.Fill(pixelRect, backgroundColor);
                }
                // As in Unity, the scripts on the camera get OnPostRender once it has rendered.
                foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                    if (b.isActiveAndEnabled) Engine.Send(b, "OnPostRender");
            }
            finally { current = prev; }
        }

        public void RenderWithShader(Shader shader, string replacementTag) { Render(); }

        public bool RenderToCubemap(Cubemap cubemap) { return RenderToCubemap(cubemap, 63); }
        /// <summary>Each face in the mask is cleared as Render clears; true as in Unity on success.</summary>
        public bool RenderToCubemap(Cubemap cubemap, int faceMask)
        {
            if (cubemap == null) return false;
            if (ClearsColour)
                for (int f = 0; f < 6; f++)
                    if ((faceMask & (1 << f)) != 0) cubemap.FillFace(f, backgroundColor);
            return true;
        }
    }
}
