/*
 * While its object is the building controller's current ghost, sets the controller's canPlace
 * every frame to whether no other object on blockingMask lies within radius.
 */
using UnityEngine;

public class PlacementCheck : MonoBehaviour
{
    [SerializeField] private float radius = 3f;
    [SerializeField] private LayerMask blockingMask;

    private void Update()
    {
        PlayerBuildingController controller = PlayerBuildingController.instance;
        if (controller != null && controller.buildingGhost == gameObject)
        {
            // Anything else standing within the radius blocks the placement
            controller.canPlace = Utilities.GetGameObjectsInRadius(transform.position, radius, blockingMask).FindAll(o => o != gameObject).Count == 0;
        }
    }

    public void DestroyThis()
    {
        // Destroy(this) removes only this component, so the object stays but stops setting
        // canPlace.
        Destroy(this);
    }
}
