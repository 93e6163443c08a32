using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects
{
    /// <summary>
    /// Class that encapsulates a generic list, T must implement the INotifyPropertyChanged interface
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Description("Class that encapsulates a generic list, T must implement the INotifyPropertyChanged interface")]
    public class SyradexList<T> : IEnumerable<T>
    {
        #region private members

        /// <summary>
        /// Snapshot taken at construction. CancelChanges restores it, and Add uses it to tell a
        /// re-added original (Updated) from a new item (Created).
        /// </summary>
        private List<T> _itemsOriginal;
        private List<T> _items;

        /// <summary>
        /// Parallel to _items: _state[i] belongs to _items[i]. Every add, remove or replace must
        /// change both lists together.
        /// </summary>
        private List<ListItemState> _state;

        /// <summary>
        /// Items removed since the last CancelChanges. Add takes an item back out of here.
        /// </summary>
        private List<T> _deleted;

        private static readonly ILog _log = LogManager.GetLogger(typeof(SyradexList<T>));

        #endregion

        #region properties

        [Description("List of items")]
        public List<T> Items
        {
            get
            {
                return this._items;
            }
            private set
            {
            }
        }

        [Description("List of deleted items")]
        public List<T> Deleted
        {
            get
            {
                return this._deleted;
            }
            set
            {
            }
        }

        [Description("List of created items")]
        public List<T> Created
        {
            get
            {
                // IndexOf finds the first equal item, so duplicates all report that item's state.
                // Each lookup scans the list, so this getter grows quadratically.
                var newItems = _items.Where(f => _state[_items.IndexOf(f)] == ListItemState.Created);
                return newItems.ToList();
            }
            set
            {
            }
        }

        [Description("List of updated items")]
        public List<T> Updated
        {
            get
            {
                var updatedItems = _items.Where(f => _state[_items.IndexOf(f)] == ListItemState.Updated);
                return updatedItems.ToList();
            }
            set
            {
            }
        }

        [Description("Count of items")]
        public int Count
        {
            get { return this._items.Count; }
            private set { }
        }
        #endregion

        #region ctor

        /// <summary>
        /// Starts with an empty snapshot, so every item added later counts as Created.
        /// </summary>
        public SyradexList()
        {
            this._items = new List<T>();
            this._itemsOriginal = new List<T>();
            this._state = new List<ListItemState>();
            this._deleted = new List<T>();
        }

        public SyradexList(List<T> source)
        {
            this._items = new List<T>();
            this._state = new List<ListItemState>();
            this._deleted = new List<T>();


            // add all items to the list
            foreach (var item in source)
            {
                // Each item must implement INotifyPropertyChanged. Otherwise the as-cast yields
                // null and the subscription below throws.
                _items.Add(item);
                _state.Add(ListItemState.Unchanged);
                // make sure we monitor state changes
                (item as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(SyradexList_PropertyChanged);
            }

            // The snapshot holds the same references. CancelChanges restores membership and order,
            // not property values changed on the items.
            this._itemsOriginal = new List<T>(this._items);
        }

        #endregion

        /// <summary>
        /// Reverts all the _items back to their initial state and clears all statuses
        /// </summary>
        public void CancelChanges()
        {
            this._deleted.Clear();
            // Handlers are detached from the current items before the swap and reattached after.
            // An item in both lists ends up with exactly one subscription.
            foreach (var item in this._items)
                (item as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(SyradexList_PropertyChanged);
            this._items = new List<T>(this._itemsOriginal);
            this._state = Enumerable.Repeat(ListItemState.Unchanged, this._items.Count).ToList();
            foreach (var item in this._items)
                (item as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(SyradexList_PropertyChanged);
        }

        /// <summary>
        /// Marks every item Unchanged but keeps Deleted and the original snapshot.
        /// </summary>
        public void ResetItemsState()
        {
            for (int i = 0; i < _state.Count; i++)
            {
                _state[i] = ListItemState.Unchanged;
            }
        }
        /// <summary>
        /// Adds an item to the list and updates it's state accordingly
        /// </summary>
        /// <param name="item"></param>
        public void Add(T item)
        {
            // if the user is adding something back after it has been deleted
            // we don't want the deleted to be submitted
            if (this._deleted.Contains(item))
            {
                this._deleted.Remove(item);
            }

            // add item and set it's state to created, or updated if it is an original item
            try
            {
                this._items.Add(item);
                // An original that was removed and added back becomes Updated, not Unchanged.
                this._state.Add(this._itemsOriginal.Contains(item) ? ListItemState.Updated : ListItemState.Created);
            }
            catch (ArgumentException ex)
            {
                _log.Debug(ex.Message, ex);
                throw new Exception("Item already belongs to this collection. Item's state is: " + _state[_items.IndexOf(item)].ToString() + ".");
            }
            // make sure the object monitors property changes
            (item as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(SyradexList_PropertyChanged);
        }

        /// <summary>
        /// Updates the state of the menu item if some property is changed
        /// and adds it to the list of changed objects
        /// </summary>
        private void SyradexList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            T send = (T)sender;
            // Only Unchanged moves to Updated, so a Created item stays Created when edited.
            if (this._state[this._items.IndexOf(send)] == ListItemState.Unchanged)
            {
                this._state[this._items.IndexOf(send)] = ListItemState.Updated;
            }
        }

        /// <summary>
        /// Removes an item from the list and adds it to the deleted List
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(T item)
        {
            // The index is taken before Remove, which shifts later items. List.Remove drops the
            // first equal item, the same one IndexOf found.
            int i = this._items.IndexOf(item);
            if (this._items.Remove(item))
            {
                this._state.RemoveAt(i);
                (item as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(SyradexList_PropertyChanged);
                // A Created item that is removed also lands in Deleted.
                this._deleted.Add(item);
                return true;
            }
            return false;
        }

        public bool Contains(T item)
        {
            return this._items.Contains(item);
        }

        public T this[int i]
        {
            get { return this._items[i]; }
            set
            {
                (this._items[i] as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(SyradexList_PropertyChanged);
                this._items[i] = value;
                (value as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(SyradexList_PropertyChanged);
                // A replaced slot keeps a Created or Updated state, and the replaced item is not
                // added to Deleted.
                if (this._state[i] == ListItemState.Unchanged)
                {
                    this._state[i] = ListItemState.Updated;
                }
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this._items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._items.GetEnumerator();
        }
    }
}
