/*
 * Moves the selected units of the PlayerSelectionController on the same object. MoveInFormation
 * sends them straight to a square grid around a point. GhostFormation, called again with each new
 * point, keeps one marker per unit on a line through the first point, across the drag. Update ends
 * that mode once Mouse0 and Mouse1 are no longer both held, sending unit i to marker i and
 * destroying every marker.
 */
using System.Collections.Generic;
using UnityEngine;

public class FormationsController : MonoBehaviour
{
    //--------------------------------------------------------------------------

    public bool inFormationMode;

    [SerializeField] private GameObject markerPrefab;
    [SerializeField] private float spacing = 2f;

    private Vector3 startPoint;
    private List<GameObject> markers = new List<GameObject>();

    //--------------------------------------------------------------------------

    private void Update()
    {
        // Buttons let go: the units take the places of the markers
        if (inFormationMode && !(Input.GetKey(KeyCode.Mouse0) && Input.GetKey(KeyCode.Mouse1)))
        {
            List<Unit> units = GetComponent<PlayerSelectionController>().selectedUnits;
            // Extra markers are just destroyed, and units past the marker count, which the first
            // GhostFormation call fixed, get no order.
            for (int i = 0; i < markers.Count; i++)
            {
                if (i < units.Count)
                {
                    units[i].MoveUnitServerRpc(markers[i].transform.position);
                }
                Destroy(markers[i]);
            }

            markers.Clear();
            inFormationMode = false;
        }
    }

    // Sends each selected unit to its own place in a square around point
    public void MoveInFormation(Vector3 point)
    {
        List<Unit> units = GetComponent<PlayerSelectionController>().selectedUnits;
        int columns = Mathf.CeilToInt(Mathf.Sqrt(units.Count));

        for (int i = 0; i < units.Count; i++)
        {
            // Example: 5 units give columns = ceil(sqrt 5) = 3; with spacing 2, unit 0 lands at
            // (-2, 0, -2) and unit 4, at column 1 and row 1, on point itself.
            Vector3 offset = new Vector3(i % columns - (columns - 1) / 2f, 0f, i / columns - (columns - 1) / 2f) * spacing;
            units[i].MoveUnitServerRpc(point + offset);
        }
    }

    // Shows a marker per selected unit, in a line across the drag from where it started
    public void GhostFormation(Vector3 point)
    {
        if (!inFormationMode)
        {
            inFormationMode = true;
            startPoint = point;
            foreach (Unit unit in GetComponent<PlayerSelectionController>().selectedUnits)
            {
                markers.Add(Instantiate(markerPrefab));
            }
        }

        Vector3 drag = point - startPoint;
        // Under 0.1 the drag gives no reliable direction, so world x is used; otherwise across is
        // the drag turned a quarter turn in the ground plane.
        Vector3 across = drag.magnitude > 0.1f ? new Vector3(drag.z, 0f, -drag.x).normalized : Vector3.right;
        Quaternion facing = Quaternion.LookRotation(drag);

        for (int i = 0; i < markers.Count; i++)
        {
            // Example: 3 markers with spacing 2 sit at -2, 0 and 2 along across, centred on
            // startPoint.
            markers[i].transform.position = startPoint + across * ((i - (markers.Count - 1) / 2f) * spacing);
            markers[i].transform.rotation = facing;
        }
    }

    //--------------------------------------------------------------------------
}
