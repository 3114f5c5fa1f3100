/*
 * Enabling this object counts as its bomb exploding. Each time it is enabled, it passes its world
 * position and itself to every subscriber of OnBombExplosion, and then asks the level to shake the
 * camera.
 */
using UnityEngine;

public class AirstrikeBombExplosion : MonoBehaviour {

    public delegate void BombExploded(Vector3 explosionPosition, AirstrikeBombExplosion objectScript);

    public BombExploded OnBombExplosion;

    public AudioSource BombExplosionAudioSource;


    private void OnEnable() {
        //invoke the delegate
        if (OnBombExplosion != null) {
            OnBombExplosion.Invoke(transform.position, this);
        }
        LevelController.Instance.SetCameraShake(3.3f, 7.0f);
    }

}
