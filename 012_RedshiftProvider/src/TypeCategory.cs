/*
 * Defines a fixed set of shared TypeCategory codes, each holding one byte that callers check
 * against a raw byte with MatchesByte or against another code with IsSameAs from SingleByteCode.
 * The string constructor keeps only the first UTF-8 byte of its one-letter string, so letter case
 * matters.
 */
using System;
using EvdeFen.Sql;
using System.Security.Permissions;
using System.Security;

namespace RedshiftProvider
{
	/// <summary>
    /// Provides byte codes for backend-to-frontend messages
    /// in postgres protocol.
    /// </summary>
	internal sealed class TypeCategory : SingleByteCode
	{
#region Constructors

#region Private constructors
		/// <summary>
		/// Creates a backend message code.
		/// </summary>
		/// <param name="charCode">
		/// The Postgres byte code.
		/// </param>
		private TypeCategory(String charCode)
			: base(charCode)
		{} 

		/// <summary>
		/// Creates a backend message code.
		/// </summary>
		/// <param name="charCode">
		/// The Postgres byte code.
		/// </param>
		private TypeCategory(byte charCode)
			: base(charCode)
		{} 
#endregion

#endregion

        // ===============================
        // BACKEND-TO-FRONTEND BYTE CODES
        // ===============================
        public static TypeCategory Enumerated =
            new TypeCategory("E");

        public static TypeCategory Range =
            new TypeCategory("R");

        public static TypeCategory Simple =
            new TypeCategory("S");

        public static TypeCategory Key =
            new TypeCategory("K");

        /// <summary>
        /// Lower-case n and NotNull's upper-case N store different bytes, and the base class
        /// compares raw byte values.
        /// </summary>
        public static TypeCategory Numeric =
            new TypeCategory("n");

        public static TypeCategory NotNull =
            new TypeCategory("N");

        public static TypeCategory Input =
            new TypeCategory("I");

        /// <summary>
        /// Text's lower-case t and Time's upper-case T are likewise distinct codes.
        /// </summary>
        public static TypeCategory Text =
            new TypeCategory("t");

        public static TypeCategory Time =
            new TypeCategory("T");

        public static TypeCategory Domain =
            new TypeCategory("D");

        public static TypeCategory ClassKind =
            new TypeCategory("C");

        public static TypeCategory Zone =
            new TypeCategory("Z");

        /// <summary>
        /// The character 1 is stored as its UTF-8 byte 0x31, not as the value 1 held by Single.
        /// </summary>
        public static TypeCategory Ordinal1 =
            new TypeCategory("1");

        public static TypeCategory Ordinal2 =
            new TypeCategory("2");

        public static TypeCategory Ordinal3 =
            new TypeCategory("3");

        public static TypeCategory Small =
            new TypeCategory("s");

        public static TypeCategory Group =
            new TypeCategory("G");

        /// <summary>
        /// The byte constructor stores the value 1 itself, so this code never matches Ordinal1.
        /// </summary>
        public static TypeCategory Single =
            new TypeCategory((byte)1);
 	}
}
