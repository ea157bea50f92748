// Stand-in for UnityEngine.Camera: orthographic and perspective projection between the world and the
// 800 x 480 screen (camera looks along its transform's +Z, screen origin bottom-left, z = distance along +Z).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        // First enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera cam in Enabled())
                {
                    if (cam.gameObject.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        // Enabled cameras in depth order (scene order among equal depths).
        public static Camera[] allCameras
        {
            get { return Enabled().OrderBy(cam => cam.depth).ToArray(); }
        }

        static List<Camera> Enabled()
        {
            List<Camera> result = new List<Camera>();
            foreach (Camera cam in FindObjectsOfType<Camera>())
            {
                if (cam.enabled && cam.gameObject.activeInHierarchy)
                {
                    result.Add(cam);
                }
            }
            return result;
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }

        public float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
        }

        // Half width and half height of the view at distance z in front of the camera.
        Vector2 HalfView(float z)
        {
            float half = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
            return new Vector2(half * aspect, half);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            Vector2 half = HalfView(local.z);
            Rect r = pixelRect;
            return new Vector3(r.x + (local.x / half.x + 1f) * 0.5f * r.width,
                               r.y + (local.y / half.y + 1f) * 0.5f * r.height,
                               local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector2 half = HalfView(position.z);
            Vector3 local = new Vector3(((position.x - r.x) / r.width * 2f - 1f) * half.x,
                                        ((position.y - r.y) / r.height * 2f - 1f) * half.y,
                                        position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        // Ray from the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }
}
