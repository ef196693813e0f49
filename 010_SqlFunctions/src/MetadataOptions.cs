/*
 * Groups boolean settings for metadata access as plain public fields, plus one shared static byte
 * array.
 */
namespace SqlFunctions
{
	internal class MetadataOptions
	{
		public bool AllowWrites;

		public bool UseCache;

		public bool IsCaseSensitive;

		public bool SortResults;

		public bool ShowHidden;

		public bool IncludeViews;

		public bool StrictMode;

		public bool Verbose;

		internal static byte[] ProtocolBytes;
	}
}
