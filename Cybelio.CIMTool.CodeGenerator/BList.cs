using System;
using System.Collections.Generic;
using System.Linq;

namespace Cybelio.CIMTool.CodeGenerator
{
    /// <summary>
    /// Represents a <see cref="KeyValuePair&lt;TKey,TItem&gt;"/> that can be queried
    /// on the key value/index.
    /// </summary>
    /// <typeparam name="TKey">The key type</typeparam>
    /// <typeparam name="TItem">The item type</typeparam>
    public class BListEntry<TKey, TItem>
    {
        TKey key;
        TItem item;

        /// <summary>
        /// Creates a new <see cref="BListEntry&lt;TKey,TItem&gt;"/> instance
        /// </summary>
        /// <param name="k">The key to associate with an item</param>
        /// <param name="i">The item the key refers to</param>
        public BListEntry(TKey k, TItem i)
        {
            key = k;
            item = i;
        }

        /// <summary>
        /// Gets or sets the key this entry represents.
        /// </summary>
        public TKey Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }
        /// <summary>
        /// Gets or sets the item this entry refers to.
        /// </summary>
        public TItem Item
        {
            get
            {
                return item;
            }
            set
            {
                item = value;
            }
        }
    }


    /// <summary>
    /// Represents a list of key/item pairs that are sorted by the key
    /// and is accessible both by key and index-based lookup.
    /// </summary>
    /// <typeparam name="TKey">The obligatory key type</typeparam>
    /// <typeparam name="TItem">The desired item type</typeparam>
    /// <remarks>
    /// <para>
    /// List is very similar to <see cref="SortedList&lt;TKey,TValue&gt;"/>, in
    /// that both classes represent collections of key/value (item) pairs
    /// that are sorted by key and are accessible by key and by zero-based 
    /// indexes.
    /// </para>
    /// <para>
    /// Apart from being accesible by zero-based indexes <see cref="BList&lt;TKey,TItem&gt;"/> also
    /// implements the <see cref="IList&lt;T&gt;"/> and <see cref="ICollection&lt;T&gt;"/> interfaces.
    /// </para>
    /// </remarks>
    public class BList<TKey, TItem> : IList<BListEntry<TKey, TItem>> where TKey : IComparable<TKey>
    {
        /// <summary>
        /// Entries are kept in ascending key order at all times, because Add, Find and SetByIndex
        /// all locate entries by binary search with the entry comparer.
        /// </summary>
        List<BListEntry<TKey, TItem>> items;
        /// <summary>
        /// Cached projection of the entry keys, rebuilt on demand by Keys; every mutating member,
        /// and every member that hands out entries, sets it to null so it can't go stale.
        /// </summary>
        List<TKey> keys;
        /// <summary>
        /// Cached projection of the entry items, rebuilt on demand by Values and cleared together
        /// with keys on every mutation and whenever entries, whose items can be set, are handed out.
        /// </summary>
        List<TItem> values;
        EntryComparer comparer;


        /// <summary>
        /// Default key comparer that defers to TKey's own IComparable ordering; a null key will
        /// throw when CompareTo is called on it.
        /// </summary>
        private class KeyComparer : IComparer<TKey>
        {
            public int Compare(TKey x, TKey y)
            {
                return x.CompareTo(y);
            }
        }

        /// <summary>
        /// Orders entries only by key, so two entries with equal keys compare as equal whatever
        /// their items hold.
        /// </summary>
        private class EntryComparer : IComparer<BListEntry<TKey, TItem>>
        {
            IComparer<TKey> keyComparer;
            public EntryComparer(IComparer<TKey> keyComparer)
            {
                this.keyComparer = keyComparer;
            }
            #region Implementation of IComparer<BListEntry<TKey,TItem>>
            public int Compare(BListEntry<TKey, TItem> x, BListEntry<TKey, TItem> y)
            {
                return keyComparer.Compare(x.Key, y.Key);
            }
            #endregion
        }



        /// <summary>
        /// Creates a new <see cref="BList&lt;TKey,TItem&gt;"/> instance
        /// that uses the <see cref="IComparable&lt;TKey&gt;"/> interface 
        /// to determine the key sort order.
        /// </summary>
        public BList()
        {
            items = new List<BListEntry<TKey, TItem>>();
            comparer = new EntryComparer(new KeyComparer());
        }
        /// <summary>
        /// Creates a new <see cref="BList&lt;TKey,TItem&gt;"/> instance
        /// that uses the provided <paramref name="keyComparer"/> to 
        /// determine the key sort order
        /// </summary>
        /// <param name="keyComparer">The <see cref="IComparer&lt;TKey&gt;"/> implementation used to maintain sort order.</param>
        public BList(IComparer<TKey> keyComparer)
        {
            items = new List<BListEntry<TKey, TItem>>();
            comparer = new EntryComparer(keyComparer);
        }


        /// <summary>
        /// Adds an entry with the provided <paramref name="key"/> and associated with the 
        /// <see cref="item"/>.
        /// </summary>
        /// <param name="key">The entry key to add.</param>
        /// <param name="item">An item to associate with the key.</param>
        /// <returns>The index of the added entry</returns>
        public int Add(TKey key, TItem item)
        {
            BListEntry<TKey, TItem> newEntry = new BListEntry<TKey, TItem>(key, item);
            // A negative result is the bitwise complement of the insertion point; for example,
            // with keys 1 and 5 stored, adding 3 returns -2, and ~(-2) is 1.
            int index = items.BinarySearch(newEntry, comparer);
            if ( index < 0 )
            {
                // The cached Keys and Values lists are dropped before the insert so the next read
                // rebuilds them in the new order.
                keys = null;
                values = null;
                index = ~index;
                items.Insert(index, newEntry);
                return index;
            }
            // Duplicate keys are rejected, so every key appears at most once in the list.
            throw new ArgumentException(string.Format("The collection already contains an element with key:{0}", key));
        }




        /// <summary>
        /// Finds the key stored in the collection. If no matching key
        /// is found the method returns the default value of <see cref="TItem"/>.
        /// </summary>
        /// <param name="key">A key value to find.</param>
        /// <returns>The <see cref="TItem"/> associated with the provided key.</returns>
        public TItem Find(TKey key)
        {
            // A probe entry carrying only the key is enough, because the comparer ignores the
            // item.
            BListEntry<TKey, TItem> probe = new BListEntry<TKey, TItem>(key, default(TItem));
            int index = items.BinarySearch(probe, comparer);
            if (index >= 0)
            {
                return items[index].Item;
            }
            // A missing key is indistinguishable from a key stored with the default item, such as
            // null for reference types.
            return default(TItem);
        }

        /// <summary>
        /// Set the value of the provided <paramref name="key"/>, by
        /// setting the <see cref="index"/> first. An exception will
        /// be thrown if the provided index doesn't match the index
        /// the <paramref name="key"/> resolves to.
        /// </summary>
        /// <param name="index">The index to set</param>
        /// <param name="key">The key to validate and set</param>
        /// <param name="item">The value to set.</param>
        public void SetByIndex(int index, TKey key, TItem item)
        {
            BListEntry<TKey, TItem> newEntry = new BListEntry<TKey, TItem>(key, item);
            // An absent key resolves to its insertion point, where the new entry is inserted; the
            // caller's index must equal that position or the call throws.
            int tmpIndex = items.BinarySearch(newEntry, comparer);
            bool found = tmpIndex >= 0;
            if (!found)
            {
                tmpIndex = ~tmpIndex;
            }
            if (tmpIndex != index)
            {
                throw new System.Exception("Invalid index");
            }
            keys = null;
            values = null;
            // The whole entry is replaced, so earlier references to the old BListEntry no longer
            // reach the list.
            if (found)
            {
                items[tmpIndex] = newEntry;
            }
            else
            {
                items.Insert(tmpIndex, newEntry);
            }
        }

        /// <summary>
        /// Determines the index of a given entry in the list. The entry
        /// is an exact match, including both the key and the item.
        /// </summary>
        /// <param name="item">The entry to locate in the list.</param>
        /// <returns></returns>
        public int IndexOf(BListEntry<TKey, TItem> item)
        {
            // Uses List.IndexOf with the entry's default equality, which for this class is
            // reference identity, not key equality.
            return items.IndexOf(item);
        }

        #region "Insert not supported"

        /// <summary>
        /// Positional insertion is refused because it could break the key sort order.
        /// </summary>
        void IList<BListEntry<TKey, TItem>>.Insert(int index, BListEntry<TKey, TItem> item)
        {
            throw new NotSupportedException("Insert");
        }

        #endregion

        /// <summary>
        /// Removes the entry at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the entry to remove.</param>
        public void RemoveAt(int index)
        {
            // Removing an entry cannot disturb the order of the rest, so only the caches need
            // clearing.
            items.RemoveAt(index);
            keys = null;
            values = null;
        }

        /// <summary>
        /// Gets the <see cref="TItem">element</see> (the value) at the
        /// provided zero-based index in the sorted list.
        /// </summary>
        /// <param name="index"></param>
        /// <returns>The <see cref="TItem">element</see> (the value) at the
        /// provided zero-based index in the sorted list.</returns>
        public TItem this[int index]
        {
            get
            {
                return items[index].Item;
            }
        }

        /// <summary>
        /// Gets the <see cref="TItem">element</see> (the value) at the
        /// provided zero-based index in the sorted list.
        /// </summary>
        /// <param name="index"></param>
        /// <returns>The <see cref="TItem">element</see> (the value) at the
        /// provided zero-based index in the sorted list.</returns>
        public TItem GetByIndex(int index)
        {
            return items[index].Item;
        }

        /// <summary>
        /// Gets value associated with the given key.
        /// </summary>
        /// <param name="key">The key whose value to get.</param>
        /// <returns>The value associated with the key.</returns>
        public TItem this[TKey key]
        {
            get
            {
                return Find(key);
            }
        }

        /// <summary>
        /// Gets the key at the provided zero-based index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public TKey GetKey(int index)
        {
            return items[index].Key;
        }

        #region "set this[int index] not supported"

        /// <summary>
        /// Read-only through IList; assigning an entry by index could break the sort order, so use
        /// SetByIndex instead.
        /// </summary>
        BListEntry<TKey, TItem> IList<BListEntry<TKey, TItem>>.this[int index]
        {
            get
            {
                keys = null;
                values = null;
                return items[index];
            }
            set
            {
                throw new NotSupportedException("this[int index] = value");
            }
        }

        #endregion


        /// <summary>
        /// Adding through ICollection is refused; use Add(key, item), which keeps the order and
        /// checks for duplicate keys.
        /// </summary>
        void ICollection<BListEntry<TKey, TItem>>.Add(BListEntry<TKey, TItem> item)
        {
            throw new NotSupportedException("Add");
        }

        /// <summary>
        /// Removes all the entries from the collection
        /// </summary>
        public void Clear()
        {
            items.Clear();
            keys = null;
            values = null;
        }

        /// <summary>
        /// Determines whether an element is in the collection.
        /// </summary>
        /// <param name="item">The entry to locate in the list. The value may be NULL</param>
        /// <returns>true if item is found in the <see cref="BList&lt;TKey,TItem&gt;"/>; otherwise, false.</returns>
        public bool Contains(BListEntry<TKey, TItem> item)
        {
            // Matches by entry reference, not by key; use Find to test for a key.
            return items.Contains(item);
        }

        /// <summary>
        /// Copies the <see cref="BList&lt;TKey,TItem&gt;"/> instance elements to an existing
        /// one-dimensional <see cref="Array"></see>, starting at the specified target index.
        /// </summary>
        /// <param name="array">The target <see cref="Array"></see> the <see cref="BList&lt;TKey,TItem&gt;"/> instance elements
        /// are to be copied.</param>
        /// <param name="arrayIndex">The index in the target <paramref name="array"/> at which copying begins.</param>
        public void CopyTo(BListEntry<TKey, TItem>[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of entries in the <see cref="BList&lt;TKey,TItem&gt;"/> instance.
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }
        /// <summary>
        /// Returns a <c>false</c> as <see cref="BList&lt;TKey,TItem&gt;"/> instances
        /// are not readonly once created.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the first <see cref="element"/> that matches provided <paramref name="item"/>
        /// from this <see cref="BList&lt;TKey,TItem&gt;"/> instance.
        /// </summary>
        /// <param name="item">The entry to remove from the list.</param>
        /// <returns>true if item is successfully removed; otherwise, false. This method also returns false if item was not found in the <see cref="BList&lt;TKey,TItem&gt;"/> instance.</returns>
        public bool Remove(BListEntry<TKey, TItem> item)
        {
            // The caches are cleared even when nothing is removed, which only costs a rebuild on
            // the next read.
            keys = null;
            values = null;
            // Matches by entry reference, so an entry newly built with the same key and item is
            // not found.
            return items.Remove(item);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An <see cref="IEnumerator&lt;TNamedObjectType&gt;"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<BListEntry<TKey, TItem>> GetEnumerator()
        {
            keys = null;
            values = null;
            return items.GetEnumerator();
        }
        /// <summary>
        /// The non-generic enumerator walks the same sorted entry order.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        /// <summary>
        /// Gets the list of all values.
        /// </summary>
        public IList<TItem> Values
        {
            get
            {
                if (null == values)
                {
                    values = new List<TItem>();
                    foreach (var item in items)
                    {
                        values.Add(item.Item);
                    }
                }
                // The returned list is the cache itself, so changes made to it are not written
                // back to the entries and are lost at the next mutation.
                return values;
            }
        }

        /// <summary>
        /// Gets the list of all keys.
        /// </summary>
        public IList<TKey> Keys
        {
            get
            {
                if (null == keys)
                {
                    keys = new List<TKey>();
                    foreach (var item in items)
                    {
                        keys.Add(item.Key);
                    }
                }
                // Like Values, this is a rebuilt snapshot in key order, not a live view.
                return keys;
            }
        }
    }
}
