/*
 * Sends spawn, colour, log and despawn requests from any peer through the server using Netcode
 * RPCs. Static wrappers forward to the single `instance` set in Start. Spawn server RPCs load a
 * prefab from a Resources folder and drop the request if that fails or `IsOwnRequest` rejects it.
 * Otherwise they instantiate the prefab, network-spawn it and write its owner hwid. They then call
 * client RPCs that look the object up by NetworkObjectId to enable animators, audio and minimap
 * markers and to remove placement checkers.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public class Rpcs : NetworkBehaviour
{
	/// <summary>
	/// Every static wrapper goes through this field, so calling one before Start has run throws a
	/// NullReferenceException.
	/// </summary>
	public static Rpcs instance;
	public void Start()
	{
		instance = this;
	}
	public static void SendLog(string text)
	{
		// The text is logged on the server, not on the caller; RequireOwnership = false lets any
		// client send it.
		instance.SendLogServerRpc(text);
	}
	[ServerRpc(RequireOwnership = false)]
	private void SendLogServerRpc(string text)
	{
		Debug.Log(text);
	}

	// =================
	// UNIT
	// =================
	public static void SpawnUnit(string prefabName, string assignedHwid, Vector3 position, Quaternion rotation, ulong clientid)
	{
		instance.SpawnUnitServerRpc(prefabName, assignedHwid, position, rotation, clientid);
	}
	[ServerRpc(RequireOwnership = false)]
	private void SpawnUnitServerRpc(string prefabName, string assignedHwid, Vector3 position, Quaternion rotation, ulong clientid, ServerRpcParams rpcParams = default)
	{
		// An unknown prefab name makes Load return null, and the request is dropped without any
		// reply to the caller.
		Object prefab = Resources.Load("Units/" + prefabName);
		if(prefab == null || !IsOwnRequest(assignedHwid, rpcParams))
			return;
		GameObject obj = Instantiate(prefab, position, rotation) as GameObject;
		// Warp moves the NavMeshAgent onto the spawn point rather than leaving it wherever the
		// agent first attached.
		obj.GetComponent<NavMeshAgent>().Warp(position);
		NetworkObject nwObj = obj.GetComponent<NetworkObject>();
		if(!nwObj.IsSpawned)
		{
			nwObj.Spawn();
		}

		var anim = nwObj.GetComponent<Animator>();
		if(anim)
		{
			anim.enabled = true;
		}

		var unit = obj.GetComponent<Unit>();
		// Set after Spawn, so this network variable change replicates to the clients.
		unit.assignedHwid.Value = assignedHwid;
		unit.SyncPositionServerRpc(position);
		SpawnUnitClientRpc(nwObj.NetworkObjectId);

		// `clientid` comes from the caller, not from the RPC sender. For example, clientid 3 gives
		// the list {3}, while ServerClientId leaves it empty so no client receives the call. The
		// server plays the same sound itself just below either way.
		List<ulong> targetClientIds = new List<ulong>();
		if (clientid != NetworkManager.ServerClientId)
			targetClientIds.Add(clientid);
		ClientRpcParams cr = new ClientRpcParams   
		{
			Send = new ClientRpcSendParams
			{
				TargetClientIds = targetClientIds
			}
		};
		SpawnUnitLocalClientRpc(nwObj.NetworkObjectId, cr);
		AudioSource source = nwObj.GetComponent<AudioSource>();
		source.clip = unit.created;
		source.Play();
	}
	[ClientRpc]
	private void SpawnUnitClientRpc(ulong networkid)
	{
		// Indexes SpawnedObjects directly, so the object must already be spawned on this client or
		// the lookup throws.
		Animator anim = NetworkManager.Singleton.SpawnManager.SpawnedObjects[networkid].GetComponent<Animator>();
		if(anim)
		{
			anim.enabled = true;
		}
	}
	[ClientRpc]
	private void SpawnUnitLocalClientRpc(ulong networkid, ClientRpcParams clientRpcParams = default)
	{
		var nwObj = NetworkManager.Singleton.SpawnManager.SpawnedObjects[networkid];
		Unit unit = nwObj.GetComponent<Unit>();
		AudioSource source = nwObj.GetComponent<AudioSource>();
		source.clip = unit.created;
		source.Play();
	}

	// =================
	// BUILDING
	// =================
	public static void SpawnBuilding(string prefabName, string assignedHwid, Vector3 position, Quaternion rotation, bool enableAnimator)
	{
		instance.SpawnBuildingServerRpc(prefabName, assignedHwid, position, rotation, enableAnimator);
	}
	[ServerRpc(RequireOwnership = false)]
	private void SpawnBuildingServerRpc(string prefabName, string assignedHwid, Vector3 position, Quaternion rotation, bool enableAnimator, ServerRpcParams rpcParams = default)
	{
		Object prefab = Resources.Load("Buildings/" + prefabName);
		if(prefab == null || !IsOwnRequest(assignedHwid, rpcParams))
			return;
		GameObject obj = Instantiate(prefab, position, rotation) as GameObject;
		NetworkObject nwObj = obj.GetComponent<NetworkObject>();
		if(!nwObj.IsSpawned)
		{
			nwObj.Spawn();
		}
		// The server removes its own checker here; each client removes its copy in
		// SpawnBuildingClientRpc.
		PlacementCheck placeChecker = obj.GetComponent<PlacementCheck>();
		obj.GetComponent<Building>().assignedHwid.Value = assignedHwid;

		if(placeChecker)
		{
			Destroy(placeChecker);
		}

		SpawnBuildingClientRpc(nwObj.NetworkObjectId, enableAnimator);
	}
	/// <summary>
	/// Re-runs the client-side building setup for an object that is already spawned; the server
	/// only forwards it to all clients, with no hwid check.
	/// </summary>
	public static void SpawnBuildingJIP(ulong networkid, bool enableAnimator)
	{
		instance.SpawnBuildingJIPServerRpc(networkid, enableAnimator);
	}
	[ServerRpc(RequireOwnership = false)]
	private void SpawnBuildingJIPServerRpc(ulong networkid, bool enableAnimator)
	{
		SpawnBuildingClientRpc(networkid, enableAnimator);
	}
	[ClientRpc]
	private void SpawnBuildingClientRpc(ulong networkid, bool enableAnimator)
	{
		var nwObj = NetworkManager.Singleton.SpawnManager.SpawnedObjects[networkid];
		PlacementCheck placeChecker = nwObj.GetComponent<PlacementCheck>();
		Animator anim = nwObj.GetComponent<Animator>();
		nwObj.GetComponent<Building>().miniMapObject.SetActive(true);

		// The animator is enabled only when the caller asked for it, even if the prefab has one.
		if(anim && enableAnimator)
		{
			anim.enabled = true;
		}

		if(placeChecker)
		{
			// The component's own DestroyThis is used on clients instead of Destroy.
			placeChecker.DestroyThis();
		}
	}

	// =================
	// OTHER BUILDING
	// =================
	public static void SpawnOther(string prefabName, string assignedHwid, Vector3 position, Quaternion rotation, Color32 color, bool playBackwardsAnimation)
	{
		instance.SpawnOtherServerRpc(prefabName, assignedHwid, position, rotation, color, playBackwardsAnimation);
	}
	[ServerRpc(RequireOwnership = false)]
	private void SpawnOtherServerRpc(string prefabName, string assignedHwid, Vector3 position, Quaternion rotation, Color32 color, bool playBackwardsAnimation, ServerRpcParams rpcParams = default)
	{
		Object prefab = Resources.Load("Other/" + prefabName);
		if(prefab == null || !IsOwnRequest(assignedHwid, rpcParams))
			return;
		// Instantiated at the prefab's default pose; the requested position and rotation are
		// applied further down, after spawning and setup.
		GameObject obj = Instantiate(prefab) as GameObject;
		NetworkObject nwObj = obj.GetComponent<NetworkObject>();
		if(!nwObj.IsSpawned)
		{
			nwObj.Spawn();
		}
		OtherBuilding other = obj.GetComponent<OtherBuilding>();
		other.assignedHwid.Value = assignedHwid;
		// The flag inverts into playDefault: true means playDefault false, and false means
		// playDefault true. PlayAnimation runs in both cases.
		if(playBackwardsAnimation)
		{
			other.playDefault = false;
			other.PlayAnimation();
		}
		else
		{
			other.playDefault = true;
			other.PlayAnimation();
		}

		var anim = nwObj.GetComponent<Animator>();
		if(anim)
		{
			anim.enabled = true;
		}

		var placeChecker = obj.GetComponent<PlacementCheck>();
		if(placeChecker)
		{
			Destroy(placeChecker);
		}

		var audio = obj.GetComponent<AudioSource>();
		if(audio)
		{
			audio.enabled = true;
		}

		obj.transform.position = position;
		obj.transform.rotation = rotation;

		// Goes through the same SetColor path clients use and ends in SetColorClientRpc on every
		// client.
		SetColor(nwObj.NetworkObjectId, color);

		SpawnOtherClientRpc(nwObj.NetworkObjectId);
	}
	[ClientRpc]
	private void SpawnOtherClientRpc(ulong networkid)
	{
		var nwObj = NetworkManager.Singleton.SpawnManager.SpawnedObjects[networkid];
		nwObj.GetComponent<OtherBuilding>().miniMapObject.SetActive(true);
		PlacementCheck placeChecker = nwObj.GetComponent<PlacementCheck>();
		if(placeChecker)
		{
			Destroy(placeChecker);
		}
		Animator anim = nwObj.GetComponent<Animator>();
		if(anim)
		{
			anim.enabled = true;
		}
		AudioSource audio = nwObj.GetComponent<AudioSource>();
		if(audio)
		{
			audio.enabled = true;
		}
	}

	// =================
	// MATERIAL
	// =================

	public static void SetColor(ulong networkid, Color32 color)
	{
		instance.SetColorServerRpc(networkid, color);
	}
	[ServerRpc(RequireOwnership = false)]
	private void SetColorServerRpc(ulong networkid, Color32 color)
	{
		SetColorClientRpc(networkid, color);
	}
	[ClientRpc]
	private void SetColorClientRpc(ulong networkid, Color32 color)
	{
		var nwObj = NetworkManager.Singleton.SpawnManager.SpawnedObjects[networkid];
		var unit = nwObj.GetComponent<Unit>();
		var building = nwObj.GetComponent<Building>();
		var other = nwObj.GetComponent<OtherBuilding>();
		// Each skinned mesh in the hierarchy is tinted through "_Color". Reading `.material` gives
		// each renderer its own material instance, so other objects sharing the prefab keep their
		// colour.
		var shape = nwObj.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (var child in shape)
		{
			child.material.SetColor("_Color", color);
		}
		// An object may carry any of these three components; the minimap marker of each one
		// present is tinted through "_BaseColor".
		if(unit)
		{
			unit.miniMapObject.GetComponent<MeshRenderer>().material.SetColor("_BaseColor", color);
		}
		if(building)
		{
			building.miniMapObject.GetComponent<MeshRenderer>().material.SetColor("_BaseColor", color);
		}
		if(other)
		{
			other.miniMapObject.GetComponent<MeshRenderer>().material.SetColor("_BaseColor", color);
		}
	}


	// ================
	// Other
	// ================

	public static void DespawnObject(ulong networkid)
	{
		instance.DespawnObjectServerRpc(networkid);
	}
	[ServerRpc(RequireOwnership = false)]
	private void DespawnObjectServerRpc(ulong networkid, ServerRpcParams rpcParams = default)
	{
		// Only the owner's request is honoured. A server-owned object (owner 0) can therefore be
		// despawned only by a request from the server itself; others are ignored.
		var nwObj = NetworkManager.Singleton.SpawnManager.SpawnedObjects[networkid];
		if(nwObj.OwnerClientId == rpcParams.Receive.SenderClientId)
			nwObj.Despawn();
	}

	// The server spawns for anyone, a client only for itself
	private bool IsOwnRequest(string assignedHwid, ServerRpcParams rpcParams)
	{
		// For other senders, the sender's player object's Player hwid must equal the requested
		// hwid; for example, a client whose hwid is A may spawn only with assignedHwid A.
		ulong sender = rpcParams.Receive.SenderClientId;
		return sender == NetworkManager.ServerClientId || NetworkManager.Singleton.SpawnManager.GetPlayerNetworkObject(sender).GetComponent<Player>().playerHwid.Value == assignedHwid;
	}
	
}
