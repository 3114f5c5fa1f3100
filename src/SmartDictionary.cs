/*
 * Dictionary wrapper whose indexer returns the default value for missing keys instead of throwing,
 * and whose setter either adds or overwrites.
 */
using System.Collections.Generic;

public class SmartDictionary<K, V>
{
	private Dictionary<K, V> internalDictionary = new Dictionary<K, V>();

	public V this[K key]
	{
		get
		{
			if( internalDictionary.ContainsKey( key ) )
			{
				return internalDictionary[key];
			}
			else
			{
				// For example, 0 for int values and null for reference types.
				return default;
			}
		}
		set
		{
			if( internalDictionary.ContainsKey( key ) )
			{
				internalDictionary[key] = value;
			}
			else
			{
				internalDictionary.Add( key, value );
			}
		}
	}
}
