/*
 * Exception for failures of SftpClient calls that wraps a CryptoException, taking its message from
 * p() and its code from R(). GetErrorCode returns that code, or -1 when the inner exception is
 * null or of another type, and GetObjectData adds it under "code".
 */
using System;
using System.Runtime.Serialization;
using System.Security;
namespace MongoDbProvider
{
	internal class SftpException : SystemException
	{
		private int code = -1;
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("code", this.code);
		}
		public SftpException()
		{
		}
		internal SftpException(CryptoException error) : this(error.p(), error)
		{
		}
		public SftpException(string message, Exception inner) : base(message, inner)
		{
			if (inner != null && inner is CryptoException)
			{
				this.code = ((CryptoException)inner).R();
			}
		}
		public int GetErrorCode()
		{
			int result = this.code;
			return result;
		}
	}
}
