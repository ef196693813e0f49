/*
 * Returns the size reported by FileHandle.GetSize for the file named by the single argument, after
 * the same path conversion and checks as FILEMODIFIEDTIME.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class FileSizeFunction : ArgumentCheckedFunctionBase
	{
		public FileSizeFunction() : base("FILESIZE", 12, 1, 1)
		{
		}
		public override object Evaluate(object[] args)
		{
			ValidateArgs(args);
			string path = ValueConverter.AsString(args[0], null);
			if (Utilities.IsNullOrEmpty(path))
			{
				throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[]
				{
					""
				});
			}
			path = Utilities.ToLocalPath(path);
			FileHandle file;
			try
			{
				file = new FileHandle(path);
			}
			catch (Exception)
			{
				throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[]
				{
					path
				});
			}
			// Paths that are absent or are not files fail here, and the message quotes the
			// converted path.
			if (file == null || !file.IsPresent() || !file.IsFile())
			{
				throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[]
				{
					path
				});
			}
			return file.GetSize();
		}
	}
}
