/*
 * Evaluates one aggregate call from a formula column by pairing a single argument node with an
 * accumulator chosen from the function name. ReplaceChild installs the argument, Resolve resolves
 * it and picks the accumulator, Accumulate binds the accumulator to a slot of a row collection,
 * BuildOperand feeds each row's argument value through Step, and GetRowValue reads the slot back
 * through Finish. Accumulate takes the state object at the given index of the collection, or
 * creates a fresh one when the collection is shorter, and GetRowValue later reads whatever
 * CounterBase sits at that same index. CreateColumnInfo2 derives the result type from the
 * accumulator, so it needs Resolve first.
 */
namespace SqlFunctions {

	using EvdeFen.Sql;

	/// <summary>
	/// <p>The internal implementation of every aggregate function specified within
	/// a EvdeFen.Sql.SqlFormulaColumn expression.</p>
	/// </summary>
	sealed class AggregateColumn : ExpressionBase, IJoinNode, ISegment {

		/// <summary>
		/// Chosen in Resolve from the function name and null until then, so Accumulate,
		/// BuildOperand, GetRowValue and CreateColumnInfo2 all need Resolve to have run.
		/// </summary>
		private AggregateColumn.AccumulatorBase accumulator;

		/// <summary>
		/// Supplies the alias and the fallback name used by GetDisplayName.
		/// </summary>
		private EvdeFen.Sql.SqlFormulaColumn formula;

		/// <summary>
		/// The single argument node, set only through ReplaceChild and required to be non-null by
		/// Resolve.
		/// </summary>
		private ISegment argument;

		/// <summary>
		/// Stored by SetPosition and returned by GetPosition; nothing else here reads it.
		/// </summary>
		private int position;

		private int outputIndex;

		/// <summary>
		/// Populated by the call to CreateColumnInfo2
		/// </summary>
		private EvdeFen.Sql.ColumnInfo exportColumnInfo;

		/// <summary>
		/// Set when the argument of this function is '*', as in <code>(COUNT '*')</code>,
		/// since the rest of the system cannot detect '*' in the context of this function.
		/// </summary>
		private bool isStar = false;

		/// <summary>
		/// The rows supplied by the last call to Accumulate
		/// </summary>
		private IRowCollection rows;

		/// <summary>
		/// Construct a new aggregate function using the specified expression and the
		/// name of the function.
		/// </summary>
		public AggregateColumn(EvdeFen.Sql.SqlFormulaColumn formula, ITreeNode parent) : base(formula.GetColumnName(), parent)
		{
			this.formula = formula;
			// Which SetValue overload runs depends on whether SqlFormulaColumn implements
			// IComparableItem: the object overload adds the formula to the reference list checked
			// by ReferencesExpression, while the item overload would fix the value GetValueFrom
			// returns and so bypass BuildOperand.
			this.SetValue(formula);
		}

		/// <summary>
		/// Perform the accumulation task </summary>
		public void Accumulate(IRowCollection rows, int index, bool skip)
		{
			// Initialize records the index and fetches or creates the state; the rows reference is
			// kept only so GetRoot can return it.
			this.accumulator.Initialize(rows, index, skip);
			this.rows = rows;
		}

