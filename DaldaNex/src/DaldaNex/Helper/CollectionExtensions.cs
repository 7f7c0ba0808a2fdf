/*
 * Extends ObservableCollection with SetRange, which clears the collection and then adds each item
 * in order. A null source leaves it empty, and the Clear and each Add raise their own change
 * notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DaldaNex.Helper
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// 用 items 替换集合的全部内容；items 为 null 时清空
        /// </summary>
        public static void SetRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            collection.Clear();
            if (items == null)
                return;
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
