using System;
namespace RedshiftProvider {
using System;
using System.Collections;

/// <summary> A read-only iterator over an ArrayList.</summary>
internal class ArrayListIterator : IBoxedValue
{

  /// <summary> The current position.</summary>
  private int position;
	
	/// <summary> The List to iterate. </summary>
	private System.Collections.ArrayList list;


	/// <summary> A default constructor.</summary>
	internal ArrayListIterator()
	{

  position = 0;
    list = null;
	}

	/// <summary> Creates an iterator over a list.</summary>
  internal ArrayListIterator(System.Collections.ArrayList list)
  {
    position = 0;
    this.list = list;
  }

  /// <returns> The next Object in the list
  /// </returns>
  public virtual System.Object Next()
  {
    if(list == null || position >= list.Count)
    {
      throw new NoMoreElementsException();
    }
    else
    {
      System.Collections.ArrayList l = list;
int index;
      index = position++;
      System.Object el = l[index];
      System.Object r = el;
      return r;
    }
  }

  /// <returns> True if there is another element.</returns>
	public virtual bool HasNext()
	{
		bool hasNext;
		if(list == null || position >= list.Count)
		{
			hasNext = false;
		}
		else
		{
			hasNext = true;
		}
		return hasNext;
	}
}
}
