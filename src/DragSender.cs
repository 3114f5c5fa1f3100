/*
 * Relays a drag gesture to targetGameObject by SendMessage, but only after the tutorial is
 * completed, and sends nothing while the target is inactive.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragSender : MonoBehaviour, IDragHandler, IEndDragHandler
{
    [Tooltip("GameObject that you want to send drag info to")]
    public GameObject targetGameObject;
    private bool suspendDrag = false;


    void Start()
    {

    }

    private void OnEnable()
    {

    }


    void Update()
    {

    }


    public void OnDrag(PointerEventData eventData)
    {
        if(suspendDrag || !GameData.Instance.isTutorialCompleted())
        {
            return;
        }

        // Blocks every later OnDrag call in this gesture, so the target gets only the first drag
        // event until OnEndDrag clears the flag.
        suspendDrag = true;

        if (targetGameObject.activeSelf)
        {
            targetGameObject.SendMessage("OnDrag", eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (targetGameObject.activeSelf)
        {
            targetGameObject.SendMessage("OnEndDrag", eventData);
        }

        suspendDrag = false;
    }
}
