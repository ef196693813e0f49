/*
 * Exposes the platform newline as a public, writable static field.
 */
using System;

namespace SqlFunctions
{
	
	internal class LineEndings
	{
		public static string NewLine = System.Environment.NewLine;
	}
}
