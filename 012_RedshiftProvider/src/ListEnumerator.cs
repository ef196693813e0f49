using System;
namespace RedshiftProvider {
using System;
using System.Collections.Generic;

/// <summary> An enumerator over a wrapped list.</summary>
public class ListEnumerator<T> : IEnumerator<T>
{
		private ObjectList2<T> list;
		private int index = - 1;
		private T current;

	/// <summary> Creates an enumerator over a list.</summary>
	/// <param name="w">The list to enumerate.
	/// </param>
	public ListEnumerator( ObjectList2<T> w  )
	{
		list  = w;
		index = - 1;
		current = default(T);
	}

	/// <returns> True if the enumerator moved to another element.
	/// </returns>
  public bool MoveNext()
  {
    bool retValue;
    if (++index >= list.j())
    {
      retValue = false;
    }
    else
    {
      current = list[index];
      retValue = true;
    }
    return retValue;
  }

  
  /// <returns>The current element of this enumeration.</returns>
  public T Current 
  {
      get
      {
	      T retValue = current;
	      return retValue;
      }
  }

  public void Reset()
  {
      this.index = -1;
  }

  void IDisposable.Dispose()
  {
  }
  

  object System.Collections.IEnumerator.Current
  {
    get
    {
      object retValue = (object)Current;
      return retValue;
    }
  }


}
}