		public override void Resolve(IQueryExecutor executor)
		{
			// ReplaceChild must have supplied an argument, and the argument is resolved before any
			// of the branches below read its column info.
			Assertions.Require(argument != null);
			argument.Resolve(executor);
			// Function names are matched case-insensitively in this order. CountName and
			// CountBigName are checked before the star test, so they alone accept '*', and their
			// accumulators are built without a column, so their data types are fixed.
			if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.CountName))
			{
				this.accumulator = new AggregateColumn.RowCountAccumulator();
			} else if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.CountBigName))
			{
				this.accumulator = new AggregateColumn.LongRowCountAccumulator();
			} else {

				// Every other function rejects a '*' argument, which ReplaceChild recorded in
				// isStar.
				if (isStar)
				{
					throw new System.Exception("Aggregate function " + GetName2().ToUpper() + " cannot contain '*' argument");
				}

				// Each remaining accumulator receives the argument's column info, built with index
				// -1 and mode 0, so that the result type can be derived from the argument type.
				if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.AverageName))
				{
					// AverageName maps to SumAccumulator, whose Finish passes the accumulated
					// value and the row count to Arithmetic.c.
					this.accumulator = new AggregateColumn.SumAccumulator(argument.CreateColumnInfo(-1, 0));
				} else if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.VarName))
				{
					// VarName and VarPopName share the SquareAccumulator update and differ only in
					// the divisor, count minus one versus count; StdDevName and StdDevPopName take
					// the square root of the same pair.
					this.accumulator = new AggregateColumn.SubtractOneAccumulator(argument.CreateColumnInfo(-1, 0));
				} else if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.VarPopName))
				{
					this.accumulator = new AggregateColumn.SquareAccumulator(argument.CreateColumnInfo(-1, 0));
				} else if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.StdDevName))
				{
					this.accumulator = new AggregateColumn.SqrtDecimalAccumulator(argument.CreateColumnInfo(-1, 0));
				} else if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.StdDevPopName))
				{
					this.accumulator = new AggregateColumn.SqrtAccumulator(argument.CreateColumnInfo(-1, 0));
				} else if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.MinName))
				{
					this.accumulator = new AggregateColumn.MinAccumulator(argument.CreateColumnInfo(-1, 0));
				} else if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.MaxName))
				{
					this.accumulator = new AggregateColumn.MaxAccumulator(argument.CreateColumnInfo(-1, 0));
				} else if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.SumName))
				{
					// SumName maps to IntegerAccumulator, which has no Finish override, so the
					// running total is returned as it stands.
					this.accumulator = new AggregateColumn.IntegerAccumulator(argument.CreateColumnInfo(-1, 0));
				} else if (StringHelper.EqualsIgnoreCase(GetName2(), AggregateFunction.MedianName))
				{
					// MedianName maps to DecimalAccumulator, which keeps values in a
					// BufferedAggregator and flushes them at Finish.
					this.accumulator = new AggregateColumn.DecimalAccumulator(argument.CreateColumnInfo(-1, 0));
				} else {
					// Any unrecognised name gets PassThroughAccumulator, which never changes the
					// state, so the result is whatever the state held when it was created.
					this.accumulator = new AggregateColumn.PassThroughAccumulator(argument.CreateColumnInfo(-1, 0));
				}
			}
		}

		protected override IComparableItem BuildOperand(IRowCollection rows)
		{
			// A '*' argument contributes the constant One on each row instead of a value read from
			// the argument node.
			IComparableItem operand = this.isStar ? ConstantOperand.One : ((ITreeNode)argument).GetValueFrom(rows);

			// Step leaves the state untouched for a null or empty operand, so such rows are
			// neither counted nor accumulated.
			IComparableItem result = this.accumulator.Step(operand);
			return result;
		}

		public override IComparableItem GetRowValue(IRowCollection rows)
		{
			// Evaluate reads the state at the index from the last Accumulate call and passes it
			// through the accumulator's Finish.
			IComparableItem result = this.accumulator.Evaluate(rows);
			return result;
		}

		public override void ReplaceChild(ISegment oldChild, ISegment newChild)
		{
			if (! isStar) // once a '*' argument was found, the argument is kept
			{
				// Only a column node whose text is '*', compared case-insensitively, counts as a
				// star; it is swapped for a numeric constant 1 named after this function, so the
				// tree still holds a concrete child.
				bool star = newChild != null && newChild is IColumnNode && StringHelper.EqualsIgnoreCase(((IColumnNode)newChild).GetText(), "*");
				if (star)
				{
					isStar = true;
					newChild = new ConstantNode(new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, "1"), this, GetName2());
				}
				// oldChild is not consulted: this node has one argument, so any replacement
				// overwrites it.
				argument = newChild;
			}
		}

		public override ItemList<ISegment> GetChildren()
		{
			ItemList<ISegment> result;
			// Returns null rather than an empty list when no argument is set; otherwise it builds
			// a new single-item list on each call, so changes to that list do not reach this node.
			if (argument == null)
			{
				result = null;
			} else {
				ItemList<ISegment> children = new ItemList<ISegment>();
				children.Add(argument);
				result = children;
			}
			return result;
		}

		public override int GetHashCode()
		{
			int result = base.GetHashCode();
			return result;
		}

		public override bool HasExpression()
		{
			// False until an argument is set.
			bool result = argument != null && argument.HasExpression();
			return result;
		}

		public override bool IsFlattened()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Always true here, instead of the parent-chain lookup that ExpressionBase uses.
		/// </summary>
		public override bool IsLiteral()
		{
			bool result = true;
			return result;
		}

		public override string GetTableAlias()
		{
			// Dereferences the argument, so ReplaceChild must have run first.
			string result = argument.GetTableAlias();
			return result;
		}

		public bool IsRoot()
		{
			// The is test also matches subclasses, so the accumulators for AverageName, VarName,
			// VarPopName, StdDevName, StdDevPopName and MedianName all report true, while
			// SumName's IntegerAccumulator does not.
			bool result = this.accumulator != null && this.accumulator is AggregateColumn.SumAccumulator;
			return result;
		}

		public bool IsLeaf()
		{
			// Matches only the literal name COUNT, case-insensitively, regardless of which
			// accumulator was chosen.
			bool result = StringHelper.EqualsIgnoreCase(GetName2(), "COUNT");
			return result;
		}

		public override string GetDisplayName()
		{
			string alias = formula.GetAlias();
			// A null or empty alias falls back to the name DataHelper derives from the formula.
			string result = StringHelper.IsNullOrEmpty(alias) ? DataHelper.GetFormulaColumnName(formula) : alias;
			return result;
		}

		public override int GetPosition()
		{
			int result = position;
			return result;
		}

		public override void SetPosition(int position)
		{
			this.position = position;
		}

		public override int GetOutputIndex()
		{
			int result = outputIndex;
			return result;
		}

		public override void SetOutputIndex(int index)
		{
			outputIndex = index;
		}

		public override ITreeNode[] GetBranches()
		{
			// A single branch holding this node itself.
			ITreeNode[] branches = new ITreeNode[1];
			branches[0] = this;
			return branches;
		}

		protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo2(int index, int mode)
		{
			// The first call fixes the result; later calls return the same object even when given
			// a different index or mode.
			if (exportColumnInfo != null)
			{
				return exportColumnInfo;
			}

			// The accumulator's type code drives the size and scale lookups. Example: SumName over
			// an argument of type code 2 makes IntegerAccumulator report 11, and that code selects
			// the default size and scale.
			int dataType = accumulator.GetDataType();
			int size = SchemaDefinitions.DefaultSize(dataType);
			int defaultScale = SchemaDefinitions.DefaultScale(dataType);
			int scale = SchemaDefinitions.GetScale(dataType, defaultScale);
			exportColumnInfo = new MetaInfo(index, "", "", "", "", GetName2(), GetDisplayName(), dataType, 0, size, scale, defaultScale,false,false,false,true,true, false, false, null, null, null);
			return exportColumnInfo;
		}

		public bool IsPseudo()
		{
			bool result = false;
			return result;
		}

		public bool HasDeferredValue()
		{
			bool result = false;
			return result;
		}

		public IRowCollection GetRoot()
		{
			// Rows from the most recent Accumulate call, or null before any call.
			IRowCollection result = rows;
			return result;
		}

		/// <summary>
		/// Tracks one slot at a time: Initialize picks the slot and its state, Step runs for each
		/// row, and Evaluate produces the result. Subclasses supply Accumulate and may override
		/// CreateState, Finish and GetDataType.
		/// </summary>
		private abstract class AccumulatorBase {
			/// <summary>
			/// Argument column info, or null for the row-count accumulators; its type code is the
			/// starting point for GetDataType.
			/// </summary>
			private EvdeFen.Sql.ColumnInfo column;

			/// <summary>
			/// Set by Initialize and updated in place by Accumulate; Step returns this same object.
			/// </summary>
			private CounterBase state;

			private int index;

			public virtual IComparableItem Finish(CounterBase state)
			{
				IComparableItem result = state;
				return result;
			}

			public virtual CounterBase CreateState(IRowCollection rows, int index, bool skip)
			{
				// An index at or past the end yields a fresh counter; otherwise the existing item
				// at that index is reused, so its running value continues. Example: with 3 items,
				// index 3 creates a new counter while index 2 resumes the third item.
				CounterBase result = rows.Count <= index ? new CounterBase(null) : (CounterBase)rows.GetItem(index);
				return result;
			}

			public abstract IComparableItem Accumulate(CounterBase state, IComparableItem value);

			protected AccumulatorBase(EvdeFen.Sql.ColumnInfo column)
			{
				this.column = column;
			}

			public IComparableItem Step(IComparableItem value)
			{
				IComparableItem result;
				if (value == null || value.IsEmpty())
				{
					result = state;
				} else {
					result = Accumulate(state, value);
				}
				return result;
			}

			public IComparableItem Evaluate(IRowCollection rows)
			{
				// Reads from the rows argument rather than from the cached state, taking whatever
				// sits at the index recorded by the last Initialize; the cast fails if that item
				// is not a CounterBase.
				CounterBase current = (CounterBase)rows.GetItem(index);
				IComparableItem result = Finish(current);
				return result;
			}

			public virtual int GetDataType()
			{
				int result = column == null ? -99 : column.GetDataType();
				return result;
			}

			/// <summary>
			/// Remembers the row index of the state and creates the state for it.
			/// </summary>
			public void Initialize(IRowCollection rows, int index, bool skip)
			{
				// The slot and the state are both replaced on every call, so the accumulator keeps
				// no state from the previous slot.
				this.index = index;
				state = CreateState(rows, index, skip);
			}
		}

		private sealed class PassThroughAccumulator : AggregateColumn.AccumulatorBase {
			public PassThroughAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
			{
			}

			public override IComparableItem Accumulate(CounterBase state, IComparableItem value)
			{
				// Ignores the value, so the state keeps whatever it started with.
				IComparableItem result = state;
				return result;
			}
		}

		private class IntegerAccumulator : AggregateColumn.AccumulatorBase {
			public IntegerAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
			{
			}

			public override IComparableItem Accumulate(CounterBase state, IComparableItem value)
			{
                // On the first value the raw item becomes the state. For the ordinals of AP.X,
                // AP.A and AP.o the item is unboxed as int, short and byte and widened to long,
                // long and int; later values are combined with the state through Arithmetic.U.
                bool isEmpty = state.IsEmpty();
                if (isEmpty)
				{
                    object item = value.GetItem();
                    bool matches = value.GetOrdinal() == Arithmetic.AP.X.h();
                    if (matches)
					{
                        item = (long)((int)item);
                    } else {
                        matches = value.GetOrdinal() == Arithmetic.AP.A.h();
                        if (matches)
						{
                            item = (long)((short)item);
                        } else {
                            matches = value.GetOrdinal() == Arithmetic.AP.o.h();
                            if (matches)
							{
                                item = (int)((byte)item);
                            }
                        }
                    }
                    state.SetRawValue(item);
                } else {
                    state.SetRawValue(Arithmetic.U(state, value).GetItem());
                }
                // The count grows with every accumulated value, and SumAccumulator later uses it
                // as the divisor.
                state.Increment();
                IComparableItem result = state;
                return result;
			}

			public override int GetDataType()
			{
				int baseType = base.GetDataType();
				int result;
				// Type code 2 becomes 11, codes 10 and 11 become 12, and any other code passes
				// through unchanged.
				switch (baseType)
				{
				case 2:
					result = 11;
					break;
				case 10:
				case 11:
					result = 12;
					break;
				default:
					result = baseType;
					break;
				}
				return result;
			}
		}

		private class SumAccumulator : AggregateColumn.IntegerAccumulator {
			/// <summary>
			/// Cached result of GetDataType; -99 means it has not been computed yet.
			/// </summary>
			private int resultType = -99;

			public SumAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
			{
			}

			/// <summary>
			/// Divisor hook for Finish: the count here, and count minus one in
			/// SubtractOneAccumulator.
			/// </summary>
			protected virtual long GetValueAsLong(CounterBase state)
			{
				long result = state.GetCount();
				return result;
			}

			protected virtual object GetValueAsObject(IComparableItem item)
			{
				object result = item.GetItem();
				return result;
			}

			public override IComparableItem Finish(CounterBase state)
			{
				IComparableItem quotient, result;
				// A missing or empty state is returned unchanged without calling Arithmetic.c.
				bool hasValue = state != null && ! state.IsEmpty();
				if (!hasValue)
				{
					result = state;
				} else {
					// The accumulated value and the divisor from GetValueAsLong go to
					// Arithmetic.c, and GetValueAsObject converts the result before it replaces
					// the state's value; the count itself is left as it is.
					quotient = Arithmetic.c(state, GetValueAsLong(state));
					state.SetRawValue(GetValueAsObject(quotient));
					result = state;
				}
				return result;
			}

            public override int GetDataType()
            {
                int baseType, result;
                // Computed once and then cached. Example: argument type 10 maps to 12 in
                // IntegerAccumulator and then to 8 here, while type 7 stays 7.
                bool unset = this.resultType == -99;
                if (!unset)
                {
                    result = this.resultType;
                }
                else
                {
                    baseType = base.GetDataType();
                    this.resultType = (baseType == 7) ? 7 : 8;
                    result = this.resultType;
                }
                return result;
            }

        }

        private sealed class DecimalAccumulator : AggregateColumn.SumAccumulator {
            /// <summary>
            /// Whether the values visited are of a numeric type.
            /// </summary>
            private bool isNumeric = false;

            /// <summary>
            /// Initialized as <tt>true</tt> until a non-null value is visited.
            /// </summary>
            private bool firstValue = true;

            public DecimalAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
            {
            }

            public override CounterBase CreateState(IRowCollection rows, int index, bool skip)
            {
                // A new slot gets a BufferedAggregator, which Finish relies on through its cast.
                CounterBase result = rows.Count <= index ? new BufferedAggregator() : (CounterBase)rows.GetItem(index);
                return result;
            }

            public override IComparableItem Accumulate(CounterBase state, IComparableItem value)
            {
                int ordinal;
                IComparableItem result;
                // The numeric check runs once per accumulator instance, on the first value it
                // sees, so its outcome also applies to later slots set up by Initialize.
                bool first = firstValue && ! value.IsEmpty();
                if (first)
                {
                    ordinal = value.GetOrdinal();
                    this.isNumeric = ordinal == Arithmetic.AP.R.h() || ordinal == Arithmetic.AP.q.h() || ordinal == Arithmetic.AP.p.h() || ordinal == Arithmetic.AP.X.h() || ordinal == Arithmetic.AP.j.h() || ordinal == Arithmetic.AP.o.h() || ordinal == Arithmetic.AP.A.h();
                    firstValue = false;
                }
                if (this.isNumeric)
                {
                    // The whole item, not GetItem(), is handed to SetRawValue. Values are stored
                    // only when the first value was numeric, and the count is never incremented
                    // here.
                    state.SetRawValue(value);
                }
                result = state;
                return result;
            }

            public override IComparableItem Finish(CounterBase state)
            {
                BufferedAggregator buffer;
                IComparableItem result;
                bool hasValue = state != null && ! state.IsEmpty();
                if (!hasValue)
                {
                    result = state;
                } else {
                    // Flushes with this accumulator's data type, which SumAccumulator fixes as 7
                    // or 8.
                    buffer = (BufferedAggregator)state;
                    buffer.Flush(this.GetDataType());
                    result = state;
                }
                return result;
            }
        }

        private class SquareAccumulator : AggregateColumn.SumAccumulator {
            public SquareAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
            {
            }

            public override CounterBase CreateState(IRowCollection rows, int index, bool skip)
            {
                // A new slot gets a DecimalCounter, which holds a running mean in its value
                // alongside the raw accumulated value.
                CounterBase result = rows.Count <= index ? new DecimalCounter(null) : (CounterBase)rows.GetItem(index);
                return result;
            }

            public override IComparableItem Accumulate(CounterBase state, IComparableItem value)
            {
                // delta is CombineAnd(value, mean), and the mean moves through Arithmetic.U by
                // Arithmetic.c(delta, count). Then delta times the recomputed CombineAnd(value,
                // mean) is folded into the state's raw value. Both items are cast to decimal, so
                // they must be boxed decimals.
                DecimalCounter counter = (DecimalCounter)state;
                long count = counter.GetCount();
                count++;
                IComparableItem mean = counter.GetValue();
                IComparableItem delta = Arithmetic.CombineAnd(value, mean);
                mean = Arithmetic.U(mean, Arithmetic.c(delta, count));
                counter.SetValue(mean);
                IComparableItem newDelta = Arithmetic.CombineAnd(value, mean);
                object first = delta.GetItem();
                object second = newDelta.GetItem();
                IComparableItem product = new LiteralValue((decimal)first * (decimal)second);
                state.SetRawValue(state.IsEmpty() ? product.GetItem() : Arithmetic.U(state, product).GetItem());
                // Incremented after use, so count above is this value's 1-based position.
                state.Increment();
                IComparableItem result = state;
                return result;
            }

            public override IComparableItem Finish(CounterBase state)
            {
                // base.Finish passes the folded products and GetValueAsLong to Arithmetic.c; when
                // the data type is 8, the decimal result is then turned into a double.
                base.Finish(state);
                int dataType = this.GetDataType();
                if (dataType == 8 && ! state.IsEmpty())
                {
                    state.SetRawValue((double)(decimal)state.GetItem());
                }
                IComparableItem result = state;
                return result;
            }

            protected override object GetValueAsObject(IComparableItem item)
            {
                object result = item.GetItem();
                return result;
            }
        }

        private class SubtractOneAccumulator : AggregateColumn.SquareAccumulator {
            public SubtractOneAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
            {
            }

            protected override long GetValueAsLong(CounterBase state)
            {
                // Example: three accumulated values give a divisor of 2.
                long result = state.GetCount() - 1L;
                return result;
            }
        }

        private sealed class SqrtDecimalAccumulator : AggregateColumn.SubtractOneAccumulator {
            public SqrtDecimalAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
            {
            }

            protected override object GetValueAsObject(IComparableItem item)
            {
                decimal number;
                object result;
                // The square root is taken in double and converted back to decimal; an empty item
                // yields null.
                bool hasValue = ! item.IsEmpty();
                if (!hasValue)
                {
                    result = null;
                } else {
                    number = (decimal)item.GetItem();
                    result = (decimal)(double)System.Math.Sqrt((double)number);
                }
                return result;
            }
        }

        private sealed class SqrtAccumulator : AggregateColumn.SquareAccumulator {
            public SqrtAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
            {
            }

			protected override object GetValueAsObject(IComparableItem item)
			{
				// Same square root as SqrtDecimalAccumulator, paired with the plain count as the
				// divisor.
				decimal number = (decimal)item.GetItem();
				object result = (decimal)(double)System.Math.Sqrt((double)number);
				return result;
			}
		}

		private class RowCountAccumulator : AggregateColumn.AccumulatorBase {
			/// <summary>
			/// Copied from the latest CreateState; while it is true, Accumulate leaves the count
			/// alone for that slot.
			/// </summary>
			private bool skip;

			public RowCountAccumulator() : base(null)
			{
			}

			protected virtual object GetCountValue(CounterBase state)
			{
				// Truncates the count to int; LongRowCountAccumulator keeps it as long.
				object result = (int)state.GetCount();
				return result;
			}

			public override CounterBase CreateState(IRowCollection rows, int index, bool skip)
			{
				this.skip = skip;
				// A fresh counter starts at a boxed int 0, so a slot with no counted rows still
				// holds a value.
				CounterBase result = rows.Count <= index ? new CounterBase((object)0) : (CounterBase)rows.GetItem(index);
				return result;
			}

			public override IComparableItem Accumulate(CounterBase state, IComparableItem value)
			{
				IComparableItem result;
				bool counting = ! skip;
				if (!counting)
				{
					result = state;
				} else {
					// Increments and then mirrors the count into the raw value, so the state's
					// item equals the count after each counted row.
					state.Increment();
					state.SetRawValue(GetCountValue(state));
					result = state;
				}
				return result;
			}

			public override int GetDataType()
			{
				int result = 11;
				return result;
			}
		}

		private sealed class LongRowCountAccumulator : AggregateColumn.RowCountAccumulator {
			protected override object GetCountValue(CounterBase state)
			{
				object result = state.GetCount();
				return result;
			}

			public override int GetDataType()
			{
				int result = 12;
				return result;
			}
		}

		private sealed class MinAccumulator : AggregateColumn.AccumulatorBase {
			public MinAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
			{
			}

			public override IComparableItem Accumulate(CounterBase state, IComparableItem value)
			{
				// The first value is taken as it is; afterwards a value replaces the state only
				// when the state compares greater. Example: state 5 and value 3 give 3, while
				// value 7 keeps 5.
				IComparableItem chosen = state.IsEmpty() ? value : state.CompareValue(value) > 0 ? value : state;
				state.SetRawValue(chosen.GetItem());
				IComparableItem result = state;
				return result;
			}
		}

		private sealed class MaxAccumulator : AggregateColumn.AccumulatorBase {
			public MaxAccumulator(EvdeFen.Sql.ColumnInfo column) : base(column)
			{
			}

			public override IComparableItem Accumulate(CounterBase state, IComparableItem value)
			{
				// Mirror of MinAccumulator. Example: state 5 and value 7 give 7, while value 3
				// keeps 5.
				IComparableItem chosen = state.IsEmpty() ? value : state.CompareValue(value) < 0 ? value : state;
				state.SetRawValue(chosen.GetItem());
				IComparableItem result = state;
				return result;
			}
		}
	}
}
