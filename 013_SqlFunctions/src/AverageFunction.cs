/*
 * Gives AVG its output type while keeping the bound column's size: type code 7 passes through
 * unchanged and every other code becomes 8. MEDIAN, STDEV, STDEVP, VAR and VARP inherit this rule.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class AverageFunction
    :
    AggregateFunction
    {
        /// <summary>
        /// Lets subclasses reuse this typing under their own function name.
        /// </summary>
        protected AverageFunction(String name)
        :
        base(name)
        {}

        public AverageFunction()
        :
        base(AggregateFunction.AverageName)
        {}

        protected override IFunctionArg BuildOutputArg(IFunctionArg[] args) {
            ColumnInfo binding = args[0].GetDynamicBinding();
            if (binding == null) {
                return null;
            }
            int dataType = binding.GetDataType();
            // Example: a column of type 4 gives an output of type 8, while type 7 stays 7.
            switch (dataType) {
                case 7:
                    break;
                default:
                    dataType = 8;
                    break;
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
                    dataType,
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
    }
}
