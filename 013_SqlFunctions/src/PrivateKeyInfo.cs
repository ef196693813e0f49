using System;
namespace SqlFunctions 
{
	internal sealed  class PrivateKeyInfo:hkB
	{
		internal VersionNumber Version = new VersionNumber();
		// Version 
		internal hko Modulus = new hko();
		internal hko PublicExponent = new hko();
		internal hko PrivateExponent = new hko();
		internal hko Prime1 = new hko();
		internal hko Prime2 = new hko();
		internal hko Exponent1 = new hko();
		internal hko Exponent2 = new hko();
		internal hko Coefficient = new hko();
		internal OtherPrimeInfoList OtherPrimes = new OtherPrimeInfoList();
		// OtherPrimeInfos (OPTIONAL) 
		private bool otherPrimesChecked = false;
		public PrivateKeyInfo():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder content = new Asn1Encoder();
			this.Version.Encode(content);
			this.Modulus.Encode(content);
			this.PublicExponent.Encode(content);
			this.PrivateExponent.Encode(content);
			this.Prime1.Encode(content);
			this.Prime2.Encode(content);
			this.Exponent1.Encode(content);
			this.Exponent2.Encode(content);
			this.Coefficient.Encode(content);
			// Other primes are written only when present, and are tagged 48 (SEQUENCE) before encoding.
			if (this.OtherPrimes.y())
			{
				this.OtherPrimes.U(48);
				this.OtherPrimes.Encode(content);
			}
			content.y((int)this.o);
			output.p(content.qE());
			return ;
		}
		protected internal override int Decode(byte[] data, int offset)
		{
			offset = this.Version.ReadFrom(data, offset);
			if (!this.Version.drk)
				return offset;
			offset = this.Modulus.ReadFrom(data, offset);
			if (!this.Modulus.drk)
				return offset;
			offset = this.PublicExponent.ReadFrom(data, offset);
			if (!this.PublicExponent.drk)
				return offset;
			offset = this.PrivateExponent.ReadFrom(data, offset);
			if (!this.PrivateExponent.drk)
				return offset;
			offset = this.Prime1.ReadFrom(data, offset);
			if (!this.Prime1.drk)
				return offset;
			offset = this.Prime2.ReadFrom(data, offset);
			if (!this.Prime2.drk)
				return offset;
			offset = this.Exponent1.ReadFrom(data, offset);
			if (!this.Exponent1.drk)
				return offset;
			offset = this.Exponent2.ReadFrom(data, offset);
			if (!this.Exponent2.drk)
				return offset;
			offset = this.Coefficient.ReadFrom(data, offset);
			if (!this.Coefficient.drk)
				return offset;
			if (!this.otherPrimesChecked)
			{
				// With nothing after Coefficient the list is treated as absent, and base.K is
				// still called, unlike in the early returns above.
				if (offset >= data.Length)
					return base.K(data, offset);
				this.CheckOtherPrimes(data, offset);
			}
			if (this.OtherPrimes.y())
				offset = this.OtherPrimes.ReadFrom(data, offset);
			offset = base.K(data, offset);
			return offset;
		}
		private void  CheckOtherPrimes(byte[] data, int offset)
		{
			// Only 48 (0x30, the DER SEQUENCE value) marks the list. otherPrimesChecked is set
			// either way, so a second Decode on this instance skips the check.
			if (48 == this.I(data, offset))
				this.OtherPrimes.c(true);
			this.otherPrimesChecked = true;
		}
	}
}
