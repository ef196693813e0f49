/*
 * Leaf for a quoted token: it returns its text unchanged whatever the parameter values are, so a
 * binary operator accepts it only when C_STR_OPT is set.
 */
namespace SqlFunctions
{
	sealed class StringLiteralExpression : Expression
	{
		private string text;
		internal int tokenIndex;

		public StringLiteralExpression(int _index, string _value, int option) : base(option)
		{
			tokenIndex = _index;
			text = _value;
		}

		protected internal override object Evaluate(string[] values)
		{
			object result = text;
			return result;
		}

		public override int GetTokenIndex()
		{
			int tempVal = tokenIndex;
			return tempVal ;
		}
	}
}
