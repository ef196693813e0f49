/*
 * Stores RedshiftParameter objects in one keyed collection that keeps them in insertion order and
 * also indexes them by ParameterName. The object Add casts its argument, appends it and returns
 * Count - 1 as its position, and every typed Add builds a parameter and goes through that method.
 * Index-based members use the collection order, GetParameter(string) uses the keyed lookup, and
 * IndexOf(string) scans current names with ordinal comparison. Adding a second parameter with an
 * existing name throws ArgumentException. A non-RedshiftParameter argument throws
 * InvalidCastException.
 */
using System; using RedshiftProvider; using System.Collections; using System.Data.Common; using System.Collections.Generic; using System.Collections.ObjectModel;
namespace System.Data.CData.Redshift
{
  /// <summary>
  /// Represents a collection of parameters relevant to a <see cref="RedshiftCommand"/> as well
  /// as their respective mappings to columns in a <see cref="DataSet"/>. This
  /// class cannot be inherited.
  /// </summary>
  public class RedshiftParameterCollection : rv
  {
    /// <summary>
    /// The only store for this collection. Its key for each item is read when the item is inserted
    /// or replaced. Renaming a parameter after adding it leaves keyed lookups on the old name,
    /// while IndexOf(string) sees the new one.
    /// </summary>
    private KeyedCollection<string, RedshiftParameter> _parameters= new MyCollection();

    /// <summary>
    /// Counts every stored parameter, including any added with a null name.
    /// </summary>
    public override int              Count                 { get { int RedshiftParameterCollection;    return (RedshiftParameterCollection = _parameters.Count    ); } }
    /// <summary>
    /// False, because Add, Insert and Remove all change the size.
    /// </summary>
    public override bool             IsFixedSize           { get { bool RedshiftParameterCollection;   return (RedshiftParameterCollection = false                         ); } }
    /// <summary>
    /// False, because the inner collection can always be changed through this class.
    /// </summary>
    public override bool             IsReadOnly            { get { bool RedshiftParameterCollection;   return (RedshiftParameterCollection = false                         ); } }
    /// <summary>
    /// No locking is done here, so threads sharing one collection must synchronize outside it.
    /// </summary>
    public override bool             IsSynchronized        { get { bool RedshiftParameterCollection;   return (RedshiftParameterCollection = false                         ); } }
    /// <summary>
    /// Returns null, so a lock statement on this value throws ArgumentNullException instead of
    /// locking.
    /// </summary>
    public override Object           SyncRoot              { get { Object RedshiftParameterCollection; return (RedshiftParameterCollection =  null                         ); } }

