/*
 * Pulses a CanvasGroup's alpha on a sine wave. Each frame the wave is mapped into
 * MinAlpha..MaxAlpha, then scaled by a fade factor and a smoothed multiplier. TimeArgument
 * advances by unscaled time, so Time.timeScale does not affect the pulse. FadeIn and FadeOut start
 * coroutines that ramp Fade between 1 and 0 over a given number of seconds; FadeOut also restarts
 * the sine phase.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class AlphaAnimator : MonoBehaviour {
    public float Frequency = 2.0f;
    public float MinAlpha = 0.1f;
    public float MaxAlpha = 0.2f;
    public float TargetAlphaMultiplier = 1f;
    /// <summary>
    /// Eased toward TargetAlphaMultiplier every frame, so a change of target blends in instead of
    /// jumping.
    /// </summary>
    private float currentMultiplier=1f;
    private CanvasGroup canvasGroup;
    public  float Fade;
    public  float TimeArgument; 


	// Use this for initialization
	void Start () {
        canvasGroup=GetComponent<CanvasGroup>();
        currentMultiplier=TargetAlphaMultiplier;
        Fade=1.0f;
    }
	
	// Update is called once per frame
	void Update () {
        
		// The sine argument completes Frequency cycles per second. With the default Frequency of
		// 2, TimeArgument 0.125 gives sin(π/2) = 1, the top of the MinAlpha..MaxAlpha range before
		// Fade and the multiplier apply.
		canvasGroup.alpha=Utils.ScaleValue(Mathf.Sin(TimeArgument*Frequency*Mathf.PI*2.0f),-1f,1f,MinAlpha,MaxAlpha)*Fade*currentMultiplier;
        currentMultiplier=Mathf.Lerp(currentMultiplier,TargetAlphaMultiplier,Utils.UnscaledDeltaLerp*0.3f);
        this.TimeArgument+=Time.unscaledDeltaTime;
    }

    public void FadeIn(float time)
    {
        // StartCoroutine cannot start on an inactive object, so the request is skipped there and
        // Fade keeps its current value.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FadeInRoutine(time));
        }

    }

    /// <summary>
    /// Lowers Fade from 1 to 0 at 1/time per second, so the pulse disappears after about time
    /// seconds. The final assignment removes the negative overshoot left by the last step.
    /// </summary>
    System.Collections.IEnumerator FadeInRoutine(float time)
    {

        Fade=1.0f;
        while (Fade>0.0f)
        {
            Fade-=Time.unscaledDeltaTime/time;
            yield return null;
        }
        Fade=0.0f;
    }

    public void FadeOut(float time)
	{
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FadeOutRoutine(time));
        }

    }

    /// <summary>
    /// Raises Fade from 0 to 1 over about time seconds. It resets TimeArgument so the pulse
    /// restarts at sine zero, and the final assignment clamps the overshoot.
    /// </summary>
    System.Collections.IEnumerator FadeOutRoutine(float time)
    {

        Fade=0.0f;
        TimeArgument=0.0f;

		while (Fade<1.0f)
        {
            Fade+=Time.unscaledDeltaTime/time;
            yield return null;
        }
        Fade=1.0f;
    }
}
