/*
 * Holds a Snowflake command's parameters in a keyed list, so each one can be reached by position
 * or by ParameterName. Every typed Add overload builds a SnowflakeParameter and passes it to
 * Add(object), which appends it and returns its index. The name and index indexers go through the
 * GetParameter and SetParameter overrides, which the base class also calls.
 */
namespace System.Data.CData.Snowflake {
  using System;
  using System.Collections;
  using System.Collections.ObjectModel;
  using System.Data;
  using System.Data.Common;

  public class SnowflakeParameterCollection : global::SqlFunctions.ParameterCollectionBase {
    /// <summary>
    /// MyCollection keys each item by ParameterName. A KeyedCollection throws ArgumentException
    /// when an item with an existing key is added, so names must be unique.
    /// </summary>
    private KeyedCollection<string, SnowflakeParameter> _parameters
     = new MyCollection();

    public override int Count {
      get {
        return _parameters.Count;
      }
    }

    public override bool IsFixedSize {
      get {
        return false;
      }
    }

    public override bool IsReadOnly {
      get {
        return false;
      }
    }

    public override bool IsSynchronized {
      get {
        return false;
      }
    }

    public override object SyncRoot {
      get {
        return null;
      }
    }

    public SnowflakeParameter this[string name] {
      get {
        return (SnowflakeParameter)GetParameter(name);
      }
      set {
        SetParameter(name, value);
      }
    }

    public SnowflakeParameter this[int index] {
      get {
        return (SnowflakeParameter)GetParameter(index);
      }
      set {
        SetParameter(index, value);
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException for anything but a SnowflakeParameter. The item is
    /// appended at the end, so Count - 1 is its index; with two parameters present, the new one
    /// gets index 2.
    /// </summary>
    public override int Add(object snowflakeParameter) {
      SnowflakeParameter parameter = (SnowflakeParameter)snowflakeParameter;
      _parameters.Add(parameter);
      return this.Count - 1;
    }

    public SnowflakeParameter Add(string name) {
      SnowflakeParameter parameter = new SnowflakeParameter(name, null);
      this.Add(parameter);
      return parameter;
    }

    public SnowflakeParameter Add(string name, string sourceColumn) {
      SnowflakeParameter parameter = new SnowflakeParameter(name, DbType.Object, sourceColumn);
      this.Add(parameter);
      return parameter;
    }

    public SnowflakeParameter Add(string name, object value) {
      SnowflakeParameter parameter = new SnowflakeParameter(name, value);
      this.Add(parameter);
      return parameter;
    }

    public SnowflakeParameter AddWithValue(string name, object value) {
      SnowflakeParameter parameter = new SnowflakeParameter(name, value);
      this.Add(parameter);
      return parameter;
    }

    public SnowflakeParameter Add(string name, DbType dbType) {
      SnowflakeParameter parameter = new SnowflakeParameter(name, dbType);
      this.Add(parameter);
      return parameter;
    }

    public SnowflakeParameter Add(string name, DbType dbType, int size) {
      SnowflakeParameter parameter = new SnowflakeParameter(name, dbType, size);
      this.Add(parameter);
      return parameter;
    }

    public SnowflakeParameter Add(string name, DbType dbType, int size, string sourceColumn) {
      SnowflakeParameter parameter = new SnowflakeParameter(name, dbType, size, sourceColumn);
      this.Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds one element at a time, so a bad cast or duplicate name partway through leaves the
    /// earlier elements in the collection.
    /// </summary>
    public override void AddRange(Array values) {
      foreach (SnowflakeParameter value in values) {
        _parameters.Add(value);
      }
    }

    public override void Clear() {
      _parameters.Clear();
    }

    public override bool Contains(string value) {
      return _parameters.Contains(value);
    }

    /// <summary>
    /// Compares references, not names or values, so an equal but separate parameter object is not
    /// found.
    /// </summary>
    public override bool Contains(object value) {
      foreach (object obj in _parameters) {
        if (value == obj)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Writes items in order into the array, starting at position index.
    /// </summary>
    public override void CopyTo(Array array, int index) {
      for (int i = 0; i < this.Count && i < index + array.Length; i++) {
        array.SetValue(this[i], i + index);
      }
    }

    public override System.Collections.IEnumerator GetEnumerator() {
      return _parameters.GetEnumerator();
    }

    /// <summary>
    /// The KeyedCollection indexer throws KeyNotFoundException when no parameter has this name.
    /// </summary>
    protected override DbParameter GetParameter(string parameterName) {
      return _parameters[parameterName];
    }

    protected override DbParameter GetParameter(int index) {
      return _parameters[index];
    }

    /// <summary>
    /// Scans in order with ordinal string equality, returns the first match, and returns -1 when
    /// the name is absent.
    /// </summary>
    public override int IndexOf(string parameterName) {
      for (int index = 0; index < this.Count; index++) {
        if (_parameters[index].ParameterName == parameterName) {
          return index;
        }
      }
      return -1;
    }

    public override int IndexOf(object value) {
      return _parameters.IndexOf((SnowflakeParameter)value);
    }

    public override void Insert(int index, object value) {
      _parameters.Insert(index, (SnowflakeParameter)value);
    }

    public override void Remove(object value) {
      _parameters.Remove((SnowflakeParameter)value);
    }

    /// <summary>
    /// An absent name gives -1, which makes RemoveAt throw ArgumentOutOfRangeException.
    /// </summary>
    public override void RemoveAt(string parameterName) {
      _parameters.RemoveAt(IndexOf(parameterName));
    }

    public override void RemoveAt(int index) {
      _parameters.RemoveAt(index);
    }

    /// <summary>
    /// When the name exists, the old entry is removed first and the new one is inserted at the same
    /// index. This keeps the order and avoids a duplicate-key error.
    /// </summary>
    protected override void SetParameter(string parameterName, DbParameter value) {
      int index = IndexOf(parameterName);
      if (index >= 0)
        _parameters.RemoveAt(index);
      Insert(index, value);
    }

    /// <summary>
    /// Replaces the item in place, and KeyedCollection updates its name lookup to the new item's
    /// key.
    /// </summary>
    protected override void SetParameter(int index, DbParameter value) {
      _parameters[index] = (SnowflakeParameter)value;
    }

    #region MyCollection

    private sealed class MyCollection : KeyedCollection<string, SnowflakeParameter> {
      protected override string GetKeyForItem(SnowflakeParameter item) {
        return item.ParameterName;
      }
    }
    #endregion
  }
}
