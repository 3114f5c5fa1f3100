/*
 * Converts a UI RectTransform into a screen rectangle with a top-left origin and wraps it in a
 * peltavik.Button or peltavik.TextBox. Buttons also get a Center normalised to the camera or
 * screen size. A non-null Name overrides the transform's name.
 */
using UnityEngine;

public class PELTAVIKHelper : MonoBehaviour
{
    /// <summary>
    /// For camera and world-space canvases, the canvas camera projects the top-left and
    /// bottom-right world corners (indices 1 and 3 of GetWorldCorners). Flipping y against the
    /// camera's pixel height makes the rect grow downward; a corner at screen y 900 with height
    /// 1080 becomes 180. A missing camera throws ScreenInfoException.
    /// </summary>
    private static Rect GetScreenSpaceRect(RectTransform Transform, out float ScreenWidth, out float ScreenHeight)
    {
        Canvas canvasFound = Transform.GetComponentInParent<Canvas>();
        if (canvasFound.renderMode == RenderMode.ScreenSpaceCamera || canvasFound.renderMode == RenderMode.WorldSpace)
        {
            Camera cam = canvasFound.worldCamera;
            if (cam == null)
            {
                throw new peltavik.ScreenInfoException("No Camera attached for Transform " + Transform.name);
            }
            ScreenWidth = cam.pixelWidth;
            ScreenHeight = cam.pixelHeight;

            Vector3[] corners = new Vector3[4];
            Vector3[] points = new Vector3[2];
            Transform.GetWorldCorners(corners);
            points[0] = RectTransformUtility.WorldToScreenPoint(cam, corners[1]);
            points[1] = RectTransformUtility.WorldToScreenPoint(cam, corners[3]);
            points[0].y = cam.pixelHeight - points[0].y;
            points[1].y = cam.pixelHeight - points[1].y;

            return new Rect(points[0], points[1] - points[0]);
        }
        else
        {
            // For overlay canvases, the rect size is scaled by lossyScale and the pivot locates
            // the top-left corner. Example: position (500, 600), size 200 by 100, pivot (0.5, 0.5)
            // and screen height 1080 give x 400 and y 480 - 50 = 430.
            Rect rect = Transform.rect;
            Vector2 size = Vector2.Scale(rect.size, Transform.lossyScale);
            Vector2 screenPosition = new Vector2((Transform.position.x - (Transform.pivot.x * size.x)), (/*Screen Size*/Screen.height - Transform.position.y) - ((1.0f - Transform.pivot.y) * size.y));
            ScreenWidth = Screen.width;
            ScreenHeight = Screen.height;
            return new Rect(screenPosition, size);
        }

    }

    public static peltavik.Button CreateButtonFromTransform(RectTransform Transform, string Name = null, string ID = "")
    {
        float screenWidth;
        float screenHeight;
        Rect screenRect = new Rect();
        // A ScreenInfoException for a missing camera propagates to the caller.
        try
        {
            screenRect = GetScreenSpaceRect(Transform, out screenWidth, out screenHeight);
        }
        catch (peltavik.ScreenInfoException e)
        {
            throw e;
        }
        // Example: a rect centred at (960, 540) on 1920 by 1080 gives Center (0.5, 0.5).
        return new peltavik.Button
        {
            Name = (Name == null) ? Transform.name : Name,
            Id = ID,
            Center = new Vector2(screenRect.center.x / screenWidth, screenRect.center.y / screenHeight),
            PositionRect = screenRect
        };
    }

    public static peltavik.TextBox CreateTextBoxFromTransform(RectTransform Transform, string Name = null, string ID = "")
    {
        float screenWidth;
        float screenHeight;
        Rect screenRect = new Rect();
        try
        {
            screenRect = GetScreenSpaceRect(Transform, out screenWidth, out screenHeight);
        }
        catch (peltavik.ScreenInfoException e)
        {
            throw e;
        }
        return new peltavik.TextBox
        {
            Name = (Name == null) ? Transform.name : Name,
            Id = ID,
            PositionRect = screenRect
        };
    }
}
