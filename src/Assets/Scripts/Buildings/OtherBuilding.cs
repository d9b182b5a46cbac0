/*
 * Holds a building's networked owner hwid and minimap object, and drives one named state of its
 * animator; unlike Building, it has no ownership check or selection.
 */
using UnityEngine;
using Unity.Netcode;

public class OtherBuilding : NetworkBehaviour
{
    [Header("Data")]
    public NetworkVariable<NetworkString> assignedHwid = new NetworkVariable<NetworkString>();
    public bool playDefault = true;

    [Header("References")]
    public GameObject miniMapObject;
    [SerializeField] private Animator animator;
    [SerializeField] private string animationName;

    // Plays the animation forwards, or backwards when playDefault is false
    public void PlayAnimation()
    {
        animator.speed = playDefault ? 1f : -1f;
        animator.Play(animationName);
    }
}
