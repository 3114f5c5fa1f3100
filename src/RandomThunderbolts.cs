/*
 * Drops a pooled thunderbolt near the player at random intervals of 8 to 12 seconds. A coroutine
 * started in Start does the spawning.
 */
using UnityEngine;

using System.Collections;

public class RandomThunderbolts : MonoBehaviour
{
    [SerializeField]
    private PoolIds thunderboltId;
    private GameObject player;

    // Start is called before the first frame update
    private void Start()
    {
        StartCoroutine( thunderboltsCoroutine() );
        // Assigned after the coroutine starts, but the coroutine waits at least 8 seconds before
        // reading player.
        player = LevelController.Instance.player;
    }

    private IEnumerator thunderboltsCoroutine()
    {
        while( this.gameObject.activeSelf )
        {
            yield return new WaitForSeconds( UnityEngine.Random.Range( 8f, 12f ) );
            var tb = ListConfig<PoolSpecs, PoolIds>.getFromPool( thunderboltId );

            // The point lies within radius 8, mapped onto X and Z around the player, and keeps the
            // player's height.
            var offset = UnityEngine.Random.insideUnitCircle * 8;
            tb.transform.position = player.transform.position + new Vector3( offset.x, 0, offset.y );
        }
    }
}
