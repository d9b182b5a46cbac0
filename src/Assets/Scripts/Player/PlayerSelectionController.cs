/*
 * Owns the local player's lists of available and selected units and buildings, and turns pointer
 * input into selection and move orders. PlayerInputController calls SelectionBox every frame while
 * no formation input is active. The release branch runs on every idle frame and keeps the box's
 * start point on the cursor until a press begins a drag. UnitMove, FormationMove, SingleSelect and
 * DeselectEverything raycast from the local camera and hand results to FormationsController or to
 * the units and buildings themselves. Units and buildings add or remove themselves through their
 * own Select and Deselect methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;
using UnityEngine.InputSystem;

public class PlayerSelectionController : NetworkBehaviour
{
    //--------------------------------------------------------------------------

    public static PlayerSelectionController instance;

    [Header("Unit Data")]
    public List<Unit> avaliableUnits = new List<Unit>();
    public List<Unit> selectedUnits = new List<Unit>();

    [Header("Building Data")]
    public List<Building> avaliableBuildings = new List<Building>();
    public List<Building> selectedBuildings = new List<Building>();

    public List<Building> productionBuildings = new List<Building>();
    public List<Building> infantryBuildings = new List<Building>();
    public List<Building> vehicleBuildings = new List<Building>();
    public List<Building> airBuildings = new List<Building>();
    public List<Building> navalBuildings = new List<Building>();

    [Header("References")]
    [SerializeField] private FormationsController formations;
    [SerializeField] private RectTransform selectionBox;
    /// <summary>
    /// Set by every SingleSelect raycast hit; a hit on a non-building collider sets it to null.
    /// </summary>
    public Building selectedBuilding;

    [Header("Other Data")]
    [SerializeField] private LayerMask terrainMask;

    private Vector2 mouseStartPosition;

    /// <summary>
    /// Keeps the last terrain hit, so a raycast that misses reuses the previous target point.
    /// </summary>
    private Vector3 hitPoint;

    private Bounds bounds;
    private float width;
    private float height;

    //--------------------------------------------------------------------------

    private IEnumerator Start()
    {
        // Polls every 0.1 s for up to about 15 s until this is the local player's object, then
        // publishes it as the static instance.
        bool loop = true;
        // Check if loop should be active
        float current = 0f;
        int maxTime = 15;

        // Start Loop
        while (loop)
        {
            if (IsLocalPlayer)
            {
                instance = this;
                loop = false;
            }

            yield return new WaitForSeconds(0.1f);

            current += 0.1f;
            // If conditions were not met and current is greater than max wait time, exit while loop
            if (current >= maxTime)
            {
                loop = false;
            }
        }
    }

    //--------------------------------------------------------------------------

    public void SelectionBox(Vector2 pressed, bool overUI)
    {
        // A positive y means the selection button is held.
        if (pressed.y > 0)
        {
            // If mousePress not over UI & Not Build Mode
            if (!overUI && !PlayerBuildingController.instance.buildMode) 
            {
                // Outside UI and outside build mode, the box is shown while dragging.
                selectionBox.gameObject.SetActive(true);
            }
            else if (Utilities.RaycastMouse().Contains(selectionBox.gameObject) == false)
            {
                mouseStartPosition = Input.mousePosition;
            }

            //Making things easier to read
            width = Input.mousePosition.x - mouseStartPosition.x;
            // Width and height are negative when dragging left or down. Example: start (100,100)
            // and mouse (40,160) give width -60 and height 60, so the centre is (70,130), the size
            // is (60,60) and the bounds run from (40,100) to (100,160).
            height = Input.mousePosition.y - mouseStartPosition.y;

            //Making things easier to read
            // anchoredPosition is the same as position for UI
            selectionBox.anchoredPosition = mouseStartPosition + new Vector2(width / 2f, height / 2f); // Middle of selection
            selectionBox.sizeDelta = new Vector2(Mathf.Abs(width), Mathf.Abs(height)); // Vector2 of the mouse

            //Bounds are such as Position and Size of a UI element
            bounds = new Bounds(selectionBox.anchoredPosition, selectionBox.sizeDelta); 
        }
        else
        {
            // Between drags the bounds are empty, so this loop selects nothing; only the first
            // frame after a real drag selects units.
            foreach (Unit unit in avaliableUnits)
            {
                if (unit.unitIsDead.Value == false)
                {
                    // Units are tested by their screen position against the box; units already in
                    // selectedUnits are skipped so none is selected twice.
                    if (UnitIsInSelectionBox(PlayerCamera.instance.playerCamera.WorldToScreenPoint(unit.transform.position), bounds) && selectedUnits.Contains(unit) == false)
                    {
                        unit.SelectUnit(instance);
                    }
                }
            }

            // Resetting the start to the cursor on every idle frame means the next drag starts
            // where the button was pressed.
            mouseStartPosition = Input.mousePosition;
            selectionBox.sizeDelta = Vector2.zero;
            bounds = new Bounds();
            selectionBox.gameObject.SetActive(false);
        }
    }

    public void UnitMove(InputAction.CallbackContext context)
    {
        // Move orders are ignored while formation mode is active.
        if (formations.inFormationMode == false)
        {
            //Raycast Step up
            Ray rayGround = PlayerCamera.instance.playerCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(rayGround, out RaycastHit hit, Mathf.Infinity, terrainMask))
            {
                hitPoint = hit.point;
            }

            foreach (Unit unit in selectedUnits)
            {
                // A plain move cancels any attack-move that is in progress on every selected unit.
                unit.aMoveInProgress = false;
            }

            formations.MoveInFormation(hitPoint);
        }
    }

    public void FormationMove(Vector2 mouseClick)
    {
        // Both axes must be positive, that is, both mouse buttons held, before a formation preview
        // is placed.
        if (mouseClick.y > 0f && mouseClick.x > 0f) // (mouse1 && mouse2)
        {
            Ray rayGround = PlayerCamera.instance.playerCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(rayGround, out RaycastHit hit, Mathf.Infinity, terrainMask))
            {
                hitPoint = hit.point;
            }

            formations.GhostFormation(hitPoint);
        }
    }

    public void SingleSelect(InputAction.CallbackContext context)
    {
        if (formations.inFormationMode == false)
        {
            // This raycast has no layer mask, so any collider can be hit.
            if (Physics.Raycast(PlayerCamera.instance.playerCamera.ScreenPointToRay(Input.mousePosition), out RaycastHit hitInfo))
            {
                if (hitInfo.collider.gameObject != null)
                {
                    Building building = hitInfo.collider.gameObject.GetComponent<Building>();
                    // Assigned before the null check, so clicking anything other than a building
                    // clears the single selection.
                    selectedBuilding = building;

                    // Start selection logic
                    if (building != null)
                    {
                        building.SelectBuilding();
                    }
                }
            }
        }
    }

    public void DeselectEverything(InputAction.CallbackContext context)
    {
        if (formations.inFormationMode == false)
        {
            // Deselection runs over a copy, so the loop stays valid if DeselectUnit or
            // DeselectBuilding removes the item from the original list.
            List<Unit> selectedUnitsToRemove = new List<Unit>();

            foreach (Unit selectedUnit in selectedUnits)
            {
                selectedUnitsToRemove.Add(selectedUnit);
            }

            foreach (Unit removeUnits in selectedUnitsToRemove)
            {
                removeUnits.DeselectUnit(instance);
            }

            List<Building> selectedBuildingsToRemove = new List<Building>();

            foreach (Building selectedBuilding in selectedBuildings)
            {
                selectedBuildingsToRemove.Add(selectedBuilding);
            }

            foreach (Building removeBuildings in selectedBuildingsToRemove)
            {
                removeBuildings.DeselectBuilding();
            }

            selectedBuilding = null;
        }
    }

    /// <summary>
    /// The comparison is strict, so a point exactly on the edge, or any point against empty bounds,
    /// is outside the box.
    /// </summary>
    bool UnitIsInSelectionBox(Vector2 position, Bounds bounds)
    {
        return position.x > bounds.min.x && position.x < bounds.max.x && position.y > bounds.min.y && position.y < bounds.max.y; 
    }

    //--------------------------------------------------------------------------
}
