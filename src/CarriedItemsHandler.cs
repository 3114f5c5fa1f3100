/*
 * Tracks carried objects in a list capped by _totalNumberOfItems and shows the count on a label
 * that punches in scale on each update. MarkFullCapacity flashes the label red, throttled to once
 * per 0.25 s. Delivery removes the newest live item, jumps it from this object to a target, plays
 * the delivery clip if one is set, and destroys the item.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CarriedItemsHandler : MonoBehaviour
{
    public Image CarriedItemImageRef;
    public TextMeshProUGUI CarriedItemTextRef;
    public AudioSource CarriedItemDeliveredAudioSource;
    public AudioClip CarriedItemDeliveredAudioClip;

    /// <summary>
    /// Defaults to 0, so AddItem rejects everything until SetTotalNumberOfItems is called.
    /// </summary>
    private int _totalNumberOfItems;

    private Tweener scaleTweener;
    private Tweener colorTweener;

    private List<GameObject> _carriedItems = new List<GameObject>();

    /// <summary>
    /// Starts at float.MinValue so the first call is never throttled.
    /// </summary>
    private float _lastTimeMarkFullCapWasRunned = Single.MinValue;

    public void SetCarriedItemImage(Sprite imageSprite)
    {
        if (CarriedItemImageRef != null)
        {
            CarriedItemImageRef.sprite = imageSprite;
        }
    }

    /// <summary>
    /// A non-empty override wins. Otherwise the label shows the count, such as "3 / 5" for 3 of 5,
    /// or "MAX" once the count reaches the cap.
    /// </summary>
    public void UpdateText(string textToOverrideWith = "")
    {
        if (textToOverrideWith.Length > 0)
        {
            CarriedItemTextRef.text = textToOverrideWith;
        }
        else if (_carriedItems.Count < _totalNumberOfItems)
        {
            CarriedItemTextRef.text = string.Format("{0} / {1}", _carriedItems.Count, _totalNumberOfItems);
        }
        else
        {
            CarriedItemTextRef.text = "MAX";
        }

        // The previous punch is completed first so the scale returns to rest before a new punch
        // starts. Stacked punches could otherwise leave the label at a wrong size.
        scaleTweener?.Complete();
        scaleTweener = CarriedItemTextRef.transform.DOPunchScale(Vector3.one / 2, 0.25f).SetEase(Ease.OutExpo);
    }

    public void Show()
    {
        if (CarriedItemImageRef != null)
        {
            CarriedItemImageRef.enabled = true;
            CarriedItemImageRef.gameObject.SetActive(true);
        }
    }
    
    public void Hide()
    {
        if (CarriedItemImageRef != null)
        {
            CarriedItemImageRef.enabled = false;
            CarriedItemImageRef.gameObject.SetActive(false);
        }
    }

    public void MarkFullCapacity()
    {
        // Deffensive programming
        if (Time.time < (_lastTimeMarkFullCapWasRunned + 0.25f))
        {
            return;
        }

        _lastTimeMarkFullCapWasRunned = Time.time;

        // The previous fade is finished first, then the colour is set to red, so a new flash
        // always starts from red.
        colorTweener?.Complete();
        CarriedItemTextRef.color = Color.red;
        colorTweener = CarriedItemTextRef.DOColor(Color.white, 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
        {
            colorTweener = null;
        });
        
        scaleTweener?.Complete();
        scaleTweener = CarriedItemTextRef.transform.DOPunchScale(Vector3.one / 2, 0.25f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            scaleTweener = null;
        });
    }

    public int GetTotalNumberOfItems()
    {
        return _totalNumberOfItems;
    }

    public int GetCurrentNumberOfItems()
    {
        return _carriedItems.Count;
    }

    public bool CanCarryMoreItems()
    {
        return _carriedItems.Count < _totalNumberOfItems;
    }

    public void AddItem(GameObject item)
    {
        // When full, the item is silently ignored, so callers check CanCarryMoreItems. The same
        // object can be added more than once.
        if (_carriedItems.Count < _totalNumberOfItems)
        {
            _carriedItems.Add(item);
        }
    }

    public void RemoveItem(GameObject item)
    {
        _carriedItems.Remove(item);
    }

    public void RemoveSingleItemAndFlyItToTarget(Vector3 targetPosition, float FlyTime = 1f)
    {
        GameObject item = RemoveSingleItemAndGetObject();
        if (item != null)
        {
            // Requires a CollectHandler on the item. It is disabled so it stays off during the
            // flight.
            item.GetComponent<CollectHandler>().enabled = false;
            item.SetActive(true);
            item.transform.position = gameObject.transform.position;
            // One jump of height 2 over FlyTime seconds, ending in the clip and the item's
            // destruction.
            item.transform.DOJump(targetPosition, 2f, 1, FlyTime).OnComplete(() =>
            {
                if (CarriedItemDeliveredAudioSource != null && CarriedItemDeliveredAudioClip != null)
                {
                    CarriedItemDeliveredAudioSource.PlayOneShot(CarriedItemDeliveredAudioClip);
                }
                
                Destroy(item);
            });
        }
    }
    
    private GameObject RemoveSingleItemAndGetObject()
    {
        // Walks from the end and skips destroyed entries (Unity null), removing the newest live
        // item. Null entries before it stay in the list and still count toward capacity.
        for (int i = _carriedItems.Count - 1; i >= 0; --i)
        {
            if (_carriedItems[i] != null)
            {
                GameObject itemRef = _carriedItems[i];
                _carriedItems.RemoveAt(i);
                return itemRef;
            }
        }

        return null;
    }

    public void SetTotalNumberOfItems(int amount)
    {
        _totalNumberOfItems = amount;
    }
}
