/*
 * Base for the one-argument aggregates that works out the result column when a query is prepared.
 * Prepare rejects any other argument count, then asks the overridable BuildOutputArg for metadata
 * built from the argument's column binding. Subclasses override only that step to change the
 * output type. When the argument has no column binding, its static value, or SQL null, is passed
 * through instead.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class AggregateFunction : ArgumentCheckedFunctionBase
    {
        /// <summary>
        /// Function names that the subclass constructors pass to this base, one name per subclass.
        /// </summary>
        public static String AverageName = "AVG";
        public static String StdDevName = "STDEV";
        public static String StdDevPopName = "STDEVP";
        public static String VarName = "VAR";
        public static String VarPopName = "VARP";
        public static String MedianName = "MEDIAN";
        public static String SumName = "SUM";
        public static String MaxName = "MAX";
        public static String MinName = "MIN";
        public static String CountName = "COUNT";
        public static String CountBigName = "COUNT_BIG";

        protected AggregateFunction(String name, int dataType)
        :
        base(name, dataType, 1, 1)
        {}

        /// <summary>
        /// Used by aggregates whose output type follows the argument; they pass -99 instead of a
        /// fixed type code.
        /// </summary>
        protected AggregateFunction(String name)
        :
        base(name, -(99), 1, 1)
        {}

        /// <summary>
        /// Returns null when the argument has no column binding, which makes Prepare fall back to
        /// the static value. Otherwise the output copies the column's data type and size and is
        /// labelled with the function name. Example: MAX over a column of type 4 and size 10 gives
        /// type 4, size 10.
        /// </summary>
        protected virtual IFunctionArg BuildOutputArg(IFunctionArg[] args) {
            ColumnInfo binding = args[0].GetDynamicBinding();
            if (binding == null) {
                return null;
            }
            FunctionArgument result = new FunctionArgument(
                new MetaInfo(
                    -(1),
                    "",
                    "",
                    "",
                    "",
                    GetName(),
                    GetName(),
                    binding.GetDataType(),
                    0,
                    binding.GetColumnSize(),
                    0,
                    0,
                    false,
                    false,
                    false,
                    true,
                    true,
                    false,
                    false,
                    null,
                    null,
                    null
                ),
                null
            );
            return result;
        }

        public override bool IsStatelessFunction() {
            bool result = true;
            return result;
        }

        public override Object Evaluate(Object[] args) {
            Object result = null;
            return result;
        }

        public override bool IsServerSideFunction() {
            bool result = true;
            return result;
        }

        public override bool IsAggregateFunction() {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Any count other than one fails before metadata is built; for example COUNT(a, b) throws.
        /// </summary>
        public override IFunctionArg Prepare(IFunctionArg[] args) {
            if (args.Length != 1) {
                throw new Exception(
                    "Wrong list of parameters in the aggregate function "
                    + base.GetName()
                );
            }
            IFunctionArg output = this.BuildOutputArg(args);
            if (output != null) {
                return output;
            }
            // A missing static value becomes the SQL null instance, so the returned argument
            // always carries a value.
            SqlValue value = args[0].GetStaticBinding();
            if (value == null) {
                value = SqlValue.GetNullValueInstance();
            }
            FunctionArgument result = new FunctionArgument(
                null,
                value
            );
            return result;
        }
    }
}
