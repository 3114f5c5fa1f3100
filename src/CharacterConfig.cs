/// <summary>
/// Holds the CharacterSpecs entries keyed by CharacterIds; it adds no behaviour of its own.
/// </summary>
public class CharacterConfig : ListConfig<CharacterSpecs, CharacterIds> {

}
