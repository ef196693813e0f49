using System;


namespace SqlFunctions
{
	/// <summary> Exception that gets thrown by the next method on an enumeration when there are
	/// no more elements
	/// </summary>
	internal sealed class NoMoreElementsException : System.Exception
	{
		internal NoMoreElementsException() : base("No more elements.")
		{
		}
	}
}
