/*
 * Drives one networked RTS unit: on start it waits for the local player's id and colour, registers
 * owned units for selection and syncs its spawn position. The host then runs all gameplay each
 * frame in Update, handling death, re-issuing movement toward the stored destination, picking
 * animations and choosing attack targets from the Utilities radius queries. Movement and A-move
 * state change through server RPCs, and SetAMoveServerRpc must come before MoveUnitServerRpc for
 * that move to count as an attack-move. Selection, outline and ability methods act on the local
 * client's HUD and selection controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;
using UnityEngine.AI;

public class Unit : NetworkBehaviour
{
    //Network vars
    [Header("Data")]
    public NetworkVariable<NetworkString> assignedHwid = new NetworkVariable<NetworkString>();
    public bool isUnitSelected = false;
    /// <summary>
    /// Set by SetAMoveServerRpc and consumed by the next MoveUnitServerRpc, which turns it into
    /// aMoveInProgress.
    /// </summary>
    public bool aMoveActive = false;
    /// <summary>
    /// True while an attack-move is under way; lets the unit stop for targets in range and resume
    /// when none remain.
    /// </summary>
    public bool aMoveInProgress = false;
    public bool allowFriendlyFire = false;
    public LayerMask unitMask;
    /// <summary>
    /// Last move target given to MoveUnitServerRpc; Update resends it when the agent is stopped
    /// short of its destination.
    /// </summary>
    public Vector3 destination;

    [Header("Details")]
    public string unitName = "Unit";
    public NetworkVariable<float> health = new NetworkVariable<float>(100f);
    /// <summary>
    /// Set by the host once the death sequence starts; read by other units to skip or drop this
    /// unit as a target.
    /// </summary>
    public NetworkVariable<bool> unitIsDead = new NetworkVariable<bool>(false);
    [SerializeField]
    bool useAnimations = true;
    [SerializeField]
    float outlineThickness = 0.1f;
        
    [Header("References")]
    public NavMeshAgent agent;
    public Animator animator;
    public AudioSource localSource, globalSource;
    public GameObject miniMapObject, ghostPrefab, healthUIObject;

    [Header("Animation Names")]
    [SerializeField]
    private string idleAnimation;
    [SerializeField]
    private string moveAnimation, attackAnimation, deathAnimation;

    [Header("Sounds")]
    public AudioClip created;
    [SerializeField]
    private AudioClip selected, weaponFire, weaponReload;

    [Header("Unit Ability")]
    public bool showAbility = false;
    public Sprite abilityImage;

    [Header("Attacking")]
    public bool unitCanAttack = false;
    public bool isAttacking = false;
    public float baseDamage, attackRadius, timeBetweenAttack;
    public Unit attackingUnit;
    public List<Unit> unitsInRange;

    [HideInInspector]
    public Coroutine abilityTick, attackTick, deathTick;

    private float distance;

    IEnumerator Start()
    {
        // The waits pass in order, since the id and colour can only be read once the local Player
        // exists and both values have been replicated.
        yield return new WaitUntil(() => Player.instance != null);
        yield return new WaitUntil(() => Player.instance.playerHwid.Value != "");
        yield return new WaitUntil(() => Player.instance.playerColor.Value != Color.clear);

        // Only the owning client adds the unit to its selectable list and paints it in its colour.
        if(assignedHwid.Value == Player.instance.playerHwid.Value)
        {
            PlayerSelectionController.instance.avaliableUnits.Add(this);
            Rpcs.SetColor(NetworkObjectId, Player.instance.playerColor.Value);
        }

        // Warps the server agent and then each client agent to this position so every NavMeshAgent
        // starts in the same spot.
        SyncPositionServerRpc(transform.position);
    }

    // Update is called once per frame
    public virtual void Update()
    {
        // Only the host simulates; clients receive the results through network variables and RPCs.
        if(IsHost)
        {
            //check if unit is dead
            if (health.Value <= 0 && deathTick == null)
            {
                //if trying to attack stop
                if (attackTick != null)
                    StopCoroutine(attackTick);
                
                //check if unit is selected & deselect
                if(healthUIObject != null)
                {
                    healthUIObject.SetActive(false);
                }

                PlayerSelectionController sInstance = PlayerSelectionController.instance;
                if (sInstance.selectedUnits.Contains(this))
                {
                    sInstance.selectedUnits.Remove(this);
                }

                agent.isStopped = true;
                agent.enabled = false;
                animator.Play(deathAnimation);
                // The agent is destroyed so the corpse no longer moves; the despawn follows ten
                // seconds later in UnitDeath.
                Destroy(agent);
                deathTick = StartCoroutine(UnitDeath());
                unitIsDead.Value = true;
                return;
            }
            
            if (health.Value > 0)
            {
                //move unit to input position
                distance = Vector3.Distance(transform.position, agent.destination);
                // A stopped agent still more than 0.001 units from its destination gets the move
                // resent, unless an attack-move halted it for a target.
                if (agent.isStopped && distance > 0.001f && !aMoveInProgress)
                {
                    MoveUnitServerRpc(destination);
                }
                else if(agent.destination != Vector3.zero || agent.hasPath)
                {
                    // Arrival means within 0.001 units, after which the agent is stopped so the
                    // idle animation plays.
                    if (distance <= 0.001f)
                        agent.isStopped = true;
                }

                //play animation
                if(useAnimations && !isAttacking)
                {
                    if (agent.isStopped)
                    {
                        animator.Play(idleAnimation);
                    }
                    else
                    {
                        animator.Play(moveAnimation);
                    }
                }

                //get units in radius
                if (unitCanAttack)
                {
                    unitsInRange = Utilities.GetEnemyUnitsInRadius(this, attackRadius);

                    // With friendly fire on, own units in range are appended after enemies, so
                    // enemies stay first in the list and are picked first.
                    if(allowFriendlyFire)
                    {
                        List<Unit> friendlyUnits = Utilities.GetPlayerUnitsInRadius(this, attackRadius);
                        foreach(Unit u in friendlyUnits)
                        {
                            unitsInRange.Add(u);
                        }
                    }

                    //attack other units
                    if (isAttacking)
                    {
                        transform.LookAt(attackingUnit.transform);
                        // The attack ends when nothing is in range, the unit starts moving again
                        // or the target has died; the running Attack coroutine is stopped and
                        // cleared so a later one can begin.
                        if (unitsInRange.Count <= 0 || agent.isStopped == false || attackingUnit.unitIsDead.Value)
                        {
                            isAttacking = false;
                            if(attackTick != null)
                                StopCoroutine(attackTick);
                            attackTick = null;
                            return;
                        }

                        // A new Attack coroutine starts only when none is running, so each target
                        // has one coroutine at a time.
                        if (attackingUnit != null && attackTick == null && agent.isStopped && !attackingUnit.unitIsDead.Value)
                        {
                            animator.Play(attackAnimation);
                            attackTick = StartCoroutine(Attack());
                            return;
                        }
                    }
                    else
                    {
                        //if units in range, start attacking first unit
                        if (unitsInRange.Count > 0 && agent.isStopped)
                        {
                            if(unitsInRange[0].unitIsDead.Value == false)
                            {
                                attackingUnit = unitsInRange[0];
                                isAttacking = true;
                            }
                        }
                        else if(unitsInRange.Count > 0 && aMoveInProgress)
                        {
                            if (unitsInRange[0].unitIsDead.Value == false)
                            {
                                attackingUnit = unitsInRange[0];
                                isAttacking = true;
                                agent.isStopped = true;
                            }
                        }

                        // An attack-move with nothing in range resumes travel toward its
                        // destination.
                        if (unitsInRange.Count <= 0 && aMoveInProgress)
                        {
                            agent.isStopped = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The base attack does nothing for one frame; subclasses override it with their own attack
    /// loop.
    /// </summary>
    public virtual IEnumerator Attack()
    {
        yield return null;
    }

    /// <summary>
    /// Despawns the dead unit over the network ten seconds after death.
    /// </summary>
    IEnumerator UnitDeath()
    {
        yield return new WaitForSeconds(10);
        Rpcs.DespawnObject(NetworkObjectId);
    }

    /// <summary>
    /// Only the owner can select; the unit joins the controller's list, shows in the HUD and shows
    /// its health bar.
    /// </summary>
    public virtual void SelectUnit(PlayerSelectionController instance)
    {
        if(assignedHwid.Value == Player.instance.playerHwid.Value)
        {
            instance.selectedUnits.Add(this);
            isUnitSelected = true;

            UI_PlayerHUD.instance.InitSelectedUI(this, null, showAbility);
            if(healthUIObject != null)
            {
                healthUIObject.SetActive(true);
            }
        }
    }

    public virtual void DeselectUnit(PlayerSelectionController instance)
    {
        if (assignedHwid.Value == Player.instance.playerHwid.Value)
        {
            instance.selectedUnits.Remove(this);
            isUnitSelected = false;

            UI_PlayerHUD.instance.DeInitSelectedUI();
            if(healthUIObject != null)
            {
                healthUIObject.SetActive(false);
            }
        }
    }

    public virtual void UseAbility()
    {

    }

    public virtual void DoAbility(Vector3 position, Quaternion rotation)
    {

    }

    /// <summary>
    /// state is written as a float shader property, so 1 turns the outline on and 0 off. Materials
    /// read through renderer.materials are instances with " (Instance)" appended to their names,
    /// hence the matched name; only the first match per renderer is set, coloured with the local
    /// player's colour.
    /// </summary>
    public void SetOutline(int state)
    {
        SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach(SkinnedMeshRenderer r in renderers)
        {
            foreach(Material mat in r.materials)
            {
                if(mat.name == "Outline Material (Instance)")
                {
                    mat.SetFloat("_SetOutline", state);
                    mat.SetFloat("_OutlineThickness", outlineThickness);
                    mat.SetColor("_OutlineColor", Player.instance.playerColor.Value);
                    break;
                }
            }
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void PlaySoundServerRpc(int index)
    {
        PlaySoundClientRpc(index);
    }

    [ServerRpc(RequireOwnership =false)]
    public void MoveUnitServerRpc(Vector3 position)
    {
        // Stores the destination so Update can resend it, restarts the agent and stops any running
        // ability coroutine.
        destination = position;
        agent.SetDestination(position);
        agent.isStopped = false;

        if(abilityTick != null)
        {
            StopCoroutine(abilityTick);
        }

        // An armed A-move flag is consumed here; a plain move clears any attack-move in progress.
        if(aMoveActive)
        {
            aMoveActive = false;
            aMoveInProgress = true;
        }
        else
        {
            aMoveInProgress = false;
        }
    }

    [ServerRpc(RequireOwnership =false)]
    public void SyncPositionServerRpc(Vector3 position)
    {
        agent.Warp(position);
        SyncPositionClientRpc(position);
    }

    [ServerRpc(RequireOwnership =false)]
    public void SetAMoveServerRpc(bool state)
    {
        aMoveActive = state;
    }

    [ClientRpc]
    void SyncPositionClientRpc(Vector3 position)
    {
        agent.Warp(position);
    }

    [ClientRpc]
    void PlaySoundClientRpc(int index)
    {
        // Index 0 selects the fire clip and 1 the reload clip; any other index replays whatever
        // clip globalSource already holds.
        switch(index)
        {
            case 0:
                {
                    globalSource.clip = weaponFire;
                    break;
                }
            case 1:
                {
                    globalSource.clip = weaponReload;
                    break;
                }
        }

        globalSource.Play();
    }

    [ContextMenu("Toggle Friendly Fire")]
    public void ToggleFriendFire()
    {
        ToggleFFServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    void ToggleFFServerRpc()
    {
        // Flips the server-side flag, which Update reads when building the target list.
        if(allowFriendlyFire)
        {
            allowFriendlyFire = false;
        }
        else
        {
            allowFriendlyFire = true;
        }
    }
}
