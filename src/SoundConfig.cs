/// <summary>
/// Holds the SoundSpecs entries keyed by SoundIds; AudioManager and the players of sounds look them
/// up through ListConfig.getSpecs.
/// </summary>
public class SoundConfig : ListConfig<SoundSpecs, SoundIds> {

}
