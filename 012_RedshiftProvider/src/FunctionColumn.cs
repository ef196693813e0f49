/*
 * Evaluates a scalar function over its operand rows. CreateColumnInfo turns each operand's nodes
 * into function arguments, using a constant where a column reference carries an evaluatable
 * expression, and lets the function's Prepare step choose either a dynamic column binding or a
 * static value. A static value is cached in _staticValue and returned by both evaluators without
 * touching the rows. Otherwise each evaluation collects one value per operand, wraps DateTime
 * values in a DateConverter, calls the function, and tags the result with the type recorded in
 * _tag.
 */
using System;
using EvdeFen.Sql;

namespace RedshiftProvider
{
    internal sealed class FunctionColumn : FormulaColumnBase
    {
        IFunction _function;
        /// <summary>
        /// Set by CreateColumnInfo when Prepare returns no dynamic binding; while it is null, each
        /// evaluation calls the function.
        /// </summary>
        IRowComparable _staticValue;
        /// <summary>
        /// Stays -99 until CreateColumnInfo records the resolved column's data type, so evaluation
        /// before InitializeColumnInfo tags results with -99.
        /// </summary>
        int _tag = -99;

        public FunctionColumn(SqlFormulaColumn source, String rewriteTo, IRecordNode parent, IFunction function)
            : base(source, rewriteTo, parent)
        {
            _function = function;
        }

        protected override ColumnInfo CreateColumnInfo(ISqlPlanner planner)
        {
            IFunctionArg[] args;
            int ai; // array index
            ColumnInfo resolvedColumn;

            // Sized by operand count; one slot is written per node each operand yields, so the
            // array grows when an operand yields more than one node.
            args = new IFunctionArg[GetOperands().j()];
            ai = 0;
            using (ListEnumerator<IRecordRow> operands = GetOperands().K())
            {
                while (operands.MoveNext())
                {
                    IRecordRow operand = operands.Current;
                    operand.ApplyFilter(planner);
                    // pos restarts at 0 for each operand and counts the nodes that operand yields.
                    int pos = 0;
                    foreach (IRecordNode o in operand.cH())
                    {
                        ColumnInfo ci;
                        SqlValue constCi;
                        SqlExpression v;

                        ci = null;
                        constCi = null;
                        if (o is IColumnRef)
                        {
                            v = ((IColumnRef)o).qz();
                            if (v != null && v.IsEvaluatable())
                                constCi = v.Evaluate();
                        }

                        // A node gets column metadata only when no constant was found, so an
                        // ArgumentPair never carries both a constant and column metadata.
                        if (constCi == null)
                            ci = o.Xr(-1, pos);

                        pos++;

                        if (ai == args.Length)
                            Array.Resize(ref args, ai + 1);
                        args[ai++] = new ArgumentPair(ci, constCi);
                    }
                }
            }

            IFunctionArg retVal = _function.Prepare(args);

            if (retVal.GetDynamicBinding() != null)
            {
                resolvedColumn = retVal.GetDynamicBinding();
            }
            else
            {
                SqlValue sv = retVal.GetStaticBinding();
                int t = -99;
                // Without a static binding the type stays -99 and the ResultConstants value is
                // returned for every row.
                if (sv != null)
                {
                    t = sv.GetDataType();
                    _staticValue = ValueFactory.i(sv, sv.GetValueAsString("<null>"), t);
                }
                else
                    _staticValue = ResultConstants.k;

                resolvedColumn = new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", cl(), cE(), t, 0, ColumnSizer.S(t), 0, 0, false, false, false, true, true, false, false, null, null, null);
            }

            _tag = resolvedColumn.GetDataType();
            return resolvedColumn;
        }

        protected override IRowComparable EvaluateArguments(IRowList rows)
        {
            ItemList<Object> vals;
            IRowComparable r;

            // A cached static result short-circuits evaluation, so the same object is returned for
            // every row.
            if (_staticValue != null)
                return _staticValue;

            vals = new ItemList<Object>();
            using (ListEnumerator<IRecordRow> operands = GetOperands().K())
            {
                while (operands.MoveNext())
                {
                    // CreateColumnInfo built one argument per node, but evaluation collects
                    // exactly one value per operand.
                    r = operands.Current.JT(rows);
                    Object o = r.Jp();
                    if (o != null && o is DateTime)
                    {
                        o = new DateConverter((DateTime)o);
                        ConnectionPrep.R((DateConverter)o, r.cW());
                    }
                    vals.Add(o);
                }
            }

            return new ValueResult(_function.Evaluate(vals.B(typeof(object))), _tag);
        }

        protected override IRowComparable EvaluateNullableArguments(IRowList rows)
        {
            ItemList<Object> vals;
            IRowComparable r;

            if (_staticValue != null)
                return _staticValue;

            vals = new ItemList<Object>();
            using (ListEnumerator<IRecordRow> operands = GetOperands().K())
            {
                while (operands.MoveNext())
                {
                    // A null operand result is recorded as a null argument so the positions still
                    // line up with the operands.
                    r = operands.Current.EvaluateNullable(rows);
                    if (r != null)
                    {
                        Object o = r.Jp();
                        if (o != null && o is DateTime)
                        {
                            o = new DateConverter((DateTime)o);
                            ConnectionPrep.R((DateConverter)o, r.cW());
                        }
                        vals.Add(o);
                    }
                    else
                    {
                        vals.Add(null);
                    }
                }
            }

            return new ValueResult(_function.Evaluate(vals.B(typeof(object))), _tag);
        }
    }
}
