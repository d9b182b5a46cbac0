/*
 * Connects the Input System asset to the player's camera, selection, unit and production-tab
 * logic. Awake looks up actions by map and action name. Button-like actions get event handlers,
 * and the value actions for camera, selection box and formation are kept and read every frame in
 * Update. Update runs only for the local player and only once PlayerCamera.instance exists.
 * OnDestroy must remove exactly the handlers that Awake added.
 */
using UnityEngine;
using Unity.Netcode;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

public class PlayerInputController : NetworkBehaviour
{
    [Header("References")]
    [SerializeField] private InputActionAsset input;
    [SerializeField] private PlayerSelectionController selectionController;
    [SerializeField] private UI_ProductionTab productionTab;
    [SerializeField] private PlayerCamera playerCamera;
    
    private InputAction moveCamera;
    private InputAction cameraHeight;

    private InputAction selectionBox;
    private InputAction formationMove;

    /// <summary>
    /// Refreshed in every local Update; the production-tab click handlers use the latest value.
    /// </summary>
    private bool overUI;

    //--------------------------------------------------------------------------

    private void Awake()
    {
        moveCamera = input.FindActionMap("Player Camera").FindAction("Camera Movement");
        cameraHeight = input.FindActionMap("Player Camera").FindAction("Camera Height");
        // Handlers subscribed here are removed one by one in OnDestroy, so any new subscription
        // needs a matching removal there.
        input.FindActionMap("Player Camera").FindAction("Toggle Camera Mouse Movement").performed += playerCamera.ToggleMouseMovement;

        selectionBox = input.FindActionMap("Player Selection Controller").FindAction("Selection Box");
        input.FindActionMap("Player Selection Controller").FindAction("Move").performed += selectionController.UnitMove;
        input.FindActionMap("Player Selection Controller").FindAction("Deselect").performed += selectionController.DeselectEverything;
        input.FindActionMap("Player Selection Controller").FindAction("Select").performed += selectionController.SingleSelect;
        formationMove = input.FindActionMap("Player Selection Controller").FindAction("Formation Move");

        input.FindActionMap("Player Units and Buildings").FindAction("Use Ability").performed += UnitAbility;
        input.FindActionMap("Player Units and Buildings").FindAction("Attack Move").performed += UnitAttackMove;

        input.FindActionMap("Player Debug").FindAction("Toggle Friendly Fire").performed += ToggleFriendlyFire;

        input.FindActionMap("Player Production Tab").FindAction("Left Click UI").performed += PTabLeftClick;
        input.FindActionMap("Player Production Tab").FindAction("Right Click UI").performed += PTabRightClick;
    }

    //--------------------------------------------------------------------------

    private void Update()
    {
        if (IsLocalPlayer)
        {
            // Nothing is polled until the camera coroutine has published its instance.
            if (PlayerCamera.instance == null) { return; }

            overUI = EventSystem.current.IsPointerOverGameObject();

            Vector2 camMove = moveCamera.ReadValue<Vector2>();
            Vector2 heightChange = cameraHeight.ReadValue<Vector2>();
            Vector2 selectBox = selectionBox.ReadValue<Vector2>();
            Vector2 formMove = formationMove.ReadValue<Vector2>();


            PlayerCamera.instance.MoveCamera(camMove, Time.deltaTime);
            PlayerCamera.instance.CameraHeight(heightChange, Time.deltaTime);

            // A positive formation axis suppresses the selection box. In that case SelectionBox is
            // not called at all, not even its release branch.
            if (formMove.x <= 0f)
            {
                // Prevent selection box from being allowed to draw when in formation
                selectionController.SelectionBox(selectBox, overUI);
            }

            // Formation input is passed on only when at least one unit is selected.
            if (selectionController.selectedUnits.Count > 0)
            {
                selectionController.FormationMove(formMove);
            }
        }
    }

    //--------------------------------------------------------------------------

    private void OnEnable()
    {
        // All five action maps are enabled whenever any instance is enabled, whether or not it is
        // the local player.
        input.FindActionMap("Player Debug").Enable();
        input.FindActionMap("Player Camera").Enable();
        input.FindActionMap("Player Selection Controller").Enable();
        input.FindActionMap("Player Units and Buildings").Enable();
        input.FindActionMap("Player Production Tab").Enable();
    }

    private void OnDisable()
    {
        // The asset is shared: another player's object going must not switch off this player's controls
        if (!IsLocalPlayer) { return; }

        input.FindActionMap("Player Debug").Disable();
        input.FindActionMap("Player Camera").Disable();
        input.FindActionMap("Player Selection Controller").Disable();
        input.FindActionMap("Player Units and Buildings").Disable();
        input.FindActionMap("Player Production Tab").Disable();
    }

    private void OnDestroy()
    {
        input.FindActionMap("Player Camera").FindAction("Toggle Camera Mouse Movement").performed -= playerCamera.ToggleMouseMovement;

        input.FindActionMap("Player Selection Controller").FindAction("Move").performed -= selectionController.UnitMove;
        input.FindActionMap("Player Selection Controller").FindAction("Deselect").performed -= selectionController.DeselectEverything;
        input.FindActionMap("Player Selection Controller").FindAction("Select").performed -= selectionController.SingleSelect;

        input.FindActionMap("Player Units and Buildings").FindAction("Use Ability").performed -= UnitAbility;
        input.FindActionMap("Player Units and Buildings").FindAction("Attack Move").performed -= UnitAttackMove;

        input.FindActionMap("Player Debug").FindAction("Toggle Friendly Fire").performed -= ToggleFriendlyFire;

        input.FindActionMap("Player Production Tab").FindAction("Left Click UI").performed -= PTabLeftClick;
        input.FindActionMap("Player Production Tab").FindAction("Right Click UI").performed -= PTabRightClick;
    }

    //--------------------------------------------------------------------------

    private void UnitAbility(InputAction.CallbackContext context)
    {
        // Priority is the first selected unit, otherwise the first building in the
        // multi-selection. The single-clicked selectedBuilding is then also triggered, so one key
        // press can fire both a unit's and a building's ability.
        if (selectionController.selectedUnits.Count > 0)
            selectionController.selectedUnits[0].UseAbility();
        else if (selectionController.selectedBuildings.Count > 0)
            selectionController.selectedBuildings[0].UseAbility();

        if (selectionController.selectedBuilding != null)
        {
            selectionController.selectedBuilding.UseAbility();
        }
    }

    private void UnitAttackMove(InputAction.CallbackContext context)
    {
        foreach(Unit unit in selectionController.selectedUnits)
        {
            // Each selected unit gets its own server request to enter attack-move.
            unit.SetAMoveServerRpc(true);
        }
    }

    private void ToggleFriendlyFire(InputAction.CallbackContext context)
    {
        foreach(Unit unit in selectionController.selectedUnits)
        {
            unit.ToggleFriendFire();
        }
    }

    //--------------------------------------------------------------------------

    private void PTabLeftClick(InputAction.CallbackContext context)
    {
        // Clicks reach the production tab only while the pointer is over UI; 0 is sent for left
        // and 1 for right.
        if (overUI)
        {
            productionTab.MouseClick(0);
        }
    }

    private void PTabRightClick(InputAction.CallbackContext context)
    {
        if (overUI)
        {
            productionTab.MouseClick(1);
        }
    }

    //--------------------------------------------------------------------------
}
