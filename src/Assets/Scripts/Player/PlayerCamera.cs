/*
 * Drives the local player's top-down camera and finds the terrain point under the cursor that the
 * building ghost follows. Start decides once which camera is active: connected non-local players
 * lose their Camera and AudioListener. Update pans the camera when the mouse sits at a screen edge
 * and refreshes terrainHitPoint. PlayerInputController calls MoveCamera and CameraHeight each
 * frame with input values.
 */
using System.Collections;
using UnityEngine;
using Unity.Netcode;
using UnityEngine.InputSystem;

public class PlayerCamera : NetworkBehaviour
{
    //--------------------------------------------------------------------------

    public static PlayerCamera instance;

    [SerializeField] private bool allowMouseMovement;

    [SerializeField] private float panSpeed = 20f;
    [SerializeField] private float panBorderThickness = 10f;
    /// <summary>
    /// Pan movement clamps x to ±panLimit.x and z to ±panLimit.y.
    /// </summary>
    [SerializeField] private Vector2 panLimit = new Vector2(9999, 9999);

    [SerializeField] private float scrollSpeed = 20f;
    [SerializeField] private float cameraHeightMax = 100f;
    [SerializeField] private float cameraHeightMin = 20f;

    //Layermasks
    [SerializeField] private LayerMask terrainMask;
    // Raycast terrain point
    public Vector3 terrainHitPoint;

    public Camera playerCamera;

    //--------------------------------------------------------------------------

    private IEnumerator Start()
    {
        // Outside the editor, edge panning starts enabled; in the editor it keeps the serialized
        // value.
        if (!Application.isEditor) { allowMouseMovement = true; }

        bool loop = true;
        // Check if loop should be active
        float current = 0f;
        int maxTime = 15;

        // Start Loop
        while (loop)
        {
            // Both branches end the loop, so it makes one pass and exits after a single 0.1 s
            // wait.
            if (IsLocalPlayer && (NetworkManager.Singleton.IsConnectedClient || IsHost))
            {
                instance = this;
                Cursor.visible = true;
                loop = false;
            }
            else
            {
                // With no network session the object still becomes the instance. For a connected
                // client's non-local player object, its camera and listener are turned off so only
                // the local player's view renders and is heard.
                if (NetworkManager.Singleton == null || !NetworkManager.Singleton.IsConnectedClient)
                {
                    instance = this;
                }
                else
                {
                    gameObject.GetComponentInChildren<Camera>().enabled = false;
                    gameObject.GetComponentInChildren<AudioListener>().enabled = false;
                }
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
        if (IsLocalPlayer)
        {
            Raycast();
            if (allowMouseMovement)
            {
                Vector3 pos = transform.position;

                // When the cursor is within panBorderThickness pixels of an edge, the camera moves
                // at panSpeed world units per second. With panSpeed 20 at 60 fps, that is about
                // 0.33 units per frame.
                if (Input.mousePosition.y >= Screen.height - panBorderThickness)
                {
                    pos.z += panSpeed * Time.deltaTime;
                }
                if (Input.mousePosition.y <= panBorderThickness)
                {
                    pos.z -= panSpeed * Time.deltaTime;
                }
                if (Input.mousePosition.x <= panBorderThickness)
                {
                    pos.x -= panSpeed * Time.deltaTime;
                }
                if (Input.mousePosition.x >= Screen.width - panBorderThickness)
                {
                    pos.x += panSpeed * Time.deltaTime;
                }

                pos.x = Mathf.Clamp(pos.x, -panLimit.x, panLimit.x);
                pos.z = Mathf.Clamp(pos.z, -panLimit.y, panLimit.y);

                transform.position = pos;
            }
        }
    }

    /// <summary>
    /// Only the sign of each axis counts, so a half-tilted stick moves as fast as a full one, and a
    /// diagonal moves both axes at full speed.
    /// </summary>
    public void MoveCamera(Vector2 moveVector, float deltaTime)
    {
        Vector3 pos = transform.position;

        if (moveVector.y > 0)
        {
            pos.z += panSpeed * deltaTime;
        }
        if (moveVector.y < 0)
        {
            pos.z -= panSpeed * deltaTime;
        }
        if (moveVector.x < 0)
        {
            pos.x -= panSpeed * deltaTime;
        }
        if (moveVector.x > 0)
        {
            pos.x += panSpeed * deltaTime;
        }

        //Position Clamping
        pos.x = Mathf.Clamp(pos.x, -panLimit.x, panLimit.x);
        pos.z = Mathf.Clamp(pos.z, -panLimit.y, panLimit.y);

        transform.position = pos;
    }

    public void CameraHeight(Vector2 moveVector, float deltaTime)
    {
        Vector3 pos = transform.position;

        if (moveVector.y > 0f)
        {
            // The speed is scaled by 100: with scrollSpeed 20 this is 2000 units per second.
            // Clamping to 20–100 then limits how far a single frame can move.
            pos.y += scrollSpeed * 100 * deltaTime;
        }
        if (moveVector.y < 0f)
        {
            pos.y -= scrollSpeed * 100 * deltaTime;
        }

        pos.y = Mathf.Clamp(pos.y, cameraHeightMin, cameraHeightMax);
        transform.position = pos;
    }

    //--------------------------------------------------------------------------

    private void Raycast()
    {
        //Raycast
        Ray rayGround = playerCamera.ScreenPointToRay(Input.mousePosition);
        // Only layers in terrainMask are hit; on a miss the point resets to Vector3.zero rather
        // than keeping the last value.
        if (Physics.Raycast(rayGround, out RaycastHit terrainHit, Mathf.Infinity, terrainMask))
        {
            terrainHitPoint = terrainHit.point;
        }
        else
        {
            terrainHitPoint = Vector3.zero;
        }
    }

    //--------------------------------------------------------------------------

    // Toggles Mouse Movement for the Camera
    public void ToggleMouseMovement(InputAction.CallbackContext context)
    {
        // Flips edge panning; the callback context is not read.
        if (allowMouseMovement)
        {
            allowMouseMovement = false;
        }
        else
        {
            allowMouseMovement = true;
        }
    }
}
