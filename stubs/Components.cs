// Stand-in of Unity's built-in components (UnityEngine): camera looking straight down, box colliders and
// physics queries, animator, audio printed as it plays, renderers with material instances, UI rectangles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // A perspective camera at its object's position, looking straight down, +z up the screen.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        float UnitsPerPixel(float depth) => depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) / (Screen.height / 2f);

        /// <summary>
        /// Unlike Unity, the ray ignores the camera's rotation and always points down from its
        /// position, with screen centre straight below.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float k = UnitsPerPixel(1f);
            return new Ray(transform.position, new Vector3((pos.x - Screen.width / 2f) * k, -1f, (pos.y - Screen.height / 2f) * k));
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 cam = transform.position;
            float depth = cam.y - p.y, k = UnitsPerPixel(depth);
            return new Vector3(Screen.width / 2f + (p.x - cam.x) / k, Screen.height / 2f + (p.z - cam.z) / k, depth);
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play()
        {
            // Nothing is heard: this stub prints the clip, object and position instead of playing
            // audio as Unity does.
            if (isActiveAndEnabled && clip != null) Console.WriteLine($"[sound] {clip.name} at {gameObject.name} {transform.position}");
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public string playing;
        /// <summary>
        /// Play only records the state name; no animation runs, unlike Unity.
        /// </summary>
        public void Play(string stateName) => playing = stateName;
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }
        public void SetColor(string property, Color color) => colors[property] = color;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0f;
    }

    // As in Unity, materials hands out this renderer's own instances of its shared materials.
    public class Renderer : Component
    {
        public Material[] sharedMaterials = { new Material("Default-Material") };
        Material[] instances;
        public Material[] materials => instances ??= sharedMaterials.Select(m => new Material(m) { name = m.name + " (Instance)" }).ToArray();
        public Material material => materials[0];
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Collider : Component
    {
        bool enabledSelf = true;
        public bool enabled { get => enabledSelf; set => enabledSelf = value; }
        internal virtual Bounds WorldBounds => new Bounds(transform.position, Vector3.zero);
    }

    // An axis-aligned box at its object's position.
    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
        /// <summary>
        /// Unlike Unity's box, which turns and scales with its transform, these bounds ignore
        /// rotation and scale.
        /// </summary>
        internal override Bounds WorldBounds => new Bounds(transform.position + center, size);
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colliders(int layerMask) => Object.FindObjectsOfType<Collider>()
            .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        /// <summary>
        /// This overload tests all layers, whereas Unity's default mask skips the Ignore Raycast
        /// layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, -1);

        // The nearest box the ray enters, by the slab test.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.WorldBounds;
                float near = 0f, far = maxDistance;
                float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (Math.Abs(d[i]) < 1e-7f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i]) near = far + 1;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                // A ray starting inside a box hits it at distance 0 here, whereas Unity's raycast
                // misses colliders that contain its origin.
                if (near <= far && near < hitInfo.distance)
                    hitInfo = new RaycastHit { distance = near, point = ray.origin + ray.direction * near, collider = c };
            }
            return hitInfo.collider != null;
        }

        // The colliders whose box comes within radius of center.
        public static Collider[] OverlapSphere(Vector3 center, float radius, int layerMask) => Colliders(layerMask).Where(c =>
        {
            Bounds b = c.WorldBounds;
            Vector3 nearest = new Vector3(Mathf.Clamp(center.x, b.min.x, b.max.x), Mathf.Clamp(center.y, b.min.y, b.max.y), Mathf.Clamp(center.z, b.min.z, b.max.z));
            return Vector3.Distance(center, nearest) <= radius;
        }).ToArray();
    }

    // A screen rectangle: anchoredPosition is its centre in pixels, sizeDelta its size.
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition, sizeDelta;
        internal bool Contains(Vector2 p) => Math.Abs(p.x - anchoredPosition.x) <= sizeDelta.x / 2f && Math.Abs(p.y - anchoredPosition.y) <= sizeDelta.y / 2f;
    }
}
