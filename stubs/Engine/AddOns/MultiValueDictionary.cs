// Stand-in for Candlelight's MultiValueDictionary: a list of values per key; reading a missing key gives a new empty list kept under it.
using System.Collections.Generic;

namespace Candlelight
{
    public class MultiValueDictionary<TKey, TValue>
    {
        readonly Dictionary<TKey, List<TValue>> lists = new Dictionary<TKey, List<TValue>>();

        public List<TValue> this[TKey key]
        {
            get
            {
                List<TValue> list;
                if (!lists.TryGetValue(key, out list))
                {
                    list = new List<TValue>();
                    lists[key] = list;
                }
                return list;
            }
        }

        public void Clear()
        {
            lists.Clear();
        }
    }
}
