using System.Collections;
using UnityEngine;

public class Infantry : Unit
{
    // Fires on the unit under attack until Unit.Update stops it
    public override IEnumerator Attack()
    {
        while (attackingUnit != null)
        {
            attackingUnit.health.Value -= baseDamage;
            PlaySoundServerRpc(0);

            yield return new WaitForSeconds(timeBetweenAttack);
        }
    }
}
