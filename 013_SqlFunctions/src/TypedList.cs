using System;
using System.Collections;
using System.Runtime.CompilerServices;


namespace SqlFunctions
{
	/// <summary> A resizable list whose elements are accessed as a single type.
	/// </summary>
	internal class TypedList<T> : System.Collections.ArrayList
	{
		public TypedList() : base()
		{
		}
		
		public TypedList(System.Collections.ICollection c) : base(c)
		{
		}
		
		public TypedList(System.Int32 initialCapacity) : base(initialCapacity)
		{
		}
		
		public System.Int32 GetCount()
		{
			System.Int32 returnInt32= Count;
			return returnInt32;
		}

		public virtual void  InsertAtIndex(T o, System.Int32 p)
		{
			Insert(p, o);
		}
		
		public virtual void  AddTyped(T o)
		{
			this.Add(o);
		}
		
		public virtual void  AddRangeItems(System.Collections.ICollection c)
		{
			AddRange(c);
		}
		
		public virtual void  InsertAtPosition(System.Int32 i, T o)
		{
			InsertAtIndex(o, i);
		}
		
		public virtual void  SetTyped(T o, System.Int32 x)
		{
			this[x] = o;
		}
		
		/// <summary> gets the element at a certain index position
		/// 
		/// </summary>
		/// <param name="i">The index to get the element from
		/// </param>
		/// <returns>The element at that position
		/// 
		/// </returns>
		public T GetTyped(System.Int32 i)
		{
			T returnObject= (T) this[i];
			return returnObject;
		}
		
		public T GetElement(System.Int32 arg1)
		{
			T returnObject= (T) this[arg1];
			return returnObject;
		}
		
		/// <summary> Removes an element and returns whether it was found</summary>
		/// <param name="o">Element to remove
		/// </param>
		public virtual bool RemoveElement(T o)
		{
			System.Int32 pos = IndexOf(o);
			bool retVal = pos != - 1;
			if (retVal == true)
			{
				RemoveAt(IndexOf(o));
			}
			return retVal;
		}
		
		public virtual void  RemoveAtPosition(System.Int32 x)
		{
			RemoveAt(x);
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
			return new TypedList<T>(this);
		}

		public T PopAt(int a)
		{
			T obj = GetElement(a);
			this.RemoveAtPosition(a);
			return obj;
		}
	}
}
