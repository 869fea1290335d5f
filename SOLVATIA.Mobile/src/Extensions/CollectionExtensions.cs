using System.Collections.Generic;

namespace SOLVATIA.Mobile.Extensions
{
    /// <summary>
    /// Range operations for any collection, including ObservableCollection, which raises one
    /// change event per item.
    /// </summary>
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Clears the collection, then adds the items.
        /// </summary>
        public static void ReplaceRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            collection.Clear();
            collection.AddRange(items);
        }
    }
}
