/*
 * Toggles a Cinemachine follow camera between a near and a far follow offset and keeps the current
 * x offset; isFar comes from the inspector and decides which preset the first press picks.
 */
using Cinemachine;
using UnityEngine;

public class CamBtn : MonoBehaviour
{
    public CinemachineVirtualCamera cam;

    public bool isFar;

    public void OnBtn()
    {
        var pos = cam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset;
        if (!isFar)
        {
            isFar = true;
            cam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(pos.x, 15f, -15f);
        }
        else
        {
            isFar = false;
            cam.GetCinemachineComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(pos.x, 12f, -10f);
        }
    }
}
