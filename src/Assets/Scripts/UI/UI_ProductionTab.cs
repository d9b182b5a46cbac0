/*
 * Builds one item at a time from the tab's buttons. MouseClick picks the item under the mouse and
 * moves it between idle, building, on hold and ready, which current, onHold and ready encode.
 * Update advances progress by frame time and plays a sound when the item is ready. Clicking a
 * ready item asks PlayerBuildingController for a ghost named after its button, and BuildingPlaced
 * resets the tab afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ProductionTab : MonoBehaviour
{
    //--------------------------------------------------------------------------

    [System.Serializable]
    public class Item
    {
        public GameObject button; // Named as its prefab under Resources "Other/"
        public Text status;
        public float buildTime;
    }

    [Header("Items")]
    [SerializeField] private List<Item> items = new List<Item>();

    // The one structure being built, on hold or ready to place
    private Item current;
    private float progress;
    private bool onHold;
    private bool ready;

    //--------------------------------------------------------------------------

    private void Update()
    {
        // A held item keeps its progress, so resuming continues where it stopped.
        if (current == null || onHold || ready) { return; }

        progress += Time.deltaTime;
        // Example: buildTime 10 after 4.35 seconds shows ceil(43.5) as Building 44%; Clamp keeps
        // the last frame from passing 100%.
        current.status.text = "Building " + Mathf.CeilToInt(100f * Mathf.Clamp(progress / current.buildTime, 0f, 1f)) + "%";

        if (progress >= current.buildTime)
        {
            ready = true;
            current.status.text = "Ready";
            PlayerSoundController.instance.PlaySound(1);
        }
    }

    public void MouseClick(int button)
    {
        List<GameObject> underMouse = Utilities.RaycastMouse();
        Item item = items.Find(i => underMouse.Contains(i.button));
        if (item == null) { return; }

        if (button == 0)
        {
            // Left-clicking another item while one is in progress does nothing.
            if (current == null)
            {
                // Start building
                current = item;
                progress = 0f;
                PlayerSoundController.instance.PlaySound(0);
            }
            else if (current == item && ready)
            {
                PlayerBuildingController.instance.InitGhost(item.button.name);
            }
            else if (current == item && onHold)
            {
                onHold = false;
                PlayerSoundController.instance.PlaySound(0);
            }
        }
        else if (button == 1 && current == item && !ready)
        {
            // Right-clicking the current, unfinished item first holds it, then cancels it; a ready
            // item can't be held or cancelled.
            if (onHold)
            {
                // Cancel
                current.status.text = "";
                current = null;
                onHold = false;
                PlayerSoundController.instance.PlaySound(2);
            }
            else
            {
                onHold = true;
                current.status.text = "On Hold";
                PlayerSoundController.instance.PlaySound(3);
            }
        }
    }

    // The ready structure was placed: the tab is free to build again
    public void BuildingPlaced(int index)
    {
        current.status.text = "";
        current = null;
        ready = false;
    }

    //--------------------------------------------------------------------------
}
