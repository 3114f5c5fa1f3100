/*
 * Lays out a row of arrow indicators toward a target, each placed further out and fading in later
 * than the one before. IsActive blocks a second Show until Hide has run.
 */
using UnityEngine;

public class ChargeIndicatorArrows : MonoBehaviour
{
    public ChargeIndicatorArrow[] Arrows;
    public float PositionOffset = 0.85f;
    public float ShowDelay = 0.15f;
    public float ShowTime = 0.7f;
    public float RotateToTargetSpeed = 5f;
    
    private bool IsActive = false;

    public GameObject ChargeStunParticlesBoneMountObject;
    
    public void Show(GameObject target)
    {
        if (!IsActive)
        {
            Vector3 point = target.transform.position + (target.transform.position - gameObject.transform.position).normalized * 100;
            float positionOffset = PositionOffset / 2;
            int offsetCooldown = 3;

            // Indices 1, 4, 7 and so on get an extra half step. With PositionOffset 0.85, index 0
            // sits at 0.85, index 1 at 1.7 + 0.425 = 2.125, and index 2 at 2.55.
            int counter = 1;
            for (int i = 0; i < Arrows.Length; ++i)
            {
                if (Arrows[i] != null && target != null)
                {
                    Arrows[i].SetTarget(target);
                    if (i == counter)
                    {
                        counter += offsetCooldown;
                        Arrows[i].SetPositionOffset((i + 1) * PositionOffset + positionOffset);
                    }
                    else
                    {
                        Arrows[i].SetPositionOffset((i + 1) * PositionOffset);    
                    } 
                    // Staggered start: with ShowDelay 0.15, the third arrow begins fading at 0.3
                    // s.
                    Arrows[i].SetDelay(i * ShowDelay);
                    Arrows[i].SetShowTime(ShowTime);
                    Arrows[i].gameObject.SetActive(value:true);
                    // IsActive becomes true only if at least one non-null arrow was shown.
                    IsActive = true;
                }
            }    
        }
    }

    public void Hide()
    {
        if (IsActive)
        {
            for (int i = 0; i < Arrows.Length; ++i)
            {
                if (Arrows[i] != null)
                {
                    Arrows[i].gameObject.SetActive(value: false);
                    // Cleared only when a non-null arrow exists, so an array of nulls leaves it
                    // set.
                    IsActive = false;
                }
            }    
        }
    }
}
