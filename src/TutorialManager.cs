/*
 * Singleton that owns the shared tutorial overlay: the dark background fade, the hint box with its
 * typewriter text and robot portrait, and the pointing hand. Tutorial scripts raise a UI element
 * above the fade by giving it an override-sorting Canvas on the tutorial sorting layer, optionally
 * with a GraphicRaycaster for clicks, and each raised element is tracked in a list so highlights
 * can be undone later. Fades are DOTween tweens targeted at this transform that write both the
 * fade colour and currentFadeValue, so a new fade starts from wherever the last one stopped. Hint
 * placement turns an offset measured in hint sizes into a world position next to a target.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Sirenix.OdinInspector;
using DG.Tweening;

public class TutorialManager : MonoBehaviour
{
    private static TutorialManager _instance;

    /// <summary>
    /// Lazily finds the scene's TutorialManager on first use and caches it; it stays null if none
    /// exists, and a destroyed instance compares equal to null under Unity's equality, so it is
    /// looked up again.
    /// </summary>
    public static TutorialManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TutorialManager>();
            }
            return _instance;
        }
    }

    public TutorialHandHandler TutorialHandHandler;
    public Image BackgroundFade;
    /// <summary>
    /// Alpha last written by updateBackgroundFade; fades start from here rather than from a fixed
    /// value.
    /// </summary>
    private float currentFadeValue;
    [SerializeField] private float maxFadeValue = 0.7f;
    [SerializeField] private float animLength = 2f;
    /// <summary>
    /// Alpha of a fully faded-out background.
    /// </summary>
    private float minFadeValue = 0;

    public RectTransform TutorialHint;
    public Image UpperHintArrow;
    public Image LowerHintArrow;
    public Image LeftHintArrow;
    public Image RightHintArrow;
    public RectTransform TutorialHintBackground;
    public Text TextHint;

    public GameObject RobotFrameRoot;
    public GameObject RobotImage;
    /// <summary>
    /// Left-side layout defaults captured in Awake; SetPortraitSide mirrors them by negation for
    /// the right side.
    /// </summary>
    private float DefaultHintTextLeftValue;
    private float DefaultRobotFrameX;
    private float DefaultRobotImageScaleX;

    private Typewriter typewriter;

    /// <summary>
    /// Background size from Awake, restored by SetInitialTutorialHintScale after ScaleTutorialHint
    /// calls.
    /// </summary>
    private Vector2 initialHintSize;

    private ETutorialHintPortraitSide CurrentPortraitSide;

    public enum ETutorialHintPortraitSide
    {
        HINT_PORTRAIT_SIDE_LEFT,
        HINT_PORTRAIT_SIDE_RIGHT
    }

    /// <summary>
    /// Elements currently raised by HighlightUIElement; RemoveAllUIElementsFromHightlight empties
    /// it.
    /// </summary>
    private System.Collections.Generic.List<GameObject> highlightedGameObjects;

    protected virtual void Awake()
    {
        highlightedGameObjects = new System.Collections.Generic.List<GameObject>();
        typewriter = TutorialHint.GetComponentInChildren<Typewriter>();
        initialHintSize = TutorialHintBackground.sizeDelta;

        // The portrait defaults are read only when all three references are set, matching the same
        // check in SetPortraitSide.
        if (TextHint != null && RobotFrameRoot != null && RobotImage != null)
        {
            DefaultHintTextLeftValue = TextHint.GetComponent<RectTransform>().anchoredPosition.x;
            DefaultRobotFrameX = RobotFrameRoot.GetComponent<RectTransform>().anchoredPosition.x;
            DefaultRobotImageScaleX = RobotImage.GetComponent<RectTransform>().localScale.x;
        }
    }
    /// <summary>
    /// Both overloads move the hand to the target; the offset is passed unchanged to
    /// TweenUIPosition.
    /// </summary>
    public void SetTutorialHand(GameObject TargetUIElement)
    {
        TutorialHandHandler.TweenUIPosition(TargetUIElement, Vector2.zero);
    }
    public void SetTutorialHand(GameObject TargetUIElement, Vector2 relativeOffset)
    {
        TutorialHandHandler.TweenUIPosition(TargetUIElement, relativeOffset);
    }
    public void HighlightUIElement(GameObject TargetUIElement, bool interactable = true)
    {
        // If AddComponent gives back null, the Canvas already on the element is used instead.
        Canvas canvas = TargetUIElement.AddComponent<Canvas>();
        if (canvas == null)
        {
            canvas = TargetUIElement.GetComponent<Canvas>();
        }
        if (canvas != null)
        {
            // Override sorting on the IngameTutorial layer draws the element above the fade
            // regardless of its parent canvas order.
            canvas.overrideSorting = true;
            canvas.sortingLayerID = SortingLayer.NameToID("IngameTutorial");

            // A GraphicRaycaster on the nested Canvas is what lets clicks reach the raised
            // element; non-interactable highlights get none.
            if (interactable)
            {
                TargetUIElement.AddComponent<GraphicRaycaster>();
            }

            // The element is added once per call, so highlighting it twice lists it twice.
            highlightedGameObjects.Add(TargetUIElement);
        }
    }

    public void RemoveUIElementFromHightlight(GameObject TargetUIElement)
    {
        // The raycaster is destroyed before the Canvas because GraphicRaycaster requires a Canvas
        // on the same object.
        GraphicRaycaster raycaster = TargetUIElement.GetComponent<GraphicRaycaster>();
        if (raycaster)
        {
            Destroy(raycaster);
        }
        Canvas canvas = TargetUIElement.GetComponent<Canvas>();
        if (canvas)
        {
            Destroy(canvas);
        }

        // List.Remove drops one entry, so an element highlighted twice needs two removals; the
        // loop in RemoveAllUIElementsFromHightlight covers that.
        highlightedGameObjects.Remove(TargetUIElement);

        // Layout is marked for rebuild because removing the nested Canvas returns the element to
        // its parent canvas.
        LayoutRebuilder.MarkLayoutForRebuild(TargetUIElement.GetComponent<RectTransform>());
    }

    public void RemoveAllUIElementsFromHightlight()
    {
        // Always removes index 0; each call shrinks the list by one, so the loop ends once it is
        // empty.
        while (highlightedGameObjects.Count > 0)
        {
            RemoveUIElementFromHightlight(highlightedGameObjects[0]);
        }
    }

    public void FadeBackgroundIn()
    {
        // Killing tweens on this transform without completing them stops a running fade at its
        // current alpha, which the new tween starts from.
        DOTween.Kill(transform, false);
        DOTween.To(updateBackgroundFade, currentFadeValue, maxFadeValue, animLength).SetEase(Ease.OutCubic).SetTarget(transform);
    }

    public void FadeBackgroundOutIn()
    {
        DOTween.Kill(transform, false);
        // Fades to minFadeValue, then back in. With the defaults: from 0.7 down to 0 in 2 s, then
        // from 0 up to 0.7 in another 2 s.
        DOTween.To(updateBackgroundFade, currentFadeValue, minFadeValue, animLength).SetEase(Ease.OutCubic).SetTarget(transform).OnComplete(FadeBackgroundIn);
    }

    public void FadeBackgroundOut()
    {
        DOTween.Kill(transform, false);
        DOTween.To(updateBackgroundFade, currentFadeValue, minFadeValue, animLength).SetEase(Ease.OutCubic).SetTarget(transform);
    }

    private void updateBackgroundFade(float value)
    {
        // Only the alpha varies; the fade colour is always black.
        BackgroundFade.color = new Color(0, 0, 0, value);
        currentFadeValue = value;
    }

    public void SetHintText(string text)
    {
        typewriter.setText(text);
    }

    public void ScaleTutorialHint(Vector2 scale)
    {
        Vector2 oldScale = TutorialHintBackground.sizeDelta;
        // Multiplies the current size, so repeated calls compound: (2,1) applied twice makes the
        // width four times the starting width.
        TutorialHintBackground.sizeDelta = new Vector2(oldScale.x * scale.x, oldScale.y * scale.y);
    }

    public void SetInitialTutorialHintScale()
    {
        TutorialHintBackground.sizeDelta = initialHintSize;
    }

    public void SetPortraitSide(ETutorialHintPortraitSide Side)
    {
        if (TextHint != null && RobotFrameRoot != null && RobotImage != null)
        {
            CurrentPortraitSide = Side;
            switch (Side)
            {
                case ETutorialHintPortraitSide.HINT_PORTRAIT_SIDE_LEFT:
                    TextHint.GetComponent<RectTransform>().anchoredPosition = new Vector2(DefaultHintTextLeftValue, TextHint.GetComponent<RectTransform>().anchoredPosition.y);
                    RobotFrameRoot.GetComponent<RectTransform>().anchoredPosition = new Vector2(DefaultRobotFrameX, RobotFrameRoot.GetComponent<RectTransform>().anchoredPosition.y);
                    RobotImage.GetComponent<RectTransform>().localScale = new Vector3(DefaultRobotImageScaleX, RobotImage.GetComponent<RectTransform>().localScale.y, RobotImage.GetComponent<RectTransform>().localScale.z);
                    break;
                case ETutorialHintPortraitSide.HINT_PORTRAIT_SIDE_RIGHT:
                    // The right side mirrors each default horizontally: the x positions are
                    // negated and the robot's x scale is flipped, while y is left untouched.
                    TextHint.GetComponent<RectTransform>().anchoredPosition = new Vector2(DefaultHintTextLeftValue * -1, TextHint.GetComponent<RectTransform>().anchoredPosition.y);
                    RobotFrameRoot.GetComponent<RectTransform>().anchoredPosition = new Vector2(DefaultRobotFrameX * -1, RobotFrameRoot.GetComponent<RectTransform>().anchoredPosition.y);
                    RobotImage.GetComponent<RectTransform>().localScale = new Vector3(DefaultRobotImageScaleX * -1, RobotImage.GetComponent<RectTransform>().localScale.y, RobotImage.GetComponent<RectTransform>().localScale.z);
                    break;
                default:
                    break;
            }
        }
    }

    public void SetTutorialHintRelativePosition(RectTransform targetObject, Vector2 relativeOffset)
    {
        // The offset is in hint-size units: with a 400x200 hint and (0,-4.5) it becomes (0,-900),
        // added to the target's rect centre in the target's local space and then turned into a
        // world position.
        Vector2 localRectScale = TutorialHint.rect.size;
        Vector3 toTransform = new Vector3(localRectScale.x * relativeOffset.x, localRectScale.y * relativeOffset.y, 0);
        Vector3 anchorWorld = targetObject.rect.center;
        Vector3 worldPoint = targetObject.TransformPoint(anchorWorld + toTransform);
        // The world point goes through CameraMain.main to viewport coordinates and back to world
        // coordinates with the same camera.
        Vector3 viewPoint = CameraMain.main.WorldToViewportPoint(worldPoint);
        Vector3 anchorPoint = CameraMain.main.ViewportToWorldPoint(viewPoint);
        TutorialHint.transform.position = anchorPoint;
    }

    public void TweenTutorialHintRelativePosition(RectTransform targetObject, Vector2 relativeOffset)
    {
        Vector2 localRectScale = TutorialHint.rect.size;
        Vector3 toTransform = new Vector3(localRectScale.x * relativeOffset.x, localRectScale.y * relativeOffset.y, 0f);
        Vector3 anchorWorld = targetObject.rect.center;
        Vector3 worldPoint = targetObject.TransformPoint(anchorWorld + toTransform);
        Vector3 viewPoint = CameraMain.main.WorldToViewportPoint(worldPoint);
        Vector3 anchorPoint = CameraMain.main.ViewportToWorldPoint(viewPoint);
        // Same placement as SetTutorialHintRelativePosition, but tweened over 0.35 s.
        TutorialHint.transform.DOMove(anchorPoint, 0.35f);
    }

    public System.Action onFadeClicked;

    /// <summary>
    /// Invokes onFadeClicked if a handler is set; otherwise nothing happens.
    /// </summary>
    public void fadeClicked()
    {
        if (onFadeClicked!=null)
        onFadeClicked();
    }

    #region utils

    /// <summary>
    /// Raises the target's CanvasGroup alpha from 0 to 1 over time seconds. Mathf.Lerp clamps its
    /// factor at 1, so alpha reaches exactly 1 and the loop ends. The target must have a
    /// CanvasGroup.
    /// </summary>
    public static IEnumerator FadeIn(GameObject target, float time)
    {
        CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0.0f;
        float timestamp = Time.time;
        while (canvasGroup.alpha != 1.0f)
        {
            canvasGroup.alpha = Mathf.Lerp(0.0f, 1.0f, (Time.time - timestamp) / time);
            yield return null;
        }
    }

    /// <summary>
    /// After delay seconds, lowers the CanvasGroup alpha from 1 to 0 in the same way, then
    /// deactivates the target.
    /// </summary>
    public static IEnumerator DelayedFadeOut(GameObject target, float time, float delay)
    {
        yield return new WaitForSeconds(delay);
        CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1.0f;
        float timestamp = Time.time;
        while (canvasGroup.alpha != 0.0f)
        {
            canvasGroup.alpha = Mathf.Lerp(1.0f, 0.0f, (Time.time - timestamp) / time);
            yield return null;
        }
        target.SetActive(false);
    }
    #endregion
}
