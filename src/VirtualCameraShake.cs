/*
 * Drives a Cinemachine virtual camera's Perlin noise gains to shake it for a set time, then
 * restores the gains read at Start. SetCameraShake stores the shake settings and restarts the
 * Shake coroutine, which can fade the gains back toward the defaults. StopCameraShake, also run on
 * disable, halts the shake early and restores the defaults.
 */
using Cinemachine;
using UnityEngine;

public class VirtualCameraShake : MonoBehaviour
{
    public CinemachineVirtualCamera CinemachineVirtualCameraRef;

    private CinemachineBasicMultiChannelPerlin _cinemachineBasicMultiChannelPerlin;
    private float _defaultAmplitudeGain;
    private float _defaultFrequencyGain;

    private float _shakeAmplitudeGain;
    private float _shakeFrequencyGain;
    private float _shakeTime;
    private bool  _shakeFading;

    private Coroutine _shakeCoroutine;

    private void Start()
    {
        if (CinemachineVirtualCameraRef != null)
        {
            _cinemachineBasicMultiChannelPerlin = CinemachineVirtualCameraRef.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
            if (_cinemachineBasicMultiChannelPerlin != null)
            {
                // The gains present at Start become the resting values that every shake returns
                // to.
                _defaultAmplitudeGain = _cinemachineBasicMultiChannelPerlin.m_AmplitudeGain;
                _defaultFrequencyGain = _cinemachineBasicMultiChannelPerlin.m_FrequencyGain;
            }
        }
    }

    public void SetCameraShake(float amplitude, float freq, float time = -1, bool fading = false)
    {
        _shakeAmplitudeGain = amplitude;
        _shakeFrequencyGain = freq;
        // A negative time, the default, means 60 seconds rather than an endless shake.
        _shakeTime = time < 0? 60 : time;
        _shakeFading = fading;

        // A running shake is replaced, never stacked.
        if (_shakeCoroutine != null)
        {
            StopCoroutine(_shakeCoroutine);
        }
        _shakeCoroutine = StartCoroutine(Shake());

    }
    private void OnDisable()
    {
        StopCameraShake();
    }
    // Stops coroutines and resets the camera to default so that when it gets reenabled we don't stay shaking
    public void StopCameraShake()
    {
        if (_shakeCoroutine != null)
        {
            StopCoroutine(_shakeCoroutine);

            // The default gains are read from the camera in Start, so a stopped shake puts the
            // noise back to them.
            _cinemachineBasicMultiChannelPerlin.m_AmplitudeGain = _defaultAmplitudeGain;
            _cinemachineBasicMultiChannelPerlin.m_FrequencyGain = _defaultFrequencyGain;
        }
    }

    private System.Collections.IEnumerator Shake()
    {
        float t = 0;

        _cinemachineBasicMultiChannelPerlin.m_AmplitudeGain = _shakeAmplitudeGain;
        _cinemachineBasicMultiChannelPerlin.m_FrequencyGain = _shakeFrequencyGain;

        while (t < _shakeTime)
        {
            t += Time.deltaTime;

            if (_shakeFading)
            {
                // Fading lerps by the elapsed fraction: amplitude 3 falling back to a default of 1
                // over 2 seconds is 2 at t = 1 and 1 at the end.
                _cinemachineBasicMultiChannelPerlin.m_AmplitudeGain = Mathf.Lerp(_shakeAmplitudeGain, _defaultAmplitudeGain, t / _shakeTime);
                _cinemachineBasicMultiChannelPerlin.m_FrequencyGain = Mathf.Lerp(_shakeFrequencyGain, _defaultFrequencyGain, t / _shakeTime);
            }
            // One step per frame, so t advances by that frame's delta time.
            yield return new WaitForEndOfFrame();
        }

        // Restores the defaults whether or not fading ran, so a non-fading shake ends abruptly.
        _cinemachineBasicMultiChannelPerlin.m_AmplitudeGain = _defaultAmplitudeGain;
        _cinemachineBasicMultiChannelPerlin.m_FrequencyGain = _defaultFrequencyGain;
    }
}
