/*
 * Exception that carries a CryptoException as its inner exception, taking its message from p() and
 * its numeric code from R(). The code stays -1 when the inner exception is null or of another
 * type, and serialization stores it under "code".
 */
using System;
using System.Runtime.Serialization;
using System.Security;
namespace MongoDbProvider
{
	internal class CryptoException2 : SystemException
	{
		private int code = -1;
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("code", this.code);
		}
		public CryptoException2()
		{
		}
		internal CryptoException2(CryptoException error) : this(error.p(), error)
		{
		}
		public CryptoException2(string message, Exception inner) : base(message, inner)
		{
			if (inner != null && inner is CryptoException)
			{
				this.code = ((CryptoException)inner).R();
			}
		}
	}
}
