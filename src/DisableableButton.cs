/*
 * Greys out a button by lowering its CanvasGroup alpha, disabling the Button component and tinting
 * the listed Images. Re-enabling restores the colors captured in Awake. A SetState call made
 * before Awake only records the wanted state in isDisableOnStart, which Awake then applies. The
 * CanvasGroup helpers fetch the group lazily, so they also work before Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisableableButton : MonoBehaviour
{
    public bool isDisableOnStart;
    [SerializeField] private float alphaWhenDisabled = 0.6f;
    [SerializeField] private Color colorWhenDisabled = new Color(.3f, .3f, .3f, 0.6f);
    public Image[] Images;

    private CanvasGroup canvasGroup;
    /// <summary>
    /// Filled in Awake and indexed in step with Images. Images must keep its length after Awake, or
    /// the restore loop will index past this array.
    /// </summary>
    private Color[] originalImagesColors;
    private Button button;
    private bool isInitialized;

    protected virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        button = GetComponent<Button>();

        // Colors are captured before any disabling, so the restore uses the authored colors, not
        // the grey tint.
        originalImagesColors = new Color[Images.Length];
        for (int i = 0; i < Images.Length; i++)
        {
            originalImagesColors[i] = Images[i].color;
        }

        isInitialized = true;

        if (isDisableOnStart)
            SetState(false);

        isInitialized = true;
    }

    /// <summary>
    /// Reports only the Button component's enabled flag, not the CanvasGroup's interactable state.
    /// </summary>
    public bool GetState()
    {
        return button.enabled;
    }

    public void SetState(bool enabled)
    {
        // Before Awake, the cached components and colors are not yet set, so the request is
        // deferred. For example, SetState(false) here makes Awake disable the button.
        if (!isInitialized)
        {
            isDisableOnStart = !enabled;
            return;
        }
        if (enabled)
            enableButton();
        else
            disableButton();
    }

    private void enableButton()
    {
        canvasGroup.alpha = 1f;
        button.enabled = true;
        for (int i = 0; i < Images.Length; i++)
        {
            Images[i].color = originalImagesColors[i];
        }
    }

    private void disableButton()
    {
        canvasGroup.alpha = alphaWhenDisabled;
        button.enabled = false;
        for (int i = 0; i < Images.Length; i++)
        {
            Images[i].color = colorWhenDisabled;
        }
    }

    /// <summary>
    /// Writes the CanvasGroup directly. A later SetState changes alpha again but leaves
    /// interactable and raycast blocking as set here.
    /// </summary>
    public void ChangeCanvasGroup(float alpha = 0f, bool interactable = false, bool blockRaycast = false)
    {
        InitCanvasGroupIfNull();
        canvasGroup.alpha = alpha;
        canvasGroup.interactable = interactable;
        canvasGroup.blocksRaycasts = blockRaycast;
    }

    private void InitCanvasGroupIfNull()
    {
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    public bool IsAlphaZero()
    {
        InitCanvasGroupIfNull();
        return canvasGroup.alpha == 0f;
    }

    public float GetAlpha()
    {
        InitCanvasGroupIfNull();
        return canvasGroup.alpha;
    }
}
