/*
 * Renders a list of nH items in order into one SqlTextBuilder, passing IsFormatted to each item's
 * Q call.
 */
using System;

namespace RedshiftProvider
{
	internal class JsonBuffer
	{
		private ObjectList list;

		protected internal bool IsRaw = false;

		protected internal bool IsIndented = false;

		protected internal bool IsFormatted = true;

		public JsonBuffer()
		{
			list = new ObjectList();
		}

		public override string ToString()
		{
			SqlTextBuilder build = new SqlTextBuilder();
			int j = 0;
			while ( j < list.GetCount() )
			{
				((nH) list.GetItemAt(j)).Q("", build, IsFormatted);
				j ++;
			}

			string ret;
			// A bare "[]" or "{}" result is returned as an empty string.
			if ( build.ToString().Equals("[]") || build.ToString().Equals("{}") )
			{
				ret = "";
			}
			else
			{
				ret = build.ToString();
			}

			return ret;
		}
	}
}
