/*
 * Starts the player's helicopter evacuation. It switches away a melee weapon, places a pooled
 * helicopter at the player's pose and plays the pickup on both animators. When a PlayerController
 * is present, it receives the helicopter animator. The action-shot camera is then placed 15 units
 * back on x and z from the player and shown, and the rigidbody is frozen.
 */
using UnityEngine;

public class HelicopterEvacuationAnimationHandler : MonoBehaviour
{
    private static readonly int HelicopterPickup = Animator.StringToHash("HelicopterPickup");

    public void Start()
    {
        if (WeaponSwitchHandler.IsMeleeWeaponEquiped())
        {
            LevelController.Instance.weaponSwitchHandler.SwitchWeapon();
            GetComponent<MovementHandler>().enabled = false;
        }

        Animator animator = GetComponent<Animator>();
        GameObject heli = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_HELICOPTER_EVACUATE);
        heli.transform.position = transform.position;
        heli.transform.rotation = transform.rotation;
        Animator heliAnimator = heli.GetComponent<Animator>();
        heli.GetComponent<HelicopterMoveAwayHandler>().MoveIn();
        animator.cullingMode = AnimatorCullingMode.AlwaysAnimate; //needed to fix bug casued by hiding physical arms
        animator.SetTrigger(HelicopterPickup);
        // Turns off the Legs, grip override and full-body layers so they don't blend over the
        // pickup animation.
        animator.SetLayerWeight(animator.GetLayerIndex("Legs"), 0);
        animator.SetLayerWeight(animator.GetLayerIndex("WeaponGripOverRide"), 0);
        animator.SetLayerWeight(animator.GetLayerIndex("FullBodyAnims"), 0);
        // Advances both animators by the same 0.15 s so the player and helicopter start the pickup
        // in step.
        animator.Update(0.15f);
        heliAnimator.Update(0.15f);
        PlayerController controller = GetComponent<PlayerController>();
        // Without a PlayerController, the setup ends after the animation.
        if (!controller) return;
        controller.PassHelicopterAnimator(heliAnimator);
        GameObject liftCam = LevelController.Instance.actionShotCamera;
        liftCam.transform.position = new Vector3(transform.position.x - 15, liftCam.transform.position.y,
            transform.position.z - 15);
        liftCam.SetActive(true);
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
    }
}
