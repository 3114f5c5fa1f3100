/*
 * A skill that swaps the player's weapon. Activating it equips the weapon whose specs match
 * weaponId; deactivating it equips ASSAULT_RIFLE. Both go through the player's ShootingHandler,
 * and both end by hiding this skill's own object.
 */
using UnityEngine;

public class EquipWeapon : Activatable
{
    public WeaponIds weaponId;
    private GameObject target;

    public override Vector3[] getSpawnPosition(Vector3 spawnPosition, Vector3 manualTargetPosition) {
        return new Vector3[]{Vector3.zero};
    }

    private void changeTargetWeapon(WeaponIds id){
        // The target is looked up as the player on first use and then kept for later swaps.
        if (target == null){
            target = LevelController.Instance.player;
        }
        var shootingHandler = target.GetComponent<ShootingHandler>();
        if (shootingHandler){
            shootingHandler.equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(id));
        } else {
            Debug.LogWarning("No ShootingHandler set for " + target);
        }
        // Runs even when no ShootingHandler was found, so the object is hidden after every swap
        // attempt.
        gameObject.SetActive(false);
    }

    public override void activate(float end)
    {
        base.activate(end);
        changeTargetWeapon(weaponId);
    }

    public override void deactivate()
    {   
        
        changeTargetWeapon(WeaponIds.ASSAULT_RIFLE); //reset weapon to default weapon
        
    }
}
