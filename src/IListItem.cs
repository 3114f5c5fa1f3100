using System;
using UnityEngine;

/*	A specs class for a ListConfig. Unity only supports serializing generics since 4.5.
	Since poolSize shouldn't need to be set in the subclasses very commonly it's put here.
	E.g.
	public class ItemSpecs : IListItem<ItemId>
	{
		public Item item;
	}
*/
[Serializable]
public class IListItem<T> {

	/// <summary>
	/// Written only by SetName from id, so it goes stale if id changes afterwards.
	/// </summary>
	[SerializeField]
	private string name;
	public T id;
	[Tooltip("Optional path to the prefab resource. Loaded when objects are pooled using createPools().")]
	public string resourcePath;
	/// <summary>
	/// Number of objects createPools makes. 0 or less means no pool for this item.
	/// </summary>
	public int poolSize;
	public int initialPoolSize;

	public void SetName() {
		name = id.ToString ();
	}
	
	public string GetName() {
		return name;
	}
}
