/*
 * Asset holding one time-of-day preset: three HDR ambient colours without alpha, a rain type and a
 * light. The inspector shows Rotation only for directional lights and Range and SpotAngle only for
 * spot lights.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(menuName = "Config/DayTimeConfig", fileName = "DayTimeConfig")]
public class DayTimeConfig : ScriptableObject
{
    [ColorUsage(false, true)]
    public Color SkyColor;
    [ColorUsage(false, true)]
    public Color EquatorColor;
    [ColorUsage(false, true)]
    public Color GroundColor;
    public RainType RainType;

    public LightType LightType;
    public Color Color;
    public float Intensity;
    [ShowIfAttribute("LightType", LightType.DirectionalLight)]
    public Vector3 Rotation;
    [ShowIfAttribute("LightType", LightType.SpotLight)]
    public float Range;
    [Range(1, 179)]
    [ShowIfAttribute("LightType", LightType.SpotLight)]
    public float SpotAngle;

    public bool IsNight;
}
