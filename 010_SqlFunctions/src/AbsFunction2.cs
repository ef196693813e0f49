/*
 * Exposes the ABS scalar function. GetFormatterInfo returns a fixed descriptor string for its
 * signature. Evaluate checks that exactly one argument was passed, hands it to ArgumentParser.o
 * together with a one-element double array, and returns Math.Abs of array[0] as text.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Sqlfunction encapsulating the absolute method.
	/// </summary>
	internal class AbsFunction2 : ScalarFunction, IPathResolver
	{
		/// <see cref="M:IPathResolver.GetFormatterInfo" />
		public string GetFormatterInfo()
		{
			string info="<mirorel:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
			return info;
		}

		/// <see cref="M:ScalarFunction.Evaluate(string[])" />
		public override string Evaluate(string[] parameters)
		{
			// Any count other than one, such as zero or two arguments, throws the exception that
			// FunctionErrors.n returns before parameters[0] is read.
			bool flag = parameters.Length != 1;
			if (flag)
			{
				throw FunctionErrors.n("ABS", "You must set one parameter.", new object[0]);
			}
			double[] array = new double[1];
			flag = !ArgumentParser.o(parameters[0], array);
			if (flag)
			{
				ArgumentParser.T("ABS", parameters[0]);
			}
			// double.ToString() formats with the current culture, so the decimal separator in the
			// result depends on the culture; an argument of -2.5 gives the absolute value 2.5.
			string result = Math.Abs(array[0]).ToString();
			return result;
		}
	}
}
