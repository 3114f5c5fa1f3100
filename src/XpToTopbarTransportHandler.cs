/*
 * Sends XP to the top bar as flying particles and credits each particle's share there when it
 * lands. AnimateXp first puts TopBarHandler into delayed mode, so the bar stops snapping to
 * GameData, then spawns ten staggered particles. Each particle's completion calls XpReachTarget,
 * which hands its amount to TopBarHandler.AddFlyingXp. A TopBarHandler must be on the same object.
 */
using System;
using System.Collections;
using UnityEngine;

public class XpToTopbarTransportHandler : MonoBehaviour
{
    public GameObject FlyingXpsPrefab;
    public Transform XpTransportTargetPosition;
    public Transform XpTransportSourcePosition;

    public float ZElementPositionStep;
    public Vector3 TransportPositionOffset = Vector3.zero;
    public bool AngleSwing = true;

    private int NumberXpOfElements = 10;

    private TopBarHandler TopBar;

    public void Awake()
    {
        TopBar = GetComponent<TopBarHandler>();
    }

    /// <summary>
    /// Splits the amount evenly over the particles and gives the remainder to the last one. For 105
    /// XP, each particle gets 10 and the tenth gets 15, so the shares sum to the input.
    /// </summary>
    private void AnimateXps(int Amount)
    {
        int amountPerParticle = Amount / NumberXpOfElements;
        for (int i = 0; i < NumberXpOfElements; i++)
        {
            int CountForParticles = amountPerParticle;

            Amount -= CountForParticles;

            if (i == NumberXpOfElements - 1 && Amount > 0)
            {
                CountForParticles += Amount;
            }

            // Particle i waits i × 0.1 s, so the particles leave 0.1 s apart.
            StartCoroutine(FlyXps(i, i * 10 / 100.0f, CountForParticles));
        }
    }

    IEnumerator FlyXps(int i, float delay, int XpCount)
    {
        yield return new WaitForSeconds(delay);

        float xPosChange = UnityEngine.Random.Range(0, 0);
        float yPosChange = UnityEngine.Random.Range(0, 0);

        //prevent directions to be to close
        float Angle = UnityEngine.Random.Range(-45, 45);
        if (!AngleSwing)
            Angle = 0;

        Vector3 TransportPosition = XpTransportSourcePosition.position + new Vector3(xPosChange, yPosChange, 0) + TransportPositionOffset;

        // Can add z offset in incremental steps when flying multiple particles
        if (ZElementPositionStep != 0)
        {
            TransportPosition.z += (i * ZElementPositionStep);
        }

        GameObject obs = Instantiate(FlyingXpsPrefab, TransportPosition, Quaternion.Euler(new Vector3(0, 0, Angle)));

        // SetParent keeps the world position, so the particle stays at its spawn point under the
        // target.
        obs.transform.SetParent(XpTransportTargetPosition);

        ResourceFlyToTargetInMenuHandler RFTTS = obs.GetComponent<ResourceFlyToTargetInMenuHandler>();

        RFTTS.SetCurrencyFlyTarget(XpTransportTargetPosition.gameObject);
        RFTTS.SetNumberOfTransportedResource(XpCount);
        RFTTS.SetTransportPositionOffset(TransportPositionOffset);
        RFTTS.OnTrasportCompleteAction += XpReachTarget;
        RFTTS.Animate();
    }

    //called when creating an upgrade with multiple downgrades
    public void AnimateXp(int Amount, int PlayerLevel, int PlayerXP)
    {
        TopBar.AddDelayedXpAmount(Amount, PlayerLevel, PlayerXP);
        AnimateXps(Amount);
    }

    public void XpReachTarget(int XpAmountTransported)
    {
        TopBar.AddFlyingXp(XpAmountTransported);
    }
}
