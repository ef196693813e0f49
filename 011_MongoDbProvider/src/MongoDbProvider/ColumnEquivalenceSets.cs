/*
 * Builds the helper structures a SQL-over-MongoDB query planner uses: sets of columns that ON
 * criteria declare equal, formula columns evaluated per row, and filter criteria combined with
 * three-valued AND/OR logic. CriteriaPropagator walks each table's cursor, gives every key column
 * a set, merges sets for column-to-column EQUAL comparisons, drops sets that end up with one
 * member, and exposes the rest through ColumnEquivalenceSets.FindEquivalentColumn. FormulaColumn
 * must be bound through BindColumn before it is evaluated, because binding fixes the result data
 * type that each evaluation tags its LiteralValue with. FilterGroup holds alternative
 * FilterCriteria and combines them pairwise. Each FilterCriteria pairs WHERE text with a nullable
 * bool, where null means unknown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using EvdeFen.Sql;
namespace MongoDbProvider
{
    /// <summary>
    /// A list of disjoint column sets. Each set groups ColumnSource2 members that equality criteria
    /// have tied together.
    /// </summary>
    internal class ColumnEquivalenceSets : ItemList<HashSet<ColumnSource2>>
    {
        /// <summary>
        /// Puts column into the set that holds target. Example: with {A,B} and {C}, Link(C, A)
        /// moves C into {A,B} and removes {C}. Link(D, A) adds D to {A,B,C}. When no set holds
        /// target, a new set containing only column is added, and target is not placed in it.
        /// </summary>
        public void Link(ColumnSource2 column, ColumnSource2 target)
        {
            // First pass finds the set that already holds target. The break stops at the first
            // match.
            var targetSet = null as HashSet<ColumnSource2>;
            using (ItemEnumerator<HashSet<ColumnSource2>> enumerator = (this.c()))
            {
                while (enumerator.MoveNext())
                {
                    var set = enumerator.get_Current();
                    if (set.Contains(target))
                    {
                        targetSet = set;
                        break;
                    }
                }
            }
            // Second pass is needed only when target is found, to tell whether column already
            // belongs to a set that must be merged.
            if (targetSet != null)
            {
                var columnSet = null as HashSet<ColumnSource2>;
                using (ItemEnumerator<HashSet<ColumnSource2>> enumerator = (this.c()))
                {
                    while (enumerator.MoveNext())
                    {
                        var set = enumerator.get_Current();
                        if (set.Contains(column))
                        {
                            columnSet = set;
                            break;
                        }
                    }
                }
                if (columnSet != null)
                {
                    // Sets are compared by reference. If column and target already share a set,
                    // nothing changes.
                    if (((object) columnSet) != ((object) targetSet))
                    {
                        foreach (var member in columnSet)
                        {
                            targetSet.Add(member);
                        }
                        // The emptied set is removed after its members are copied, so each column
                        // stays in only one set.
                        this.Remove(columnSet);
                    }
                }
                else
                {
                    targetSet.Add(column);
                }
            }
            else
            {
                var newSet = new HashSet<ColumnSource2>();
                newSet.Add(column);
                this.Add(newSet);
            }
        }

        /// <summary>
        /// Finds the set holding a member whose x() node matches column on oK() and on the alias of
        /// oe(), compared with NameComparer.u. It then returns another member of that set whose
        /// alias equals the alias of table. Returns null if no set matches or no other member
        /// belongs to table.
        /// </summary>
        public ISqlColumnNode FindEquivalentColumn(ISqlColumnNode column, SqlTable table)
        {
            var foundSet = null as HashSet<ColumnSource2>;
            var foundColumn = null as ISqlColumnNode;
            using (ItemEnumerator<HashSet<ColumnSource2>> enumerator = (this.c()))
            {
                while (enumerator.MoveNext())
                {
                    var set = enumerator.get_Current();
                    // The break leaves only this inner foreach and the outer loop keeps scanning.
                    // If several sets match, the last matching set is the one used.
                    foreach (var source in set)
                    {
                        var candidate = source.x();
                        if ((NameComparer.u(candidate.oK(), column.oK())) && (NameComparer.u(candidate.oe().GetAlias(), column.oe().GetAlias())))
                        {
                            foundSet = set;
                            foundColumn = candidate;
                            break;
                        }
                    }
                }
            }
            if (foundSet == null)
            {
                return null;
            }
            foreach (var source in foundSet)
            {
                var candidate = source.x();
                // The matched node itself is skipped by reference, so the caller never gets back
                // the column it asked about.
                if (((object) foundColumn) == ((object) candidate))
                {
                    continue;
                }
                if (NameComparer.u(candidate.oe().GetAlias(), table.GetAlias()))
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes every set with fewer than two members, meaning columns that have no equality
        /// partner.
        /// </summary>
        public void PruneSmallSets()
        {
            // Small sets are gathered first and removed in a second loop, so the list is not
            // changed while it is being enumerated. The extra list is allocated only when
            // something is to be removed.
            var smallSets = null as ItemList<HashSet<ColumnSource2>>;
            using (ItemEnumerator<HashSet<ColumnSource2>> enumerator = (this.c()))
            {
                while (enumerator.MoveNext())
                {
                    var set = enumerator.get_Current();
                    if (set.Count < 2)
                    {
                        if (smallSets == null)
                        {
                            smallSets = new ItemList<HashSet<ColumnSource2>>();
                        }
                        smallSets.Add(set);
                    }
                }
            }
            if (smallSets != null)
            {
                using (ItemEnumerator<HashSet<ColumnSource2>> enumerator = (smallSets.c()))
                {
                    while (enumerator.MoveNext())
                    {
                        var set = enumerator.get_Current();
                        this.Remove(set);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Derives column equivalence sets from the cursors of the given tables once, in the
    /// constructor.
    /// </summary>
    internal class CriteriaPropagator : ItemList<CursorBuilder>
    {
        /// <summary>
        /// Stays null when diagnostics flag u is set, or when no set with at least two columns
        /// survives pruning.
        /// </summary>
        private ColumnEquivalenceSets equivalenceSets;
        public CriteriaPropagator(ItemList<SqlTable> tables, rnn source, rnL context)
        {
            this.Initialize(tables, source, context);
        }

        /// <summary>
        /// The whole derivation is skipped when Diagnostics2.u is true, which leaves
        /// equivalenceSets null.
        /// </summary>
        private void Initialize(ItemList<SqlTable> tables, rnn source, rnL context)
        {
            if (!Diagnostics2.u)
            {
                var sets = null as ColumnEquivalenceSets;
                using (ItemEnumerator<SqlTable> tableEnumerator = (tables.c()))
                {
                    while (tableEnumerator.MoveNext())
                    {
                        var table = tableEnumerator.get_Current();
                        // Tables for which source.v returns null contribute no columns.
                        var cursor = source.v(table, -1, SortDirection.Descending, context);
                        if (cursor == null)
                        {
                            continue;
                        }
                        // The cursor keys are the columns of a SortedDictionary, so they are
                        // visited in key order.
                        using (SortedDictionary<ColumnSource2, ColumnMapping>.KeyCollection.Enumerator columnEnumerator = cursor.Keys.GetEnumerator())
                        {
                            while (columnEnumerator.MoveNext())
                            {
                                var column = columnEnumerator.Current;
                                if (sets == null)
                                {
                                    sets = new ColumnEquivalenceSets();
                                }
                                // Linking a column to itself guarantees it has a set before any
                                // partner is linked to it, so the later Link(other, column) always
                                // finds column's set.
                                sets.Link(column, column);
                                // Each key column's mapping is walked through its key lists and
                                // their OrderByItem entries to find the value each item compares
                                // against.
                                var mapping = cursor.CP(column);
                                using (ItemEnumerator<SortKeyList> keyListEnumerator = (mapping.c()))
                                {
                                    while (keyListEnumerator.MoveNext())
                                    {
                                        var keyList = keyListEnumerator.get_Current();
                                        using (ItemEnumerator<OrderByItem> itemEnumerator = (keyList.c()))
                                        {
                                            while (itemEnumerator.MoveNext())
                                            {
                                                var item = itemEnumerator.get_Current();
                                                var other = item.T();
                                                if (other.L())
                                                {
                                                    // Skip constant expressions
                                                    continue;
                                                }
                                                // Only EQUAL operations of column and column are being propagated.
                                                if ((((object) item.u()).Equals(ComparisonType.EQUAL)) && (column.CompareTo(other) != 0))
                                                {
                                                    // The partner column is merged into the current
                                                    // column's set. Any set already holding the partner
                                                    // is absorbed, so chains such as a=b and b=c end in
                                                    // one set {a,b,c}.
                                                    sets.Link(other, column);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (sets != null)
                {
                    // Pruning removes the singleton sets created by the self-links for columns
                    // that have no EQUAL partner.
                    sets.PruneSmallSets();
                    if (Diagnostics2.I)
                    {
                        if (sets.MW() > 0)
                        {
                            Console.Out.WriteLine("ON criteria propagation (equal source columns) -->>");
                        }
                        using (ItemEnumerator<HashSet<ColumnSource2>> enumerator = (sets.c()))
                        {
                            while (enumerator.MoveNext())
                            {
                                var set = enumerator.get_Current();
                                var text = new TextBuffer();
                                foreach (var member in set)
                                {
                                    text.lz(member.B()).lz(".").lz(member.x().oK()).lz(" : ");
                                }
                                Console.Out.WriteLine((object) text);
                            }
                        }
                    }
                }
                // Callers of GetEquivalenceSets must handle null, which means no propagation is
                // available.
                this.equivalenceSets = ((sets == null) || (sets.MW() == 0)) ? null : sets;
            }
        }

        public ColumnEquivalenceSets GetEquivalenceSets()
        {
            var result = this.equivalenceSets;
            return result;
        }
    }
    /// <summary>
    /// Base for computed columns whose value comes from a list of argument nodes. Subclasses supply
    /// the column info and the two evaluation modes.
    /// </summary>
    internal abstract class FormulaColumnBase : ExpressionBase
    {
        /// <summary>
        /// Created on first use by GetArguments. ReplaceArgument and AreArgumentsValid work on this
        /// same live list.
        /// </summary>
        private ItemList<IJoinNode> arguments;
        /// <summary>
        /// Cached by BindColumn. Until then ResolveColumnInfo falls back to this.c(index).
        /// </summary>
        private ColumnInfo columnInfo;
        internal FormulaColumnBase(SqlFormulaColumn column, string name, IColumnNode parent) : base(name, parent)
        {
            this.MG(column);
        }

        protected abstract ColumnInfo CreateColumnInfo(IRowSetBuilder builder);
        protected abstract IObjectNode EvaluateStrictly(IRowList rows);
        protected abstract IObjectNode EvaluateNullably(IRowList rows);

        protected override ColumnInfo ResolveColumnInfo(int index, int position)
        {
            var result = (columnInfo != null) ? columnInfo : this.c(index);
            return result;
        }

        /// <summary>
        /// A null oldArgument means append. Otherwise only the first argument that is the same
        /// instance as oldArgument is replaced. If no argument matches, the list stays unchanged.
        /// </summary>
        public override void ReplaceArgument(IJoinNode oldArgument, IJoinNode newArgument)
        {
            var list = this.GetArguments();
            if (oldArgument == null)
            {
                list.Add(newArgument);
            }
            else
            {
                for (int index = 0; index < list.MW(); index++)
                {
                    var current = list.sV(index);
                    if (((object) current) == ((object) oldArgument))
                    {
                        list.g(index, newArgument);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so additions by callers change this column's
        /// arguments.
        /// </summary>
        public override ItemList<IJoinNode> GetArguments()
        {
            var result = null as ItemList<IJoinNode>;
            if (arguments == null)
            {
                arguments = new ItemList<IJoinNode>();
            }
            result = arguments;
            return result;
        }

        /// <summary>
        /// Returns false at the first argument whose MI() is false. An empty argument list counts
        /// as valid.
        /// </summary>
        public override bool AreArgumentsValid()
        {
            using (ItemEnumerator<IJoinNode> enumerator = (this.GetArguments().c()))
            {
                while (enumerator.MoveNext())
                {
                    IColumnNode argument = enumerator.get_Current();
                    if (!(argument.MI()))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Must run before evaluation in subclasses whose CreateColumnInfo records the result data
        /// type.
        /// </summary>
        public override void BindColumn(IRowSetBuilder builder)
        {
            columnInfo = this.CreateColumnInfo(builder);
        }

        /// <summary>
        /// Row evaluation uses the strict path, in which every argument must yield a node.
        /// </summary>
        protected override IObjectNode EvaluateRow(IRowList rows)
        {
            var result = this.EvaluateStrictly(rows);
            return result;
        }

        /// <summary>
        /// Current-row evaluation uses the nullable path, which accepts arguments that yield no
        /// node.
        /// </summary>
        public override IObjectNode EvaluateCurrent(IRowList rows)
        {
            var result = this.EvaluateNullably(rows);
            return result;
        }
    }
    /// <summary>
    /// Computed column backed by an IFormula. Argument metadata feeds the formula's result type,
    /// and the function it returns is called with the argument values of each row.
    /// </summary>
    internal sealed class FormulaColumn : FormulaColumnBase
    {
        private IFormula formula;
        private string alias;
        private FormulaEvaluationContext context;
        private FunctionEvaluationContext functionContext;
        /// <summary>
        /// Starts at int.MaxValue until SetPosition stores a value.
        /// </summary>
        private int position = 2147483647; // Int.MaxValue;
        /// <summary>
        /// Placeholder type code until CreateColumnInfo replaces it with the bound data type.
        /// Evaluating before binding tags results with -99.
        /// </summary>
        private int dataType = -99;
        public FormulaColumn(SqlFormulaColumn column, IFormula formula, string name, IColumnNode parent, FormulaEvaluationContext context) : base(column, name, parent)
        {
            // The alias falls back to the column name when the SQL column has none or
            // NameComparer.T holds for it.
            alias = column.HasAlias() ? column.GetAlias() : null;
            if (NameComparer.T(alias))
            {
                alias = name;
            }
            this.context = context;
            functionContext = new FunctionContextAdapter(context);
            this.formula = formula;
        }

        /// <summary>
        /// Builds one function argument per node produced by each argument, not one per argument.
        /// The formula's result type is then read through a context that knows those arguments.
        /// </summary>
        protected override ColumnInfo CreateColumnInfo(IRowSetBuilder builder)
        {
            // Sized to the argument count and grown one slot at a time. Example: two arguments
            // where the first yields three nodes give sizes 2, 2, 3 and then 4 slots.
            var functionArguments = new IFunctionArg[GetArguments().MW()];
            int argumentIndex = 0;
            using (ItemEnumerator<IJoinNode> enumerator = (GetArguments().c()))
            {
                while (enumerator.MoveNext())
                {
                    var argument = enumerator.get_Current();
                    argument.Visit(builder);
                    // The node index restarts at zero for each argument and is passed to hf as the
                    // column position.
                    int columnIndex = 0;
                    foreach (var node in argument.CW())
                    {
                        var info = null as ColumnInfo;
                        SqlValue value = null;
                        // A column node whose expression can be evaluated now is carried as a
                        // constant value, and its ColumnInfo is left null.
                        if (node is ISqlColumnNode)
                        {
                            var expression = ((ISqlColumnNode) node).or();
                            if ((expression != null) && (expression.IsEvaluatable()))
                            {
                                value = expression.Evaluate();
                            }
                        }
                        // Only non-constant nodes get column info from hf(-1, columnIndex). Each
                        // FunctionArgument therefore holds either info or a value.
                        if (value == null)
                        {
                            info = node.hf(-1, columnIndex);
                        }
                        columnIndex++;
                        if (argumentIndex == functionArguments.Length)
                        {
                            System.Array.Resize(ref functionArguments, argumentIndex + 1);
                        }
                        functionArguments[argumentIndex++] = new FunctionArgument(info, value);
                    }
                }
            }
            // Wrapping the context lets the formula resolve metadata of argument columns through
            // their dynamic bindings before falling back to the outer context.
            var evaluationContext = new ArgumentEvaluationContext(this.context, functionArguments);
            var resultType = this.formula.GetResultDataType(evaluationContext);
            // The display name is the alias when MG() returns null, otherwise MN(). The remaining
            // values are fixed flags and sizes that come from the formula's result type.
            var meta = new MetaInfo(-1, "", "", "", "", this.Mj(),
                (this.MG() == null) ? alias : this.MN(), resultType.DataType, 0,
                resultType.ColumnSize, resultType.Precision, resultType.Scale, false, false, false, true,
                true, false, false, null, null, null);
            // Recording the data type here is what later gives each evaluated LiteralValue its
            // type.
            this.dataType = meta.GetDataType();
            var result = meta;
            return result;
        }

        /// <summary>
        /// The value is stored only when this.MG() returns null. Otherwise the position keeps its
        /// previous value.
        /// </summary>
        public override void SetPosition(int value)
        {
            if (this.MG() == null)
            {
                position = value;
            }
        }

        public override int GetPosition()
        {
            var result = position;
            return result;
        }

        /// <summary>
        /// Collects one value per argument from MP(rows), in argument order, and passes them to the
        /// formula's function.
        /// </summary>
        protected override IObjectNode EvaluateStrictly(IRowList rows)
        {
            var values = new ItemList<object>();
            using (ItemEnumerator<IJoinNode> enumerator = (GetArguments().c()))
            {
                while (enumerator.MoveNext())
                {
                    var argument = enumerator.get_Current();
                    var node = argument.MP(rows);
                    var value = node.Md();
                    // Raw DateTime values are wrapped as DateTimeValue and passed to Trace.c
                    // together with the node's MQ() before the function sees them.
                    if ((value != null) && (value is DateTime))
                    {
                        value = new DateTimeValue((DateTime) value);
                        Trace.c(((DateTimeValue) value), node.MQ());
                    }
                    values.Add(value);
                }
            }
            // The function is fetched from the formula on every call rather than cached.
            var function = this.formula.GetFunction(this.context);
            var result = new LiteralValue(function.Evaluate(functionContext, values.H(typeof (object))), this.dataType);
            return result;
        }

        /// <summary>
        /// Same as the strict path, except that an argument yielding no node from MU(rows)
        /// contributes null.
        /// </summary>
        protected override IObjectNode EvaluateNullably(IRowList rows)
        {
            var values = new ItemList<object>();
            using (ItemEnumerator<IJoinNode> enumerator = (GetArguments().c()))
            {
                while (enumerator.MoveNext())
                {
                    var argument = enumerator.get_Current();
                    var node = argument.MU(rows);
                    if (node != null)
                    {
                        var value = node.Md();
                        if ((value != null) && (value is DateTime))
                        {
                            value = new DateTimeValue((DateTime) value);
                            Trace.c(((DateTimeValue) value), node.MQ());
                        }
                        values.Add(value);
                    }
                    else
                    {
                        // Adding null keeps the position of every later value aligned with its
                        // argument.
                        values.Add(null);
                    }
                }
            }
            var function = this.formula.GetFunction(this.context);
            var result = new LiteralValue(function.Evaluate(functionContext, values.H(typeof (object))), this.dataType);
            return result;
        }
        /// <summary>
        /// Exposes a FormulaEvaluationContext through the FunctionEvaluationContext shape by
        /// forwarding the connection, comparer and both converters.
        /// </summary>
        private sealed class FunctionContextAdapter : FunctionEvaluationContext
        {
            private FormulaEvaluationContext context;
            public FunctionContextAdapter(FormulaEvaluationContext context)
            {
                this.context = context;
            }

            public override IDataConnection GetConnection()
            {
                var connection = context.GetConnection();
                return connection;
            }

            public override IValueComparer GetComparer()
            {
                var comparer = context.GetComparer();
                return comparer;
            }

            public override IValueConverter GetConverter()
            {
                var converter = context.GetConverter();
                return converter;
            }

            public override IValueConverter GetClientConverter()
            {
                var converter = context.GetClientConverter();
                return converter;
            }
        }
        /// <summary>
        /// Wraps an outer context and adds the function arguments built during binding. Only
        /// metadata lookup and the date-time-string flag differ from plain forwarding.
        /// </summary>
        private sealed class ArgumentEvaluationContext : FormulaEvaluationContext
        {
            private FormulaEvaluationContext inner;
            private IFunctionArg[] arguments;
            
            public ArgumentEvaluationContext(FormulaEvaluationContext inner, IFunctionArg[] arguments)
            {
                this.inner = inner;
                this.arguments = arguments;
            }

            public override IDataConnection GetConnection()
            {
                var connection = inner.GetConnection();
                return connection;
            }

            public override IValueConverter GetConverter()
            {
                var converter = inner.GetConverter();
                return converter;
            }

            public override IValueConverter GetClientConverter()
            {
                var converter = inner.GetClientConverter();
                return converter;
            }

            public override IValueComparer GetComparer()
            {
                var comparer = inner.GetComparer();
                return comparer;
            }

            /// <summary>
            /// The first argument with a dynamic binding whose column alias matches column's alias
            /// wins. Argument order matters when several share an alias. If none matches, the outer
            /// context answers.
            /// </summary>
            public override ColumnInfo GetMetadata(SqlColumn column)
            {
                foreach (var argument in arguments)
                {
                    var binding = argument.GetDynamicBinding();
                    if ((binding != null) && (NameComparer.u(binding.GetColumnAlias(), column.GetAlias())))
                    {
                        return binding;
                    }
                }
                var result = inner.GetMetadata(column);
                return result;
            }

            public override IFunction GetFunction(SqlFormulaColumn column)
            {
                var function = inner.GetFunction(column);
                return function;
            }

            /// <summary>
            /// Unlike the other members, this reads _acceptSourceDateTimeString instead of asking
            /// inner.
            /// </summary>
            public override bool GetAcceptSourceDateTimeString()
            {
                var accept = _acceptSourceDateTimeString;
                return accept;
            }
        }
    }

    /// <summary>
    /// Holds alternative filter criteria, read as OR branches by ComputeCombined, and builds new
    /// groups by AND or OR of every pair.
    /// </summary>
    internal class FilterGroup
    {
        private ItemList<FilterCriteria> filters;
        /// <summary>
        /// Null until ComputeCombined runs. The IsCombined methods require that call first.
        /// </summary>
        private FilterCriteria combined;
        public FilterGroup(ItemList<FilterCriteria> filters)
        {
            this.filters = filters;
        }

        /// <summary>
        /// Convenience form for a single filter that is not deferred.
        /// </summary>
        public FilterGroup(bool required, string clause, bool? result, ColumnMapping mapping) : this(new FilterCriteria(required, clause, result, false, mapping))
        {

        }
        private FilterGroup(FilterCriteria filter)
        {
            this.filters = new ItemList<FilterCriteria>();
            this.filters.Add(filter);
        }

        /// <summary>
        /// Cross product of conjunctions. Example: 2 filters here and 3 in other give 6 filters,
        /// each built by AndWith.
        /// </summary>
        public FilterGroup Intersect(FilterGroup other, ICommandContext context)
        {
            var list = new ItemList<FilterCriteria>();
            using (ItemEnumerator<FilterCriteria> enumerator = (this.filters.c()))
            {
                while (enumerator.MoveNext())
                {
                    var left = enumerator.get_Current();
                    using (ItemEnumerator<FilterCriteria> otherEnumerator = (other.filters.c()))
                    {
                        while (otherEnumerator.MoveNext())
                        {
                            var right = otherEnumerator.get_Current();
                            var conjunction = left.AndWith(right, context);
                            list.Add(conjunction);
                        }
                    }
                }
            }
            var result = new FilterGroup(list);
            return result;
        }

        /// <summary>
        /// ORs every pair of filters. When OrWith refuses because an operand is deferred, both
        /// operands are kept as separate entries instead.
        /// </summary>
        public FilterGroup UnionWith(FilterGroup other)
        {
            // FilterCriteria has no equality override, so the set removes only repeated instances.
            // It matters mainly when OrWith returns the same left or right object for several
            // pairs.
            var set = new HashSet<FilterCriteria>();
            using (ItemEnumerator<FilterCriteria> enumerator = (this.filters.c()))
            {
                while (enumerator.MoveNext())
                {
                    var left = enumerator.get_Current();
                    using (ItemEnumerator<FilterCriteria> otherEnumerator = (other.filters.c()))
                    {
                        while (otherEnumerator.MoveNext())
                        {
                            var right = otherEnumerator.get_Current();
                            var disjunction = left.OrWith(right, false);
                            if (disjunction == null)
                            {
                                set.Add(left);
                                set.Add(right);
                            }
                            else
                            {
                                set.Add(disjunction);
                            }
                        }
                    }
                }
            }
            // The new list follows the set's enumeration order, not the pair order.
            var list = new ItemList<FilterCriteria>();
            using (HashSet<FilterCriteria>.Enumerator setEnumerator = set.GetEnumerator())
            {
                while (setEnumerator.MoveNext())
                {
                    var filter = setEnumerator.Current;
                    list.Add(filter);
                }
            }
            var result = new FilterGroup(list);
            return result;
        }
        /// <summary>
        /// ANDs the negation of every filter, one at a time. Negate changes each filter in place,
        /// so this group's own filters become negated too. Element 0 is read without a check, so at
        /// least one filter is needed.
        /// </summary>
        public FilterGroup AndAll(ICommandContext context)
        {
            var conjunction = this.filters.sV(0).Negate();
            for (int index = 1; index < this.filters.MW(); index++)
            {
                conjunction = conjunction.AndWith(this.filters.sV(index).Negate(), context);
            }
            var result = new FilterGroup(conjunction);
            return result;
        }

        /// <summary>
        /// ORs all filters with force set, so deferred filters are combined too. Needs at least one
        /// filter.
        /// </summary>
        public void ComputeCombined()
        {
            var disjunction = this.filters.sV(0);
            for (int index = 1; index < this.filters.MW(); index++)
            {
                disjunction = disjunction.OrWith(this.filters.sV(index), true);
            }
            combined = disjunction;
        }

        public bool IsCombinedUnknown()
        {
            var result = this.combined.IsUnknown();
            return result;
        }

        public bool IsCombinedFalse()
        {
            var result = this.combined.IsFalse();
            return result;
        }

        public bool IsCombinedRequired()
        {
            var result = this.combined.IsRequired();
            return result;
        }

        /// <summary>
        /// True only with two or more filters.
        /// </summary>
        public bool HasMultipleFilters()
        {
            var result = (this.filters.MW() > 1);
            return result;
        }

        public ItemList<FilterCriteria> GetFilters()
        {
            var result = this.filters;
            return result;
        }
    }

    /// <summary>
    /// One WHERE fragment with a three-valued outcome: true, false, or null for unknown. Also holds
    /// a required flag, a deferred flag and an optional column mapping used to merge conjunctions.
    /// </summary>
    internal class FilterCriteria
    {
        private string clause;
        private bool? result;
        private bool required;
        private bool deferred;
        private ColumnMapping mapping;
        /// <summary>
        /// The deferred flag makes OrWith refuse a non-forced OR. The mapping is used only in
        /// AndWith.
        /// </summary>
        public FilterCriteria(bool required, string clause, bool? result, bool deferred, ColumnMapping mapping)
        {
            this.required = required;
            this.clause = clause;
            // Clause text for which NameComparer.T holds becomes 1=1, so concatenated clauses
            // always have text on both sides.
            if (NameComparer.T(this.clause))
            {
                this.clause = "1=1";
            }
            this.result = result;
            this.deferred = deferred;
            this.mapping = mapping;
        }

        public bool? GetResult()
        {
            var value = result;
            return value;
        }

        public string GetWhereClause()
        {
            var value = clause;
            return value;
        }

        public bool IsRequired()
        {
            var value = required;
            return value;
        }

        public bool IsUnknown()
        {
            var value = !result.HasValue;
            return value;
        }

        public bool IsFalse()
        {
            var value = result.HasValue && (result.Equals(false));
            return value;
        }

        public bool IsTrue()
        {
            var value = result.HasValue && (result.Equals(true));
            return value;
        }

        /// <summary>
        /// Three-valued AND. True with unknown returns the unknown operand itself. True with a
        /// known value takes that value. Any false gives false. Otherwise the result stays unknown.
        /// Example: true AND false gives false; unknown AND unknown gives null.
        /// </summary>
        public FilterCriteria AndWith(FilterCriteria other, ICommandContext context)
        {
            bool? combinedResult = null;
            if (IsTrue())
            {
                if (other.IsUnknown())
                {
                    return other;
                }
                combinedResult = other.result;
            }
            else if (other.IsTrue())
            {
                if (IsUnknown())
                {
                    return this;
                }
                combinedResult = result;
            }
            else if (IsFalse() || (other.IsFalse()))
            {
                combinedResult = false;
            }

            // The result is required only when both sides are, and deferred when either side is.
            bool combinedRequired = (IsRequired() && (other.IsRequired()));
            bool combinedDeferred = deferred || (other.deferred);
            ColumnMapping combinedMapping = null;
            // A merged mapping is tried only for an unknown result with both sides required, and
            // only when mapping.O(other.mapping) is true.
            if (!combinedResult.HasValue && combinedRequired)
            {
                if ((mapping != null) && (other.mapping != null) && (mapping.O(other.mapping)))
                {
                    combinedMapping = mapping.n(other.mapping, SortDirection.Descending, context.dG());
                }
            }
            var combinedClause = null as string;
            if (combinedMapping != null)
            {
                // When the merged mapping reports p(), the result becomes false and no mapped
                // clause is set, so the plain AND text below is used.
                if (combinedMapping.p())
                {
                    combinedResult = false;
                    if (Diagnostics2.I)
                    {
                        Console.Out.WriteLine("!!! WHERE optimization got empty filter !!!");
                    }
                }
                else
                {
                    // The clause text comes from the merged mapping. With diagnostics on, it is
                    // logged only when it differs from both orderings of the plain AND text.
                    combinedClause = "(" + combinedMapping.x() + ")";
                    if ((Diagnostics2.I) && (combinedClause != null))
                    {
                        var left = this.GetWhereClause();
                        var right = other.GetWhereClause();
                        string[] parts =
                        {
                            "((", left, ") AND (", right, "))"
                        };
                        if(!((NameComparer.u(combinedClause, string.Concat(parts))) || (NameComparer.u(combinedClause, "((" + right + ") AND (" + left + "))"))))
                        {
                            Console.Out.WriteLine("!!! WHERE optimization created new filter '" + combinedClause + "' !!!");
                        }
                    }
                }
            }
            // Fallback clause, which simply joins both clauses with AND.
            if (combinedClause == null)
            {
                string[] parts =
                {
                    "(", this.GetWhereClause(), " AND ", other.GetWhereClause(), ")"
                };
                combinedClause = string.Concat(parts);
            }
            var conjunction = new FilterCriteria(combinedRequired, combinedClause, combinedResult, combinedDeferred, combinedMapping);
            return conjunction;
        }

        /// <summary>
        /// Three-valued OR. Without force, a deferred operand makes it return null, which callers
        /// such as UnionWith treat as "cannot combine". The result is never deferred and carries no
        /// mapping.
        /// </summary>
        public FilterCriteria OrWith(FilterCriteria other, bool force)
        {
            if (!force)
            {
                if ((this.deferred) || (other.deferred))
                {
                    return null;
                }
            }
            // False with unknown returns the unknown operand. False with a known value takes that
            // value. Any true gives true. Otherwise the result stays unknown.
            var combinedResult = null as bool?;
            if (IsFalse())
            {
                if (other.IsUnknown())
                {
                    return other;
                }
                combinedResult = other.GetResult();
            }
            else if (other.IsFalse())
            {
                if (IsUnknown())
                {
                    return this;
                }
                combinedResult = this.GetResult();
            }
            else if (IsTrue() || (other.IsTrue()))
            {
                // Disjunction with at least one unknown is impossible if one operand is true
                combinedResult = true;
            }
            var left = this.GetWhereClause();
            var right = other.GetWhereClause();
            // Required only when both operands are required.
            var combinedRequired = (IsRequired() && (other.IsRequired()));
            string[] parts =
            {
                "(", left, " OR ", right, ")"
            };
            var disjunction = new FilterCriteria(combinedRequired, string.Concat(parts), combinedResult, false, null);
            return disjunction;
        }

        /// <summary>
        /// Changes this instance rather than creating a new one: it wraps the clause in NOT and
        /// swaps true and false. An unknown result stays unknown.
        /// </summary>
        public FilterCriteria Negate()
        {
            var negated = (this.clause != null) ? "NOT (" + this.clause + ")" : null;
            this.clause = negated;
            if (IsTrue())
            {
                this.result = false;
            }
            else if (IsFalse())
            {
                this.result = true;
            }
            var self = this;
            return self;
        }
    }
}
