using System;
using System.Text;
namespace RedshiftProvider {

using System;
using System.Text;
using System.Collections;

/// <summary> A list of objects with convenience accessors.
/// </summary>
internal class ObjectList : System.Collections.ArrayList
{
	/// <summary> Creates an empty list.
	/// </summary> 
	public ObjectList() : base()
	{
	}

	/// <summary>Creates a list holding the elements of a collection.</summary>
	public ObjectList(System.Collections.ICollection c) : base(c)
	{
	}

	public ObjectList(int initialCapacity) : base(initialCapacity) 
	{	
	}

		
	/// <returns> The number of elements in the list.</returns>
	public int GetCount()
	{
		int size = this.Count;
		return size;
	}


	/// <summary> Increase or decrease the size of this list. If the argument is 
	/// greater than the present size, then the difference is made up by 
	/// null objects. If the argument is less than the present 
	/// size, then the values above that index are destroyed.
	/// 
	/// </summary>
	/// <param name="index">the desired size.
	/// 
	/// </param>
	public void SetLength(int index)
	{
		if(index < this.Count)
		{
			this.RemoveRange(index, this.Count - index);
		}
		else
		{
			while(index > Count)
			{
				Add(null);
			}
		}
	}


	/// <summary> Insert an element into the list at index.
	/// </summary>
	/// <param name="e">Element to insert.
	/// 
	/// </param>
	public virtual void InsertAt(System.Object e, 
                                       int index)
	{
		Insert(index, e);
	}
	
	/// <summary> Adds an element at the end of the list.</summary>
	public virtual void Append(System.Object e)
	{
		Add(e);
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
	public virtual void InsertItem(int i, System.Object e)
	{
		InsertAt(e, i);
	}

	/// <summary> Set the element at index.</summary>
	public virtual void SetItemAt(int index, System.Object e)
	{
		ReplaceAt(e, index);
	}

	/// <summary> Set the element at index.
	/// 
	/// </summary>
	/// <param name="index">the where to set the element.
	/// </param>
	/// <param name="e">The Element to set at the index.
	/// 
	/// </param>
	public virtual void ReplaceAt(System.Object e, 
                                       int index)
	{
		this[index] = e;
	}
	
	/// <summary> Returns the last element.
	/// 
	/// </summary>
	/// <returns> The last Object in the list.
	/// </returns>
	public System.Object Peek()
	{
		if(Count == 0)
		{
			throw new System.Exception();
		}
		Object last = this[Count - 1];
		return last;
	}
	
	/// <summary> A check to see if this List is empty.
	/// 
	/// </summary>
	/// <returns> True if and only if the size is 0.
	/// </returns>
	public bool IsEmpty()
	{
		bool empty = Count == 0;
		return empty;
	}

	/// <summary> Return the object at index.
	/// 
	/// </summary>
	/// <param name="index">The index of the Object in the list.
	/// 
	/// </param>
	/// <returns> The Object at index.
	/// </returns>
	public System.Object GetItem(int index)
	{
		System.Object el = this[index];
		return el;
	}
	
	/// <summary> Return the object at index.</summary>
	public System.Object GetItemAt(int index)
	{
		System.Object el = this[index];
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
	public virtual bool RemoveItem(System.Object o)
	{
		int i = this.IndexOf(o);
		bool result = i != - 1;
		if(result)
		{
			RemoveAt(IndexOf(o));
		}
		return result;
	}

	/// <summary> Removes the element at index.</summary>
	internal virtual void RemoveAtIndex(int index)
	{
		RemoveAt(index);
	}

	/// <returns> An iterator over the elements of the list.</returns>
	public IBoxedValue GetIterator()
	{
        IBoxedValue values = new ArrayListIterator((System.Collections.ArrayList) this);
		return values;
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
		System.Object l = new ObjectList((System.Collections.ICollection) this);
		return l;
	}	
}
}
