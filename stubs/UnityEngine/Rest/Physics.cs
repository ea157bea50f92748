// Stand-in for UnityEngine.Physics, RaycastHit, Collider, BoxCollider and MeshCollider: rays tested against
// each active collider's box (the renderer's bounds where the object has a renderer).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Rays are tested against each collider's world box, and MouseEvents uses those hits, after
    /// any GUILayer, to pick the object under the mouse each frame and send it Unity's mouse
    /// messages.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        // The box a ray is tested against, in world space.
        public Bounds bounds
        {
            get
            {
                Renderer renderer = GetComponent<Renderer>();
                return renderer != null ? renderer.bounds : Renderer.ToWorld(transform, LocalBox());
            }
        }

        internal virtual Bounds LocalBox()
        {
            return new Bounds(Vector3.zero, Vector3.one);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox()
        {
            return new Bounds(center, size);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Bounds LocalBox()
        {
            // Without a mesh this collider is still a unit quad that rays hit, whereas Unity's
            // MeshCollider without a mesh is hit by nothing.
            return sharedMesh != null ? sharedMesh.bounds : Mesh.QuadBounds;
        }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return RaycastAll(ray, float.PositiveInfinity);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Bounds box = collider.bounds;
                float along;
                if (!box.IntersectRay(ray, out along))
                {
                    continue;
                }
                along = Mathf.Max(along, 0f);
                if (along > distance)
                {
                    continue;
                }
                Vector3 point = ray.GetPoint(along);
                Vector3 min = box.min, size = box.size;
                RaycastHit hit = new RaycastHit();
                hit.collider = collider;
                hit.point = point;
                hit.distance = along;
                // Every hit gets a texture coordinate from where the point lies across the box in
                // x and y (x 2 on a box from 1 of width 4 gives u 0.25), whereas Unity reports it
                // only for a MeshCollider and gives zero otherwise.
                hit.textureCoord = new Vector2(size.x > 0f ? (point.x - min.x) / size.x : 0.5f, size.y > 0f ? (point.y - min.y) / size.y : 0.5f);
                hits.Add(hit);
            }
            return hits.ToArray();
        }
    }

    // Unity's mouse messages: the object under the mouse gets OnMouseEnter/Over/Exit, OnMouseDown on a press,
    // and the pressed object gets OnMouseUp (plus OnMouseUpAsButton when released over it).
    internal static class MouseEvents
    {
        static GameObject s_Over;
        static GameObject s_Pressed;

        internal static void Dispatch()
        {
            GameObject target = Target();

            if (Input.GetMouseButtonDown(0))
            {
                s_Pressed = target;
                Send(target, "OnMouseDown");
            }
            else if (Input.GetMouseButtonUp(0))
            {
                GameObject pressed = s_Pressed;
                s_Pressed = null;
                Send(pressed, "OnMouseUp");
                if (pressed != null && pressed == target)
                {
                    Send(pressed, "OnMouseUpAsButton");
                }
            }

            if (target != s_Over)
            {
                Send(s_Over, "OnMouseExit");
                s_Over = target;
                Send(target, "OnMouseEnter");
            }
            Send(target, "OnMouseOver");
        }

        static void Send(GameObject go, string message)
        {
            if (go != null)
            {
                go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Camera.main first, then the other cameras from the top (highest depth) down; the first camera
        // with something under the mouse decides: its GUI elements, else the nearest collider.
        static GameObject Target()
        {
            Vector3 mouse = Input.mousePosition;
            List<Camera> cameras = new List<Camera>(Camera.allCameras);
            cameras.Reverse();
            Camera main = Camera.main;
            if (main != null)
            {
                cameras.Remove(main);
                cameras.Insert(0, main);
            }
            foreach (Camera cam in cameras)
            {
                if (!cam.pixelRect.Contains(mouse))
                {
                    continue;
                }
                GUILayer layer = cam.GetComponent<GUILayer>();
                if (layer != null && layer.enabled)
                {
                    GUIElement element = layer.HitTest(mouse);
                    if (element != null)
                    {
                        return element.gameObject;
                    }
                }
                RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(mouse), cam.farClipPlane - cam.nearClipPlane);
                Collider nearest = null;
                float best = float.PositiveInfinity;
                foreach (RaycastHit hit in hits)
                {
                    if (hit.distance < best)
                    {
                        best = hit.distance;
                        nearest = hit.collider;
                    }
                }
                if (nearest != null)
                {
                    return nearest.gameObject;
                }
            }
            return null;
        }
    }
}
