/*
 * Implements HASHBYTES, which hashes a string or a byte array with the algorithm named by the
 * first argument and returns the result of DataConnectionHelper.ComputeHash.
 */
namespace SqlFunctions {	using SqlUtilities = EvdeFen.Sql.SqlUtilities;
	using FunctionEvaluationContext = EvdeFen.Sql.FunctionEvaluationContext;

	internal class HashBytesFunction : ScalarFunctionBase
	{
		public HashBytesFunction() : base("HASHBYTES", 1, 2, 2)
		{

		}
		public override System.Object Evaluate(FunctionEvaluationContext fec, object[] args)
		{
			ValidateArgumentCount(args);

			string sType;
			byte[] mdbs;
			// A null algorithm name or a null input gives null, not an error.
			if (IsNullValue(args[0]) || IsNullValue(args[1]))
			{
				return null;
			}

			// The algorithm name is compared in lowercase, so "SHA2_256" and "sha2_256" are both
			// accepted.
			sType = args[0].ToString().ToLower();

			if (args[1] is string || args[1] is byte[])
			{
				mdbs = null;
				if (args[1] is string)
				{
					// String input is turned into bytes with StringUtil.GetBytes before hashing.
					mdbs = StringUtil.GetBytes((string)args[1]);
				}
				else if (args[1] is byte[])
				{
					mdbs = (byte[])args[1];
				}

				if (sType.Equals("md5"))
				{
					return DataConnectionHelper.ComputeHash("MD5", mdbs);
				}
				else if (sType.Equals("sha1"))
				{
					return DataConnectionHelper.ComputeHash("SHA-1", mdbs);
				}
				else if (sType.Equals("sha2_256"))
				{
					return DataConnectionHelper.ComputeHash("SHA-256", mdbs);
				}
				else if (sType.Equals("sha2_512"))
				{
					return DataConnectionHelper.ComputeHash("SHA-512", mdbs);
				}
			}
			else
			{
				// Inputs that are neither strings nor byte arrays, such as numbers, raise this
				// error. This text has no entry in the ErrorMessages table.
				throw ErrorMessages.CreateError("Function", ErrorMessages.FormatMessage("The parameter is not valid for function HASHBYTES. Only string or binary inputs are accepted."));
			}
			// Reached when the algorithm name matches none of the four names, so an unknown
			// algorithm gives null instead of an error.
			return null;
		}
	}
}
