/*
 * Runs schema functions by name or through an IQueryBuilder, either synchronously or
 * asynchronously. A call can add an input row, an IRowVisitor listener, and one or two output
 * rows. Query variants return ResultRow arrays, and CreateCursor returns an ICommandHandle. Other
 * members read metadata values, set aliases and feed fields, drop tables, count rows, resolve
 * templates, and get or set context objects by name.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal interface ISchemaEditor {
    ResultRow GetTable();
    ResultRow GetInputItem();
    ResultRow GetOutputItem();
    int GetMetadataInt(string functionName);
    string GetMetadataValue(string sql);
    string GetMetadataValueAt(string value, int type);
    void SetAlias(string functionName, string location);
    void SetFeedFieldLimited(string name, string value, int limit);
    void DropTable(string name);
    ResultRow CreateReadOnlyItem();
    void CountRows();
    void PushFeed(string name, string value);
    string ResolveTemplate(string functionName);
    void Execute(String functionName);
    void Call(string name, ResultRow arg);
    void CallWithOptions(string name, ResultRow arg, IRowVisitor listener);
    void CallWithOutput(string name, ResultRow arg, IRowVisitor listener, ResultRow arg3);
    /// <summary>
    /// The two-output form exists only for named calls. For IQueryBuilder, CallWithOutput is the
    /// longest overload, and no async builder overloads are declared.
    /// </summary>
    void CallWithTwoOutputs(string name, ResultRow arg, IRowVisitor listener, ResultRow arg3, ResultRow arg4);
    void ExecuteAsync(String functionName);
    void CallAsync(string name, ResultRow arg);
    void CallAsyncWithOptions(string name, ResultRow arg, IRowVisitor listener);
    void CallAsyncWithOutput(string name, ResultRow arg, IRowVisitor listener, ResultRow arg3);
    /// <summary>
    /// Same shape as CallWithTwoOutputs: a name, an input row, a listener and two further rows.
    /// </summary>
    void DispatchAsync(string name, ResultRow arg, IRowVisitor listener, ResultRow arg3, ResultRow arg4);
    ResultRow[] Query(String name, ResultRow arg);
    ResultRow[] QueryWithOutput(String name, ResultRow arg, ResultRow arg3);
    object GetContextValue(string udfname);
    void Execute(IQueryBuilder f);
    void Call(IQueryBuilder f, ResultRow arg);
    void CallWithOptions(IQueryBuilder f, ResultRow arg, IRowVisitor listener);
    void CallWithOutput(IQueryBuilder f, ResultRow arg, IRowVisitor listener, ResultRow arg3);
    ResultRow[] Query(IQueryBuilder f, ResultRow arg);
    ResultRow[] QueryWithOutput(IQueryBuilder f, ResultRow arg, ResultRow arg3);
    object GetContextObject(string udfname);
    void SetContextValue(string udfname, object value);
    ICommandHandle CreateCursor(IQueryBuilder f, ResultRow arg);
    ICommandHandle CreateCursor(string name, ResultRow arg);
  }
}
