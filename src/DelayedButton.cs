/*
 * A Button whose click reaches its listeners pressDelay seconds of real time later, so a press
 * sound and scale tween can play first. Only one delayed click is pending at a time, and further
 * clicks are ignored until it fires. Update cancels a pending click that takes longer than five
 * delays. When a ButtonTween is present, the delay is derived from its timings.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DelayedButton : Button
{
    public  float                       pressDelay = 0.075f;
    private float                       _sanityCheck;
    private Coroutine                   _coroutineUnderway = null;
    private ButtonSound                 _buttonSound;
    private ButtonTween                 _buttonTween;

    void Update()
    {
        if (_coroutineUnderway == null)
            return;
        // Guards against a stalled coroutine. With the default 0.075 s, a pending click is dropped
        // after 0.375 s.
        if (Time.unscaledTime - _sanityCheck > pressDelay * 5f) //that should be plenty
        {
            StopCoroutine(_coroutineUnderway);
            _coroutineUnderway = null;
        }
    }

    protected override void Start()
    {
        base.Start();
        _buttonSound = GetComponent<ButtonSound>();
        _buttonTween = GetComponent<ButtonTween>();
        if (_buttonTween)
        {
            // With the default tween values, 0.15 × 2 × 0.5 gives 0.15 s, half of the full
            // shrink-and-grow.
            pressDelay = _buttonTween.tweenTime*2f*_buttonTween.tweenWait;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (_coroutineUnderway != null)
            return;
        _sanityCheck = Time.unscaledTime; 
        _coroutineUnderway = StartCoroutine(delayedPress(eventData));

        // Sound and tween run only when interactable. The delayed base click still starts and
        // applies the Button's own interactable check when it runs.
        if (_buttonSound && interactable)
        {
            _buttonSound.playSound();
        }

        if (_buttonTween && interactable)
        {
            _buttonTween.tweenButton();
        }
    }

    IEnumerator delayedPress(PointerEventData eventData)
    {
        yield return new WaitForSecondsRealtime(pressDelay);


        _coroutineUnderway = null;
        base.OnPointerClick(eventData);
    }

    void OnDisable()
    {
        // Deactivating the object stops its coroutines before delayedPress can clear the handle.
        // Clearing it here lets the next click start again.
        _coroutineUnderway = null;
        base.OnDisable();
    }
}
