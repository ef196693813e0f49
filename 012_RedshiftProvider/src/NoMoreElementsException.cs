using System;
namespace RedshiftProvider {
using System;

/// <summary> An exception thrown when an iterator has no more elements.
/// </summary>
internal sealed class NoMoreElementsException : System.Exception
{
	/// <summary> Constructor with the default message.</summary>
	internal NoMoreElementsException() : base("No more elements.")
	{
	}
}
}
