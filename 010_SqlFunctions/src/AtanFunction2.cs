/*
 * Exposes the ATAN scalar function. Evaluate requires exactly one argument and passes it with a
 * one-element double array to ArgumentParser.o. It returns Math.Atan of array[0] in radians as
 * text. GetFormatterInfo returns the fixed descriptor for this signature.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Sqlfunction encapsulating the atan method.
	/// </summary>
	internal class AtanFunction2 : ScalarFunction, IPathResolver
	{
		/// <see cref="M:IPathResolver.GetFormatterInfo" />
		public string GetFormatterInfo()
		{
			string info="<mirorel:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
			return info;
		}

		/// <see cref="M:ScalarFunction.Evaluate(string[])" />
		public override string Evaluate(string[] parameters)
		{
			bool flag = parameters.Length != 1;
			if (flag)
			{
				throw FunctionErrors.n("ATAN", "You must set one parameter.", new object[0]);
			}
			double[] array = new double[1];
			flag = !ArgumentParser.o(parameters[0], array);
			if (flag)
			{
				ArgumentParser.T("ATAN", parameters[0]);
			}
			// Math.Atan accepts any double, so no range test is needed. The result lies in [-π/2,
			// π/2]; for example, "1" gives about 0.7854.
			string result = Math.Atan(array[0]).ToString();
			return result;
		}
	}
}
