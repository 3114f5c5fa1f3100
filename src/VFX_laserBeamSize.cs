/*
 * Sequences a laser strike's particle effects. Callers shrink the beam's cone radius, and once it
 * reaches 0.5 or less a two-step timed sequence starts. It turns on the shoot effect first, then
 * the ground burn, impacts and explosion, with a camera shake and a rate-limited sound. reset
 * hides the beam and impact effects so the strike can be reused.
 */
using System.Collections;
using UnityEngine;

public class VFX_laserBeamSize : MonoBehaviour
{
    public ParticleSystem laserBeamEffect;
    public ParticleSystem shootEffect;
    public ParticleSystem burnGround;
    public ParticleSystem spikes;
    public ParticleSystem impact;
    public ParticleSystem impactSmall;
    public ParticleSystem explosion;

    public float Dealy;

    private ParticleSystem.ShapeModule particleShape;
    private float playSoundDelay = 1;
    private float soundTimeStamp;
    private CameraFollow mainCamera;

    private bool _coroutineStarted; 
    
    void OnEnable()
    {
        laserBeamEffect.gameObject.SetActive(true);
        // ShapeModule is a view onto the particle system, so later writes to particleShape.radius
        // change the live emitter.
        particleShape = laserBeamEffect.shape;
        particleShape.shapeType = ParticleSystemShapeType.Cone;

        mainCamera = CameraMain.main.GetComponent<CameraFollow>();
    }

    public void setRadiusOfEffect(float newRadius, float explosionDelay)
    {
        if (laserBeamEffect != null)
        {
            laserBeamEffect.gameObject.SetActive(true);
            particleShape.radius = newRadius;
        }

        // The flag stops repeated calls with a small radius from starting a new sequence until the
        // current one finishes.
        if (laserBeamEffect != null && particleShape.radius <= 0.5f && !_coroutineStarted)
        {
            _coroutineStarted = true;
            // The shoot effect leads the impacts by 0.35 seconds. Example: an explosionDelay of 1
            // shows it at 0.65 s and the impacts at 1 s.
            StartCoroutine(turnOnShootEffect(explosionDelay -0.35f));
            StartCoroutine(turnSetProperEffects(explosionDelay));
        }
    }

    public void reset()
    {
        laserBeamEffect.gameObject.SetActive(false);
        burnGround.gameObject.SetActive(false);
        impact.gameObject.SetActive(false);
        impactSmall.gameObject.SetActive(false);
        explosion.gameObject.SetActive(false);
    }
    
    IEnumerator turnOnShootEffect(float delay)
    {
        yield return new WaitForSeconds(delay);
        shootEffect.gameObject.SetActive(true);
    }

    IEnumerator turnSetProperEffects(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        spikes.gameObject.SetActive(false);
        burnGround.gameObject.SetActive(true);
        impact.gameObject.SetActive(true);
        impactSmall.gameObject.SetActive(true);
        explosion.gameObject.SetActive(true);

        if (mainCamera)
        {
            mainCamera.shake(0.1f, 1);
        }
        
        // The explosion sound plays at most once per second across strikes on this component.
        if (Time.time - soundTimeStamp > playSoundDelay)
        {
            AudioManager.Instance.playSound(SoundIds.SOUND_ORBITAL_STRIKE_EXPLOSION);
            soundTimeStamp = Time.time;
        }

        _coroutineStarted = false;
    }

}
