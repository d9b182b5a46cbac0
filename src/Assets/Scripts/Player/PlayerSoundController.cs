/*
 * Plays one of five announcer clips through a single AudioSource for the local player, who is
 * found the same way as by the other player controllers. Each clip is picked by a number from 0 to
 * 4.
 */
using System.Collections;
using UnityEngine;
using Unity.Netcode;

public class PlayerSoundController : NetworkBehaviour
{
    //--------------------------------------------------------------------------
    public static PlayerSoundController instance;

    [Header("References")]
    [SerializeField] private AudioSource source;

    [Header("Allies Sounds")]
    [SerializeField] private AudioClip alliesBuilding;
    [SerializeField] private AudioClip alliesConstructionCompleted;
    [SerializeField] private AudioClip alliesCanceled;
    [SerializeField] private AudioClip alliesOnHold;
    [SerializeField] private AudioClip alliesTraining;

    /// <summary>
    /// Polls every 0.1 s for up to about 15 s until this is the local player's object, then
    /// publishes it as the static instance.
    /// </summary>
    private IEnumerator Start()
    {
        bool loop = true;
        // Check if loop should be active
        float current = 0f;
        int maxTime = 15;

        // Start Loop
        while (loop)
        {
            if (IsLocalPlayer)
            {
                instance = this;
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

    public void PlaySound(int index)
    {
        // An index outside 0–4 changes no clip, so Play then replays whatever clip was assigned
        // last.
        switch (index)
        {
            case 0:
                source.clip = alliesBuilding;
                break;
            case 1:
                source.clip = alliesConstructionCompleted;
                break;
            case 2: 
                source.clip = alliesCanceled;
                break;
            case 3:
                source.clip = alliesOnHold;
                break;
            case 4: 
                source.clip = alliesTraining;
                break;
        }

        // Play restarts the source, cutting off any clip that is still playing.
        source.Play();
    }

    //--------------------------------------------------------------------------
}
