/*
 * CryptoException subtype that wraps an inner exception with a code and a message.
 */
namespace SqlFunctions {
	internal sealed class SmimeWrapException : CryptoException {
		internal SmimeWrapException(System.Exception inner, int code, string message) : base(inner, code, message) {
		}
	}
}
