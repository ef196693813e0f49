/*
 * Both methods throw on every call, whatever their arguments, so no RC4 work is done here.
 */
using System;
namespace SqlFunctions
{
	internal sealed class Rc4Stub
	{
		public static byte[] EncryptRc4(byte[] a, byte[] c)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
		public static byte[] DecryptRc4(byte[] a, byte[] c)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
	}
}
