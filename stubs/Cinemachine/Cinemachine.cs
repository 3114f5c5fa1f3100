// Stand-in for Cinemachine: virtual cameras keep their lens, look-at target, priority and pipeline components; the brain's active camera is the highest-priority enabled one. No camera is moved.
using System;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        GameObject VirtualCameraGameObject { get; }
    }

    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public float NearClipPlane;
        public float FarClipPlane;
    }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        static int activationCount;

        public int m_Priority = 10;
        public LensSettings m_Lens = new LensSettings { FieldOfView = 40f, NearClipPlane = 0.1f, FarClipPlane = 5000f };

        internal int activationOrder;

        public Transform LookAt { get; set; }
        public GameObject VirtualCameraGameObject => gameObject;

        // The pipeline stage of type T, added to this camera's object the first time it is asked for.
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            T component = GetComponent<T>();
            if (component == null) component = gameObject.AddComponent<T>();
            return component;
        }

        private void OnEnable()
        {
            activationOrder = ++activationCount;
        }
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);
    }

    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public float m_AmplitudeGain = 1f;
        public float m_FrequencyGain = 1f;
    }

    public class CinemachineBrain : MonoBehaviour
    {
        // Highest priority wins; among equals, the one enabled last.
        public ICinemachineCamera ActiveVirtualCamera
        {
            get
            {
                CinemachineVirtualCamera best = null;
                foreach (var cam in FindObjectsOfType<CinemachineVirtualCamera>())
                {
                    if (!cam.isActiveAndEnabled) continue;
                    if (best == null || cam.m_Priority > best.m_Priority ||
                        (cam.m_Priority == best.m_Priority && cam.activationOrder > best.activationOrder))
                        best = cam;
                }
                return best;
            }
        }
    }
}
