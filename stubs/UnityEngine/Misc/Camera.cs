// Stand-in for Unity's Camera (engine host, not rebuilt): real screen/viewport/world conversions; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    [System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;

        // The camera on the object tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                var all = allCameras;
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
        public void Render() { }

        // Half extents of the view at distance z in front of the camera.
        Vector2 HalfSize(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 hs = HalfSize(l.z);
            if (hs.x == 0f || hs.y == 0f) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3(0.5f + l.x / (2f * hs.x), 0.5f + l.y / (2f * hs.y), l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 hs = HalfSize(position.z);
            var l = new Vector3((position.x - 0.5f) * 2f * hs.x, (position.y - 0.5f) * 2f * hs.y, position.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.forward : (near - transform.position).normalized);
        }
        public Ray ScreenPointToRay(Vector3 position)
            => ViewportPointToRay(new Vector3(pixelWidth > 0f ? position.x / pixelWidth : 0.5f, pixelHeight > 0f ? position.y / pixelHeight : 0.5f, 0f));
    }
}
