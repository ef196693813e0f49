/*
 * Wraps an EdDSA curve number and rejects any value other than 3 or 4 with a TlsException at
 * construction, so every instance holds one of those two.
 */
using System.Runtime.CompilerServices;
using SqlFunctions;

namespace SqlFunctions
{
	internal sealed class EdCurve
	{
		public EdCurve(int curve)
		{
			if (curve != 3 && curve != 4)
			{
				throw new TlsException(280, "Invalid EdDSA curve.");
			}
			this.curveId = curve;
		}

		public int GetCurveId()
		{
			int result = this.curveId;
			return result;
		}

		private int curveId;
	}
}
