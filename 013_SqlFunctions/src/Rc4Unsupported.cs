/*
 * Both RC4 entry points throw an Exception with the same message for every input; nothing is
 * encrypted or decrypted.
 */
using System;

namespace SqlFunctions {
    internal sealed class Rc4Unsupported
	{
        public static byte[] Rc4Encrypt(byte[] a, byte[] b)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
        public static byte[] Rc4Decrypt(byte[] a, byte[] b)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
	}
}
