using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns a skill card into each child container; the first shows the displayed skill, the others a random rarity
/// </summary>
public class SkillCardsSpawner : MonoBehaviour
{
    /// <summary>
    /// Prefab must carry a SkillCardHandler.
    /// </summary>
    public GameObject SkillCardPrefab;

    public Skill DisplayedSkill;

    public List<RarityIds> Rarities;

    /// <summary>
    /// Container count comes from the children present at Awake; an empty Rarities list throws when
    /// there is more than one child.
    /// </summary>
    public void Awake()
    {
        int childCount = transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform container = transform.GetChild(i);
            GameObject skillCard = Instantiate(SkillCardPrefab, container, false);
            skillCard.name = "SkillCard";

            SkillCardHandler skillCardHandler = skillCard.GetComponent<SkillCardHandler>();
            if (i == 0)
            {
                skillCardHandler.SetSkillNoStats(DisplayedSkill);
            }
            else
            {
                // Random.Range with ints excludes the upper bound, so every index is valid.
                RarityIds rarity = Rarities[Random.Range(0, Rarities.Count)];
                skillCardHandler.SetSkillOnlyRarity(ListConfig<RaritySpecs, RarityIds>.getSpecs(rarity));
            }
        }
    }
}
