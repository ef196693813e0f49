/*
 * Exposes the ATN2 scalar function. Evaluate takes exactly two arguments and passes each in turn,
 * with the same one-element double array, to ArgumentParser.o. It returns Math.Atan2 of the two
 * values as text. GetFormatterInfo returns the fixed descriptor for this signature.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Sqlfunction encapsulating the atan2 method.
	/// </summary>
	internal class Atan2Function2 : ScalarFunction, IPathResolver
	{
		/// <see cref="M:IPathResolver.GetFormatterInfo" />
		public string GetFormatterInfo()
		{
			string info="<mirorel:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></mirorel:info>";
			return info;
		}

		/// <see cref="M:ScalarFunction.Evaluate(string[])" />
		public override string Evaluate(string[] parameters)
		{
			bool flag = parameters.Length != 2;
			if (flag)
			{
				throw FunctionErrors.n("ATN2", "Two parameters are required.", new object[0]);
			}
			double[] array = new double[1];
			flag = !ArgumentParser.o(parameters[0], array);
			if (flag)
			{
				ArgumentParser.T("ATN2", parameters[0]);
			}
			// The array is reused for the second argument, so the first value has to be copied out
			// here before the array is handed to o again.
			double item = array[0];
			flag = !ArgumentParser.o(parameters[1], array);
			if (flag)
			{
				ArgumentParser.T("ATN2", parameters[1]);
			}
			double item2 = array[0];
			// The first argument is the y-coordinate and the second is the x-coordinate, which
			// matches Math.Atan2(y, x). For ("1", "1") the result is about 0.7854, which is π/4.
			string result = Math.Atan2(item, item2).ToString();
			return result;
		}
	}
}
