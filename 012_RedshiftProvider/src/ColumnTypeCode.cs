using System;
using EvdeFen.Sql;
using System.Security.Permissions;
using System.Security;

namespace RedshiftProvider
{
	/// <summary>
    /// Provides byte codes for frontend-to-backend messages
    /// in postgres protocol.
    /// 
    /// See: http://www.postgresql.org/docs/7.3/static/protocol-message-formats.html
    /// </summary>
	internal sealed class ColumnTypeCode : SingleByteCode
	{
#region Constructors

#region Private constructors
		/// <summary>
		/// Creates a new Postgres message code.
		/// </summary>
		/// <param name="charCode">
		/// The Postgres byte code.
		/// </param>
		private ColumnTypeCode(String charCode)
			: base(charCode)
		{} 

		/// <summary>
		/// Creates a new Postgres message code.
		/// </summary>
		/// <param name="charCode">
		/// The Postgres byte code.
		/// </param>
		private ColumnTypeCode(byte charCode)
			: base(charCode)
		{} 
#endregion

#endregion

        // ==============================
        // FRONTEND-TO-BACKEND BYTE CODES
        // ==============================

        public static ColumnTypeCode
        	Unknown = new ColumnTypeCode("0");

        /// <summary>
        /// ZeroByte, NullByte and NoneByte all hold byte 0 and so are equal under IsSameAs.
        /// </summary>
        public static ColumnTypeCode
        	ZeroByte = new ColumnTypeCode((byte)0);
        
        /// <summary>Indicates a run query message.</summary>
        public static ColumnTypeCode
        	Quoted = new ColumnTypeCode("Q");

        /// <summary>
        /// "P" and "p" are distinct codes.
        /// </summary>
        public static ColumnTypeCode
        	Pointer = new ColumnTypeCode("P");

        public static ColumnTypeCode
        	Pseudo = new ColumnTypeCode("p");

        /// <summary>
        /// Same byte as ZeroByte; either one matches a zero read from the stream.
        /// </summary>
        public static ColumnTypeCode
        	NullByte = new ColumnTypeCode((byte)0);

        /// <summary>
        /// Case matters here: "S" and lower-case "s" would be different bytes.
        /// </summary>
        public static ColumnTypeCode
        	Structured = new ColumnTypeCode("S");

        /// <summary>
        /// Codes are stored as UTF-8 first bytes, which for these letters equal their ASCII values.
        /// </summary>
        public static ColumnTypeCode
        	Binary = new ColumnTypeCode("B");

        public static ColumnTypeCode
        	Date = new ColumnTypeCode("D");

        public static ColumnTypeCode
        	Enumeration = new ColumnTypeCode("E");

        public static ColumnTypeCode
        	Composite = new ColumnTypeCode("C");

        /// <summary>
        /// "d" and "D" are separate codes.
        /// </summary>
        public static ColumnTypeCode
        	Decimal = new ColumnTypeCode("d");

        /// <summary>
        /// Lower-case "c" differs from Composite's "C".
        /// </summary>
        public static ColumnTypeCode
        	Character = new ColumnTypeCode("c");

        public static ColumnTypeCode
        	Float = new ColumnTypeCode("f");

        public static ColumnTypeCode
        	Extended = new ColumnTypeCode("X");

        /// <summary>
        /// A third code with byte 0; it matches the other zero codes.
        /// </summary>
        public static ColumnTypeCode
        	NoneByte = new ColumnTypeCode((byte)0);

	}
}
