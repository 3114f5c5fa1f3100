/*
 * Once DestroyDelay seconds have passed since Start, moves every child under TargetParent. On a
 * later frame, once it has no children left, it destroys its own GameObject.
 */
using UnityEngine;

public class TimedDestroy : MonoBehaviour
{
    public float DestroyDelay;

    public GameObject TargetParent;

    private float initializedTimestamp;
    
    protected virtual void Start()
    {
        initializedTimestamp = Time.time;
    }

    protected virtual void Update()
    {
        if (Time.time > initializedTimestamp + DestroyDelay)
        {
            if (transform.childCount == 0)
            {
                Destroy(gameObject);
            }
            else
            {
                // Iterates from the last index, because each reparent shrinks childCount.
                for (int i = (transform.childCount - 1); i >= 0; i--)
                {
                    transform.GetChild(i).SetParent(TargetParent.transform, false);
                }
            }
        }
    }
}
