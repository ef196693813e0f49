/*
 * Computes a column by calling a formula function on the values of its operands. WriteSql leads to
 * CreateColumnInfo, which writes each operand and turns every operand child into either a constant
 * or a column binding. CreateColumnInfo then asks the formula for the result type through
 * ArgumentContextAdapter and stores the data type. CreateEvaluatedValue and CreateNullableValue
 * collect one value per operand and call the formula's function through FunctionContextAdapter.
 * Each wraps the result with the stored data type.
 */
namespace SqlFunctions
{
    sealed class FunctionExpressionColumn : ExpressionColumnBase
    {
        EvdeFen.Sql.IFormula formula;
        string alias;
        EvdeFen.Sql.FormulaEvaluationContext formulaContext;
        EvdeFen.Sql.FunctionEvaluationContext functionContext;
        /// <summary>
        /// Starts at int.MaxValue and changes only through SetLength on a node with no parent.
        /// </summary>
        int length = 2147483647;
        /// <summary>
        /// Keeps its initial value until CreateColumnInfo records the result type, and values
        /// wrapped before that carry it.
        /// </summary>
        int dataType = -99;
        public FunctionExpressionColumn(EvdeFen.Sql.SqlFormulaColumn column, EvdeFen.Sql.IFormula formula, string name, INode parent, EvdeFen.Sql.FormulaEvaluationContext context) : base(column, name, parent)
        {
            // Prefers the column's alias and falls back to name when the column has no alias or an
            // empty one.
            alias = column.HasAlias() ? column.GetAlias() : null;
            if (TextUtil.IsNullOrEmpty(alias))
            {
                alias = name;
            }

            formulaContext = context;
            // Evaluation goes through this adapter, which forwards connection, comparer and
            // converters to the same context.
            functionContext = new FunctionExpressionColumn.FunctionContextAdapter(context);
            this.formula = formula;
        }

        protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo(IJoinPlan plan)
        {
            // Sized by operand count but filled once per child of each operand, so the array
            // grows when an operand has more than one child.
            EvdeFen.Sql.IFunctionArg[] args = new EvdeFen.Sql.IFunctionArg[GetOperands().CountItems()];
            int argIndex = 0;

            using (ItemEnumerator<IChildNode> enumerator = this.GetOperands().CreateEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // Each operand writes its own SQL before its children are read. ordinal counts
                    // children within this operand only and restarts at zero for the next operand.
                    IChildNode operand = enumerator.Current;
                    ((INode)operand).WriteSql(plan);
                    int ordinal = 0;
                    INode[] children = operand.GetChildren();
                    for (int index = 0; index < children.Length; index++)
                    {
                        INode child = children[index];
                        EvdeFen.Sql.ColumnInfo binding = null;
                        EvdeFen.Sql.SqlValue value = null;
                        // A child whose expression can be evaluated now becomes a constant value,
                        // and any other child gets a column binding at its ordinal. An argument
                        // therefore never carries both.
                        if (child is ISqlQueryNode)
                        {
                            EvdeFen.Sql.SqlExpression expression = ((ISqlQueryNode)child).GetExpressionValue();
                            if (expression != null && expression.IsEvaluatable())
                            {
                                value = expression.Evaluate();
                            }
                        }

                        if (value == null)
                        {
                            binding = child.GetColumnInfo(-1, ordinal);
                        }

                        ordinal++;
                        if (argIndex == args.Length)
                            System.Array.Resize(ref args, argIndex + 1);
                        args[argIndex++] = new FunctionArgument(binding, value);
                    }
                }
            }

            FunctionExpressionColumn.ArgumentContextAdapter argumentContext = new FunctionExpressionColumn.ArgumentContextAdapter(formulaContext, args);
            // The formula sees the arguments only through the adapter, whose GetMetadata looks up
            // bindings by alias.
            EvdeFen.Sql.ResultDataType resultType = formula.GetResultDataType(argumentContext);
            // The column label is the alias for a column without a parent and GetAlias3()
            // otherwise.
            EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", GetName(), (GetParent() == null) ? alias : GetAlias3(), resultType.DataType, 0, resultType.ColumnSize, resultType.Precision, resultType.Scale, false, false, false, true, true, false, false, null, null, null);
            // Recorded so every ValueWrapper built afterwards reports this type.
            this.dataType = info.GetDataType();
            return info;
        }

        /// <summary>
        /// Ignored for a node with a parent, so only a column without a parent takes an outside
        /// length.
        /// </summary>
        public override void SetLength(int value)
        {
            if (GetParent() == null)
            {
                length = value;
            }
        }

        public override int GetLength()
        {
            return length;
        }

        protected override ColumnDescriptor CreateEvaluatedValue(IMapper mapper)
        {
            RecordList<object> values = new RecordList<object>();

            using (ItemEnumerator<IChildNode> enumerator = this.GetOperands().CreateEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IChildNode operand = enumerator.Current;
                    // Collects one value per operand, in operand order, as the function's
                    // arguments.
                    ColumnDescriptor descriptor = ((INode)operand).ResolveOrDefault(mapper);
                    object value = descriptor.GetValue();
                    // DateTime values are wrapped as FlexibleDateTime and adjusted with the
                    // descriptor's scale before the function sees them.
                    if (value is System.DateTime)
                    {
                        value = new FlexibleDateTime((System.DateTime)value);
                        StatementContext.ApplyLogLevel((FlexibleDateTime)value, descriptor.GetScale());
                    }

                    values.Add(value);
                }
            }

