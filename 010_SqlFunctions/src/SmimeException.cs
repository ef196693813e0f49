/*
 * CryptoException subtype carrying only a numeric code and a message.
 */
namespace SqlFunctions {
	internal sealed class SmimeException : CryptoException {
		internal SmimeException(int code, string message) : base(code, message) {
		}
	}
}
