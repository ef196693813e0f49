/*
 * Encodes and parses an object identifier followed by optional parameters whose concrete class
 * depends on the identifier's value. Encoding writes oid, then the parameters only when
 * parameters.y() is true, into a nested Asn1Encoder whose qE() result is passed to the caller's
 * encoder. Parsing reads oid, lets CheckNullParameters decide once whether parameters are switched
 * off, then swaps in a parameter class matching the OID before reading it.
 */
namespace SqlFunctions {
    internal class AlgorithmIdentifier : hkB
	{
		internal hkP oid = new hkP();
		public hkB parameters = new hkB();
		/// <summary>
		/// Set by CheckNullParameters, so the check runs on the first Fi call of an instance only.
		/// </summary>
		private bool parametersChecked = false;
		public AlgorithmIdentifier()
		{
			this.o = 48;
			this.parameters.D(false);
			this.parameters.c(true);
		}
		public override void ko(Asn1Encoder a)
		{
			Asn1Encoder obj = new Asn1Encoder();
			this.oid.ko(obj);
			if (this.parameters.y())
			{
				this.parameters.ko(obj);
			}
			obj.y(this.o);
			a.p(obj.qE());
		}
		protected internal override int Fi(byte[] a, int b)
		{
			b = this.oid.FR(a, b);
			int result;
			// Stops after oid when oid failed, or when N is set and at most one byte remains from
			// b.
			bool flag = !this.oid.drk || (this.N && b + 1 >= a.Length);
			if (flag)
			{
				result = b;
			}
			else
			{
				flag = !this.parametersChecked;
				if (flag)
				{
					this.CheckNullParameters(this.oid.P + this.oid.drj, a, b);
				}
				flag = this.parameters.y();
				if (flag)
				{
					// Four OIDs pick hdA, hkP, Pbes2Parameters or hUS; any other OID keeps the
					// current parameters object.
					flag = !(this.oid.v == "1.2.840.113549.1.1.10");
					if (flag)
					{
						flag = !(this.oid.v == "1.2.840.10045.2.1");
						if (flag)
						{
							flag = !(this.oid.v == "1.2.840.113549.1.1.7");
							if (flag)
							{
								flag = this.oid.v == "1.2.840.113549.1.1.9";
								if (flag)
								{
									this.parameters = new hUS();
								}
							}
							else
							{
								this.parameters = new Pbes2Parameters();
							}
						}
						else
						{
							this.parameters = new hkP();
						}
					}
					else
					{
						this.parameters = new hdA();
					}
					b = this.parameters.FR(a, b);
					flag = !this.parameters.drk;
					if (flag)
					{
						result = b;
						return result;
					}
					this.parameters.s();
				}
				b = this.K(a, b);
				result = b;
			}
			return result;
		}
		protected internal void CheckNullParameters(int a, byte[] b, int d)
		{
			// With N set, parameters are switched off when the bytes at d and d+1 both read as 0;
			// otherwise they are switched off when a reaches this.drj.
			bool flag = this.N;
			if (flag)
			{
				flag = (this.I(b, d) == 0 && this.I(b, d + 1) == 0);
				if (flag)
				{
					this.parameters.c(false);
				}
			}
			else
			{
				flag = a >= this.drj;
				if (flag)
				{
					this.parameters.c(false);
				}
			}
			this.parametersChecked = true;
		}
	}
}