            // Looks up the function on every call and evaluates it with an object array of the
            // collected values.
            EvdeFen.Sql.IFunction function = formula.GetFunction(formulaContext);
            return new ValueWrapper(function.Evaluate(functionContext, values.ToTypedArray(typeof(object))), dataType);
        }

        protected override ColumnDescriptor CreateNullableValue(IMapper mapper)
        {
            RecordList<object> values = new RecordList<object>();

            using (ItemEnumerator<IChildNode> enumerator = this.GetOperands().CreateEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    IChildNode operand = enumerator.Current;
                    // Unlike CreateEvaluatedValue, a null descriptor yields a null argument, so
                    // each value keeps its operand's position.
                    ColumnDescriptor descriptor = ((INode)operand).ResolveAggregate(mapper);
                    if (descriptor != null)
                    {
                        object value = descriptor.GetValue();
                        if (value is System.DateTime)
                        {
                            value = new FlexibleDateTime((System.DateTime)value);
                            StatementContext.ApplyLogLevel((FlexibleDateTime)value, descriptor.GetScale());
                        }

                        values.Add(value);
                    }
                    else
                    {
                        values.Add(null);
                    }
                }
            }

            EvdeFen.Sql.IFunction function = formula.GetFunction(formulaContext);
            return new ValueWrapper(function.Evaluate(functionContext, values.ToTypedArray(typeof(object))), dataType);
        }

        /// <summary>
        /// Presents the formula context as a function evaluation context by forwarding each member
        /// to it.
        /// </summary>
        sealed class FunctionContextAdapter : EvdeFen.Sql.FunctionEvaluationContext
        {
            EvdeFen.Sql.FormulaEvaluationContext inner;
            public FunctionContextAdapter(EvdeFen.Sql.FormulaEvaluationContext context)
            {
                inner = context;
            }

            public override EvdeFen.Sql.IDataConnection GetConnection()
            {
                EvdeFen.Sql.IDataConnection connection = inner.GetConnection();
                return connection;
            }

            public override EvdeFen.Sql.IValueComparer GetComparer()
            {
                EvdeFen.Sql.IValueComparer comparer = inner.GetComparer();
                return comparer;
            }

            public override EvdeFen.Sql.IValueConverter GetConverter()
            {
                EvdeFen.Sql.IValueConverter converter = inner.GetConverter();
                return converter;
            }

            public override EvdeFen.Sql.IValueConverter GetClientConverter()
            {
                EvdeFen.Sql.IValueConverter converter = inner.GetClientConverter();
                return converter;
            }
        }

        /// <summary>
        /// Pairs the formula context with the arguments built in CreateColumnInfo, so metadata
        /// lookups check operand bindings first.
        /// </summary>
        sealed class ArgumentContextAdapter : EvdeFen.Sql.FormulaEvaluationContext
        {
            EvdeFen.Sql.FormulaEvaluationContext inner;
            EvdeFen.Sql.IFunctionArg[] args;
            public ArgumentContextAdapter(EvdeFen.Sql.FormulaEvaluationContext context, EvdeFen.Sql.IFunctionArg[] args)
            {
                inner = context;
                this.args = args;
            }

            public override EvdeFen.Sql.IDataConnection GetConnection()
            {
                EvdeFen.Sql.IDataConnection connection = inner.GetConnection();
                return connection;
            }

            public override EvdeFen.Sql.IValueConverter GetConverter()
            {
                EvdeFen.Sql.IValueConverter converter = inner.GetConverter();
                return converter;
            }

            public override EvdeFen.Sql.IValueConverter GetClientConverter()
            {
                EvdeFen.Sql.IValueConverter converter = inner.GetClientConverter();
                return converter;
            }

            public override EvdeFen.Sql.IValueComparer GetComparer()
            {
                EvdeFen.Sql.IValueComparer comparer = inner.GetComparer();
                return comparer;
            }

            /// <summary>
            /// Returns the first argument binding whose column alias matches the column's alias,
            /// ignoring case. Constant arguments have no binding and are skipped. When nothing
            /// matches, the inner context answers.
            /// </summary>
            public override EvdeFen.Sql.ColumnInfo GetMetadata(EvdeFen.Sql.SqlColumn column)
            {
                EvdeFen.Sql.IFunctionArg[] list = this.args;
                for (int index = 0; index < list.Length; index++)
                {
                    EvdeFen.Sql.ColumnInfo binding = list[index].GetDynamicBinding();
                    if (binding != null && TextUtil.EqualsIgnoreCase(binding.GetColumnAlias(), column.GetAlias()))
                    {
                        return binding;
                    }
                }

                return inner.GetMetadata(column);
            }

            public override EvdeFen.Sql.IFunction GetFunction(EvdeFen.Sql.SqlFormulaColumn column)
            {
                EvdeFen.Sql.IFunction function = inner.GetFunction(column);
                return function;
            }

            public override bool GetAcceptSourceDateTimeString()
            {
                bool accept = _acceptSourceDateTimeString;
                return accept;
            }
        }
    }
}
