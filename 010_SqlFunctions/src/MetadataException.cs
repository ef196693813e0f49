/*
 * An exception type that passes its two strings straight to LogException.
 */
namespace SqlFunctions
{
	internal sealed class MetadataException : LogException
	{
		public MetadataException(string c, string d) : base(c, d)
		{
		}
	}
}
