/*
 * Plays a three-stage tween that sends a resource icon to a target object and then reports how
 * many resources it carried. Stage one grows it from zero to ScaleStep1 while it drifts by a
 * random offset, stage two shrinks it to ScaleStep2, and stage three moves it onto the target
 * while it scales to ScaleStep3. On arrival it calls OnTrasportCompleteAction with the count,
 * plays the coin sound, moves off-screen and destroys itself two seconds later. If it is disabled
 * mid-flight it still reports the count and is destroyed at once. SetCurrencyFlyTarget must be
 * called before Animate, or Animate does nothing.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
public class ResourceFlyToTargetInMenuHandler : MonoBehaviour
{
    private GameObject CurrencyFlyTarget;
    [NonSerialized]
    public Action<int> OnTrasportCompleteAction;

	public int Id;
    public float AnimationStageTime = 0.5f;
    public float ScaleStep1 = 3f;
    public float ScaleStep2 = 2f;
    public float ScaleStep3 = 1f;

    private Vector3 TransportPositionOffset = Vector3.zero;
    private int NumberOfTransportedResource;
    private bool IsAnimating = false;

    public void SetCurrencyFlyTarget(GameObject Target)
    {
        CurrencyFlyTarget = Target;
    }

    public void SetNumberOfTransportedResource(int NumberToSet)
    {
        NumberOfTransportedResource = NumberToSet;
    }

    public void SetTransportPositionOffset(Vector3 NewTransportPositionOffset)
    {
        TransportPositionOffset = NewTransportPositionOffset;
    }

    public void Animate()
    {
        if (CurrencyFlyTarget != null)
        {
            gameObject.SetActive(true);
            gameObject.transform.localScale = Vector3.zero;
            IsAnimating = true;
            AnimationStage1();
        }
    }

    private void AnimationStage1()
    {
        transform.DOScale(Vector3.one * ScaleStep1, AnimationStageTime).SetEase(Ease.OutSine).OnComplete(OnStage1Complete);
        // The integer overload of Random.Range is used, so each offset is a whole number from -4
        // to 3.
        float TargetXPos = UnityEngine.Random.Range(-4, 4);
        float TargetYPos = UnityEngine.Random.Range(-4, 4);
        // The sign of the x offset follows the rotation's z component: an offset of 3 becomes -3
        // when z is above zero and stays 3 otherwise.
        if (gameObject.transform.rotation.z > 0)
        {
            TargetXPos = Mathf.Abs(TargetXPos) * -1;
        }
        else
        {
            TargetXPos = Mathf.Abs(TargetXPos);
        }
        transform.DOMove(gameObject.transform.position + new Vector3(TargetXPos, TargetYPos, 0), AnimationStageTime).SetEase(Ease.OutSine);
    }

    private void OnStage1Complete()
    {
        AnimationStage2();
    }

    private void AnimationStage2()
    {
        transform.DOScale(Vector3.one * ScaleStep2, AnimationStageTime).SetEase(Ease.InSine).OnComplete(OnStage2Complete);
    }

    private void OnStage2Complete()
    {
        AnimationStage3();
    }

    private void AnimationStage3()
    {
		// The target position is read once when this stage starts, so the icon does not follow a
		// target that moves during the flight.
		transform.DOMove(CurrencyFlyTarget.transform.position, AnimationStageTime).SetEase(Ease.InSine).SetDelay(0.01f).OnComplete(OnTransportComplete);
        transform.DOScale(Vector3.one * ScaleStep3, AnimationStageTime).SetEase(Ease.Linear);
    }

    private void OnTransportComplete()
    {
        if (OnTrasportCompleteAction != null)
        {
            OnTrasportCompleteAction.Invoke(NumberOfTransportedResource);
        }
        SoundSpecs CurrentSoundSpec = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_COLLECT_COIN);
        // The pitch varies between 1.9 and 2.1 so that repeated collects do not sound identical.
        CurrentSoundSpec.Pitch = 2f + UnityEngine.Random.Range(-0.1f, 0.1f);
        AudioManager.Instance.playSound(CurrentSoundSpec, false, 1f);
        transform.position = new Vector3(-1000, -1000, 0);
        // Cleared before the delayed Destroy, so the OnDisable that Destroy triggers does not
        // report the count a second time.
        IsAnimating = false;
        Invoke("DestroySelf", 2f);
    }

    public void OnDisable()
    { 
        // Only a flight that is cut short reports here; a completed flight has already reported in
        // OnTransportComplete.
        if (IsAnimating)
        {
            if (OnTrasportCompleteAction != null)
            {
                OnTrasportCompleteAction.Invoke(NumberOfTransportedResource);
            }
            Destroy(gameObject);
        }
    }

    private void DestroySelf()
    {
        Destroy(gameObject);
    }
}
