/*
 * Places buildings by moving a translucent copy of a building prefab (the ghost) over the terrain
 * and then turning it into a real placement. One of the two InitGhost methods creates the ghost
 * and enters build mode. Update then moves it each frame to the terrain point that PlayerCamera
 * finds under the cursor, lets a held left button turn it, and on release either passes the pose
 * to the unit that started placement or sends a spawn request. CancelPlacement ends every path,
 * destroys the ghost and resets the shared state, so the next InitGhost call is accepted again.
 */
using System.Collections;
using UnityEngine;
using Unity.Netcode;
using UnityEngine.EventSystems;
using UnityEngine.AI;

public class PlayerBuildingController : NetworkBehaviour
{
    //--------------------------------------------------------------------------

    public static PlayerBuildingController instance;

    /// <summary>
    /// While true, both InitGhost methods ignore new requests; only CancelPlacement sets it back to
    /// false.
    /// </summary>
    public bool buildMode;
    /// <summary>
    /// Read in Update: when false, releasing the mouse does not place the building.
    /// </summary>
    public bool canPlace = true;
    /// <summary>
    /// Set while the left button is held so the ghost stays where it was pressed and only turns
    /// toward the cursor.
    /// </summary>
    private bool rotate;

    public GameObject buildingGhost;
    /// <summary>
    /// Set only by InitGhostFromUnit; when present, placement goes through this unit instead of the
    /// spawn request.
    /// </summary>
    private Unit unit;

    // Storing building positions for later use
    private Vector3 placedPosition;
    private Quaternion placedRotation;
    /// <summary>
    /// Resources path name under "Other/", set only by InitGhost and used in the spawn request.
    /// </summary>
    private string prefabName;

    //--------------------------------------------------------------------------

