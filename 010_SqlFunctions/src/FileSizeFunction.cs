/*
 * Implements FILESIZE: it checks that the path or URI string names an existing file and returns
 * the value of its Length call.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class FileSizeFunction : ScalarFunctionBase
	{
		public FileSizeFunction() : base("FILESIZE", 12, 1, 1)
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

			// A failure while constructing the LockFile is turned into the invalid-URI error, with
			// the converted URI in the message.
			try
			{
				file = new LockFile(uri);
			}
			catch (System.Exception)
			{
				throw ErrorMessages.CreateError("Function", "The URI is invalid '{0}'.", uri);
			}

			// A path that is missing, or that is not a regular file, also counts as an invalid
			// URI.
			if (!file.Exists() || !file.IsFile())
			{
				throw ErrorMessages.CreateError("Function", "The URI is invalid '{0}'.", uri);
			}

			return file.Length();
		}
	}
}
