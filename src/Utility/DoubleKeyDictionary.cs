using System.Collections.Generic;

namespace Utility
{
    /// <summary>
    /// A dictionary addressed by a pair of keys; reading a missing pair throws KeyNotFoundException,
    /// setting one adds it.
    /// </summary>
    public class DoubleKeyDictionary<TKey1, TKey2, TValue>
    {
        private readonly Dictionary<TKey1, Dictionary<TKey2, TValue>> data = new Dictionary<TKey1, Dictionary<TKey2, TValue>>();

        public TValue this[TKey1 key1, TKey2 key2]
        {
            get { return data[key1][key2]; }
            set
            {
                Dictionary<TKey2, TValue> row;
                if (!data.TryGetValue(key1, out row))
                {
                    row = new Dictionary<TKey2, TValue>();
                    data.Add(key1, row);
                }
                row[key2] = value;
            }
        }

        public bool ContainsKey(TKey1 key1, TKey2 key2)
        {
            Dictionary<TKey2, TValue> row;
            return data.TryGetValue(key1, out row) && row.ContainsKey(key2);
        }
    }
}
