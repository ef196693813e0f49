/*
 * Evaluates one SQL aggregate call inside an expression tree by pairing the node with a
 * per-function accumulator. WriteSql writes the operand and then picks the accumulator from the
 * function name. It must therefore run before UpdateAccumulator, ResolveValue, ResolveAggregate or
 * CreateColumnInfo, which all use that accumulator. For each group, UpdateAccumulator points the
 * accumulator at a state object held in a column of the result row. ResolveValue folds the current
 * row's operand value into that state and returns it, and ResolveAggregate later reads the state
 * back from the row and finishes it into the result. A '*' operand is turned into the constant 1
 * so the count functions count rows.
 */
using System;
namespace SqlFunctions
{
using EvdeFen.Sql;

sealed internal class AggregateColumn : ExpressionBase, KeyedJoinNode, IChildNode, INode, IMatchable, ColumnDescriptor
{
	/// <summary>
	/// Set by ReplaceOperand when the operand is '*'. From then on the operand is not replaced
	/// again, and ResolveValue feeds the literal 1 instead of evaluating it.
	/// </summary>
	private bool isCountStar = false;

	public AggregateColumn(EvdeFen.Sql.SqlFormulaColumn inColumn, INode inParent) : base(inColumn.GetColumnName(), inParent)
	{
		// Kept for GetAlias3, and registered as a dependent so ContainsDependent finds it.
		formulaColumn = inColumn;
		AddDependent(inColumn);
	}

	/// <summary>
	/// Called per group. The accumulator takes its state from column inKeyColumn of inRow, or
	/// creates a fresh one when the row has no such column yet. inRow is kept for GetLastInput.
	/// isChunked only matters to the count accumulators, which then stop counting.
	/// </summary>
	public void UpdateAccumulator(IMapper inRow, int inKeyColumn, bool isChunked)
	{
		function.Reset(inRow, inKeyColumn, isChunked);
		row = inRow;
	}

