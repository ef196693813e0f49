/*
 * Produces the MD5 password response for a server salt. The password bytes followed by the user
 * bytes are hashed, and that digest passes through PasswordHasherBase.N and f. The result is then
 * hashed again with the salt appended. The second digest passes through N, gets an "md5" prefix,
 * and goes through a final f call. ConcatBytes joins the blocks for both hashes, and
 * CreateHashAlgorithm supplies MD5.
 */
using System;

using RedshiftProvider;
using System.Security.Cryptography;
namespace RedshiftProvider
{
    /// <summary>
    /// Password challenger for pgsql.
    /// </summary>
    internal class Md5PasswordHasher : PasswordHasherBase
    {
        /// <summary>
        /// Contatnate 3 data blocks.
        /// </summary>
        /// <param name="first">First block</param>
        /// <param name="second">Second block</param>
        /// <param name="third">Third block</param>
        /// <returns>Joined blocks</returns>
        protected internal static Byte[] ConcatBytes(Byte[] first, Byte[] second, Byte[] third)
        {
            // The result length is the sum of the three lengths, and each block is copied in
            // order. For example, lengths 3, 0 and 4 fill indexes 0-2, then none, then 3-6.
            Byte[] array = new Byte[first.Length + second.Length + third.Length];
            Int32 num = 0;
            while (num < first.Length)
            {
                array[num] = first[num];
                num++;
            }
            Int32 num2 = first.Length;
            Int32 num3 = 0;
            while (num2 < first.Length + second.Length)
            {
                array[num2] = second[num3];
                num2++;
                num3++;
            }
            Int32 num4 = first.Length + second.Length;
            Int32 num5 = 0;
            while (num4 < array.Length)
            {
                array[num4] = third[num5];
                num4++;
                num5++;
            }
            return array;
        }
        /// <summary>
        /// Hash algorithm MD5.
        /// </summary>
        /// <returns>Hash algorithm</returns>
        protected internal override HashAlgorithm CreateHashAlgorithm()
        {
            // MD5 digests are 16 bytes.
            return new MD5CryptoServiceProvider();
        }
        /// <summary>
        /// Scramble password by pgsql way.
        /// </summary>
        /// <param name="user">User name</param>
        /// <param name="password">Password</param>
        /// <param name="salt">Salt sent by the server</param>
        /// <param name="algorithm">Hash algorithm</param>
        /// <param name="encoding">Encoding name</param>
        /// <returns>Scrambled password</returns>
        protected internal override byte[] ComputeHashedPassword(string user, string password, byte[] salt, HashAlgorithm algorithm, string encoding)
        {
            // Only the first 4 salt bytes are used: a 6-byte salt drops its last 2 bytes, and a
            // shorter salt is kept whole.
            if (salt.Length > 4)
            {
                Byte[] array = new Byte[4];
                System.Array.Copy(salt, 0, array, 0, 4);
                salt = array;
            }
            // The empty middle block makes each ConcatBytes call a two-block join.
            Byte[] array2 = new Byte[0];
            Byte[] array3 = PasswordHasherBase.f(user, encoding);
            Byte[] array4 = PasswordHasherBase.f(password, encoding);
            // The password comes before the user name in the first hash input.
            Byte[] array5 = algorithm.ComputeHash(Md5PasswordHasher.ConcatBytes(array4, array2, array3));
            array5 = PasswordHasherBase.f(PasswordHasherBase.N(array5), encoding);
            // The salt is appended after the converted first digest.
            Byte[] array6 = algorithm.ComputeHash(Md5PasswordHasher.ConcatBytes(array5, array2, salt));
            String s = "md5" + PasswordHasherBase.N(array6);
            Byte[] array7 = PasswordHasherBase.f(s, encoding);
            return array7;
        }
    }
}
