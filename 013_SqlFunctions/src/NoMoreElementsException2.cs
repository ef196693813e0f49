/*
 * Thrown by ElementEnumerator.NextElement when elements is null or index is past Count.
 */
using System;
namespace SqlFunctions 
{
	internal sealed  class NoMoreElementsException2:System.Exception
	{
		internal NoMoreElementsException2():base("No more elements.")
		{
			return ;
		}
	}
}
