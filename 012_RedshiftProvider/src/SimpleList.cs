using System;
namespace RedshiftProvider {
using System;
using System.Collections;

/// <summary> A minimal list wrapper.
/// 
/// </summary>
internal class SimpleList : System.Collections.ArrayList
{
	/// <summary> A default constructor</summary>
	public SimpleList() : base()
	{
	}

	/// <returns> The size of the container</returns>
	public int GetCount()
	{
		int size = this.Count;
		return size;
	}
	
	/// <summary> Returns the object at index.</summary>
	/// <param name="index">The index of the object to get
	/// </param>
	/// <returns> The Object at index
	/// 
	/// </returns>
	public System.Object GetItem(int index)
	{
		System.Object el = this[index];
		return el;
	}
}
}
