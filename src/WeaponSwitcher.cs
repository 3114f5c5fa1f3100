/*
 * Switches the player's weapon among three fixed ids, either directly per button or by cycling
 * with a switch button that then locks for a one-second cooldown, and animates one frame per
 * weapon to show which is active. The index into weapons also indexes weaponFrames and guns, so
 * those arrays must follow the order built in Start.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponSwitcher : MonoBehaviour
{
    public PlayerShootingHandler shooter;
    public Transform[] weaponPoses;
    public Image[] weaponFrames, guns;
    public Button btn;
    public ProgressCover cover;

    List<WeaponIds> weapons = new List<WeaponIds>();
    int index;
    float cd = 1f;
    void Start()
    {
        weapons.Add(WeaponIds.ASSAULT_RIFLE);
        weapons.Add(WeaponIds.GRENADE_LAUNCHER);
        weapons.Add(WeaponIds.SHOTGUN_SHERIFF);

        Debug.LogWarning("On Enter Game");
    }

    public void OnGun1Btn()
    {
        // The direct buttons equip without starting the cooldown.
        index = weapons.IndexOf(WeaponIds.ASSAULT_RIFLE);
        shooter.equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.ASSAULT_RIFLE));
        shooter.GetComponent<Animator>().Play("CheckWeapon");
        UpdateFrames();
    }

    public void OnGun2Btn()
    {
        index = weapons.IndexOf(WeaponIds.GRENADE_LAUNCHER);
        shooter.equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.GRENADE_LAUNCHER));
        shooter.GetComponent<Animator>().Play("CheckWeapon");
        UpdateFrames();
    }

    public void OnGun3Btn()
    {
        index = weapons.IndexOf(WeaponIds.SHOTGUN_SHERIFF);
        shooter.equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.SHOTGUN_SHERIFF));
        shooter.GetComponent<Animator>().Play("CheckWeapon");
        UpdateFrames();
    }

    public void OnSwitchBtn()
    {
        try
        {
            AndroidWrapper.KeyMapUtilsWrapper.Instance.unityControlSuccess("Switch");
        }
        catch (System.Exception)
        {

        }
        // Cycles 0 to 1 to 2 and back to 0; before any direct pick index is 0, so the first switch
        // moves to the grenade launcher.
        index++;
        if (index >= weapons.Count)
        {
            index = 0;
        }

        shooter.equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weapons[index]));
        shooter.GetComponent<Animator>().Play("CheckWeapon");

        UpdateFrames();
        StartCoroutine(CD());
    }

    private void UpdateFrames()
    {
        for (int i = 0; i < weapons.Count; i++)
        {
            if (index == i)
            {
                // The active frame moves to pose 0 at full size and opacity and is drawn last, on
                // top of the others.
                weaponFrames[i].transform.DOMove(weaponPoses[0].position, 0.2f);
                weaponFrames[i].transform.DOScale(1, 0.2f);
                weaponFrames[i].transform.SetAsLastSibling();
                weaponFrames[i].DOFade(1, 0.2f);
                guns[i].DOFade(1, 0.2f);
            }
            else
            {
                // The weapon before the active one, wrapping around, goes to pose 2 and the rest
                // to pose 1: with index 0, frame 2 goes to pose 2 and frame 1 to pose 1.
                int pre = index - 1 < 0 ? weapons.Count - 1 : index - 1;
                int posIndex = 1;
                if (i == pre)
                {
                    posIndex = 2;
                }
                weaponFrames[i].transform.DOMove(weaponPoses[posIndex].position, 0.2f);
                weaponFrames[i].transform.DOScale(0.88f, 0.2f);
                weaponFrames[i].transform.SetAsFirstSibling();
                weaponFrames[i].DOFade(0.5f, 0.2f);
                guns[i].DOFade(0.5f, 0.2f);
            }
        }
    }

    IEnumerator CD()
    {
        cover.gameObject.SetActive(true);
        cover.StartAnim(cd);
        // Only btn is disabled, while the cover animates for cd seconds.
        btn.interactable = false;
        yield return new WaitForSeconds(cd);
        btn.interactable = true;
        cover.gameObject.SetActive(false);
    }
}
