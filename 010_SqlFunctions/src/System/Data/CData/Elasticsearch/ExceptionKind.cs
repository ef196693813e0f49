namespace System.Data.CData.Elasticsearch
{
	/// <summary>
	/// Kind of Elasticsearch Exception.
	/// </summary>
	public enum ExceptionKind
	{
	/// <summary>
	/// Default exception for errors that occur when reading or writing to Elasticsearch. The Message property contains a description of the specific error.
	/// </summary>
	OtherError,
	/// <summary>
	/// Invalid credentials or Host specification supplied in request.
	/// </summary>
	ConfigurationError,
	/// <summary>
	/// Exception for authentication specific errors that occur when reading or writing to Elasticsearch. The Message property contains a description of the specific error.
	/// </summary>
	AuthenticationError,
	/// <summary>
	/// Exception for query errors that occur when using SQL to read or write to Elasticsearch. The Message property contains a description of the specific error.
	/// </summary>
	SqlSyntaxError,
	/// <summary>
	/// Exception for connection specific errors that occur when reading or writing to Elasticsearch. The Message property contains a description of the specific error.
	/// </summary>
	NetworkError,
	/// <summary>
	/// Has the implicit value 5, right after NetworkError at 4; inserting a member above it shifts
	/// this and every later value.
	/// </summary>
	PermissionsError,
	ApiLimitError,
	/// <summary>
	/// An exception is caused by the certificate validation procedure.
	/// </summary>
	CertValidation,
	/// <summary>
	/// Last member, with implicit value 8. Appending new kinds after it keeps existing values
	/// unchanged.
	/// </summary>
	DynamicsSQL
	}
}
