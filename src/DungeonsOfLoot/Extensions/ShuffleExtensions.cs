using System.Collections.Generic;

namespace DungeonsOfLoot.Extensions
{
    /// <summary>
    /// A shuffled sequence of a query comes from System.Linq's Enumerable.Shuffle.
    /// </summary>
    public static class ShuffleExtensions
    {
        /// <summary>
        /// Reorders the list itself (Fisher-Yates with Unity's Random).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
