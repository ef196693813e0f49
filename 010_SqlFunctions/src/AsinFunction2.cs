/*
 * Exposes the ASIN scalar function. Evaluate requires exactly one argument and passes it with a
 * one-element double array to ArgumentParser.o. It returns Math.Asin of array[0] in radians as
 * text. GetFormatterInfo returns the fixed descriptor for this signature.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Sqlfunction encapsulating the asin method.
	/// </summary>
	internal class AsinFunction2 : ScalarFunction, IPathResolver
	{
		/// <see cref="M:IPathResolver.GetFormatterInfo" />
		public string GetFormatterInfo()
		{
			string info="<mirorel:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
			return info;
		}

		/// <see cref="M:ScalarFunction.Evaluate(string[])" />
		public override string Evaluate(string[] parameters)
		{
			bool flag = parameters.Length != 1;
			if (flag)
			{
				throw FunctionErrors.n("ASIN", "You must set one parameter.", new object[0]);
			}
			double[] array = new double[1];
			flag = !ArgumentParser.o(parameters[0], array);
			if (flag)
			{
				ArgumentParser.T("ASIN", parameters[0]);
			}
			// Math.Asin returns NaN for inputs outside [-1, 1], and that NaN is formatted as text.
			// An input of 1 gives about 1.5708, which is π/2.
			string result = Math.Asin(array[0]).ToString();
			return result;
		}
	}
}
