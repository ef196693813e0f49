/*
 * Exposes the ACOS scalar function. Evaluate takes exactly one argument and passes it with a
 * one-element float array to ArgumentParser.C. It returns the arc cosine of array[0] in radians as
 * text, or null when that value lies outside -1 to 1. GetFormatterInfo returns the fixed
 * descriptor for this signature.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	/// <summary>
	/// Sqlfunction encapsulating the acos method.
	/// </summary>
	internal class AcosFunction2 : ScalarFunction, IPathResolver
	{
		/// <see cref="M:IPathResolver.GetFormatterInfo" />
		public string GetFormatterInfo()
		{
			string info="<mirorel:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
			return info;
		}

		/// <see cref="M:ScalarFunction.Evaluate(string[])" />
		public override string Evaluate(string[] parameters)
		{
			bool flag = parameters.Length != 1;
			if (flag)
			{
				throw FunctionErrors.n("ACOS", "You must set one parameter.", new object[0]);
			}
			float[] array = new float[1];
			flag = !ArgumentParser.C(parameters[0], array);
			if (flag)
			{
				ArgumentParser.M("ACOS", parameters[0]);
			}
			// flag is true only inside the closed range [-1, 1]. An input of 1.5 takes the null
			// branch, while 1 gives Acos(1) = 0, which is returned as "0".
			flag = !(-1f > array[0]) && !(array[0] > 1f);
			string result;
			if (!flag)
			{
				result = null;
			}
			else
			{
				result = Math.Acos((double)array[0]).ToString();
			}
			return result;
		}
	}
}
