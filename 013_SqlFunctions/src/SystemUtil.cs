using System;
using System.Runtime.CompilerServices;


namespace SqlFunctions
{
	/// <summary> This class allows supports a cross-platform layer for porting
	/// into other systems.  When porting into different systems, it
	/// may be required to change this class.
	/// </summary>
	internal sealed class SystemUtil
	{
		internal static long GetUnixTimeMilliseconds()
		{
			long rt = (System.DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
			return rt;
		}

		internal static void  CopyArray(System.Array a, System.Int32 b, System.Array c, System.Int32 s, System.Int32 d)
		{
			System.Array.Copy(a, b, c, s, d);
		}
	}
}
