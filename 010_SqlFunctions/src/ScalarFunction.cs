using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Provides helper methods for inline sqlfunction implementations.
	/// </summary>
	internal abstract class ScalarFunction
	{
		/// <summary>
		/// Calls the sqlfunction, supplying it with the preset parameters (if any)
		/// followed by the parameters of this call.
		/// </summary>
		/// <param name="presets">The preset parameter values (if any).</param>
		/// <param name="parameters">The parameter values for this call.</param>
		public string EvaluateArguments(string[] presets, string[] parameters)
		{
			// Presets come first, then the call parameters, so a function sees the presets as its
			// leading arguments; for example, preset {"a"} with parameters {"b"} evaluates
			// {"a","b"}.
			RecordList<string> list = new RecordList<string>();
			if (presets != null && presets.Length > 0)
			{
				string[] array = presets;
				for (int i = 0; i < array.Length; i++)
				{
					string text = array[i];
					list.Add(text);
				}
			}
			// The parameters array must not be null, although presets may be.
			if (parameters.Length > 0)
			{
				string[] array2 = parameters;
				for (int i = 0; i < array2.Length; i++)
				{
					string text2 = array2[i];
					list.Add(text2);
				}
			}
			string[] values = new string[0];
			values = list.ToTypedArray(typeof(string));
			string result = this.Evaluate(values);
			return result;
		}

		public abstract string Evaluate(string[] parameters);
	}
}
