using System;
using System.Text;
namespace RedshiftProvider {

using System;
using System.Text;
using System.Collections;

/// <summary> A list whose accessors cast elements to the element type.
/// </summary>
internal class TypedList<T> : System.Collections.ArrayList
{
	/// <summary> Creates an empty list.
	/// 
	/// </summary>
	public TypedList() : base()
	{
	}

	/// <summary>Creates a list holding the elements of a collection.</summary>
	public TypedList(System.Collections.ICollection c) : base(c)
	{
	}

	public TypedList(int initialCapacity) : base(initialCapacity) 
	{	
	}

		
	/// <returns> The number of elements in the list.</returns>
	public int GetCount()
	{
		int size = this.Count;
		return size;
	}
		
	/// <summary> Insert an element into the list at index.
	/// </summary>
	/// <param name="element">Element to insert.
	/// 
	/// </param>
	public virtual void InsertAt(T element, 
                                       int index)
	{
		Insert(index, element);
	}
	
	/// <summary> Adds an element at the end of the list.</summary>
	public virtual void Append(T element)
	{
		Add(element);
	}
	
	/// <summary> Insert all of the elements in the specified ICollection into this list, 
	/// at the end. 
	/// 
	/// </summary>
	public virtual void AppendAll(System.Collections.ICollection c)
	{
		this.AddRange(c);
	}

	/// <summary> Insert an element into the list at index.</summary>
	public virtual void InsertItem(int index, T element)
	{
		InsertAt(element, index);
	}
	
	/// <summary> Set the element at index.
	/// 
	/// </summary>
	/// <param name="index">the where to set the element.
	/// </param>
	/// <param name="element">The Element to set at the index.
	/// 
	/// </param>
	public virtual void SetAt(T element, 
                                       int index)
	{
		this[index] = element;
	}
	

	/// <summary> Return the object at index.
	/// 
	/// </summary>
	/// <param name="index">The index of the Object in the list.
	/// 
	/// </param>
	/// <returns> The Object at index.
	/// </returns>
	public T GetAt(int index)
	{
		T el = (T) this[index];
		return el;
	}
	
	/// <summary> Return the object at index.</summary>
	public T GetItem(int index)
	{
		T el = (T) this[index];
		return el;
	}
	
	/// <summary> Remove an element. And return if it was in the list at all.
	/// 
	/// </summary>
	/// <param name="o">The Object to remove from the list.
	/// 
	/// </param>
	/// <returns> `true' if the Object was found and removed.
	/// </returns>
	public virtual bool RemoveItem(T o)
	{
		int i = this.IndexOf( o );
		bool result = i != - 1;
		if(result)
		{
			RemoveAt(IndexOf(o));
		}
		return result;
	}

	/// <summary> Removes the element at index.</summary>
	public virtual void RemoveAtIndex(int index)
	{
		RemoveAt(index);
	}

	/// <seealso cref="System.Collections.ArrayList.ToString()">
	/// </seealso>
	public override System.String ToString()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append('[');
		for(int i = 0; i < Count; i++)
		{
			if(i > 0)
				sb.Append(", ");
			sb.Append(this[i].ToString());
		}
		sb.Append(']');
                System.String r = sb.ToString();
		return r;
	}

	/// <summary> Returns a shallow copy of the list.</summary>
	public override System.Object Clone()
	{
		System.Object l = new TypedList<T>((System.Collections.ICollection) this);
		return l;
	}	

  /// <summary> Removes and returns the object at index. 
  /// 
  /// </summary>
  /// <param name="index">Index to remove.
  /// 
  /// </param>
  public T TakeAt(int index)
  {
    T old = GetItem( index );
    RemoveAtIndex( index );
    T r = old;
    return r;
  }
}
}
