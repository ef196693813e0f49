using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Three-valued result of a filter condition: true, false, or unknown when part of it cannot be
	/// evaluated locally; the SQL text is carried alongside.
	/// </summary>
	internal class WhereCondition
	{
		private string sqlText;
		private bool? result;
		private bool isComplete;

		// initializes the boolean evaluator

		public WhereCondition( bool canEvaluate , string evalString , bool? evalResult )
		{
			this.isComplete = canEvaluate;
			this.sqlText = evalString;

			if ( StringHelper.IsNullOrEmpty( this.sqlText ) )
			{
				// An empty condition becomes an always-true predicate so it can still be combined
				// into valid SQL.
				this.sqlText = "1=1";
			}

			this.result = evalResult;
		}

		// returns the evaluation string

		public string GetSql()
		{
			string retval = this.sqlText;
			return retval;
		}

		// returns whether the boolean expression contains nonevaluatable elements

		public bool GetIsComplete()
		{
			bool retval = this.isComplete;
			return retval;
		}

		// returns whether the boolean expression is not evaluating to true or false

		public bool IsUnknown()
		{
			bool retval = ( !this.result.HasValue );
			return retval;
		}

		// returns whether the boolean expression evaluates to false

		public bool IsFalse()
		{
			// Equals on the nullable compares the contained value; HasValue is checked first so
			// unknown is neither true nor false.
			bool retval = ( ( this.result.HasValue == true ) && this.result.Equals( false ) );
			return retval;
		}

		// returns whether the boolean expression evaluates to true

		public bool IsTrue()
		{
			bool retval = ( ( this.result.HasValue == true ) && this.result.Equals( true ) );
			return retval;
		}

		// applies a logical operator to another boolean evaluator

		public WhereCondition Combine( WhereCondition bN2 , EvdeFen.Sql.SqlLogicalOperator logOp )
		{
			bool? newEvalResult = null;

			if ( logOp == EvdeFen.Sql.SqlLogicalOperator.And ) // AND
			{
				// false AND nonevaluatable -> false
				// true AND nonevaluatable -> nonevaluatable

				if ( this.IsTrue() )
				{
					if ( bN2.IsUnknown() )
					{
						// true AND x is x, so an unknown operand is returned as is, keeping its
						// own SQL text and completeness flag.
						return bN2;
					}

					newEvalResult = bN2.result;
				}
				else if ( bN2.IsTrue() )
				{
					if ( this.IsUnknown() )
					{
						return this;
					}

					newEvalResult = this.result;
				}

				// check if either expression evaluates to false

				else if ( this.IsFalse() || bN2.IsFalse() )
				{
					// true AND false -> false

					newEvalResult = false; // AND
				}
			}
			else
			{
				// true OR nonevaluatable -> true
				// false OR nonevaluatable -> nonevaluatable

				if ( this.IsFalse() )
				{
					if ( bN2.IsUnknown() )
					{
						// Returns the operand itself: false OR x is x.
						return bN2;
					}

					newEvalResult = bN2.result;
				}
				else if ( bN2.IsFalse() )
				{
					// nonevaluatable OR false -> nonevaluatable

					if ( this.IsUnknown() )
					{
						return this;
					}

					newEvalResult = this.result;
				}
				else if ( this.IsTrue() || bN2.IsTrue() )
				{
					// false OR true -> true

					newEvalResult = true; // OR
				}
			}

			bool newCanEvaluate = ( this.isComplete && bN2.isComplete );
			string newEvalString = ( logOp == EvdeFen.Sql.SqlLogicalOperator.Or ) ? "OR" : "AND";
			// Operands are parenthesized so nesting keeps precedence, e.g. "(a=1 AND (b=2 OR
			// c=3))".
			return new WhereCondition( newCanEvaluate , "(" + this.sqlText + " " + newEvalString + " " + bN2.sqlText + ")" , newEvalResult );
		}

		// 'negates' the results of the boolean algebra to which this evaluator is attached

		public WhereCondition Negate()
		{
			// Negate changes this instance and returns it, so a reference held elsewhere sees the
			// negation too; unknown stays unknown.
			this.sqlText = ( this.sqlText != null ) ? "NOT (" + this.sqlText + ")" : null;

			if ( this.IsTrue() )
			{
				this.result = false;
			}
			else if ( IsFalse() )
			{
				this.result = true;
			}

			return this;
		}
	}
}
