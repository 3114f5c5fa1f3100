/*
 * Animates an Image's fillAmount by fadeSpeed per frame, so the speed depends on frame rate. Each
 * of the four public starters sets the starting fill (0 to reveal, 1 to hide), raises its own flag
 * and picks a fillOrigin. Update then steps fill until it passes its limit. Both hide directions
 * deactivate this GameObject once fill drops below zero. hideMenu separately switches ObjectToHide
 * off after hidetime seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ImageMaskAnimationHandler : MonoBehaviour
{
    public Image MaskImage;
    float fill = 1.0f;
    public float fadeSpeed = 0.025f;
    public float hidetime = 0.025f;
    
    bool FadeIn;
    bool FadeOut;

    bool InvertFadeIn;
    bool InvertFadeOut;

    public GameObject ObjectToHide;

    // Use this for initialization
    void Start()
    {
        MaskImage.fillAmount = fill;
    }

    // Update is called once per frame
    void Update()
    {
        if (FadeIn == true)
        {

            if (fill < 1.0f)
            {
                fill += fadeSpeed;
            }
            else
                FadeIn = false;
        }

        if (FadeOut == true)
        {

            // Fill has to fall below zero, not just reach it. With the default step of 0.025, the
            // object is deactivated about 41 frames after the fade starts.
            if (fill < 0.0f)
            {
                FadeOut = false;
                this.gameObject.SetActive(false);
            }
            else
                fill -= fadeSpeed;
        }

        if (InvertFadeIn == true)
        {

            if (fill < 1.0f)
            {
                fill += fadeSpeed;
            }
            else
                InvertFadeIn = false;
        }

        if (InvertFadeOut == true)
        {

            if (fill < 0.0f)
            {
                InvertFadeOut = false;
                this.gameObject.SetActive(false);
            }
            else
                fill -= fadeSpeed;
        }

        // Image clamps fillAmount to 0..1, so overshooting fill values render as fully empty or
        // full.
        MaskImage.fillAmount = fill;

    }

    IEnumerator HideMenuObj(float time)
    {
        yield return new WaitForSeconds(time);
        if (ObjectToHide)
        {
            ObjectToHide.SetActive(false);
        }
    }
    public void hideMenu()
    {
        // The string overload passes hidetime as the coroutine's single argument.
        StartCoroutine("HideMenuObj", hidetime);
    }

    public void FadeMaskIn()
    {
        fill = 0f;
        FadeIn = true;
        FadeOut = false;

        // The plain reveal uses origin 1, and the inverted reveal uses origin 0. The hide methods
        // swap these again, so each pair grows and shrinks from opposite edges.
        MaskImage.fillOrigin = 1;
    }




    public void FadeMaskOut()
    {
        fill = 1f;
        FadeOut = true;
        FadeIn = false;
        
        MaskImage.fillOrigin = 0;

    }

    public void InvertFadeMaskIn()
    {
        fill = 0f;
        InvertFadeIn = true;
        InvertFadeOut = false;

        MaskImage.fillOrigin = 0;
    }




    public void InvertFadeMaskOut()
    {
        fill = 1f;
        InvertFadeOut = true;
        InvertFadeIn = false;

        MaskImage.fillOrigin = 1;

    }

}
