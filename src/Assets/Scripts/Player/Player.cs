/*
 * Gives each player a networked hwid and colour. Start makes only the local player's object
 * Player.instance and asks the server to store this device's identifier. Building waits for both
 * values before checking ownership.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;

public class Player : NetworkBehaviour
{
    //--------------------------------------------------------------------------

    public static Player instance;

    public NetworkVariable<NetworkString> playerHwid = new NetworkVariable<NetworkString>();
    public NetworkVariable<Color> playerColor = new NetworkVariable<Color>();

    [Header("References")]
    public UI_ProductionTab productionTab;

    [Header("Colors")]
    [SerializeField] private List<Color> playerColors = new List<Color>();

    //--------------------------------------------------------------------------

    private void Start()
    {
        if (IsLocalPlayer)
        {
            instance = this;
            SetPlayerServerRpc(SystemInfo.deviceUniqueIdentifier);
        }
    }

    [ServerRpc]
    private void SetPlayerServerRpc(string hwid)
    {
        playerHwid.Value = hwid;
        // The owner's client id wraps around the list: with 4 colours, client 5 gets colour 1.
        playerColor.Value = playerColors[(int)OwnerClientId % playerColors.Count];
    }

    //--------------------------------------------------------------------------
}
