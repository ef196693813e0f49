/*
 * Resolves a code-page text to a System.Text.Encoding: it tries the text as a code-page number,
 * then as a name, and falls back to UTF-8. For "UTF-8", ParseIntOrDefault gives -1,
 * GetEncoding(-1) throws, and the lookup by name succeeds.
 */
using System;
using System.Text;

namespace SqlFunctions
{
	class FileEncoding
	{
		public static FileEncoding Utf8         = new FileEncoding("UTF-8");
		public static FileEncoding Utf8Alt      = new FileEncoding("UTF-8");
		public static FileEncoding Utf8Fallback = new FileEncoding("UTF-8");
		public static FileEncoding Ascii        = new FileEncoding("ASCII");
		public static FileEncoding ShiftJis     = new FileEncoding("932");
		
		private System.Text.Encoding encoding;
		
		public FileEncoding(string cp)
		{
			try
			{
				try
				{
					int n = Utilities.ParseIntOrDefault(cp, -1);
					encoding = System.Text.Encoding.GetEncoding(n);
				}
				catch (Exception)
				{
					encoding = System.Text.Encoding.GetEncoding(Utilities.FirstNonEmpty(cp, "UTF-8"));
				}
			}
			catch (Exception)
			{
				encoding = System.Text.Encoding.UTF8;
			}
		}
	}
}