    /// <summary>
    /// Specifies the RedshiftParameter object with a specified name.
    /// </summary>
    public RedshiftParameter this[string name] { get { RedshiftParameter RedshiftParameterCollection= (RedshiftParameter)GetParameter(name); return (RedshiftParameterCollection); } set { SetParameter(name,            value); } }
    /// <summary>
    /// Specifies the RedshiftParameter object at a specified index in the collection.
    /// </summary>
    public RedshiftParameter this[int idx ] { get { RedshiftParameter RedshiftParameterCollection= (RedshiftParameter)GetParameter(idx);  return (RedshiftParameterCollection); } set { SetParameter(idx,             value); } }
    
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Add_1"]/*' />       
    public override int Add(object redshiftParameter) { RedshiftParameter param = (RedshiftParameter)redshiftParameter; _parameters.Add(param); return this.Count - 1; }
    
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Add_2"]/*' />
    public new   RedshiftParameter Add (string name) { RedshiftParameter parameter= new RedshiftParameter(name,(object)null);                  Add((object)parameter); return (parameter); }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Add_3"]/*' />
    public new   RedshiftParameter Add (string name, string sourceColumn) { RedshiftParameter parameter= new RedshiftParameter(name, DbType.Object, sourceColumn); Add((object)parameter); return (parameter); }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Add_4"]/*' />
    public new   RedshiftParameter Add (string name, Object value) { RedshiftParameter parameter= new RedshiftParameter(name, value);                Add((object)parameter); return (parameter); }                                                  
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Add_5"]/*' />
    public new   RedshiftParameter AddWithValue (string name, Object value) { RedshiftParameter parameter= new RedshiftParameter(name, value);      Add((object)parameter); return (parameter); }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Add_6"]/*' />
    public new   RedshiftParameter Add (string name, DbType dbType) { RedshiftParameter parameter= new RedshiftParameter(name, dbType);               Add((object)parameter); return (parameter); }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Add_7"]/*' />
    public new   RedshiftParameter Add (string name, DbType dbType, int size) { RedshiftParameter parameter= new RedshiftParameter(name, dbType, size);  Add((object)parameter); return (parameter); }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Add_8"]/*' />
    public new   RedshiftParameter Add (string name, DbType dbType, int size, string sourceColumn) { RedshiftParameter parameter= new RedshiftParameter(name, dbType, size, sourceColumn); Add((object)parameter); return (parameter); }
                                                       
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="AddRange"]/*' />                                                      
    public override void AddRange(Array values) { foreach (RedshiftParameter param in values) _parameters.Add(param); }

    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Clear"]/*' />                                                                        
    public override void      Clear()          { _parameters.Clear();                                  }

    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Contains_2"]/*' />                                                                        
    public override bool      Contains(string value) { return _parameters.Contains(value);             }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Contains_1"]/*' />
    public override bool      Contains(Object value) { foreach (Object item in _parameters) if (value == item)  return true;  return false; }

    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="CopyTo"]/*' />
    public override void      CopyTo(Array array,int index) { for (int i = 0; (i < this.Count && i + index < array.Length); i++) array.SetValue(this[i], i+index); }

    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="IndexOfNamed"]/*' />
    public  override int      IndexOf(string parameterName) { for (int i= 0; i < Count; i++) if (_parameters[i].ParameterName == parameterName) return i; return (-1); }
    
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="IndexOf_1"]/*' />                                          
    public  override int      IndexOf(Object value) { return _parameters.IndexOf((RedshiftParameter)value); }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Insert"]/*' />
    public  override void     Insert(int index,Object value) { _parameters.Insert(index,(RedshiftParameter)value);            }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="Remove"]/*' />
    public  override void     Remove(Object value) { _parameters.Remove((RedshiftParameter)value);                            }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="RemoveAt_2"]/*' />
    public  override void     RemoveAt(string parameterName) { _parameters.RemoveAt(IndexOf(parameterName));                  }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="RemoveAt_1"]/*' />
    public  override void     RemoveAt(int index) { _parameters.RemoveAt(index);                                              }

    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="GetEnumerator"]/*' />                                   
    public override IEnumerator GetEnumerator() { IEnumerator RedshiftParameterCollection= (IEnumerator)_parameters.GetEnumerator(); return (RedshiftParameterCollection); }

    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="GetParameterByName"]/*' />
    protected override System.Data.Common.DbParameter GetParameter(string parameterName) { return (DbParameter)(_parameters[parameterName]); }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="GetParameterByIndex"]/*' />
    protected override System.Data.Common.DbParameter GetParameter(int index)              {  return (DbParameter)((Collection<RedshiftParameter>)_parameters)[index];  }

    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="SetParameterNamed"]/*' />
    protected override void    SetParameter(string parameterName, DbParameter value) { int index = IndexOf(parameterName); if (index >= 0) _parameters.RemoveAt(index); Insert(index,value); }
    /// <include file='doc\RedshiftParameterCollection.uex' path='docs/method[@name="SetParameterIndexed"]/*' />
    protected override void    SetParameter(int index, DbParameter value) { ((Collection<RedshiftParameter>)_parameters)[index] = (RedshiftParameter)value; }

    /// <summary>
    /// Uses the parameter name as the key. A null name is stored in the list but gets no key, so
    /// such a parameter can be reached only by index or by reference.
    /// </summary>
    sealed class MyCollection : KeyedCollection<string, RedshiftParameter> {
      /// <summary>
      /// Called by the base collection on each insert or replacement, which is why later renames do
      /// not update the key.
      /// </summary>
      protected override string GetKeyForItem(RedshiftParameter item) {
        return item.ParameterName;
      }
    } 
  }
}
