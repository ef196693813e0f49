/*
 * Encodes and parses an algorithm value, its parameters and an optional integer-like salt. The
 * presence of the salt is decided once per instance by looking at the byte after the parameters;
 * encoding writes the salt only when salt.y() is true.
 */
namespace SqlFunctions {
    internal sealed class EncryptedDataContent : hkB
	{
		internal hdT algorithm = new hdT();
		internal hUS parameters = new hUS();
		internal hkV salt = new hkV();
		private bool saltChecked = false;
		public EncryptedDataContent()
		{
			this.o = 48;
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.algorithm.ko(obj);
			this.parameters.ko(obj);
			if (this.salt.y())
			{
				this.salt.ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			b = this.algorithm.FR(a, b);
			int result;
			bool flag = !this.algorithm.drk;
			if (flag)
			{
				result = b;
			}
			else
			{
				b = this.parameters.FR(a, b);
				flag = !this.parameters.drk;
				if (flag)
				{
					result = b;
				}
				else
				{
					flag = !this.saltChecked;
					if (flag)
					{
						// Running out of input before the check returns early and leaves
						// saltChecked false, so a later call can still detect the salt.
						flag = b >= a.Length;
						if (flag)
						{
							result = b;
							return result;
						}
						this.DetectSalt(a, b);
					}
					flag = this.salt.y();
					if (flag)
					{
						b = this.salt.FR(a, b);
					}
					b = base.K(a, b);
					result = b;
				}
			}
			return result;
		}
		private void DetectSalt(byte[] a, int b)
		{
			// A byte of 2 turns salt on; any other byte turns it off explicitly.
			if (this.I(a, b) == 2)
			{
				this.salt.c(true);
			}
			else
			{
				this.salt.c(false);
			}
			this.saltChecked = true;
		}
	}
}
