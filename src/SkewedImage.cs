/*
 * An Image whose mesh is sheared after the base builds it. Each vertex shifts in x in proportion
 * to its height within the rect, and in y in proportion to its horizontal position. For example,
 * skewX 45 on a rect 100 high gives offsetX = 100·tan 45° = 100, so top vertices move 100 right
 * and bottom ones stay put.
 */
using UnityEngine.UI;
using UnityEngine;

public class SkewedImage : Image
{
    [SerializeField] float skewX;
    [SerializeField] float skewY;

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        base.OnPopulateMesh(vh);

        var height = rectTransform.rect.height;
        var width = rectTransform.rect.width;
        var offsetX = height * Mathf.Tan(Mathf.Deg2Rad * skewX);
        var offsetY = width * Mathf.Tan(Mathf.Deg2Rad * skewY);
        var bottom = rectTransform.rect.yMin;
        var left = rectTransform.rect.xMin;

        UIVertex uiVertex = new UIVertex();
        for (int index = 0; index < vh.currentVertCount; index++)
        {
            vh.PopulateUIVertex(ref uiVertex, index);
            uiVertex.position += new Vector3(Mathf.Lerp(0, offsetX, (uiVertex.position.y - bottom) / height),
                Mathf.Lerp(0, offsetY, (uiVertex.position.x - left) / width), 0);
            vh.SetUIVertex(uiVertex, index);
        }
    }
}
