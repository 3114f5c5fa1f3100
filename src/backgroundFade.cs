/*
 * Coroutines that change the alpha of the renderer material's _TintColor in fixed steps. Between
 * steps they wait a real-time interval, so the game's time scale does not slow them.
 */
using System.Collections;
using UnityEngine;

public class BackgroundFade : MonoBehaviour
{
    MeshRenderer currentMeshRenderer;
    static readonly int TintColor = Shader.PropertyToID("_TintColor");
    Color visibleColor = new Color(1f,1f,1f,1f);
    Color invisibleColor = new Color(1f,1f,1f,0f);
    void Awake()
    {
        currentMeshRenderer = GetComponent<MeshRenderer>();
    }
    public IEnumerator FadeIn(float waitTime)
    {
        Color currentColor = currentMeshRenderer.material.GetColor(TintColor);
        WaitForSecondsRealtime WFSR = new WaitForSecondsRealtime(waitTime);
        // Lowers alpha by 0.1 per step from its current value, so a fully opaque tint takes about
        // ten steps to reach zero or below.
        while (currentColor.a > invisibleColor.a)
        {
            currentColor.a -= 0.1f;
            currentMeshRenderer.material.SetColor(TintColor, currentColor);
            yield return WFSR;
        }
    }
    public IEnumerator FadeOut(float waitTime)
    {
        // Starts from 0 whatever the current alpha is, keeps the current RGB, and raises alpha by
        // 0.01 per step. Reaching full opacity takes about 100 steps.
        float alphaValue = 0;
        WaitForSecondsRealtime WFSR = new WaitForSecondsRealtime(waitTime);
        while (alphaValue < visibleColor.a)
        {
            alphaValue += 0.01f;
            currentMeshRenderer.material.SetColor(TintColor, new Color(currentMeshRenderer.material.GetColor(TintColor).r,
                currentMeshRenderer.material.GetColor(TintColor).g, currentMeshRenderer.material.GetColor(TintColor).b, alphaValue));
            yield return WFSR;
        }
    }
}
