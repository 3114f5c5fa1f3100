using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Content panel is shifted by the active element's offset from the first element, so the active
/// one sits at the panel's start position.
/// </summary>
public class HorizontalBrowser : MonoBehaviour, IDragHandler, IEndDragHandler
{
    // MonoBehaviour class that supports IBrowseableElement by horizontally swiping left and right and snap to elements by moving
    // this element's ContentPanel localy in the opposite direction
    // However can also work with prefabs instantiated into a raycatable element with no problems
    // Script is easily usable, as it's self sufficient, only adding additional Buttons and EventTrigger components for elements with OnEnable/OnDisable

    // IBrowsableElement represents an element that will be browsed with this HorizontalBrowser
    //
    // the element provided should implement SetActive method for animation (which gets called when element is activated) and IsBrowsable when
    // this element could be swiped to and activated
    //
    // NOTE: never add any raycastable events to an IBrowsableElement explicit class, as it will result in the button being ignored and 
    // the element could no longer be selected. Instead attach all required EventTriggers into the code that instantiates every required Prefab of
    // the type TestBrowsableElement and attach them to this elements' listeners

    // This class is not UI element itself, so does not support any event systems implicitly

    [Header("References")]
    //the root of this element, a panel that all other elements should be located under (need not be visible, as it's parent will encapsulate it)
    [Tooltip("Assign here a panel to which are browsable elements parented")]
    public RectTransform ContentPanel;

    /// <summary>
    /// Order here defines swipe order and the index reported to OnActivateElement.
    /// </summary>
    private List<IBrowsableElement> BrowsableElements = new List<IBrowsableElement>();
    IBrowsableElement ActiveElement = null;

    public Action<int, string> OnActivateElement;


    private Vector3 targetPosition;
    private Vector3 startPosition;
    private bool suspendDrag = false;
    float drag = 0;
    bool semaphore = false;



    // Use this for initialization
    void Start()
    {
        startPosition = ContentPanel.anchoredPosition;
    }

    public void SetBrowsableElements(IBrowsableElement[] elements)
    {
        BrowsableElements.Clear();

        if (elements.Length > 0)
        {
            BrowsableElements.AddRange(elements);
            // The first element is activated only if browsable; otherwise no element is shown
            // active.
            ActiveElement = BrowsableElements[0];
            ActivateElement(ActiveElement);

            for (int i = 0; i < BrowsableElements.Count; i++)
            {
                // Buttons are added only to elements lacking one; existing buttons get no tap
                // handler.
                Button button = (BrowsableElements[i] as MonoBehaviour).GetComponent<Button>();
                if (button == null)
                {
                    button = (BrowsableElements[i] as MonoBehaviour).gameObject.AddComponent<Button>();
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() => OnElementTap(button));
                }
            }
        }
        else
        {
            ActiveElement = null;
        }
    }

    void OnElementTap(Button button)
    {
        var element = button.GetComponent<IBrowsableElement>();
        // Tapping the already active element does nothing; unbrowsable elements are refused by
        // ActivateElement but still compare unequal.
        if (ActiveElement != element)
        {
            ActivateElement(element);
            if (element.IsBrowsable())
            {
                AudioManager.Instance.playSound(SoundIds.SOUND_BUTTONS);
            }
        }

    }

    void Update()
    {
        // smooth movement towards target position
        var monAct = ActiveElement as MonoBehaviour;
        RectTransform activeRT = monAct == null || monAct.gameObject == null ? null : monAct.GetComponent<RectTransform>();

        if (activeRT != null && BrowsableElements.Count > 0)
        {
            Vector3 localPosition = activeRT.anchoredPosition - (BrowsableElements[0] as MonoBehaviour).GetComponent<RectTransform>().anchoredPosition;
            // Only horizontal offset matters; the panel never moves vertically.
            localPosition.y = 0;
            targetPosition = startPosition - localPosition;
        }
        else
        { 
            targetPosition = startPosition;
        }

        targetPosition.x += drag;
        // Drag offset decays by 10 times deltaTime per frame, fading out in roughly a tenth of a
        // second.
        drag *= 1 - Time.deltaTime * 10f;

        // deltaTime is capped at 0.1 so a long frame moves at most half the remaining distance.
        ContentPanel.anchoredPosition = Vector3.Lerp(ContentPanel.anchoredPosition, targetPosition, Mathf.Clamp(Time.deltaTime, 0, 0.1f) * 5f);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // workaround drag curse, so that no more than 1 element is skipped per drag (otherwise it is possible to skip 
        // elements due to how onDrag is called then dragged very quick)
        if (suspendDrag == true)
        {
            return;
        }
        suspendDrag = true;
        
        // An active element missing from the list disables dragging and leaves suspendDrag set
        // until the drag ends.
        int index = BrowsableElements.IndexOf(ActiveElement);
        int tempIndex = index;
        

        if (index < 0)
        {
            return;
        }


        // if drag on X,Y coordinates performed ensure that we are moving left or right accordigly and index is not out of bounds
        if (eventData.delta.x < 0)
        {
            for (int i = tempIndex + 1; i < BrowsableElements.Count; i++)
            {
                if (BrowsableElements[i].IsBrowsable())
                {
                    tempIndex = i;
                    break;
                }
            }
        }

        else if (eventData.delta.x > 0)
        {
            if (tempIndex > 0)
            {
                for (int i = tempIndex - 1; i >= 0; i--)
                {
                    if (BrowsableElements[i].IsBrowsable())
                    {
                        tempIndex = i;
                        break;
                    }
                }
            }
        }

        // Clamps keep tempIndex in range for a safe list access.
        if (tempIndex < 0)
            tempIndex = 0;
        if (tempIndex >= BrowsableElements.Count)
            tempIndex = BrowsableElements.Count - 1;

        if (index != tempIndex)
        {
            ActivateElement(BrowsableElements[tempIndex]);
            drag = 0;
        }

        // Gives a visual nudge in the drag direction, capped at 100 units.
        drag = Mathf.Clamp(eventData.delta.x * 10, -100, 100);
    }

    // Must implement this to properly release draging
    public void OnEndDrag(PointerEventData eventData)
    {
        suspendDrag = false;
    }

    #region Public methods

    // Activate and deactivate all elements from list
    public void ActivateElement(IBrowsableElement element)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (element == null)
        {
            return;
        }
        if (!element.IsBrowsable())
        {
            return;
        }
        // Guards against reentry when an element's SetActive or the callback triggers another
        // activation.
        if (semaphore)
        {
            return;
        }

        semaphore = true;
        // Deactivates all others before activating the chosen one, so exactly one stays active.
        BrowsableElements.ForEach(x =>
        {
            if (x != element)
                x.SetActive(false);
        });

        ActiveElement = element;

        if (ActiveElement != null)
            ActiveElement.SetActive(true);

        if (OnActivateElement != null)
            OnActivateElement.Invoke(BrowsableElements.IndexOf(element), element.CustomTag);
        semaphore = false;
    }

    /// <summary>
    /// Clears the list without deactivating elements or touching their buttons.
    /// </summary>
    public void Clear()
    {
        BrowsableElements.Clear();
        ActiveElement = null;
    }

    #endregion
}
