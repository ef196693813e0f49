using System;
using System.Collections;

using System.Runtime.CompilerServices;


namespace SqlFunctions
{
	/// <summary> Resizable list of objects with helper accessors. Null elements
	/// are permitted.
	/// </summary>
	internal class ObjectList : System.Collections.ArrayList
	{
		public ObjectList() : base()
		{
		}
		
		public ObjectList(System.Collections.ICollection c) : base(c)
		{
		}
		
		public ObjectList(System.Int32 initialCapacity) : base(initialCapacity)
		{
		}
		
		public System.Int32 GetCount()
		{
			System.Int32 returnInt32 = Count;
			return returnInt32;
		}
		
		/// <summary>Increases the size of the List, if needed, appending nulls - Will decrease if necessary
		/// </summary>
		/// <param name="sx">requested size
		/// </param>
		public void  Truncate(System.Int32 sx)
		{
			if (sx < Count)
			{
				RemoveRange(sx, Count - sx);
			}
			else
			{
				while (sx > Count)
				{
					Add(null);
				}
			}
		}
		
		/// <summary>Insert an element into the passed position in the list</summary>
		/// <param name="o">Value being inserted.
		/// </param>
		/// <param name="p">Point to insert the value
		/// </param>
		public virtual void  InsertItem(System.Object o, System.Int32 p)
		{
			Insert(p, o);
		}
		
		/// <summary>Add an element to the end of the list</summary>
		/// <param name="o">Value being inserted at the end of the list
		/// </param>
		public virtual void  AddItem(System.Object o)
		{
			this.Add(o);
		}
		
		/// <summary>Add the contents of the passed collection to the list</summary>
		/// <param name="c">Append the contents of this collection to this list.
		/// </param>
		public virtual void  AddAll(System.Collections.ICollection c)
		{
			AddRange(c);
		}
		
		/// <summary>Alternative method for inserting an element into the list
		/// </summary>
		/// <param name="o">Object to insert
		/// </param>
		/// <param name="i">Index to insert the object at.
		/// 
		/// </param>
		public virtual void  InsertAt(System.Int32 i, System.Object o)
		{
			InsertItem(o, i);
		}
		
		public virtual void  SetAt(System.Int32 i, System.Object o)
		{
			SetItem(o, i);
		}
		
		/// <summary>Sets the element at a position in the list</summary>
		/// <param name="o">Object being set to the position in the list.
		/// </param>
		/// <param name="x">Position to set the object at.
		/// </param>
		public virtual void  SetItem(System.Object o, System.Int32 x)
		{
			this[x] = o;
		}
		
		/// <summary>Gets the object at the end of the list
		/// </summary>
		/// <returns> Object at the end of the list
		/// 
		/// </returns>
		public System.Object GetLast()
		{
			System.Object returnObject;
			if (Count == 0)
			{
				throw new System.Exception();
			}
			returnObject = this[Count - 1];
			return returnObject;
		}
		
		
		/// <summary>Whether this list has no elements
		/// </summary>
		/// <returns> Boolean (true/false) based on whether this list has no elements
		/// 
		/// </returns>
		public bool IsEmpty()
		{
			bool returnBoolean = Count == 0;
			return returnBoolean;
		}
		
		public System.Object GetAt(System.Int32 arg1)
		{
			System.Object returnObject = this[arg1];
			return returnObject;
		}
		
		public System.Object GetItem(System.Int32 arg1)
		{
			System.Object returnObject = this[arg1];
			return returnObject;
		}
		
		/// <summary> Removes an element and returns whether it was found</summary>
		/// <param name="o">object to remove
		/// </param>
		public virtual bool RemoveItem(System.Object o)
		{
			System.Int32 pos = IndexOf(o);
			bool retVal = pos != - 1;
			if (retVal == true)
			{
				RemoveAt(IndexOf(o));
			}
			return retVal;
		}
		
		internal virtual void  RemoveAtIndex(System.Int32 x)
		{
			RemoveAt(x);
		}
		
		public IObjectHolder CreateIterator()
		{
			IObjectHolder returnVal = new ListIterator(this);
			return returnVal;
		}
		public override String ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append('[');
			for (int i = 0; i < Count; i++)
			{
				if (i > 0)
					sb.Append(", ");
				sb.Append(this[i]);
			}
			sb.Append(']');
			return sb.ToString();
		}

		public override Object Clone()
		{
			return new ObjectList(this);
		}
	}
}
