/*
 * CryptoException subtype thrown when signature checking fails, with or without the caught inner
 * exception.
 */
namespace SqlFunctions {
	internal sealed class SignatureException : CryptoException {
		internal SignatureException(int code, string message) : base(code, message) {
		}
		internal SignatureException(System.Exception inner, int code, string message) : base(inner, code, message) {
		}
	}
}
