/// <summary>
/// Holds the RaritySpecs entries (upgrade cards, prices, XP, colours and reveal sounds) keyed by
/// RarityIds.
/// </summary>
public class RarityConfig : ListConfig<RaritySpecs, RarityIds> {

}