    private IEnumerator Start()
    {
        // Polls every 0.1 s, checking once before the first wait, for up to about 15 s until this
        // object is the local player, then publishes it as the static instance.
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

    private void Update()
    {
        // The whole block, including showing build radii, is skipped while the pointer is over a
        // UI element.
        if (IsLocalPlayer && buildingGhost != null && !EventSystem.current.IsPointerOverGameObject()) // Are we pressing on UI or not
        {
            // Every available building's BuildRadius circle is shown while a ghost exists;
            // CancelPlacement hides them again.
            foreach (Building building in PlayerSelectionController.instance.avaliableBuildings)
            {
                var radius = building.gameObject.GetComponent<BuildRadius>();
                if (radius)
                {
                    radius.displayCircle = true;
                }
            }

            // Move to current pos
            if (!rotate)
            {
                // A terrain miss makes terrainHitPoint Vector3.zero, so the ghost then jumps to
                // the world origin.
                buildingGhost.transform.position = PlayerCamera.instance.terrainHitPoint;
            }

            if (Input.GetKey(KeyCode.Mouse0)) // We dragging?
            {
                rotate = true;
                // Points from the cursor back to the pinned ghost; the extra 180° yaw below makes
                // the ghost face toward the cursor. The large max angle lets RotateTowards turn
                // fully to targetDir in one frame.
                Vector3 targetDir = buildingGhost.transform.position - PlayerCamera.instance.terrainHitPoint;
                Quaternion rotation = Quaternion.LookRotation(
                    Vector3.RotateTowards(transform.forward, targetDir, Time.deltaTime * 10000f, 0.0f));
                rotation *= Quaternion.Euler(0, -180f, 0);

                // Only the y and w parts are kept, so the ghost turns around the vertical axis and
                // does not tilt.
                buildingGhost.transform.rotation = new Quaternion(0f, rotation.y, 0f, rotation.w);
            }
            else if (Input.GetKeyUp(KeyCode.Mouse0) && canPlace)
            {
                // Spawn building
                placedPosition = buildingGhost.transform.position;
                // Pose is saved before CancelPlacement destroys the ghost.
                placedRotation = buildingGhost.transform.rotation;
                if (unit != null)
                {
                    unit.DoAbility(placedPosition, placedRotation);
                }
                else
                {
                    // Non-unit placement: the prefab name, player id, colour and pose go to the
                    // spawn request, and the production tab is told that a building was placed.
                    Rpcs.SpawnOther(prefabName, Player.instance.playerHwid.Value, placedPosition, placedRotation, Player.instance.playerColor.Value, false);
                    Player.instance.productionTab.BuildingPlaced(0);
                }

                // Destroy object and stuff
                CancelPlacement();
            }
            else if (Input.GetKeyDown(KeyCode.Mouse1))
            {
                CancelPlacement();
            }
            else
            {
                // After a drag ends on ground where placing is not allowed, this clears the pin so
                // the ghost follows the cursor again.
                if (!canPlace)
                {
                    rotate = false;
                }
            }
        }
    }

    public void InitGhost(string prefabName)
    {
        // If the player is not in build mode
        if (!buildMode)
        {
            // Loads from "Other/", unlike InitGhostFromUnit, which loads from "Buildings/".
            buildingGhost = Instantiate(Resources.Load("Other/" + prefabName)) as GameObject;
            this.prefabName = prefabName;
            // Each skinned mesh gets its own material instance tinted with the player colour.
            foreach (var rend in buildingGhost.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                rend.material.SetColor("_Color", Player.instance.playerColor.Value);
            }

            // Only on the host are the ghost's colliders, including those on children, switched
            // off and its NavMeshObstacles removed. On clients the ghost keeps them as loaded.
            if (IsHost)
            {
                foreach (var col in buildingGhost.GetComponents<Collider>())
                {
                    col.enabled = false;
                }
                foreach (var col in buildingGhost.GetComponentsInChildren<Collider>())
                {
                    col.enabled = false;
                }
                foreach (var obs in buildingGhost.GetComponents<NavMeshObstacle>())
                {
                    Destroy(obs);
                }
                foreach (var obs in buildingGhost.GetComponentsInChildren<NavMeshObstacle>())
                {
                    Destroy(obs);
                }
            }

            // We are in build mode
            buildMode = true;
        }
    }

    /// <summary>
    /// Same as InitGhost, but it loads from "Buildings/" and keeps the unit, so release calls
    /// unit.DoAbility. prefabName is left unchanged here.
    /// </summary>
    public void InitGhostFromUnit(string prefabName, Unit unit)
    {
        // If the player is not in build mode
        if (!buildMode)
        {
            buildingGhost = Instantiate(Resources.Load("Buildings/" + prefabName)) as GameObject;
            foreach (var rend in buildingGhost.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                rend.material.SetColor("_Color", Player.instance.playerColor.Value);
            }

            if (IsHost)
            {
                foreach (var col in buildingGhost.GetComponents<Collider>())
                {
                    col.enabled = false;
                }
                foreach (var col in buildingGhost.GetComponentsInChildren<Collider>())
                {
                    col.enabled = false;
                }
                foreach (var obs in buildingGhost.GetComponents<NavMeshObstacle>())
                {
                    Destroy(obs);
                }
                foreach (var obs in buildingGhost.GetComponentsInChildren<NavMeshObstacle>())
                {
                    Destroy(obs);
                }
            }
            this.unit = unit;
            // We are in build mode
            buildMode = true;
        }
    }

    // Getting rid of the ghost
    public void CancelPlacement()
    {
        // Undoes everything that Update and the InitGhost methods set up. Called after a placement
        // and on a right click.
        foreach (Building building in PlayerSelectionController.instance.avaliableBuildings)
        {
            var radius = building.gameObject.GetComponent<BuildRadius>();
            if (radius)
            {
                radius.displayCircle = false;
            }
        }
        Destroy(buildingGhost);
        buildingGhost = null;
        rotate = false;
        buildMode = false;
        unit = null;
        prefabName = "";
    }
}
