using System;
using System.Collections;
namespace RedshiftProvider {
using System;
using System.Collections;

/// <summary> A Hashtable with convenience accessors.
/// </summary>
public class ObjectDictionary : System.Collections.Hashtable
{
	/// <summary> Support Hashtable's default constructor. </summary>
	public ObjectDictionary() : base()
	{
	}
	
	/// <summary>Support Hashtable's copy constructor.</summary>
	public ObjectDictionary(System.Collections.Hashtable t) : base(t)
	{
	}

	/// <summary> Support Hashtable's initialCapacity constructor.</summary>
	public ObjectDictionary(int s) : base(s)
	{
	}

	/// <summary> Returns the Object associated with key.</summary> 
	public System.Object GetValue(System.Object key)
	{
		object v = base[key];
		return v;
	}

	/// <summary> Put the associated key, value pair.
	/// 
	/// </summary>
	/// <param name="key">Key to map object.
	/// </param>
	/// <param name="value">Value to map key to.
	/// 
	/// </param>
	/// <returns> The Object previously associated with key, or null if no
	/// mapping existed.
	/// </returns>
	public virtual System.Object SetValue(System.Object key, System.Object value)
	{
		object oldValue = base[key];
		base[key] = value;
		object r = oldValue;
		return r;
	}

	/// <summary> Remove the object associated with key.
	/// 
	/// </summary>
	/// <param name="key">Key of object to remove.
	/// 
	/// </param>
	/// <returns> The object associated with key.
	/// 
	/// </returns>
	public virtual System.Object Remove(System.Object key)
	{
		object pair = base[key];
		base.Remove(key);
		object d = pair;
		return d;
	}

	/// <summary> Returns count of key-value mappings.</summary>
	/// <returns> <B>int</B> number of mappings in this dictionary.
	/// 
	/// </returns>
	public int GetCount()
	{
		int size = base.Count;
		return size;
	}

	/// <summary> Returns all keys in this dictionary.</summary>
	/// <returns>keys in the dictionary, in a wrapped object.
	/// 
	/// </returns>
	public IBoxedValue GetKeys()
	{
		IBoxedValue d = new ArrayListIterator(new System.Collections.ArrayList( base.Keys));
		IBoxedValue r = d;
		return r;
	}

	/// <summary> Returns a shallow copy of the dictionary.</summary>
	public override System.Object Clone()
	{
		ObjectDictionary clone = new ObjectDictionary();
		System.Collections.IDictionaryEnumerator i = GetEnumerator();
		while(i.MoveNext())
		{
			clone.Add(i.Key, i.Value);
		}
		object r = clone;
		return r;
	}
}
}
