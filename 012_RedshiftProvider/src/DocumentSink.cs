/*
 * Declares two contracts: one dispatches work against an IScriptContext, and one lists names and
 * maps each name to a string.
 */
using RedshiftProvider;

using EvdeFen.Sql;

using System.Data.CData.Redshift;

namespace RedshiftProvider {
    internal interface DocumentSink {
        void Dispatch(IScriptContext context);
    }

    internal interface ISchemaProvider {
        ItemList<string> GetNames();

        string ResolveText(string name);
    }

}
