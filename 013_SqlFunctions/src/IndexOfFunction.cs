/*
 * Runs the shared StringSearcher over the first argument with one or two more strings taken from
 * the remaining arguments. Its string output is converted to an int. The result is null when
 * either of the first two arguments is null.
 */
namespace SqlFunctions
{
	internal class IndexOfFunction : ArgumentCheckedFunctionBase
	{
		public IndexOfFunction() : base("INDEXOF", 11, 2, 3)
		{
		}

		public override object Evaluate(object[] a)
		{
			this.ValidateArgs(a);
			bool flag = IsNullValue(a[0]) || IsNullValue(a[1]);
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string arg;
				if (a.Length == 2)
				{
					arg = IndexOfFunction.searcher.aX(ArgumentCheckedFunctionBase.ValueConverter.ll(a[0], null), new string[]
					{
						ArgumentCheckedFunctionBase.ValueConverter.ll(a[1], null)
					});
				}
				else
				{
					arg = IndexOfFunction.searcher.aX(ArgumentCheckedFunctionBase.ValueConverter.ll(a[0], null), new string[]
					{
						ArgumentCheckedFunctionBase.ValueConverter.ll(a[1], null),
						ArgumentCheckedFunctionBase.ValueConverter.ll(a[2], null)
					});
				}
				// The searcher's answer comes back as text; -1 is the conversion default.
				result = ArgumentCheckedFunctionBase.ValueConverter.K(arg, -1);
			}
			return result;
		}

		/// <summary>
		/// One static instance is shared by every call and every IndexOfFunction object.
		/// </summary>
		private static StringSearcher searcher = new StringSearcher();
	}
}
