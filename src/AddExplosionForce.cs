/*
 * Turns a set of ragdoll body parts into a one-shot death blast: enabling the object launches the
 * parts with an impulse shaped by the last recorded fatal hit, then shrinks them to nothing and
 * deactivates the object. The impulse is applied at the end of the enabling frame, so
 * SetFatalHitPower must be called no later than that frame. reset puts every part back to its
 * captured local pose and clears the hit so the object can be reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AddExplosionForce : MonoBehaviour, IResetable
{
    public float ScaleToZeroDelayTime = 3f;
    public float ScaleToZeroAnimTime = 1f;
    public Transform[] BodyParts;
    public Rigidbody[] bodyPartElements;
    /// <summary>
    /// One snapshot per BodyParts entry, in the same order; reset and scaleDown index both lists
    /// with the same i.
    /// </summary>
    private List<DefaultTransform> DefaultPRS;
    private WeaponIds fatalHitWeaponId = WeaponIds.NOT_SET;
    private string fatalHitSource = "";
    private Vector3 fatalHitVector = Vector3.zero;
    private float fatalHitMultiplier;

    private void Awake()
    {
        DefaultPRS = new List<DefaultTransform>(BodyParts.Length);
        for (int i = 0; i < BodyParts.Length; i++)
        {
            Transform element = BodyParts[i];
            // Local position and rotation are captured here, matching the local values reset()
            // writes back.
            DefaultPRS.Add(new DefaultTransform(element.localPosition, element.localRotation, element.localScale));
        }
    }

    private void OnEnable()
    {
        Blast();
    }

    public void reset()
    {
        for (int i = 0; i < BodyParts.Length; i++)
        {
            DefaultTransform dt = DefaultPRS[i];
            BodyParts[i].localPosition = dt.DefaultPosition;
            BodyParts[i].localRotation = dt.DefaultRotation;
            BodyParts[i].localScale = dt.DefaultScale;
            BodyParts[i].gameObject.SetActive(true);
            foreach (IResetable r in BodyParts[i].gameObject.GetComponents<IResetable>())
            {
                r.reset();
            }
        }
        transform.localScale = Vector3.one;
        ResetFatalHitPower();
    }

    public void SetFatalHitPower(Vector3 newFatalHitVector, string newFatalHitSource, WeaponIds newWeaponId = WeaponIds.NOT_SET)
    {
        fatalHitWeaponId = newWeaponId;
        fatalHitSource = newFatalHitSource;
        fatalHitVector = newFatalHitVector;
    }

    public void Blast()
    {
        StartCoroutine(scaleDown(ScaleToZeroDelayTime));
        StartCoroutine(explosion());
    }

    private IEnumerator explosion()
    {
        yield return new WaitForEndOfFrame();
        // The hit vector is scaled down and given a lift that depends on its source. Example for
        // the launcher: (1000, 0, 0) becomes (1, 1.2, 0), and with multiplier 14 and the factor 4
        // each rigidbody gets an impulse of (56, 67.2, 0).
        if (fatalHitWeaponId == WeaponIds.GRENADE_LAUNCHER)
        {
            fatalHitVector /= 1000f;
            fatalHitVector += Vector3.up * 1.2f;
            fatalHitMultiplier = 14f;
        }
        else if (fatalHitSource == "GRENADE")
        {
            fatalHitVector /= 1000f;
            fatalHitVector += Vector3.up * 2f;
            fatalHitMultiplier = 6f;
        }
        else
        {
            // Default path: (500, 0, 0) with no weapon becomes (1, 0, 0), and the multiplier 1 is
            // doubled to 2, giving an impulse of (8, 0, 0); a set weapon id takes its
            // FatalExplosionForce from the weapon specs before doubling.
            fatalHitVector /= 500f;
            fatalHitMultiplier = 1f;
            if (fatalHitWeaponId != WeaponIds.NOT_SET)
            {
                fatalHitMultiplier = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(fatalHitWeaponId).FatalExplosionForce;
            }
            fatalHitMultiplier *= 2f;
        }

        foreach (Rigidbody ragell in bodyPartElements)
        {
            if (!(ragell == null))
            {
                // Checked after scaling, so both grenade branches always push upward even with a
                // zero hit vector, while the default branch applies no force when no hit was
                // recorded.
                if (fatalHitVector != Vector3.zero)
                {
                    ragell.AddForce(fatalHitVector * fatalHitMultiplier * 4f, ForceMode.Impulse);
                }
            }
        }
    }

    private void ResetFatalHitPower()
    {
        fatalHitWeaponId = WeaponIds.NOT_SET;
        fatalHitSource = "";
        fatalHitVector = Vector3.zero;
        fatalHitMultiplier = 0f;
    }

    private IEnumerator scaleDown(float delay)
    {
        yield return new WaitForSeconds(delay);
        float t = 0f;
        // t / ScaleToZeroAnimTime can pass 1 on the last step; Lerp clamps it, so parts end at
        // exactly zero scale. A zero ScaleToZeroAnimTime skips the loop and deactivates the object
        // at once.
        while (t < ScaleToZeroAnimTime)
        {
            t += Time.deltaTime;
            for (int i = 0; i < BodyParts.Length; i++)
            {
                BodyParts[i].localScale = Vector3.Lerp(DefaultPRS[i].DefaultScale, Vector3.zero, t / ScaleToZeroAnimTime);
            }
            yield return new WaitForEndOfFrame();
        }
        gameObject.SetActive(false);
    }

    private class DefaultTransform
    {
        public readonly Vector3 DefaultPosition;
        public readonly Quaternion DefaultRotation;
        public readonly Vector3 DefaultScale;

        public DefaultTransform(Vector3 startPos, Quaternion startRot, Vector3 startScale)
        {
            DefaultPosition = startPos;
            DefaultRotation = startRot;
            DefaultScale = startScale;
        }
    }
}