	public override void WriteSql(IJoinPlan inPath)
	{
		// The operand must already be set through ReplaceOperand. It writes its SQL first, and
		// only then is the accumulator chosen.
		Assertions.Assert(!(operand == null));
		((INode)operand).WriteSql(inPath);
		// Names are compared without regard to case. Only the two count names accept a '*'
		// argument; every other name throws when isCountStar is set. The other accumulators get
		// the operand's column info so their result type can follow the operand type.
		if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.CountName))
		{
			function = new AggregateColumn.RowNumberAccumulator();
		}
		else if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.CountBigName))
		{
			function = new AggregateColumn.RankAccumulator();
		}
		else
		{
			if (isCountStar)
			{
				throw new System.Exception("Aggregate function " + GetName().ToUpper() + " cannot contain '*' argument");
			}
			if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.AvgName))
			{
				// The sum of the values divided by how many there were.
				function = new AggregateColumn.CountAccumulator(operand.GetColumnInfo(-1, 0));
			}
			else if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.VarName))
			{
				// Running squared-deviation sum divided by count minus one; values 2 and 4 give 2.
				function = new AggregateColumn.CountMinusOneAccumulator(operand.GetColumnInfo(-1, 0));
			}
			else if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.VarPopName))
			{
				// The same running sum divided by the count; values 2 and 4 give 1.
				function = new AggregateColumn.RunningAverageAccumulator(operand.GetColumnInfo(-1, 0));
			}
			else if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.StdDevName))
			{
				// Square root of the count-minus-one result.
				function = new AggregateColumn.StdDevAccumulator(operand.GetColumnInfo(-1, 0));
			}
			else if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.StdDevPopName))
			{
				// Square root of the count-divided result.
				function = new AggregateColumn.SquareRootAccumulator(operand.GetColumnInfo(-1, 0));
			}
			else if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.MinName))
			{
				// MaxAccumulator keeps the smaller value, as traced in its Accumulate.
				function = new AggregateColumn.MaxAccumulator(operand.GetColumnInfo(-1, 0));
			}
			else if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.MaxName))
			{
				// MinAccumulator keeps the larger value, the mirror of the branch above.
				function = new AggregateColumn.MinAccumulator(operand.GetColumnInfo(-1, 0));
			}
			else if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.SumName))
			{
				// Sums the values, widening a small integer first value.
				function = new AggregateColumn.IntegerCastAccumulator(operand.GetColumnInfo(-1, 0));
			}
			else if (TextUtil.EqualsIgnoreCase(GetName(), AggregateFunction.MedianName))
			{
				// Collects numeric values in a ValueBuffer and reduces them when finished.
				function = new AggregateColumn.AnyValueAccumulator(operand.GetColumnInfo(-1, 0));
			}
			else
			{
				// Any other name gets an accumulator that leaves the state as it was created.
				function = new AggregateColumn.PassThroughAccumulator(operand.GetColumnInfo(-1, 0));
			}
		}
	}

	protected override ColumnDescriptor ResolveValue(IMapper inRow)
	{
		// For '*' each row contributes 1 whatever its content; otherwise the operand is resolved,
		// honouring any override set on it. Apply skips null or SQL-null values and leaves the
		// state untouched.
		ColumnDescriptor operandValue = isCountStar ? LiteralValue.One : ((INode)operand).ResolveOrDefault(inRow);
		return function.Apply(operandValue);
	}

	public override ColumnDescriptor ResolveAggregate(IMapper inRow)
	{
		// Reads the state from the row column recorded at the last Reset, not the held state, and
		// finishes it; finishing writes the result into that state object.
		return function.Evaluate(inRow);
	}

	public override void ReplaceOperand(IChildNode inX, IChildNode withObject)
	{
		// Once the operand is '*', later replacements are ignored.
		if (isCountStar) return;
		if (withObject != null && withObject is ISqlQueryNode)
		{
			ISqlQueryNode columnExpression = ((ISqlQueryNode)withObject);
			// A '*' operand becomes a parameter reference to the number 1. It is named by the
			// column's alias or, without one, by the function name, "_" and aggregateField; a name
			// "count" gives "count_1".
			if (TextUtil.EqualsIgnoreCase(columnExpression.GetName2(), "*"))
			{
				isCountStar = true;
				string columnAlias = columnExpression.GetColumnAlias();
				if (TextUtil.IsNullOrEmpty(columnAlias))
				{
					columnAlias = (this.GetName() + "_") + aggregateField;
				}
				withObject = new ParameterReference(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "1"), (INode)this, columnAlias);
			}
		}
		operand = withObject;
	}

	public override RecordList<IChildNode> GetOperands()
	{
		// Returns null rather than an empty list when no operand is set; AreEquivalent treats that
		// as equal only to another null list.
		if (operand == null)
		{
			return null;
		}
		RecordList<IChildNode> operands = new RecordList<IChildNode>();
		operands.Add(operand);
		return operands;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public override bool IsResolvable()
	{
		return (operand != null && operand.IsResolvable());
	}

	public override bool IsDeterministic()
	{
		// Non-deterministic regardless of the parent, unlike the ExpressionBase default.
		return false;
	}

	public override bool IsAggregate()
	{
		return true;
	}

	public override string GetExpressionText()
	{
		return operand.GetExpressionText();
	}

	public bool HasLongCount()
	{
		// The is test also matches subclasses of CountAccumulator. So this is true for the
		// accumulators picked for AvgName, VarName, VarPopName, StdDevName, StdDevPopName and
		// MedianName, once WriteSql has run.
		return function != null && (function is AggregateColumn.CountAccumulator);
	}

	public bool IsCountFunction()
	{
		// Compares against the literal "COUNT", case-insensitively, rather than
		// AggregateFunction.CountName.
		return TextUtil.EqualsIgnoreCase(GetName(), "COUNT");
	}

	public override string GetAlias3()
	{
		String alias = formulaColumn.GetAlias();
		// A generated name is used when the formula column has no alias.
		return (TextUtil.IsNullOrEmpty(alias)) ? DataConnectionHelper.BuildFormulaColumnName(formulaColumn) : alias;
	}

	/// <summary>
	/// GetPosition and GetLength return what SetPosition and SetLength last stored, zero before
	/// that.
	/// </summary>
	private int tableOrdinal = 0;

	public override int GetPosition()
	{
		return tableOrdinal;
	}

	public override void SetPosition(int inTableOrdinal)
	{
		tableOrdinal = inTableOrdinal;
	}

	private int parameterOrdinal = 0;

	public override int GetLength()
	{
		return parameterOrdinal;
	}

	public override void SetLength(int inParameterOrdinal)
	{
		parameterOrdinal = inParameterOrdinal;
	}

	public override INode[] GetChildren()
	{
		// The node is its own only child, so a walk over children does not descend into the
		// operand from here.
		return new INode[] { this };
	}

	protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo(int inOrdinal, int inDataType)
	{
		// Built once and reused, so the ordinal of the first call wins. The type comes from the
		// accumulator, so WriteSql must have run first; length and precision are SchemaDefinitions
		// defaults for that type.
		if (cachedMetainfo != null)
		{
			return cachedMetainfo;
		}
		int aggregateType = function.GetDataType();
		int aggregateScale = SchemaDefinitions.GetDefaultLength(aggregateType);
		int aggregatePrecision = SchemaDefinitions.GetDefaultPrecision(aggregateType);
		int columnSize = SchemaDefinitions.GetSizeFor(aggregateType, aggregateScale);
		cachedMetainfo = new EvdeFen.Sql.MetaInfo(inOrdinal, "", "", "", "", GetName(), GetAlias3(), aggregateType, 0, aggregateScale, columnSize, aggregatePrecision, false, false, false, true, true, false, false, null, null, null);
		return cachedMetainfo;
	}

	public bool HasPartition()
	{
		return false;
	}

	public bool HasOrder()
	{
		return false;
	}

	public IMapper GetLastInput()
	{
		// The row given to the latest UpdateAccumulator, null before the first call.
		return row;
	}

	private EvdeFen.Sql.ColumnInfo cachedMetainfo = null;
	private AggregateAccumulator function;
	private EvdeFen.Sql.SqlFormulaColumn formulaColumn;
	private IChildNode operand;
	private IMapper row;

	/// <summary>
	/// Suffix for generated '*' aliases; nothing in this class changes it.
	/// </summary>
	private static int aggregateField = 1;

	/// <summary>
	/// Each accumulator holds one state object chosen by Reset and folds values into it through
	/// Accumulate. Finish turns the state into a result, by default returning it as is.
	/// </summary>
	private abstract class AggregateAccumulator
	{
		protected AggregateAccumulator(EvdeFen.Sql.ColumnInfo inMetainfo)
		{
			metainfo = inMetainfo;
		}

		public virtual ColumnDescriptor Finish(CountingValue inPlaceHolder)
		{
			return inPlaceHolder;
		}

		public abstract ColumnDescriptor Accumulate(CountingValue inPlaceHolder, ColumnDescriptor inValue);

		public virtual CountingValue CreateState(IMapper inAggregateResultRow, int inHoldingColumn, bool isChunked)
		{
			// Reuses the state already stored at inHoldingColumn when the row is long enough, so
			// later Reset calls for a group continue one running state; otherwise starts an empty
			// CountingValue.
			return inAggregateResultRow.Count <= inHoldingColumn ? new CountingValue(null) : ((CountingValue)inAggregateResultRow.GetAt(inHoldingColumn));
		}

		public ColumnDescriptor Apply(ColumnDescriptor inValue)
		{
			// Null references and SQL nulls are skipped, so they change neither the value nor the
			// count.
			return inValue == null || inValue.IsNull() ? holder : Accumulate(holder, inValue);
		}

		public ColumnDescriptor Evaluate(IMapper inRow)
		{
			// The value at holdingColumn must be a CountingValue, as CreateState hands out.
			CountingValue placeHolder = (CountingValue)inRow.GetAt(holdingColumn);
			ColumnDescriptor resultValue = Finish(placeHolder);
			return resultValue;
		}

		public virtual int GetDataType()
		{
			// -99 marks an unknown type when no column info was given.
			return metainfo != null ? metainfo.GetDataType() : -99;
		}

		public void Reset(IMapper inRow, int inKeyColumn, bool inIsChunked)
		{
			// Recorded here because Evaluate reads from this column later.
			holdingColumn = inKeyColumn;
			holder = CreateState(inRow, inKeyColumn, inIsChunked);
		}

		private CountingValue holder;
		private int holdingColumn;
		private EvdeFen.Sql.ColumnInfo metainfo;
	}

	private sealed class PassThroughAccumulator : AggregateColumn.AggregateAccumulator
	{
		public PassThroughAccumulator(EvdeFen.Sql.ColumnInfo metainfo) : base(metainfo)
		{
		}

		public override ColumnDescriptor Accumulate(CountingValue inPlaceHolder, ColumnDescriptor inValue)
		{
			// The state is left untouched, so a fresh one keeps its null value.
			return inPlaceHolder;
		}
	}

	private class IntegerCastAccumulator : AggregateColumn.AggregateAccumulator
	{
		public IntegerCastAccumulator(EvdeFen.Sql.ColumnInfo metainfo) : base(metainfo)
		{
		}

		public override ColumnDescriptor Accumulate(CountingValue inPlaceHolder, ColumnDescriptor inValue)
		{
			// Integer and Short first values become long, Byte becomes int, and other types are
			// stored as given. Later values are added with ValueOperations.Add. Every call
			// increments the count, which CountAccumulator divides by.
			if (inPlaceHolder.IsNull())
			{
				object newValue = inValue.GetValue();
				if (inValue.GetTypeCode() == ValueOperations.ValueTypeCode.Integer.GetOrdinal())
				{
					newValue = (long) (int) newValue;
				}
				else if (inValue.GetTypeCode() == ValueOperations.ValueTypeCode.Short.GetOrdinal())
				{
					newValue = (long) (short) newValue;
				}
				else if (inValue.GetTypeCode() == ValueOperations.ValueTypeCode.Byte.GetOrdinal())
				{
					newValue = (int) (byte) newValue;
				}
				inPlaceHolder.SetValue(newValue);
			}
			else
			{
				inPlaceHolder.SetValue(ValueOperations.Add(inPlaceHolder, inValue).GetValue());
			}

			inPlaceHolder.Increment();
			return inPlaceHolder;
		}

		public override int GetDataType()
		{
			int type = base.GetDataType();
			// Widens the operand type: code 2 becomes 11, and codes 10 and 11 become 12, the codes
			// this file marks INT32 and INT64. Other types pass through.
			switch (type)
			{
				case 2: return 11;
				case 10:
				case 11: return 12;
				default: return type;
			}
		}
	}

	private class CountAccumulator : AggregateColumn.IntegerCastAccumulator
	{
		/// <summary>
		/// -99 means not computed yet; the first GetDataType call fixes the result type.
		/// </summary>
		private int resultType = -99;

		public CountAccumulator(EvdeFen.Sql.ColumnInfo inMetainfo) : base(inMetainfo)
		{
		}

		protected virtual long GetCount(CountingValue inPlaceHolder)
		{
			return inPlaceHolder.GetCount();
		}

		protected virtual object ToResult(ColumnDescriptor inPlaceHolder)
		{
			return inPlaceHolder.GetValue();
		}

		public override ColumnDescriptor Finish(CountingValue inPlaceHolder)
		{
			if (inPlaceHolder != null && !inPlaceHolder.IsNull())
			{
				// Divides the accumulated value by GetCount, which subclasses change, and stores
				// ToResult of the quotient back into the same state. Example: values 2, 4 and 9
				// sum to 15 over a count of 3, giving 5. An empty state is returned unchanged.
				ColumnDescriptor count = ((ValueOperations.Divide((ColumnDescriptor)inPlaceHolder, GetCount(inPlaceHolder))));
				inPlaceHolder.SetValue(ToResult(count));
			}
			return inPlaceHolder;
		}

		public override int GetDataType()
		{
			if (resultType != -99)
			{
				return resultType;
			}
			int type = base.GetDataType();
			// FLOAT32 only for a FLOAT32 operand, FLOAT64 otherwise, whatever
			// IntegerCastAccumulator returned.
			resultType = (type == 7 /* FLOAT32 */ )
				? 7 /* FLOAT32 */
				: 8 /* FLOAT64 */;
			return resultType;
		}
	}

	private sealed class AnyValueAccumulator : AggregateColumn.CountAccumulator
	{
		public AnyValueAccumulator(EvdeFen.Sql.ColumnInfo inMetainfo) : base(inMetainfo)
		{
		}

		public override CountingValue CreateState(IMapper inAggregateResultRow, int inHoldingColumn, bool isChunked)
		{
			// A ValueBuffer state lets values be collected rather than summed.
			return inAggregateResultRow.Count <= inHoldingColumn ? new ValueBuffer() : ((CountingValue)inAggregateResultRow.GetAt(inHoldingColumn));
		}

		private bool isNumber = false;
		private bool be_flexible = true;

		public override ColumnDescriptor Accumulate(CountingValue inPlaceHolder, ColumnDescriptor inValue)
		{
			// The number check runs on the first non-null value only. be_flexible stays false
			// across later Reset calls, so if that first value is not one of the listed numeric
			// types, nothing is stored afterwards.
			if (be_flexible && !inValue.IsNull())
			{
				int type = inValue.GetTypeCode();
				isNumber = (type == ValueOperations.ValueTypeCode.Decimal.GetOrdinal() ||
				type == ValueOperations.ValueTypeCode.Double.GetOrdinal() ||
				type == ValueOperations.ValueTypeCode.Single.GetOrdinal() ||
				type == ValueOperations.ValueTypeCode.Integer.GetOrdinal() ||
				type == ValueOperations.ValueTypeCode.Long.GetOrdinal() ||
				type == ValueOperations.ValueTypeCode.Byte.GetOrdinal() ||
				type == ValueOperations.ValueTypeCode.Short.GetOrdinal());
				be_flexible = false;
			}
			if (isNumber)
			{
				// Passes the value to the buffer; the count is not incremented here.
				inPlaceHolder.SetValue(inValue);
			}
			return inPlaceHolder;
		}

		public override ColumnDescriptor Finish(CountingValue inPlaceHolder)
		{
			if (inPlaceHolder != null && !inPlaceHolder.IsNull())
			{
				ValueBuffer d = (ValueBuffer) inPlaceHolder;
				// The buffer reduces its values to the result type; the cast relies on the
				// ValueBuffer that CreateState made.
				d.ReduceAndEmit(GetDataType());
			}
			return inPlaceHolder;
		}
	}

	private class RunningAverageAccumulator : AggregateColumn.CountAccumulator
	{
		public RunningAverageAccumulator(EvdeFen.Sql.ColumnInfo metainfo) : base(metainfo)
		{
		}

		public override CountingValue CreateState(IMapper inAggregateResultRow, int inHoldingColumn, bool isChunked)
		{
			// A fresh DecimalCounter holds the running mean beside the running sum of squared
			// deviations.
			return inAggregateResultRow.Count <= inHoldingColumn ? new DecimalCounter(null) : ((CountingValue)inAggregateResultRow.GetAt(inHoldingColumn));
		}

		public override ColumnDescriptor Accumulate(CountingValue inPlaceHolder, ColumnDescriptor inValue)
		{
			// Running update with n as the count after this value: the mean moves by (x - old
			// mean)/n, and the sum grows by (x - old mean)*(x - new mean). Example: from mean 2
			// and sum 0 after one value, adding 4 gives n 2, difference 2, mean 3, second
			// difference 1 and sum 2.
			DecimalCounter placeHolder = (DecimalCounter) inPlaceHolder;
			long count = placeHolder.GetCount();
			count++;
			ColumnDescriptor avgDiff = placeHolder.GetDecimal();
			ColumnDescriptor avgDiffAdj = ValueOperations.Subtract(inValue, avgDiff);
			avgDiff = ValueOperations.Add(avgDiff, ValueOperations.Divide(avgDiffAdj, count));
			placeHolder.SetDecimal(avgDiff);
			ColumnDescriptor avgNew = ValueOperations.Subtract(inValue, avgDiff);
			Object avgDiffAdjObject = avgDiffAdj.GetValue();
			Object newAvgObject = avgNew.GetValue();
			ColumnDescriptor t = new ValueWrapper((object) (((decimal) avgDiffAdjObject * (decimal) newAvgObject)));
			inPlaceHolder.SetValue(((inPlaceHolder.IsNull())) ? t.GetValue() : ValueOperations.Add(inPlaceHolder, t).GetValue());
			inPlaceHolder.Increment();

			return inPlaceHolder;
		}

		public override ColumnDescriptor Finish(CountingValue inPlaceHolder)
		{
			// CountAccumulator divides the sum by GetCount; for a FLOAT64 result type the decimal
			// outcome then becomes a double.
			base.Finish(inPlaceHolder);
			int type = GetDataType();
			if (type == 8 /* FLOAT64 */ && !inPlaceHolder.IsNull())
			{
				inPlaceHolder.SetValue((double)(double)(decimal) inPlaceHolder.GetValue());
			}
			return inPlaceHolder;
		}

		protected override object ToResult(ColumnDescriptor inPlaceHolder)
		{
			return inPlaceHolder.GetValue();
		}
	}

	private class CountMinusOneAccumulator : AggregateColumn.RunningAverageAccumulator
	{
		public CountMinusOneAccumulator(EvdeFen.Sql.ColumnInfo metainfo) : base(metainfo)
		{
		}

		protected override long GetCount(CountingValue inPlaceHolder)
		{
			// One less than the count gives the sample form; for values 2 and 4 the sum 2 is
			// divided by 1.
			long count = inPlaceHolder.GetCount() - 1;
			return count;
		}
	}

	private sealed class StdDevAccumulator : AggregateColumn.CountMinusOneAccumulator
	{
		public StdDevAccumulator(EvdeFen.Sql.ColumnInfo metainfo) : base(metainfo)
		{
		}

		protected override object ToResult(ColumnDescriptor inPlaceHolder)
		{
			// A null quotient stays null. Otherwise the square root is taken in double and stored
			// back as decimal, so values 2 and 4 give the square root of 2.
			if (inPlaceHolder.IsNull())
				return null;
			decimal value = (decimal)inPlaceHolder.GetValue();
			object stdevObj = (decimal)(double)Math.Sqrt((double)(double)value);
			return stdevObj;
		}
	}

	private sealed class SquareRootAccumulator : AggregateColumn.RunningAverageAccumulator
	{
		public SquareRootAccumulator(EvdeFen.Sql.ColumnInfo metainfo) : base(metainfo)
		{
		}

		protected override object ToResult(ColumnDescriptor inPlaceHolder)
		{
			// Values 2 and 4 give the square root of 1, which is 1.
			decimal value = (decimal) inPlaceHolder.GetValue();
			object stdevObj = (decimal) (double) Math.Sqrt((double) (double) value);
			return stdevObj;
		}
	}

	private class RowNumberAccumulator : AggregateColumn.AggregateAccumulator
	{
		/// <summary>
		/// Copied from isChunked on each CreateState; while true, Accumulate leaves the count
		/// alone.
		/// </summary>
		private bool be_flexible;

		public RowNumberAccumulator() : base(null)
		{
		}

		protected virtual object GetRowNumber(CountingValue inPlaceHolder)
		{
			return (int)inPlaceHolder.GetCount();
		}

		public override CountingValue CreateState(IMapper inAggregateResultRow, int inHoldingColumn, bool isChunked)
		{
			be_flexible = isChunked;
			// A fresh count starts at 0 rather than null.
			return inAggregateResultRow.Count <= inHoldingColumn ? new CountingValue((object)0)
				: (CountingValue)inAggregateResultRow.GetAt(inHoldingColumn);
		}

		public override ColumnDescriptor Accumulate(CountingValue inPlaceHolder, ColumnDescriptor inValue)
		{
			if (be_flexible)
				return inPlaceHolder;
			// Counts each non-null value, or each row for '*', and stores the count as an int.
			inPlaceHolder.Increment();
			inPlaceHolder.SetValue(GetRowNumber(inPlaceHolder));
			return inPlaceHolder;
		}

		public override int GetDataType()
		{
			return 11; /* INT32 */
		}
	}

	private sealed class RankAccumulator : AggregateColumn.RowNumberAccumulator
	{
		protected override object GetRowNumber(CountingValue inPlaceHolder)
		{
			// The same count kept as a long, matching INT64 below.
			return inPlaceHolder.GetCount();
		}

		public override int GetDataType()
		{
			return 12; /* INT64 */
		}
	}

	private sealed class MaxAccumulator : AggregateColumn.AggregateAccumulator
	{
		public MaxAccumulator(EvdeFen.Sql.ColumnInfo metainfo) : base(metainfo)
		{
		}

		public override ColumnDescriptor Accumulate(CountingValue inPlaceHolder, ColumnDescriptor inValue)
		{
			// Keeps the smaller value: the new value replaces the held one only when the held one
			// compares greater. The first value is taken as it is.
			ColumnDescriptor maxValue = (inPlaceHolder.IsNull()) ? inValue : (inPlaceHolder.Compare(inValue) > 0 ? inValue : inPlaceHolder);
			inPlaceHolder.SetValue(maxValue.GetValue());
			return inPlaceHolder;
		}
	}

	private sealed class MinAccumulator : AggregateColumn.AggregateAccumulator
	{
		public MinAccumulator(EvdeFen.Sql.ColumnInfo metainfo) : base(metainfo)
		{
		}

		public override ColumnDescriptor Accumulate(CountingValue inPlaceHolder, ColumnDescriptor inValue)
		{
			// Keeps the larger value, replacing the held one only when the held one compares less.
			ColumnDescriptor maxValue = (inPlaceHolder.IsNull()) ? inValue : (inPlaceHolder.Compare(inValue) < 0 ? inValue : inPlaceHolder);
			inPlaceHolder.SetValue(maxValue.GetValue());
			return inPlaceHolder;
		}
	}
}

}
