using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ConclaveApp.Helpers
{
    /// <summary>
    /// An ObservableCollection that knows its items by a key, so two instances of the same thing
    /// (same key) count as one.
    /// </summary>
    public class ObservableCollectionWithHash<T> : ObservableCollection<T>
    {
        readonly Func<T, string> getKey;
        readonly HashSet<string> keys = new HashSet<string>();

        public ObservableCollectionWithHash(Func<T, string> GetKey)
        {
            getKey = GetKey;
        }

        public bool IsItemPresentInCollection(T item) => item != null && keys.Contains(getKey(item));

        /// <summary>
        /// Adds the item, or removes the item with the same key when one is present.
        /// </summary>
        public void AddOrRemoveItem(T item)
        {
            if (item == null)
                return;
            var key = getKey(item);
            if (keys.Contains(key))
                Remove(this.First(x => getKey(x) == key));
            else
                Add(item);
        }

        // Keys change before the base raises CollectionChanged, so handlers see them current.
        protected override void InsertItem(int index, T item)
        {
            keys.Add(getKey(item));
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            keys.Remove(getKey(this[index]));
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            keys.Remove(getKey(this[index]));
            keys.Add(getKey(item));
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            keys.Clear();
            base.ClearItems();
        }
    }
}
