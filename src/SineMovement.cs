/*
 * Oscillates the local position around its starting point along MaxPositionOffset. SinePeroid is
 * the period in seconds and TimeOffset shifts the phase.
 */
using UnityEngine;

public class SineMovement : MonoBehaviour
{
    public Vector3 MaxPositionOffset;
    
    public float SinePeroid;
    public float TimeOffset;
    
    private Vector3 initialPosition;
    private float actualPeroid;
    
    protected virtual void Start()
    {
        // Converts the period to angular frequency: a SinePeroid of 2 gives π, which means one
        // full cycle every 2 seconds.
        actualPeroid = Mathf.PI*2f / SinePeroid;
        initialPosition = this.transform.localPosition;
    }

    public void ResetInitialPosition()
    {
        initialPosition = transform.localPosition;
    }

    protected virtual void OnEnable()
    {
        // OnEnable runs before Start on the first enable, so a zero origin means no start position
        // has been recorded yet. An origin that really is at zero is skipped as well.
        if (initialPosition != Vector3.zero)
        {
            updatePosition();
        }
    }

    protected virtual void Update()
    {
        updatePosition();
    }

    private void updatePosition()
    {
        this.transform.localPosition = initialPosition + MaxPositionOffset * Mathf.Sin((Time.time + TimeOffset) * actualPeroid);
    }
}
