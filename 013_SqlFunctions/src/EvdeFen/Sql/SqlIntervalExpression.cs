/*
 * Holds an interval literal as a sign, a value expression, a start field and an optional end
 * field. It is never evaluatable, and Evaluate yields SQL NULL.
 */
namespace EvdeFen.Sql
{
	public sealed class SqlIntervalExpression : SqlExpression
	{
		private readonly bool _sign;

		private readonly SqlIntervalField _startField;

		private readonly SqlIntervalField _endField;

		private readonly SqlExpression _iv_str;

		public SqlIntervalExpression(bool sign, SqlExpression iv_value, SqlIntervalField start, SqlIntervalField end)
		{
			this._sign = sign;
			this._iv_str = iv_value;
			this._startField = start;
			this._endField = end;
		}

		public override bool IsEvaluatable()
		{
			return false;
		}

		public override SqlValue Evaluate()
		{
			return SqlValue.GetNullValueInstance();
		}

		public override object Clone()
		{
			// The value and start field are cloned unconditionally and so must be non-null; only
			// the end field may be null.
			return new SqlIntervalExpression(this._sign, (SqlExpression)this._iv_str.Clone(), (SqlIntervalField)this._startField.Clone(), (this._endField != null) ? ((SqlIntervalField)this._endField.Clone()) : null);
		}

		/// <summary>
		/// The fields are readonly, so Copy cannot set them; Clone passes cloned parts to the
		/// constructor instead.
		/// </summary>
		protected override void Copy(SqlExpression obj)
		{
		}

		public bool GetSign()
		{
			return this._sign;
		}

		public SqlIntervalField GetEndField()
		{
			return this._endField;
		}

		public SqlIntervalField GetStartField()
		{
			return this._startField;
		}

		public SqlExpression GetIvValue()
		{
			return this._iv_str;
		}
	}
}
