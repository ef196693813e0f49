using System;
using System.Collections;
using System.Runtime.CompilerServices;


namespace SqlFunctions
{
	/// <summary> Class that functions as an interface so that we can access our enumeration
	/// independent of the backend architecture
	/// </summary>
	internal class ListIterator : IObjectHolder
	{
		private System.Int32 index = 0; // The current index position in the collection
		private System.Collections.ArrayList list;
		
		internal ListIterator()
		{
			index = 0;
			list = null;
		}
		
		/// <summary>Standard constructor
		/// </summary>
		/// <param name="v">collection you wish to access as an enumeration
		/// </param>
		internal ListIterator(System.Collections.ArrayList v)
		{
			index = 0;
			list = v;
		}
		
		public virtual object GetObject()
		{
			object returnObject;
			if (list == null || index >= list.Count)
			{
				throw new NoMoreElementsException();
			}
			else
			{
				System.Object o = this.list[index++];
				returnObject= o;
			}
			return returnObject;
		}
		
		public virtual bool IsDirty()
		{
			bool returnBoolean;
			if (list == null || index >= list.Count)
			{
				returnBoolean = false;
			}
			else
			{
				returnBoolean = true;
			}
			return returnBoolean;
		}
	}
}
