/// <summary>
/// Shorthand config lookups on ids, e.g. GameData.Instance.footstepsSoundId.getSpecs().
/// </summary>
public static class SpecsExtensions {

    public static SoundSpecs getSpecs(this SoundIds id) {
        return ListConfig<SoundSpecs, SoundIds>.getSpecs(id);
    }

    public static WeaponSpecs getSpecs(this WeaponIds id) {
        return ListConfig<WeaponSpecs, WeaponIds>.getSpecs(id);
    }
}
