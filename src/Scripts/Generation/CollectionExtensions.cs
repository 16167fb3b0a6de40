using System.Collections.Generic;

namespace Extensions
{
    public static class CollectionExtensions
    {
        // one element drawn at random; default when the list is empty
        public static T RandomItem<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
                return default(T);
            return list[list.Count == 1 ? 0 : UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
