/*
 * Exposes the platform line separator as a mutable public static field.
 */
using System;
namespace MongoDbProvider
{
	internal class TextConstants
	{
		public static string NewLine = Environment.NewLine;
	}
}
