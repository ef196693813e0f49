/*
 * Wraps a List<T> behind both the generic and the non-generic list interfaces, forwarding storage
 * and lookup to the inner list and adding named helpers such as GetItem, SetItem, InsertAt and
 * CountItems. The inner list can be swapped with SetList or supplied through the implicit
 * conversion from List<T>, and enumeration goes through SourceEnumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions {
	public class ItemList<TItem> : IList<TItem>, IList
	{
		private List<TItem> items;

		public ItemList()
		{
			items = new List<TItem>();
		}

		public ItemList(int capacity)
		{
			items = new List<TItem>(capacity);
		}

		/// <summary>
		/// The wrapper shares the given list instead of copying it, so changes made through either
		/// one are seen by both; a null list converts to null.
		/// </summary>
		public static implicit operator ItemList<TItem>(List<TItem> list)
		{
			ItemList<TItem> result;
			if (list == null)
			{
				result = null;
			} else {
				ItemList<TItem> wrapper = new ItemList<TItem>();
				wrapper.SetList(list);
				result = wrapper;
			}
			return result;
		}

		public void SetCapacity(int capacity)
		{
			// List<T> throws ArgumentOutOfRangeException when the capacity is set below the
			// current count.
			items.Capacity = capacity;
		}

		public void Add(TItem item)
		{
			items.Add(item);
		}

		public void InsertAt(int index, TItem item)
		{
			items.Insert(index, item);
		}

		public void AddRange(ICollection<TItem> collection)
		{
			items.AddRange(collection);
		}

		public TItem GetItem(int index)
		{
			TItem result = this[index];
			return result;
		}

		public void SetItem(int index, TItem item)
		{
			this[index] = item;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			IEnumerator result = GetTypedEnumerator();
			return result;
		}

		IEnumerator<TItem> IEnumerable<TItem>.GetEnumerator()
		{
			IEnumerator<TItem> result = GetTypedEnumerator();
			return result;
		}

		public SourceEnumerator<TItem> GetTypedEnumerator()
		{
			SourceEnumerator<TItem> result = new SourceEnumerator<TItem>(this);
			return result;
		}

		/// <summary>
		/// Replaces the backing list by reference, and the previous list is no longer touched.
		/// </summary>
		public void SetList(List<TItem> list)
		{
			items = list;
		}

		public TItem this[int index]
		{
			get
			{
				// An out-of-range index throws ArgumentOutOfRangeException from List<T>.
				TItem result = items[index];
				return result;
			}
			set
			{
				items[index] = value;
			}
		}

		public int CountItems()
		{
			int result = items.Count;
			return result;
		}

		public TItem[] ToArray()
		{
			TItem[] result = ToArrayOf(typeof(TItem));
			return result;
		}

		public TItem[] ToArrayOf(Type type)
		{
			// Items are copied in list order into a new array sized to the current count.
			TItem[] result = new TItem[CountItems()];
			int i = 0;
			while (i < CountItems())
			{
				result[i] = GetItem(i);
				i++;
			}
			return result;
		}

		public bool Contains(TItem item)
		{
			bool result = items.Contains(item);
			return result;
		}

		public virtual void Clear()
		{
			items.Clear();
		}

		public int IndexOf(TItem item)
		{
			int result = items.IndexOf(item);
			return result;
		}

		public int Count
		{
			get
			{
				int result = CountItems();
				return result;
			}
		}

		public void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		public void CopyTo(TItem[] array, int arrayIndex)
		{
			items.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// The non-generic members forward to List&lt;T&gt;'s own IList implementation, so
		/// IList.Add with an item of the wrong type throws ArgumentException.
		/// </summary>
		bool IList.IsReadOnly
		{
			get
			{
				bool result = ((IList)items).IsReadOnly;
				return result;
			}
		}

		bool IList.IsFixedSize
		{
			get
			{
				bool result = ((IList)items).IsFixedSize;
				return result;
			}
		}

		object IList.this[int index]
		{
			get
			{
				object result = ((IList)items)[index];
				return result;
			}
			set
			{
				((IList)items)[index] = value;
			}
		}

		void IList.Remove(object item)
		{
			((IList)items).Remove(item);
		}

		void IList.Insert(int index, object item)
		{
			((IList)items).Insert(index, item);
		}

		int IList.IndexOf(object item)
		{
			int result = ((IList)items).IndexOf(item);
			return result;
		}

		bool IList.Contains(object item)
		{
			bool result = ((IList)items).Contains(item);
			return result;
		}

		int IList.Add(object item)
		{
			int result = ((IList)items).Add(item);
			return result;
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)items).CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				bool result = ((ICollection)items).IsSynchronized;
				return result;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				object result = ((ICollection)items).SyncRoot;
				return result;
			}
		}

		bool ICollection<TItem>.IsReadOnly
		{
			get
			{
				bool result = ((ICollection<TItem>)items).IsReadOnly;
				return result;
			}
		}

		/// <summary>
		/// Same as InsertAt: both insert before the item at index, and an index equal to the count
		/// appends.
		/// </summary>
		public void Insert(int index, TItem item)
		{
			items.Insert(index, item);
		}

		public bool Remove(TItem item)
		{
			bool result = items.Remove(item);
			return result;
		}

		/// <summary>
		/// List&lt;T&gt;.Sort is not stable, so items that compare equal may change order.
		/// </summary>
		public void Sort(Comparison<TItem> comparison)
		{
			items.Sort(comparison);
		}
	}
}
