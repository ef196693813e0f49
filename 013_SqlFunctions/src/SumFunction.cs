/*
 * Gives SUM its own output type while keeping the column size: code 2 becomes 11, codes 10 and 11
 * become 12, and any other code is kept.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class SumFunction
    :
    AggregateFunction
    {
        public SumFunction()
        :
        base(AggregateFunction.SumName)
        {}

        protected override IFunctionArg BuildOutputArg(IFunctionArg[] args) {
            ColumnInfo binding = args[0].GetDynamicBinding();
            if (binding == null) {
                return null;
            }
            int dataType = binding.GetDataType();
            // Example: summing a column of type 10 reports type 12, and a column of type 7 stays
            // 7. Codes with no case here fall through unchanged.
            switch (dataType) {
                case 2:
                    dataType = 11;
                    break;
                case 10:
                case 11:
                    dataType = 12;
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
