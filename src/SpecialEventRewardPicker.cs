/*
 * Activates one special-event reward object at Awake. The reward is chosen by reading a
 * comma-separated list of reward identifiers from a platform-specific remote resource attribute
 * and matching its last entry, after trimming, against known skill identifiers. Identifiers that
 * match no case leave the freezing gun as the choice, and only the chosen object is switched on.
 */
using UnityEngine;

public class SpecialEventRewardPicker : MonoBehaviour {
    #region SKILLS
    public GameObject Rifle;
    public GameObject Shotgun;
    public GameObject ShotgunSheriff;
    public GameObject Flamethrower;
    public GameObject GrenadeLauncher;
    public GameObject MachineGun;
    public GameObject FreezingGun;
    public GameObject ChineseGun;
    public GameObject Turret;
    public GameObject Grenade;
    public GameObject Medkit;
    public GameObject Minefield;
    public GameObject Airstrike;
    public GameObject Stimpack;
    public GameObject Decoy;
    public GameObject FreezingGrenade;
    #endregion
    #region UNITY_METHODS
    void Awake () {
        // FreezingGun is the default choice and stays selected when the last identifier matches no
        // case.
        GameObject obj = FreezingGun;
        string[] rewardsList = SWRVE.GetPlatformSpecificResourceAttribute<string>("SpecialEvent", "Rewards", "SKILL_CHARACTER_SANTA").Split(',');
        // Only the last list entry matters, and it is trimmed first, so "SKILL_GRENADE,
        // SKILL_TURRET" selects Turret.
        switch(rewardsList[rewardsList.Length-1].Trim())
        {
            case "SKILL_CHARACTER_ASSAULT_RIFLE":
                obj = Rifle;
                break;
            case "SKILL_CHARACTER_SHOTGUN":
                obj = Shotgun;
                break;
            case "SKILL_CHARACTER_SHOTGUN_SHERIFF":
                obj = ShotgunSheriff;
                break;
            case "SKILL_CHARACTER_FLAMETHROWER":
                obj = Flamethrower;
                break;
            case "SKILL_CHARACTER_GRENADE_LAUNCHER":
                obj = GrenadeLauncher;
                break;
            case "SKILL_CHARACTER_MACHINE_GUN":
                obj = MachineGun;
                break;
            case "SKILL_CHARACTER_SANTA":
                obj = FreezingGun;
                break;
            case "SKILL_CHARACTER_CHINESE":
                obj = ChineseGun;
                break;
            case "SKILL_HEALTH_PACK":
                obj = Medkit;
                break;
            case "SKILL_TURRET":
                obj = Turret;
                break;
            case "SKILL_GRENADE":
                obj = Grenade;
                break;
            case "SKILL_MINEFIELD":
                obj = Minefield;
                break;
            case "SKILL_ORBITAL_STRIKE":
                obj = Airstrike;
                break;
            case "SKILL_STIMPACK":
                obj = Stimpack;
                break;
            case "SKILL_DECOY":
                obj = Decoy;
                break;
            case "SKILL_FREEZING_GRENADE":
                obj = FreezingGrenade;
                break;
        }
        // Only the chosen object is activated; every other reward object keeps its current state.
        obj.SetActive(true);
    }
    #endregion
}
