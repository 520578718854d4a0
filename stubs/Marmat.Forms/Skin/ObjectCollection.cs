// Stand-in for the Marmat.Forms control library (not obtainable), written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Marmat.Forms.Skin
{
    /// <summary>
    /// Item list of ListBox and LayoutView; every change repaints the owner.
    /// </summary>
    public class ObjectCollection : IList
    {
        private readonly List<object> items = new List<object>();
        private readonly Action changed;

        internal ObjectCollection(Action changed)
        {
            this.changed = changed;
        }

        /// <summary>
        /// Told of an item replaced through the indexer (old, new), so a selection can follow it.
        /// </summary>
        internal Action<object, object> Replaced;

        public object this[int index]
        {
            get => this.items[index];
            set { var old = this.items[index]; this.items[index] = value; this.Replaced?.Invoke(old, value); this.changed(); }
        }

        public int Count => this.items.Count;

        public int Add(object item)
        {
            this.items.Add(item);
            this.changed();
            return this.items.Count - 1;
        }

        public void AddRange(IEnumerable items)
        {
            foreach (var item in items)
                this.items.Add(item);
            this.changed();
        }

        public void Insert(int index, object item)
        {
            this.items.Insert(index, item);
            this.changed();
        }

        public void Remove(object item)
        {
            if (this.items.Remove(item))
                this.changed();
        }

        public void RemoveAt(int index)
        {
            this.items.RemoveAt(index);
            this.changed();
        }

        public void Clear()
        {
            this.items.Clear();
            this.changed();
        }

        public bool Contains(object item) => this.items.Contains(item);

        public int IndexOf(object item) => this.items.IndexOf(item);

        public void CopyTo(Array array, int index) => ((ICollection)this.items).CopyTo(array, index);

        public IEnumerator GetEnumerator() => this.items.GetEnumerator();

        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;
    }
}
