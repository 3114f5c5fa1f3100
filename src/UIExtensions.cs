using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class UIExtensions
{
    /// <summary>
    /// Converts a world position to screen pixels, with y measured from the top of the screen,
    /// inside the screen area covered by displayingUIElement.
    /// </summary>
    public static Vector2 WorldPositionToScreenPixels(this Transform transform, Camera worldspaceCamera, Camera uiCamera, RectTransform displayingUIElement)
    {
        return WorldPositionToScreenPixels(transform.position, worldspaceCamera, uiCamera, displayingUIElement);
    }

    public static Vector2 WorldPositionToScreenPixels(this Vector3 worldPoint, Camera worldspaceCamera, Camera uiCamera, RectTransform displayingUIElement)
    {
        var corners = new Vector3[4];

        displayingUIElement.GetWorldCorners(corners);

        // GetWorldCorners gives four corners; taking min and max per axis gives the rect's bounds
        // even if it is rotated.
        var min = new Vector3(corners.Min(o => o.x), corners.Min(o => o.y));
        var max = new Vector3(corners.Max(o => o.x), corners.Max(o => o.y));

        min = uiCamera.WorldToScreenPoint(min);
        max = uiCamera.WorldToScreenPoint(max);

        var onCameraPoint = worldspaceCamera.WorldToScreenPoint(worldPoint);

        // Normalizes to 0..1 within the world camera's pixel size. For example, x = 540 on a
        // camera 1080 pixels wide gives 0.5.
        var onCameraPointNormalizedX = Utils.ScaleValue(onCameraPoint.x, 0, worldspaceCamera.pixelWidth, 0, 1);

        var onCameraPointNormalizedY = Utils.ScaleValue(onCameraPoint.y, 0, worldspaceCamera.pixelHeight, 0, 1);

        float screenX = Utils.ScaleValue(onCameraPointNormalizedX, 0, 1,
            min.x, max.x);

        // Flips y so the result counts down from the top of the screen, which
        // ScreenPixelPositionToUI expects.
        float screenY = Screen.height - Utils.ScaleValue(onCameraPointNormalizedY, 0, 1,
            min.y, max.y);

        return new Vector2(
            screenX,
            screenY);
    }

    /// <summary>
    /// Maps top-origin screen pixels onto the canvas rect. The y range is passed as yMax to yMin,
    /// so screen y 0 lands on the canvas's top edge.
    /// </summary>
    public static Vector2 ScreenPixelPositionToUI(this Vector2 screenPixelPoint, Canvas uiCanvas)
    {
        var canvasRectTransform = uiCanvas.GetComponent<RectTransform>();

        var canvasRect = canvasRectTransform.rect;

        float uiX = Utils.ScaleValue(screenPixelPoint.x, 0, Screen.width,
            canvasRect.xMin, canvasRect.xMax);

        float uiY = Utils.ScaleValue(screenPixelPoint.y, 0, Screen.height,
                canvasRect.yMax, canvasRect.yMin);

        return new Vector2(uiX, uiY);
    }

    public static void MoveToScreenPixelPosition(this RectTransform transform, Canvas uiCanvas, Vector2 screenPixels)
    {
        var uiPixelPos = screenPixels.ScreenPixelPositionToUI(uiCanvas);

        transform.anchoredPosition = uiPixelPos;
    }

    /// <summary>
    /// Projects a screen point to a 3d position in world space, using the given depthFromCamera distance. 
    ///
    /// Imagine a ray beamed from the camera to the 3D world; as the position of the cursor changes, the ray will hit a different spot in the world space.
    /// As these points are associated to a camera, these points have the same depth as the camera distance - but the X and Y coordinates are cursor dependent.
    ///
    /// Described in analogy with the camera: "how should i position this {Vector3} thing at a certain {depthFromCameraDistance} away from the camera on the {ViewPortOfTheCamera}?"
    /// </summary>
    public static void MoveToScreenPixelPosition(this Transform transform, Vector2 screenPixelCoord, Camera camera3D, float depthFromCameraDistance = -1)
    {
        // Input is top-origin, from WorldPositionToScreenPixels, while ScreenPointToRay expects a
        // bottom-origin point.
        screenPixelCoord.y = Screen.height - screenPixelCoord.y; // must invert y for some reason, unity issue?

        var ray = camera3D.ScreenPointToRay(screenPixelCoord);

        // Any negative depth means keeping the object's current distance from the camera.
        if (depthFromCameraDistance < 0)
        {
            depthFromCameraDistance = Vector3.Distance(camera3D.transform.position, transform.position); // default distance
        }

        transform.position = ray.origin + ray.direction * depthFromCameraDistance;
    }
}
