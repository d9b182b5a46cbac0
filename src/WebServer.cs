/*
 * Networked behaviour that declares no members of its own.
 */
using Unity.Netcode;

public class WebServer : NetworkBehaviour
{
}
