using System;
using System.Text;
using EvdeFen.Sql;
using System.Security.Permissions;
using System.Security;
using System.Data;

namespace RedshiftProvider
{
	/// <summary>
	/// Holds one protocol message code as a single byte. Codes are ordered by byte value.
	/// </summary>
	internal abstract class SingleByteCode : IComparable<SingleByteCode>
    {
#region Constructors

#region Protected constructors
		/// <summary>
		/// Creates a new Postgres byte code.
		/// </summary>
		/// <param name="theCharCode">
		/// The single-byte character code.
		/// </param>
		protected internal SingleByteCode(String theCharCode)
		{
					
			try {
				// Only the first encoded byte is kept. A null or empty string, or an encoding
				// failure, gives 0.
				ciS = (theCharCode == null || theCharCode.Length == 0) 
					? (byte) 0 : (Byte) Encoding.GetEncoding(charset).GetBytes(theCharCode)[0];
			
			}
			catch (Exception) {
				ciS = 0;
			}
		}

		/// <summary>
		/// Creates a new Postgres byte code.
		/// </summary>
		/// <param name="theCharCode">
		/// The single-byte char code value.
		/// </param>
		protected internal SingleByteCode(byte theCharCode)
		{
			ciS = theCharCode;
		}
#endregion

#endregion

        /// <summary>
        /// Compares two byte codes.
        /// </summary>
        /// <param name="theOtherCharCode">
        /// The byte code to compare this one to.
        /// </param>
        /// <returns>
        /// a negative value, zero, or a positive value depending on 
        /// whether this byte code is less than, equal to or greater than
        /// <tt>theOtherCharCode</tt>.
        /// </returns>
        public int CompareTo(SingleByteCode theOtherCharCode)
        {
			// Both operands are bytes, so the difference stays between -255 and 255 and cannot
			// overflow.
			int diff = ciS - theOtherCharCode.ciS;
            return diff;
        }

        /// <summary>
        /// Determines if this byte code is equal to another.
        /// </summary>
        /// <param name="theOtherCharCode">
        /// Another byte code to compare this one to.
        /// </param>
        /// <returns><tt>true</tt> if the two codes are equal, <tt>false</tt>
        /// otherwise.
        /// </returns>
        public bool IsSameAs(SingleByteCode theOtherCharCode)
        {
            // Equality compares the byte value only, so two codes built from the same letter
            // match.
            bool result = CompareTo(theOtherCharCode) == 0 ? true : false;
            return result;
        }
		
		/// <summary>
		/// Lets a byte read from the stream be checked against this code without wrapping it.
		/// </summary>
		public bool MatchesByte(byte theOtherCharCode)
		{
			bool result = ciS == theOtherCharCode ? true : false;
			return result;
		}

		public byte GetByte()
		{
			byte result = ciS;
			return result;
		}

		/// <summary>
		/// Only the first byte is kept, so a code written as one ASCII letter keeps that letter's
		/// value.
		/// </summary>
		private static string charset = "UTF-8";
		
		private byte ciS;
    }
}
