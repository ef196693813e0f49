/*
 * Works on a SqlTextBuilder, either marking it when changed or evaluating an expression string
 * into it.
 */
namespace SqlFunctions
{
    internal interface IEntryWriter
    {
        void MarkIfChanged(SqlTextBuilder builder);
        void Evaluate(SqlTextBuilder builder, string expression);
    }
}
