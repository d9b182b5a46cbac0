/*
 * Start waits across frames until the local Player exists and has a hwid and colour from the
 * server. Then, if assignedHwid matches, the building joins PlayerSelectionController's available
 * buildings, and Rpcs.SetColor gets its id and colour. Selecting and deselecting keep the
 * controller's selectedBuildings and the HUD's panel in step. UseAbility is empty here, and
 * subclasses may override it.
 */
using System.Collections;
using UnityEngine;
using Unity.Netcode;

public class Building : NetworkBehaviour
{
    [Header("Data")]
    public NetworkVariable<NetworkString> assignedHwid = new NetworkVariable<NetworkString>();
    public string buildingName = "Building";

    [Header("References")]
    public GameObject miniMapObject;

    IEnumerator Start()
    {
        yield return new WaitUntil(() => Player.instance != null);
        yield return new WaitUntil(() => Player.instance.playerHwid.Value != "");
        yield return new WaitUntil(() => Player.instance.playerColor.Value != Color.clear);

        if (assignedHwid.Value == Player.instance.playerHwid.Value)
        {
            PlayerSelectionController.instance.avaliableBuildings.Add(this);
            Rpcs.SetColor(NetworkObjectId, Player.instance.playerColor.Value);
        }
    }

    public virtual void SelectBuilding()
    {
        PlayerSelectionController sInstance = PlayerSelectionController.instance;
        // Only the owner can select, and Contains keeps a repeat call from adding a duplicate or
        // reopening the HUD.
        if (assignedHwid.Value == Player.instance.playerHwid.Value && !sInstance.selectedBuildings.Contains(this))
        {
            sInstance.selectedBuildings.Add(this);
            UI_PlayerHUD.instance.InitSelectedUI(null, this, false);
        }
    }

    public virtual void DeselectBuilding()
    {
        PlayerSelectionController.instance.selectedBuildings.Remove(this);
        UI_PlayerHUD.instance.DeInitSelectedUI();
    }

    public virtual void UseAbility()
    {

    }
}
