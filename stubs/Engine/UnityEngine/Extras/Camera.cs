// Stand-in for UnityEngine.Camera: no drawing, but real projection between screen, viewport and world.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Depth = 3
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; }
        // The game is 2D, so a camera made without a scene is orthographic.
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }
        public float fieldOfView { get; set; }
        public float nearClipPlane { get; set; }
        public float farClipPlane { get; set; }
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }

        public Camera()
        {
            clearFlags = CameraClearFlags.Skybox;
            cullingMask = -1;
            // Unity makes a new camera perspective, but here it starts orthographic.
            orthographic = true;
            orthographicSize = 5f;
            fieldOfView = 60f;
            nearClipPlane = 0.3f;
            farClipPlane = 1000f;
        }

        // The first active camera tagged MainCamera; when none is tagged, the first active camera.
        public static Camera main
        {
            get
            {
                Camera[] all = FindObjectsOfType<Camera>();
                // Unity gives null when no enabled camera is tagged MainCamera, but this stub then
                // falls back to the first enabled camera.
                foreach (Camera c in all) if (c.enabled && c.CompareTag("MainCamera")) return c;
                foreach (Camera c in all) if (c.enabled) return c;
                return null;
            }
        }

        /// <summary>
        /// In Unity, pixelRect is scaled by the camera's viewport rect. This stub has no such rect,
        /// so it covers the whole screen or target texture.
        /// </summary>
        public Rect pixelRect
        {
            get
            {
                if (targetTexture != null) return new Rect(0f, 0f, targetTexture.width, targetTexture.height);
                return new Rect(0f, 0f, Screen.width, Screen.height);
            }
        }

        float aspect
        {
            get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; }
        }

        // Half extents of the view at distance z in front of the camera.
        void HalfSize(float z, out float halfW, out float halfH)
        {
            halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            halfW = halfH * aspect;
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw, hh;
            HalfSize(position.z, out hw, out hh);
            Vector3 local = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hw, hh;
            HalfSize(local.z, out hw, out hh);
            float vx = hw == 0f ? 0.5f : (local.x / hw + 1f) * 0.5f;
            float vy = hh == 0f ? 0.5f : (local.y / hh + 1f) * 0.5f;
            return new Vector3(vx, vy, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
    }

    // Stand-in for UnityEngine.GUILayer: a marker component on cameras, nothing drawn.
    public class GUILayer : Behaviour
    {
    }
}
