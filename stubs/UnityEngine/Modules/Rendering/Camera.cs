// Stand-in for UnityEngine.Camera: keeps its settings and computes the point conversions with a plain perspective or orthographic projection from its transform; renders nothing.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private float? _aspect;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        // The camera tagged MainCamera and enabled, else the first enabled camera, else null.
        public static Camera main
        {
            get
            {
                // When no enabled camera carries the MainCamera tag, this returns the first
                // enabled camera found, while Unity's Camera.main gives null.
                Camera first = null;
                foreach (var cam in FindObjectsOfType<Camera>())
                {
                    if (cam == null || !cam.isActiveAndEnabled) continue;
                    if (cam.CompareTag("MainCamera")) return cam;
                    if (first == null) first = cam;
                }
                return first;
            }
        }

        /// <summary>
        /// No viewport rect is kept, so the pixel size is always that of the whole screen or target
        /// texture. Unity shrinks it by the camera's rect.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public float aspect
        {
            get => _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f);
            set => _aspect = value;
        }

        // Half height of the view at a distance (perspective) or of the view box (orthographic).
        private float HalfHeight(float distance) =>
            orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;

        private Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);

        private Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToLocal(position);
            float halfH = HalfHeight(local.z);
            if (Mathf.Abs(halfH) < 1e-6f) halfH = 1e-6f;
            float halfW = halfH * aspect;
            return new Vector3(0.5f + local.x / halfW * 0.5f, 0.5f + local.y / halfH * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeight(position.z);
            float halfW = halfH * aspect;
            return ToWorld(new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) =>
            new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(pixelWidth > 0 ? position.x / pixelWidth : 0f, pixelHeight > 0 ? position.y / pixelHeight : 0f, position.z);

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 viewport = ScreenToViewportPoint(pos);
            Vector3 near = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : (near - transform.position).normalized;
            return new Ray(near, direction);
        }
    }
}
