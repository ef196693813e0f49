/*
 * Returns a text and has an Apply step taking a script context.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface ITextSource
    {
        string GetText();

        void Apply(IScriptContext context);
    }
}
