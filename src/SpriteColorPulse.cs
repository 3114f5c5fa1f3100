/*
 * Pulses the sprite's color each frame between two colors, following a sine wave over time.
 */
using UnityEngine;

public class SpriteColorPulse : MonoBehaviour
{
  public Color ColorA;
  public Color ColorB;
  public float alpha; // opacity
  public float alphaSpeed;
  public float alphaOffset;


  SpriteRenderer sprite;

  protected virtual void Awake()
  {
    sprite = GetComponent<SpriteRenderer>();
  }

  protected virtual void Update()
  {
    // The absolute sine keeps the blend factor between 0 and alpha; Color.Lerp clamps anything
    // above 1.
    var abs = Mathf.Abs(Mathf.Sin(Time.time * alphaSpeed + alphaOffset) * alpha); 
    sprite.color = Color.Lerp(ColorA, ColorB, abs);
  }


}
