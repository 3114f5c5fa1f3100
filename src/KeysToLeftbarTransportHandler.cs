/*
 * Splits an amount of resources across several flying prefabs and launches them 0.1 s apart from
 * the source toward the target. Each one is configured and started through its
 * ResourceFlyToTargetInMenuHandler. As each one arrives, ReachTarget emits particles in proportion
 * to the amount it carried.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeysToLeftbarTransportHandler : MonoBehaviour
{
    //Properites for keys flying
    public List<GameObject> FlyingPrefabs;

    public Transform TransportTargetPosition;

    public Transform TransportSourcePosition;

    public Vector3 TransportPositionOffset = Vector3.zero;

    public bool AngleSwing = true;

    public float ZElementPositionStep;

    int NumberOfElements = 10;

    public ParticleSystem ReachTargetParticleVFXToEmit;

    //Animate the NumberOfElements with Amount of resources given

    private void StartAnimate(int Amount)
    {
        // Integer division, with the remainder added to the last element. For 25 across 10
        // elements, nine carry 2 and the last carries 2 + 5 = 7. With 3 across 10, only the last
        // carries anything.
        int posibleAmountPerElement = Amount / NumberOfElements;

        for (int i = 0; i < NumberOfElements; ++i)
        {
            int xpCount = posibleAmountPerElement;

            //remaining should be divided with last items
            Amount -= xpCount;

            if (i == NumberOfElements - 1)
            {
                if (Amount > 0)
                    xpCount += Amount;
            }

            StartCoroutine(Fly(i, i * 0.1f, xpCount));
        }
    }

    //Fly prefab animate
    private IEnumerator Fly(int i, float delay, int XpCount)
    {
        yield return new WaitForSeconds(delay);

        int randomX = Random.Range(0, 0);
        int randomY = Random.Range(0, 0);
        // The int overload gives whole degrees from -45 to 44. AngleSwing off forces no tilt.
        float angle = Random.Range(-45, 45);

        if (!AngleSwing)
            angle = 0;

        var pos = TransportSourcePosition.position + new Vector3(randomX, randomY, 0) + TransportPositionOffset;

        if (ZElementPositionStep != 0)
            pos.z += i * ZElementPositionStep;

        var flyingKey = Instantiate(FlyingPrefabs[Random.Range(0, FlyingPrefabs.Count)], pos,
            Quaternion.Euler(new Vector3(0, 0, angle)));

        // Spawned elements are parented under the target transform.
        flyingKey.transform.SetParent(TransportTargetPosition);
        ResourceFlyToTargetInMenuHandler resourceFlyToTargetInMenuHandler = flyingKey.GetComponent<ResourceFlyToTargetInMenuHandler>();
        resourceFlyToTargetInMenuHandler.SetCurrencyFlyTarget(TransportTargetPosition.gameObject);
        resourceFlyToTargetInMenuHandler.SetNumberOfTransportedResource(XpCount);
        resourceFlyToTargetInMenuHandler.SetTransportPositionOffset(TransportPositionOffset);
        resourceFlyToTargetInMenuHandler.OnTrasportCompleteAction += ReachTarget;
        resourceFlyToTargetInMenuHandler.Animate();
    }

    public void Animate(int Amount)
    {
        StartAnimate(Amount);
    }

    public void ReachTarget(int AmountTransported)
    {
        // Two particles per unit carried, so an element carrying 7 emits 14.
        ReachTargetParticleVFXToEmit.Emit(AmountTransported * 2);
    }

    public void SetTransportSourcePosition(Transform sourcePos)
    {
        TransportSourcePosition = sourcePos;
    }

    public void SetNumberOfElements(int numberOfElements)
    {
        NumberOfElements = numberOfElements;
    }

    public void SetFlyingPrefabs(List<GameObject> prefabs)
    {
        FlyingPrefabs = prefabs;
    }
}
