using System.Collections;
using UnityEngine;

public class Builder : Unit
{
    public override void UseAbility()
    {
        PlayerBuildingController.instance.InitGhostFromUnit(ghostPrefab.name, this);
    }

    // Walks to the placed ghost and builds it there; a new move order stops abilityTick
    public override void DoAbility(Vector3 position, Quaternion rotation)
    {
        MoveUnitServerRpc(position);
        abilityTick = StartCoroutine(Build(position, rotation));
    }

    private IEnumerator Build(Vector3 position, Quaternion rotation)
    {
        yield return new WaitUntil(() => agent.isStopped);

        Rpcs.SpawnBuilding(ghostPrefab.name, assignedHwid.Value, position, rotation, true);
    }
}
