using UnityEngine;


/// <summary>
/// Each frame copies the source position to the output and lowers it more the farther the source is
/// from the player.
/// </summary>
public class SphericalAttenuateTransform : MonoBehaviour
{
    public Transform sourceTransform;
    public Transform outputTransform;

    private const float _RADIUS = 225f;     // gradient start and ending radius
    private const float _ATTENUATE = 180f;  // gradient spike height cap (how far up/down the gradient is allowed to be)
            
    private void Update()
    {
        var playerPosition = LevelController.Instance.player.transform.position;

        Vector3 sourcePosition = sourceTransform.position;
        Vector3 outputPosition = sourcePosition;

        var distance = Vector3.Distance(sourcePosition, playerPosition);                               // units apart
        var t = Mathf.Min(distance, _RADIUS) / _RADIUS;                                                // clamp distance to radius
        // Squaring makes the drop start gently: at 112.5 units t is 0.25, a 45 unit drop; at 225
        // units or more the drop stays at 180.
        t *= t;

        outputPosition.y -= t * _ATTENUATE;                                                            // lower
        outputTransform.position = outputPosition;                                                     // apply
    }

}
