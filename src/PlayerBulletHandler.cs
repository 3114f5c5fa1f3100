/*
 * Bullet handler that adds a ricochet count and an empty reset.
 */
#pragma warning disable 0649
using UnityEngine;

public class PlayerBulletHandler : BulletHandler, IResetable {

    public int maxRicochetCount;

    public void reset() {
    }
}
