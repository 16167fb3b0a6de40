// Stand-in for UdpKit.Map (Photon Bolt / UdpKit): the session map handed to SessionListUpdated.
using System.Collections;
using System.Collections.Generic;

namespace UdpKit
{
    public class Map<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        readonly Dictionary<TKey, TValue> m_Items = new Dictionary<TKey, TValue>();
        readonly List<TKey> m_Order = new List<TKey>();

        public int Count { get { return m_Items.Count; } }

        public TValue this[TKey key] { get { return m_Items[key]; } }

        public bool ContainsKey(TKey key) { return m_Items.ContainsKey(key); }

        public bool TryFind(TKey key, out TValue value) { return m_Items.TryGetValue(key, out value); }

        public Map<TKey, TValue> Add(TKey key, TValue value)
        {
            if (!m_Items.ContainsKey(key)) m_Order.Add(key);
            m_Items[key] = value;
            return this;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            foreach (TKey key in m_Order) yield return new KeyValuePair<TKey, TValue>(key, m_Items[key]);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
