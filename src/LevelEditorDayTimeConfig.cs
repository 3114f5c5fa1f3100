/*
 * Holds the lighting and weather settings the level editor sets for one time of day: rain, the
 * light's type, colour and intensity, and HDR sky, equator and ground colours. Odin's ShowIf hides
 * Range and SpotAngle unless the light is a spot light, and hides Rotation unless it is
 * directional.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class LevelEditorDayTimeConfig : MonoBehaviour
{
    public RainType RainType;

    public LightType LightType;

    [ShowIf("LightType", LightType.SpotLight)]
    public float Range;

    [Range(0f, 179f)]
    [ShowIf("LightType", LightType.SpotLight)]
    public float SpotAngle;

    public bool IsNight = false;

    [ColorUsage(false, true)]
    public Color SkyColor = new Color(0.9254902f, 0.8431373f, 0.5176471f);

    [ColorUsage(false, true)]
    public Color EquatorColor = new Color(0.6117647f, 0.6117647f, 0.6117647f);

    [ColorUsage(false, true)]
    public Color GroundColor = new Color(0f, 0.10196078f, 1f);
    
    public Color Color = new Color(0.8235294f, 0.8313726f, 0.63921565f);

    public float Intensity = 0.68f;
    
    [ShowIf("LightType", LightType.DirectionalLight)]
    public Vector3 Rotation = new Vector3(100f, -200f, 128f);
}
