/*
 * Wraps a List<T> behind the generic and non-generic list interfaces plus get, set and count
 * helper methods. Every operation forwards to the one backing list. That list can be swapped by
 * reference through SetList or an implicit conversion from List<T>, so the wrapper and that list
 * then share all changes. Enumeration goes through ItemEnumerator, built on the wrapper itself.
 */
namespace SqlFunctions {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class RecordList<T>: IList<T>, IList, IEnumerable<T> {
		/// <summary>
		/// Backing store for every member; replaced, not copied, by SetList.
		/// </summary>
		private List<T> list;
	
		#region Constructors
	
		public RecordList() {
			this.list = new List<T>();
		}
	
		public RecordList(int capacity) {
			this.list = new List<T>(capacity);
		}
	
		#endregion
	
	
		#region Operators
	
		/// <summary>
		/// A null list converts to null; otherwise the result wraps the same List&lt;T&gt;
		/// instance, so an item added through either one is visible in the other.
		/// </summary>
		public static implicit operator RecordList<T>(List<T> source) {
			RecordList<T> result;
			if (source == null) {
				return null;
			} else {
				result = new RecordList<T>();
				result.SetList(source);
				return result;
			}
		}
	
		/// <summary>
		/// Hands back the backing list itself, not a copy.
		/// </summary>
		public static implicit operator List<T>(RecordList<T> source) {
			List<T> result;
			result = source.GetList();
			return result;
		}
	
		#endregion
		
		
		#region Methods
	
		public void Add(T item) {
			this.list.Add(item);
		}
	
		public void InsertAt(int index, T item) {
			this.list.Insert(index, item);
		}
	
		public void AddRange(ICollection<T> values) {
			this.list.AddRange(values);
		}
	
		public T GetAt(int index) {
			return this[index];
		}
	
		public void SetAt(int index, T item) {
			this[index] = item;
		}
	
		/// <summary>
		/// Both enumerator interfaces return the same ItemEnumerator type, which is given this
		/// wrapper rather than the backing list.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			return this.CreateEnumerator();
		}
	
		IEnumerator<T> IEnumerable<T>.GetEnumerator() {
			return this.CreateEnumerator();
		}
	
		public ItemEnumerator<T> CreateEnumerator() {
			return new ItemEnumerator<T>(this);
		}
	
		public void SetList(List<T> source) {
			this.list = source;
		}
	
		public List<T> GetList() {
			return this.list;
		}
		
		#endregion
		
		#region Properties
	
		public T this[int index] {
			get {
				return this.list[index];
			}
			set {
				this.list[index] = value;
			}
		}
	
		public int CountItems() {
			return this.list.Count;
		}
	
		#endregion
	
	
		
		#region Methods
	
		public T[] ToArray() {
			return this.ToTypedArray(typeof(T));
		}
	
		/// <summary>
		/// Copies items by index into a new array sized to the current count; three items give a
		/// T[3] with indexes 0 to 2 in list order.
		/// </summary>
		public T[] ToTypedArray(Type elementType) {
			T[] result = new T[this.CountItems()];
			for (int index = 0; index < this.CountItems(); index++) {
				result[index] = this.GetAt(index);
			}
			return result;
		}
	
		public bool Contains(T item) {
			return this.list.Contains(item);
		}
	
		public virtual void Clear() {
			this.list.Clear();
		}
	
		public int IndexOf(T item) {
			return this.list.IndexOf(item);
		}
	
		/// <summary>
		/// Same value as CountItems, exposed for the collection interfaces.
		/// </summary>
		public int Count {
			get {
				return this.CountItems();
			}
		}
	
		public void RemoveAt(int index) {
			this.list.RemoveAt(index);
		}
	
		public void CopyTo(T[] array, int arrayIndex) {
			this.list.CopyTo(array, arrayIndex);
		}
	
		#endregion
		
		
		
		
		#region IList メンバ
	
		/// <summary>
		/// The explicit non-generic members forward to the backing list cast to IList or
		/// ICollection, so adding, inserting or setting a value of the wrong type is rejected by
		/// List&lt;T&gt; with an ArgumentException.
		/// </summary>
		bool IList.IsReadOnly {
			get {
				return ((IList)this.list).IsReadOnly;
			}
		}
	
		bool IList.IsFixedSize {
			get {
				return ((IList)this.list).IsFixedSize;
			}
		}
	
		object IList.this[int index] {
			get {
				return ((IList)this.list)[index];
			}
			set {
				((IList)this.list)[index] = value;
			}
		}
	
	
		void IList.Remove(object value) {
			((IList)this.list).Remove(value);
		}
	
		void IList.Insert(int index, object value) {
			((IList)this.list).Insert(index, value);
		}
	
		int IList.IndexOf(object value) {
			return ((IList)this.list).IndexOf(value);
		}
	
		bool IList.Contains(object value) {
			return ((IList)this.list).Contains(value);
		}
	
		int IList.Add(object value) {
			return ((IList)this.list).Add(value);
		}
	
		#endregion
	
		#region ICollection メンバ
	
		void ICollection.CopyTo(Array array, int index) {
			((ICollection)this.list).CopyTo(array, index);
		}
	
		bool ICollection.IsSynchronized {
			get {
				return ((ICollection)this.list).IsSynchronized;
			}
		}
	
		object ICollection.SyncRoot {
			get {
				return ((ICollection)this.list).SyncRoot;
			}
		}
	
		#endregion
	
		#region ICollection<T> メンバ
	
		bool ICollection<T>.IsReadOnly {
			get {
				return ((ICollection<T>)this.list).IsReadOnly;
			}
		}
	
		#endregion
	
		#region IList<T> メンバ
	
		/// <summary>
		/// Same effect as InsertAt; both call the backing list's Insert, so an index equal to Count
		/// appends.
		/// </summary>
		public void Insert(int index, T item) {
			this.list.Insert(index, item);
		}
	
		public bool Remove(T item) {
			return this.list.Remove(item);
		}
	
		public void Sort(Comparison<T> comparison) {
			this.list.Sort(comparison);
		}
	
	
	#endregion
	
	}
}
