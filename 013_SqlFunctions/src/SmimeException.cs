/*
 * TlsException subtype thrown by SmimeMessage.VerifySignature; it forwards the code, the message
 * and any inner exception to the base unchanged.
 */
namespace SqlFunctions
{
	internal sealed class SmimeException : TlsException
	{
		internal SmimeException (int code, string message) : base (code, message)
		{
		}

		internal SmimeException (System.Exception inner, int code, string message) : base (inner, code, message)
		{
		}
	}
}
