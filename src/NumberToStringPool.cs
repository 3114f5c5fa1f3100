using System.Collections.Generic;

/// <summary>
/// Cache of the decimal strings for non-negative ints, so displaying numbers does not allocate a
/// new string each frame.
/// </summary>
public class NumberToStringPool
{
	#region singleton
	public static NumberToStringPool Get { get; } = new NumberToStringPool();
	#endregion
	private readonly List<string> poolList;
	private const int initialPoolLimit = 500;

	private NumberToStringPool()
	{
		poolList = new List<string>(initialPoolLimit + 1);

		// init the list with the first X numbers - probably will never get above this but if so we'll extend at the end of the class with [x]
		for (int i = 0; i <= initialPoolLimit; i++)
		{
			poolList.Add(System.Convert.ToString(i));
		}
	}

	/// <summary>
	/// Asking for a large index fills every number up to it, which makes memory grow with the
	/// index. A negative index throws.
	/// </summary>
	public string this[int index]
	{
		get
		{
			// do we have this value in the cache already?
			if (index < poolList.Count)
			{
				return poolList[index];
			}

			// if not, calculate the new value, add it to the cache and then return it
			for (int i = poolList.Count; i <= index; i++)
			{
				poolList.Add(System.Convert.ToString(i));
			}

			return poolList[index];
		}
	}
}
