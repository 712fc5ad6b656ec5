// Stand-in for UnityEngine.Camera and Screen: perspective projection maths on a fixed 1080x1920 portrait screen; nothing is rendered.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        // No device: the density is unknown, which Unity reports as zero.
        public static float dpi { get { return 0f; } }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] Color m_BackgroundColor = new Color(0.1921569f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] RenderTexture m_TargetTexture;

        // No tags here: the enabled camera named "Main Camera" (the name Unity gives the camera it tags
        // MainCamera), else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.enabled)
                        continue;
                    if (camera.name == "Main Camera")
                        return camera;
                    if (first == null)
                        first = camera;
                }
                return first;
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        // A target texture of unknown size (a blank placeholder) counts as the screen.
        bool toTexture { get { return m_TargetTexture != null && m_TargetTexture.width > 0 && m_TargetTexture.height > 0; } }
        int pixelWidth { get { return toTexture ? m_TargetTexture.width : Screen.width; } }
        int pixelHeight { get { return toTexture ? m_TargetTexture.height : Screen.height; } }

        float focal { get { return 1f / Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float aspect { get { return pixelWidth / (float)pixelHeight; } }

        // Screen x/y in pixels from the bottom-left; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = focal;
            float nx = v.x * f / aspect / v.z;
            float ny = v.y * f / v.z;
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float f = focal;
            float nx = position.x / pixelWidth * 2f - 1f;
            float ny = position.y / pixelHeight * 2f - 1f;
            Vector3 v = new Vector3(nx * aspect * position.z / f, ny * position.z / f, position.z);
            return transform.position + transform.rotation * v;
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_NearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }
}
