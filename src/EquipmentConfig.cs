/// <summary>
/// A list config holding EquipmentSpecs entries, each keyed by EquipmentIds.
/// </summary>
public class EquipmentConfig : ListConfig<EquipmentSpecs, EquipmentIds> {

}
