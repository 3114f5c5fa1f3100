/// <summary>
/// A serializable pool entry that adds no fields to its base item type.
/// </summary>
[System.Serializable]
public class PoolSpecs : IListItem<PoolIds> {

}
