/*
 * Base for formula-column nodes that keep a list of operand rows, resolve their column metadata
 * once through a planner, and hand evaluation to subclass hooks. InitializeColumnInfo must run
 * before ResolveColumnInfo can return the subclass's metadata. Evaluate and EvaluateNullable route
 * straight to the two abstract argument evaluators.
 */
using System;
using EvdeFen.Sql;

namespace RedshiftProvider
{
    abstract class FormulaColumnBase : EvaluableNode
    {
        private ItemList<IRecordRow> _operands;
        /// <summary>
        /// Null until InitializeColumnInfo runs; after that ResolveColumnInfo returns it instead of
        /// the base lookup.
        /// </summary>
        private ColumnInfo _resolvedColumn;

        protected abstract ColumnInfo CreateColumnInfo(ISqlPlanner planner);
        protected abstract IRowComparable EvaluateArguments(IRowList rows);
        protected abstract IRowComparable EvaluateNullableArguments(IRowList rows);

        internal FormulaColumnBase(SqlFormulaColumn source, String rewriteTo, IRecordNode parent)
            : base(rewriteTo, parent)
        {
            JD(source);
        }

        protected override ColumnInfo ResolveColumnInfo(int pos, int used)
        {
            var c = _resolvedColumn != null ? _resolvedColumn : R(pos);
            return c;
        }

        public override void ReplaceOperand(IRecordRow oldOperand, IRecordRow newOperand)
        {
            ItemList<IRecordRow> deps = GetOperands();
            // A null old operand means append, so the new operand goes to the end of the list.
            if (oldOperand == null)
            {
                deps.Add(newOperand);
                return;
            }

            // Only the first operand that is the same object as oldOperand is replaced; if none
            // matches, the list is left unchanged.
            for (var i = 0; i < deps.j(); i++)
            {
                IRecordRow x = deps.cY(i);
                if (x == oldOperand)
                {
                    deps.u(i, newOperand);
                    return;
                }
            }
        }

        public override ItemList<IRecordRow> GetOperands()
        {
            // Created on first use so every caller, including ReplaceOperand, works on the same
            // list.
            if (_operands == null)
                _operands = new ItemList<IRecordRow>();
            return _operands;
        }

        public override bool AllOperandsValid()
        {
            using (ListEnumerator<IRecordRow> operands = GetOperands().K())
            {
                // Stops at the first operand that fails the check; an empty operand list yields
                // true.
                while (operands.MoveNext())
                {
                    IRecordNode e = operands.Current;
                    if (!e.cY())
                        return false;
                }
            }
            return true;
        }

        public override void InitializeColumnInfo(ISqlPlanner planner)
        {
            _resolvedColumn = CreateColumnInfo(planner);
        }

        protected override IRowComparable Evaluate(IRowList rows)
        {
            return EvaluateArguments(rows);
        }

        public override IRowComparable EvaluateNullable(IRowList rows)
        {
            return EvaluateNullableArguments(rows);
        }
    }
}
