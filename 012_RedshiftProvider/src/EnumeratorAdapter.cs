using System;
namespace RedshiftProvider {
using System;
using System.Collections;

/// <summary>Wrapper for an iterator.</summary>
internal class EnumeratorAdapter : IBoxedValue
{
	/// <summary>Holds the underlying iterator.</summary>
	private System.Collections.IEnumerator enumerator;

          /// <summary> Holds the flag, which indicates whether a next element is available or not.
	/// </summary>
	private bool hasNext;

  /// <returns> The Object in the underlying Iterator
  /// </returns>
  public object Next()
  {
    if(!hasNext)
    {
      throw new NoMoreElementsException();
    }
    else
    {
      object current = enumerator.Current;
      hasNext = enumerator.MoveNext();
      object r = current;
      return r;
    }
  }

  /// <returns> True if there is another element.
  /// </returns>
  public bool HasNext()
  {
    bool result = hasNext;
    return result;
  }
}
}
