using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class SubscriptionStatusCharacterChecker : MonoBehaviour
{
    bool checkCompleted;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DelayedSubscriptionCharacterStatusCheck());
    }

    public bool IsCheckCompleted()
    {
        return checkCompleted;
    }

    /// <summary>
    /// Polls every half second until the shop exists and is initialized, then refreshes
    /// subscription data once. IsCheckCompleted reports when this is done.
    /// </summary>
    IEnumerator DelayedSubscriptionCharacterStatusCheck()
    {
        checkCompleted = false;
        int timesChecked = 0;
        while (
               (ShopManager.Instance == null)
            || (ShopManager.Instance.IsInitialized() == false))
        {
            timesChecked++;
            yield return new WaitForSeconds(0.5f);
        }

        ShopManager.Instance.UpdateSubscriptionInformation();
        ShopManager.Instance.GetSubscriptionInfo();

        checkCompleted = true;
    }

    /// <summary>
    /// If the subscriber character is selected, falls back to the default character, removes the
    /// skill and saves.
    /// </summary>
    void characterRemoval()
    {
        //Remove character if selected :
        Skill selectedSkill = GameData.Instance.getSelectedCharacterSkill();
        Skill charSlackFemaleSkill = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(CharacterIds.CHARACTER_BLACK_MALE).CharacterSkill;

        if (selectedSkill == charSlackFemaleSkill)
        {
            //Set default character in :
            GameData.Instance.setSelectedCharacterId(CharacterIds.CHARACTER_ASSAULT_RIFLE);
        }

        //Remove character form player skill :
        GameData.Instance.RemoveBoughtSkillId(charSlackFemaleSkill.Id);
        GameData.Instance.savePlayerData(true);
    }
    private void SubscriptionCharacterStatusCheck()
    {
        ShopManager.Instance.UpdateSubscriptionInformation();

        Skill charSlackFemaleSkill = GameData.Instance.getSkills().CharacterBlackMale;
        SubscriptionInfo subscriptionInfo = ShopManager.Instance.GetSubscriptionInfo();
        // A missing subscription info counts as not subscribed.
        bool isSubscribed = subscriptionInfo != null && subscriptionInfo.isSubscribed().Equals(Result.True);

        // Both branches grant the skill only if it isn't already owned, so the grant happens at
        // most once.
        if (GameData.Instance.GetBoughtSkillsIds().Contains(charSlackFemaleSkill.Id))
        {
            //Character has been unlocked...

            if (subscriptionInfo != null
                   && GameData.Instance.Player.subscriptionData.isOpened != true)
            {
                //Has removed its subscription since it let the player the time to choose between buy the character or renew its subscription
                //(The subscriptionInfo != null is a safety condition to check if we hasn't had a network error while
                //checking with ShopManager.Instance.UpdateSubscriptionInformation). 
                string charSlackFemaleSkillId = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(CharacterIds.CHARACTER_BLACK_MALE).CharacterSkill.Id;
                if (!GameData.Instance.GetBoughtSkillsIds().Contains(charSlackFemaleSkillId))
                {
                    // The skill is also recorded as bought before unlock, then saved right away so
                    // the grant survives a restart.
                    GameData.Instance.AddBoughtSkillId(charSlackFemaleSkillId);
                    GameData.Instance.AddBoughtBeforeUnlockSkillId(charSlackFemaleSkillId);
                    GameData.Instance.savePlayerData(true);
                }
            }
        }
        else if (GameData.Instance.Player.subscriptionData.isOpened != true)
        {
            //Character hasn't been unlocked yet ...

            string charSlackFemaleSkillId = ListConfig<CharacterSpecs, CharacterIds>.getSpecs(CharacterIds.CHARACTER_BLACK_MALE).CharacterSkill.Id;
            if (!GameData.Instance.GetBoughtSkillsIds().Contains(charSlackFemaleSkillId))
            {
                GameData.Instance.AddBoughtSkillId(charSlackFemaleSkillId);
                GameData.Instance.AddBoughtBeforeUnlockSkillId(charSlackFemaleSkillId);
                GameData.Instance.savePlayerData(true);
            }
        }
    }
}
