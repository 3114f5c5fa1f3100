/*
 * Moves a helicopter in and out with DOTween. MoveIn drops it into place, and an animation event
 * flies it away with the player attached.
 */
using Cinemachine;
using DG.Tweening;
using UnityEngine;

public class HelicopterMoveAwayHandler : MonoBehaviour
{
    private CinemachineVirtualCamera cameraActionShot;
    private Tweener moveAwayTweener;

    // Use this for initialization
    void Start()
    {
        cameraActionShot = GameObject.Find("CameraActionShot").GetComponent<CinemachineVirtualCamera>();
    }

    public void AnimationEvent(string param)
    {
        if (param.Equals("MOVEHELIAWAY"))
        {
            // Flies 40 units over 5 seconds along the player's forward turned 65 degrees;
            // parenting makes the player ride along.
            Vector3 direction = Quaternion.AngleAxis(65f, Vector3.up) * LevelController.Instance.player.transform.forward;
            direction *= 40f;
            moveAwayTweener = gameObject.transform.DOMove(gameObject.transform.position + direction, 5).OnComplete(() => {
                moveAwayTweener = null;
            });
            LevelController.Instance.player.transform.SetParent(transform);
            cameraActionShot.LookAt = null;
        }
    }

    public void MoveIn()
    {
        Vector3 finalPos = gameObject.transform.position;
        // Starts 10 units up and 5 behind the player's facing, then tweens back in 1.5 s.
        gameObject.transform.position = finalPos + Vector3.up * 10 - LevelController.Instance.player.transform.forward.normalized * 5;
        gameObject.transform.DOMove(finalPos, 1.5f);
    }

    private void OnDisable()
    {
        // Jumps an unfinished fly-away to its end when disabled.
        moveAwayTweener?.Complete();
    }
}
