/// <summary>
/// A skill group entry that lists equipment ids as its skills, plus the list config that stores
/// these entries.
/// </summary>
[System.Serializable]
public class SkillGroupSpecs : IListItem<SkillGroupIds> {
    public EquipmentIds[] skills;
}

public class SkillGroupConfig : ListConfig<SkillGroupSpecs, SkillGroupIds> {

}
