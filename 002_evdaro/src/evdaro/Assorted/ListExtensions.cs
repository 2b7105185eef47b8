using System;
using System.Collections.Generic;
using System.Linq;

namespace evdaro.Assorted
{
    public static class ListExtensions
    {
        /// <summary>
        /// The items from last to first, leaving the list itself as it is.
        /// </summary>
        public static IEnumerable<T> Reverse<T>(IEnumerable<T> list)
        {
            return Enumerable.Reverse(list);
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items.ToList())
                action(item);
        }

        /// <summary>
        /// The item after current. After the last item: the first one if loop, else default.
        /// When current is not in the list: the first one if firstIfNotFound, else default.
        /// </summary>
        public static T Next<T>(this IList<T> list, T current, bool loop, bool firstIfNotFound)
        {
            if (list == null || list.Count == 0)
                return default(T);

            int index = list.IndexOf(current);
            if (index < 0)
                return firstIfNotFound ? list[0] : default(T);
            if (index + 1 < list.Count)
                return list[index + 1];
            return loop ? list[0] : default(T);
        }

        /// <summary>
        /// Puts the items of the list in random order, in place.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Rnd.Next(i + 1);
                if (i != j)
                {
                    T item = list[i];
                    list[i] = list[j];
                    list[j] = item;
                }
            }
        }
    }
}
