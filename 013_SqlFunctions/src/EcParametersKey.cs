/*
 * Builds an EC key directly from a curve name, a public point and a private scalar that may be
 * null, with no parsing. The name becomes CurveIndex through EcCurveHelper.D before
 * BuildEcKeyParameters runs.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class EcParametersKey : EcKey
	{
		public EcParametersKey(string api_curve_name, EcAffinePoint public_point, FactorFormatter privk, string attribute)
		{
			this.CurveIndex = EcCurveHelper.D(api_curve_name);
			this.PointX = public_point.X();
			this.PointY = public_point.Y();
			this.PrivateScalar = privk;
			this.BuildEcKeyParameters(attribute);
		}
	}
}
