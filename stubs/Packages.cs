// Stand-in of Unity packages: AI navigation (UnityEngine.AI), UGUI and its event system (UnityEngine.UI,
// UnityEngine.EventSystems) and HDRP water (UnityEngine.Rendering.HighDefinition).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    // Walks straight toward its destination at its speed, each frame, unless stopped or disabled.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        public bool hasPath { get; private set; }
        Vector3 target;
        public Vector3 destination => hasPath ? target : transform.position;

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            return true;
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            // hasPath turns true at once, and SetDestination always returns true; Unity computes
            // the path over later frames and returns false when there is no NavMesh.
            hasPath = true;
            return true;
        }

        void Update()
        {
            if (isStopped || !hasPath) return;
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
            if (transform.position == target) hasPath = false;
        }
    }

    public class NavMeshObstacle : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour { }
    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic { public Sprite sprite; }
}

namespace UnityEngine.EventSystems
{
    // The UI under the pointer: each active Image or Text whose rectangle holds it.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        void Awake() => current = this;

        static IEnumerable<GameObject> Hits(Vector2 position) => Object.FindObjectsOfType<UI.Graphic>()
            .Where(g => g.isActiveAndEnabled && g.transform is RectTransform r && r.Contains(position)).Select(g => g.gameObject);

        public bool IsPointerOverGameObject() => Hits(Input.mousePosition).Any();

        /// <summary>
        /// Results keep FindObjectsOfType order, while Unity sorts them front to back.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) =>
            raycastResults.AddRange(Hits(eventData.position).Select(g => new RaycastResult { gameObject = g }));
    }

    public class PointerEventData
    {
        public int pointerId;
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult { public GameObject gameObject; }
}

namespace UnityEngine.Rendering.HighDefinition
{
    // A flat water plane at its object's height.
    public class WaterSurface : MonoBehaviour
    {
        public bool FindWaterSurfaceHeight(WaterSearchParameters wsp, out WaterSearchResult wsr)
        {
            // startPosition, error and maxIterations are ignored.
            wsr = new WaterSearchResult { candidateLocation = wsp.targetPosition, height = transform.position.y };
            return true;
        }
    }

    public struct WaterSearchParameters
    {
        public Vector3 startPosition, targetPosition;
        public float error;
        public int maxIterations;
    }

    public struct WaterSearchResult
    {
        public Vector3 candidateLocation;
        public float height;
    }
}
