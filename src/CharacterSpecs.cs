using UnityEngine;

[System.Serializable]
public class CharacterSpecs : IListItem<CharacterIds> {
    /// <summary>
    /// The weapon the character fights with.
    /// </summary>
    public WeaponIds WeaponIds = WeaponIds.ASSAULT_RIFLE;
    /// <summary>
    /// The skill asset that stands for the character in shop, upgrades and unlocks. Its Id is the
    /// character id's name, so getIdByStringId(skill.Id) finds the character again.
    /// </summary>
    public Skill CharacterSkill;
    /// <summary>
    /// Props CharacterLoader puts on the menu and fail screen models.
    /// </summary>
    public CharacterAttachment[] CharacterAttachments;
}

[System.Serializable]
public class CharacterAttachment {
    /// <summary>
    /// Part of the name of the model's transform the prefab is parented to.
    /// </summary>
    public string AttachTransformName;
    public GameObject Prefab;
}
