using System.Collections.Generic;

namespace Valrolia
{
    public static class ListExtensions
    {
        /// <summary>Takes a random item out of the list and returns it.</summary>
        public static T RemoveRandom<T>(this List<T> list)
        {
            int index = UnityEngine.Random.Range(0, list.Count);
            T item = list[index];
            list.RemoveAt(index);
            return item;
        }

        /// <summary>Returns a random item of the list.</summary>
        public static T RandomItem<T>(this List<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
