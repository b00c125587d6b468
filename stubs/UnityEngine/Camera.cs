// Stand-in for the Unity engine: a perspective camera's maths and its render callbacks; no pixels are drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        float pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        float tanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformDirection(position - transform.position);
            float aspect = pixelWidth / pixelHeight;
            return new Vector3(0.5f + 0.5f * p.x / (p.z * tanHalf * aspect), 0.5f + 0.5f * p.y / (p.z * tanHalf), p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = pixelWidth / pixelHeight;
            var local = new Vector3((position.x / pixelWidth * 2 - 1) * tanHalf * aspect, (position.y / pixelHeight * 2 - 1) * tanHalf, 1);
            // The ray starts on the near plane, as the engine's does.
            Vector3 direction = transform.TransformDirection(local);
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }

        // Each enabled camera's scripts hear OnPreCull before it would draw and OnPostRender after.
        internal static void RenderAll()
        {
            // Only OnPreCull and OnPostRender are sent, and nothing is drawn between them. Unity's
            // built-in pipeline also sends OnPreRender, OnRenderObject and OnRenderImage to a
            // camera's scripts.
            foreach (Camera cam in Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToList())
            {
                foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>().Where(b => b.enabled)) Messages.Call(b, "OnPreCull");
                foreach (MonoBehaviour b in cam.GetComponents<MonoBehaviour>().Where(b => b.enabled)) Messages.Call(b, "OnPostRender");
            }
        }
    }
}
