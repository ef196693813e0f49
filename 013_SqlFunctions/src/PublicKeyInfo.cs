/*
 * Only encodes. keyData gets EcCurveHelper.dbn and the result of EcCurveHelper.A(Key.q).
 * parameters gets 1 and Key.N with 4, plus Key.g(false) with 3, wrapped by hC(161) and qD(), when
 * Key.h and Key.W are both non-empty. The outer builder joins 0, keyData and parameters.
 */
namespace SqlFunctions 
{
	internal sealed  class PublicKeyInfo:hkB
	{
		internal AsymmetricKey Key;
		public PublicKeyInfo():base()
		{
			this.o = 48;
			return ;
		}
		public override  void  Encode(Asn1Encoder output)
		{
			Asn1Encoder keyData = new Asn1Encoder();
			keyData.qb();
			keyData.L(EcCurveHelper.dbn);
			keyData.L(EcCurveHelper.A(this.Key.q));
			Asn1Encoder parameters = new Asn1Encoder();
			parameters.qb();
			parameters.A(1);
			parameters.t(this.Key.N, 4);
			Asn1Encoder publicKey, sequence;
			if ((null != this.Key.h) && (null != this.Key.W) && (this.Key.h.Length > 0) && (this.Key.W.Length > 0))
			{
				var encodedKey = this.Key.g(false);
				publicKey = new Asn1Encoder();
				publicKey.hC(161);
				publicKey.V(encodedKey, 3);
				publicKey.qD();
				parameters.z(publicKey);
			}
			sequence = new Asn1Encoder();
			sequence.qb();
			sequence.A(0);
			sequence.p(keyData.qE());
			sequence.t(parameters.qp(), 4);
			output.p(sequence.qE());
			return ;
		}
	}
}
