/*
 * Parses a dotted version string into Major, Minor and Patch. Each part is read with int.Parse in
 * order, and the first exception stops parsing and keeps the parts already set. Major defaults to
 * 3, and Minor and Patch default to 0. If the tokens are "4" and "2", the missing third token
 * gives 4, 2, 0.
 */
namespace MongoDbProvider
{
	using System;

	internal sealed class ServerVersion
	{
		public readonly int Major;
		public readonly int Minor;
		public readonly int Patch;
		protected internal ServerVersion(string version)
		{
			int[] parts = new int[3];
			parts[0] = 3;
			try
			{
				string[] tokens = StringUtil.tD(version, ".");
				parts[0] = int.Parse(tokens[0]);
				parts[1] = int.Parse(tokens[1]);
				parts[2] = int.Parse(tokens[2]);
			}
			catch (Exception)
			{
			}
			Major = parts[0];
			Minor = parts[1];
			Patch = parts[2];
		}

		public static ServerVersion Version2 = new ServerVersion("2.0.0");
		public static ServerVersion Version3 = new ServerVersion("3.0.0");
		public static ServerVersion Version4 = new ServerVersion("4.0.0");
	}
}
