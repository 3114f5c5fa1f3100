/*
 * A UI Graphic that draws nothing: the mesh is cleared and the dirty calls do nothing. It still
 * covers its RectTransform as a Graphic, so it can take pointer raycasts there while staying
 * invisible.
 */
using UnityEngine.UI;
using UnityEngine;

public class TouchArea : Graphic
{
	public override void SetMaterialDirty()		
    {}

    public override void SetVerticesDirty()
    {}

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
