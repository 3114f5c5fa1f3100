/*
 * Stretches a sprite indicator along the wrapper's local z by the computed distance, and tints it
 * TargetAimColor when a shot is possible and red otherwise.
 */
using UnityEngine;

public class AimIndicatorRanged : AimIndicator
{
    public SpriteRenderer IndicatorSpriteRenderer;
    public Transform Wrapper;
    public Color TargetAimColor;
    protected override void DrawIndicator()
    {
        // Resize indicator according to distance
        var scale = Wrapper.localScale;
        scale.z = _distance;
        Wrapper.localScale = scale;

        // The alpha is read and written back unchanged because the base class tween owns it; only
        // the RGB is switched here.
        var indicatorColor = IndicatorSpriteRenderer.color;

        if (_canShoot)
        {
            indicatorColor = new Color(TargetAimColor.r, TargetAimColor.g, TargetAimColor.b, indicatorColor.a);
        }
        else
        {
            indicatorColor = new Color(1f, 0f, 0f, indicatorColor.a);
        }
            
        IndicatorSpriteRenderer.color = indicatorColor;
    }

    protected override void SetAlpha(float value)
    {
        var c = IndicatorSpriteRenderer.color;
        c.a = value;
        IndicatorSpriteRenderer.color = c;
    }

    protected override float GetAlpha() => IndicatorSpriteRenderer.color.a;

    /// <summary>
    /// Hiding resets the sprite to transparent white; the next Show fades in from alpha 0.
    /// </summary>
    protected override void HideIndicator() => IndicatorSpriteRenderer.color = new Color(1f, 1f, 1f, 0f);
}
