/*
 * Draws a radial cooldown cover made of a fill image, a rotating line and a countdown label.
 * StartAnim uses DOTween to run the fill from full to empty over the given seconds and hides the
 * extras when the tween ends. SetProgress sets one value directly for callers that drive the
 * progress themselves.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProgressCover : MonoBehaviour
{
    public Image progress;
    public Image ring;
    public Image line;
    public Text timer;

    public void StartAnim(float time)
    {
        progress.fillAmount = 1;
        line.gameObject.SetActive(true);
        line.transform.localEulerAngles = Vector3.back * 90;
        ring.gameObject.SetActive(true);
        timer.gameObject.SetActive(true);
        timer.text = time.ToString("0.0");

        DOVirtual.Float(1, 0, time, val =>
        {
            progress.fillAmount = val;
            // At val 1 z is 270, the same direction as the resting -90. At val 0.5 z is 90, the
            // opposite direction, so one sweep is a full turn.
            line.transform.localEulerAngles = Vector3.back * (90f + (Mathf.Lerp(0f, -360f, val)));
            // Remaining time is the total times the fraction, so 3 seconds at val 0.5 reads 1.5.
            timer.text = (time * val).ToString("0.0");
        }).OnComplete(() =>
        {
            progress.fillAmount = 0;
            ring.gameObject.SetActive(false);
            line.transform.localEulerAngles = Vector3.back * 90;
            line.gameObject.SetActive(false);
            timer.text = "0.0";
            timer.gameObject.SetActive(false);
        });
    }

    public void SetProgress(float val, float time)
    {
        // Values strictly between 0 and 1 leave the line, ring and timer visibility unchanged.
        if (val >= 1)
        {
            line.gameObject.SetActive(true);
            ring.gameObject.SetActive(true);
            timer.gameObject.SetActive(true);
        }
        else if (val <= 0)
        {
            line.gameObject.SetActive(false);
            ring.gameObject.SetActive(false);
            timer.gameObject.SetActive(false);
        }

        progress.fillAmount = val;
        line.transform.localEulerAngles = Vector3.back * (90f + (Mathf.Lerp(0f, -360f, val)));
        timer.text = (time * val).ToString("0.0");
    }
}
