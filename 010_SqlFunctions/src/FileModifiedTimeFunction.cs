/*
 * Implements FILEMODIFIEDTIME: it takes a path or URI string, checks that it names an existing
 * file, and returns that file's LastModified value as a local FlexibleDateTime.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class FileModifiedTimeFunction : ScalarFunctionBase
	{
		public FileModifiedTimeFunction() : base("FILEMODIFIEDTIME", 6, 1, 1)
		{

		}

		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			string uri = Converter.GetValueAsString(args[0],null);

			// A null or empty URI is reported with an empty value in the message.
			if (StringUtil.IsNullOrEmpty(uri))
			{
				throw ErrorMessages.CreateError("Function", "The URI is invalid '{0}'.", "");
			}
			uri = StringUtil.ConvertUriSlash(uri);
			LockFile file;

			// Any failure while opening the LockFile is turned into the same invalid-URI error, so
			// the underlying exception is not passed on.
			try
			{
				file = new LockFile(uri);
			}
			catch (System.Exception)
			{
				throw ErrorMessages.CreateError("Function", "The URI is invalid '{0}'.", uri);
			}

			// Directories and missing paths give the same invalid-URI error as a malformed one.
			if (file == null || !file.Exists() || !file.IsFile())
			{
				throw ErrorMessages.CreateError("Function", "The URI is invalid '{0}'.", uri);
			}

			long modifyTime = file.LastModified();
			// The LastModified value goes to FromUnixMilliseconds and the result is converted with
			// ToLocal.
			return FlexibleDateTime.FromUnixMilliseconds(modifyTime,false).ToLocal();
		}
	}
}
