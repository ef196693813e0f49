/*
 * Returns the last-write time of the local file named by the single argument, converted with
 * ToLocal. Empty paths, handles that fail to construct, absent paths and non-files all raise the
 * same 'The URI is invalid' error.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
	class FileModifiedTimeFunction : ArgumentCheckedFunctionBase
	{
		public FileModifiedTimeFunction() : base("FILEMODIFIEDTIME", 6, 1, 1)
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
			// The path is converted with Utilities.ToLocalPath before use, so the error messages
			// after this point quote the converted path.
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
			if (file == null || !file.IsPresent() || !file.IsFile())
			{
				throw ErrorMessages.CreateException("Function", "The URI is invalid '{0}'.", new object[]
				{
					path
				});
			}
			long lastWriteMillis = file.GetLastWriteTimeMillis();
			return FlexibleDateTime.FromUnixMilliseconds(lastWriteMillis, false).ToLocal();
		}
	}
}
