/*
 * Encodes and parses a version number, a content-info value and an optional encrypted-data block.
 * Whether the block is present is decided once per instance from the byte that follows the content
 * info; encoding writes the block only when encryptedData.y() is true.
 */
namespace SqlFunctions {
    internal sealed class AuthenticatedSafe : hkB
	{
		internal VersionNumber version = new VersionNumber();
		internal CmsDecoder contentInfo = new CmsDecoder();
		internal EncryptedDataContent encryptedData = new EncryptedDataContent();
		private bool encryptedDataChecked = false;
		public AuthenticatedSafe()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.version.ko(obj);
			this.contentInfo.ko(obj);
			if (this.encryptedData.y())
			{
				this.encryptedData.ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
            b = this.version.FR(a, b);
			int result;
			bool flag = !this.version.drk;
			if (flag)
			{
				result = b;
			}
			else
			{
                b = this.contentInfo.FR(a, b);
				flag = !this.contentInfo.drk;
				if (flag)
				{
					result = b;
				}
				else
				{
					flag = !this.encryptedDataChecked;
					if (flag)
					{
						// End of input before the check returns without marking it done, so a
						// later call can still run the detection.
						flag = b >= a.Length;
						if (flag)
						{
							result = b;
							return result;
						}
						this.DetectEncryptedData(a, b);
					}
					flag = this.encryptedData.y();
					if (flag)
					{
						// Reads the block from b; the following K call continues from wherever
						// this parse ended.
						b = this.encryptedData.FR(a, b);
					}
					b = this.K(a, b);
					result = b;
				}
			}
			return result;
		}
		private void DetectEncryptedData(byte[] a, int b)
		{
			// Only a byte of 48 turns encryptedData on; this method never turns it off.
			if (this.I(a, b) == 48)
			{
				this.encryptedData.c(true);
			}
			this.encryptedDataChecked = true;
		}
	}
}
