/*
 * When its collectable is picked up, adds AmmoCount to the player's ammo and shows an orange "+N"
 * floating text from a pool above the player.
 */
using UnityEngine;

public class AmmoPickupHandler : MonoBehaviour
{
    public int AmmoCount = 1;
    
    private static readonly Color ammoColor = new Color(241f / 255, 153f / 255, 41f / 255);

    private void Start()
    {
        // Needs a CollectHandler on the same object.
        GetComponent<CollectHandler>().AddOnCollectCallback(ammoPickedUp);
    }

    private void ammoPickedUp()
    {
        var player = LevelController.Instance.player;
        player.GetComponent<AmmoHandler>().GiveAmmo(AmmoCount);

        ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_FLOATING_TEXT_DISPLAYER).GetComponent<FloatingTextDisplayer>().ShowText(player.transform.position + Vector3.up * 2.5f, "+" + AmmoCount, ammoColor, true, punchScale: 0.75f);
    }
}
