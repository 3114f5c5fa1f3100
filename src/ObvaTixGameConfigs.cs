public class ObvaTixGameConfigs : UnityEngine.MonoBehaviour
{
    public static GameMode mode;
    public static ObvaTixTutorialType tutorial;

    public static System.Collections.Generic.List<ObvaTixTutorialType>
        tutorials = new System.Collections.Generic.List<ObvaTixTutorialType>();

    public static bool isInitialized;

    /// <summary>
    /// Returns the btnDict key that ObvaTixTutorialManager uses for each equipment button, so these
    /// strings must match those keys exactly. Any other id yields an empty string.
    /// </summary>
    public static string GetBtnName(EquipmentIds id)
    {
        switch (id)
        {
            case EquipmentIds.GRENADE:
                return "Grenade";
            case EquipmentIds.HEALTH_PACK:
                return "Medic";
            case EquipmentIds.TURRET:
                return "Machinegun";
            case EquipmentIds.MINEFIELD:
                return "Landmine";
            case EquipmentIds.FREEZING_GRENADE:
                return "Freezing";
            case EquipmentIds.ORBITAL_STRIKE:
                return "AirStrike";
            case EquipmentIds.STIMPACK:
                return "Stimulant";
        }

        return "";
    }
}
