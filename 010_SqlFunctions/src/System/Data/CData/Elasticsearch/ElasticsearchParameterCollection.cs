/*
 * A list of parameters held in a KeyedCollection keyed by each parameter's ParameterName, so items
 * can be reached by position and by name. The typed Add overloads build a parameter with the
 * matching constructor and append it through Add(object). Name reads use the key lookup, while
 * IndexOf(string) and the name-based setter scan by position.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data.Common;

using SqlFunctions;

namespace System.Data.CData.Elasticsearch {
	public class ElasticsearchParameterCollection : ParameterCollectionBase
	{

		public ElasticsearchParameter this[string name] {
			get {  return (ElasticsearchParameter)GetParameter(name); }
			set { SetParameter(name, value); }
		}

		public ElasticsearchParameter this[int index] {
			get { return (ElasticsearchParameter)GetParameter(index); }
			set { SetParameter(index, value); }
		}

		/// <summary>
		/// The cast makes any non-ElasticsearchParameter throw InvalidCastException, and the
		/// KeyedCollection rejects a second parameter with the same non-null name with
		/// ArgumentException. The result is the new last position, Count - 1.
		/// </summary>
		public override int Add(object elasticsearchParameter)
		{
			ElasticsearchParameter oParm = (ElasticsearchParameter) elasticsearchParameter;
			_parameters.Add(oParm);

			int iRetVal = Count - 1;
			return iRetVal;
		}

		public ElasticsearchParameter Add(string name)
		{
			ElasticsearchParameter oParm = new ElasticsearchParameter(name, null);
			Add(oParm);
			return oParm;
		}

		public ElasticsearchParameter Add(string name, string sourceColumn)
		{
			ElasticsearchParameter oParm = new ElasticsearchParameter(name, DbType.Object, sourceColumn);
			Add(oParm);
			return oParm;
		}

		public ElasticsearchParameter Add(string name, object value)
		{
			ElasticsearchParameter oParm = new ElasticsearchParameter(name, value);
			Add(oParm);
			return oParm;
		}

		/// <summary>
		/// This is not a real DbParameterCollection method, but I want the consistency with the Command - (http://www.devx.com/dotnet/Article/20781/0)
		/// </summary>
		public ElasticsearchParameter AddWithValue(string name, object value)
		{
			ElasticsearchParameter oParm = new ElasticsearchParameter(name, value);
			Add(oParm);
			return oParm;
		}

		public ElasticsearchParameter Add(string name, DbType dbType)
		{
			ElasticsearchParameter oParm = new ElasticsearchParameter(name, dbType);
			Add(oParm);
			return oParm;
		}

		public ElasticsearchParameter Add(string name, DbType dbType, int size)
		{
			ElasticsearchParameter oParm = new ElasticsearchParameter(name, dbType, size);
			Add(oParm);
			return oParm;
		}

		public ElasticsearchParameter Add(string name, DbType dbType, int size, string sourceColumn)
		{
			ElasticsearchParameter oParm = new ElasticsearchParameter(name, dbType, size, sourceColumn);
			Add(oParm);
			return oParm;
		}

		/// <summary>
		/// Adds items one at a time, so a bad element throws partway through and leaves the earlier
		/// ones added.
		/// </summary>
		public override void AddRange(Array values)
		{
			ElasticsearchParameter oParm;
			foreach (object o in values) {
				oParm = (ElasticsearchParameter) o;
				_parameters.Add(oParm);
			}
		}

		public override void Clear()
		{
			_parameters.Clear();
		}

		/// <summary>
		/// Goes through the key lookup, so it matches ParameterName with the default case-sensitive
		/// comparison.
		/// </summary>
		public override bool Contains(string value)
		{
			bool returnValue = _parameters.Contains(value);
			return returnValue;
		}

		/// <summary>
		/// Matches by reference identity, not by name: a different parameter object with the same
		/// name gives false.
		/// </summary>
		public override bool Contains(Object value)
		{
			foreach (object o in _parameters) {
			    if (value == o) {
				return true;
			    }
			}
			return false;
		}

		/// <summary>
		/// Stops at the end of the target array without error. With 3 parameters, index 1 and an
		/// array of length 3, parameters 0 and 1 land in slots 1 and 2, and parameter 2 is skipped.
		/// </summary>
		public override void CopyTo(Array array, int index)
		{
			for (int i = 0; (i < this.Count) && (i + index < array.Length); i++) {
				array.SetValue(this[i], i+index);
			}
		}

		public override IEnumerator GetEnumerator()
		{
			IEnumerator returnValue = _parameters.GetEnumerator();
			return returnValue;
		}

		protected override DbParameter GetParameter(string parameterName)
		{
			DbParameter retVal = (DbParameter)_parameters[parameterName];
			return retVal;
		}

		protected override DbParameter GetParameter(int index)
		{
			DbParameter retVal = (DbParameter)_parameters[index];
			return retVal;
		}

		/// <summary>
		/// A linear scan over current ParameterName values, so it still finds a parameter renamed
		/// after it was added, which the key lookup would miss; a null name returns -1.
		/// </summary>
		public override int IndexOf(string parameterName)
		{
			for (int i = 0; i < Count; i++) {
				if (null != parameterName && parameterName == _parameters[i].ParameterName) return i;
			}
			return -1;
		}

		public override int IndexOf(Object value)
		{
			int returnValue = _parameters.IndexOf((ElasticsearchParameter)value);
			return returnValue;
		}

		public override void Insert(int index, Object value)
		{
			_parameters.Insert(index, (ElasticsearchParameter)value);
		}

		public override void Remove(Object value)
		{
			_parameters.Remove((ElasticsearchParameter)value);
		}

		/// <summary>
		/// A name that is not present gives -1, which RemoveAt rejects with
		/// ArgumentOutOfRangeException.
		/// </summary>
		public override void RemoveAt(string parameterName)
		{
			_parameters.RemoveAt(IndexOf(parameterName));
		}

		public override void RemoveAt(int index)
		{
			_parameters.RemoveAt(index);
		}

		/// <summary>
		/// Replaces in place: if the named parameter sits at position 2, it is removed and value
		/// goes in at 2; otherwise value is appended. The new item is keyed by its own
		/// ParameterName, not by the argument.
		/// </summary>
		protected override void SetParameter(string parameterName, DbParameter value) {
			int index = IndexOf(parameterName);
			if (index >= 0) _parameters.RemoveAt(index);
			Insert(index >= 0 ? index : Count, value);
		}

		protected override void SetParameter(int index, DbParameter value) {
			_parameters[index] = (ElasticsearchParameter)value;
		}

		public override int Count
		{
			get { return _parameters.Count; }
		}
		public override bool IsFixedSize {
			get { return false; }
		}
		public override bool IsReadOnly {
			get { return false; }
		}
		public override bool IsSynchronized {
			get { return false; }
		}
		public override object SyncRoot {
			get {
				object p = null;
				return p;
			}
		}

		
		/// <summary>
		/// Keys are taken when an item is inserted or set. Renaming a parameter later leaves the
		/// old key in the lookup, so the name indexer and Contains(string) still see the old name.
		/// </summary>
		private sealed class MyCollection : KeyedCollection<string, ElasticsearchParameter>
		{
			protected override string GetKeyForItem(ElasticsearchParameter item)
			{
				return item.ParameterName;
			}
		}

		private KeyedCollection<string, ElasticsearchParameter> _parameters = new MyCollection();
	}
}
