/*
 * Base for notification badges: Update shows NotificationImage exactly when IsNotificationActive
 * returns true. Subclasses override that check, and the base version always returns true. Awake
 * plays a short wobble and pulse on the image.
 */
using DG.Tweening;
using UnityEngine;

public class NotificationHandler : MonoBehaviour
{
    public GameObject NotificationImage;

    protected virtual void Awake()
    {
        // Tilts the image to -10 degrees, then rotates it to +10 over 0.5 s while it scales to 0.8
        // over 0.75 s.
        NotificationImage.transform.rotation = Quaternion.Euler(0, 0, -10);
        Vector3 rotationEndValue = NotificationImage.transform.localRotation.eulerAngles;
        rotationEndValue.z = 10;
        NotificationImage.transform.DOLocalRotate(rotationEndValue, 0.5f).SetEase(Ease.InOutSine).SetLoops(1, LoopType.Yoyo);
        NotificationImage.transform.DOScale(0.8f, 0.75f).SetEase(Ease.InOutSine).SetLoops(1, LoopType.Yoyo);
    }

    public virtual bool IsNotificationActive()
    {
        return true;
    }

    protected virtual void Update()
    {
        NotificationImage.SetActive(IsNotificationActive());
    }
}
