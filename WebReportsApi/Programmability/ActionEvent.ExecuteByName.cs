using System;
using System.Linq;

namespace WebReports.Api.Programmability
{
    public partial class ActionEventCollection
    {
        /// <summary>
        /// Runs the action event of that name: the method FunctionName of its assembly data source (the session, then the
        /// client's arguments), else its C# or VB code, the body of a method taking object[] args (args[0]: the client's
        /// arguments), compiled with its namespaces and references. Returns what it returns.
        /// </summary>
        public object ExecuteByName(string name, object userArgs)
        {
            var actionEvent = this.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
            if (actionEvent == null)
                throw new Common.WrUserMessage("Action event '" + name + "' is not defined.");
            if (!string.IsNullOrEmpty(actionEvent.ServerCode.FunctionName))
                return AssemblyServerCode.Invoke(new Common.SessionInfo(Common.PageInfo.Active), actionEvent.ServerCode, userArgs as object[] ?? new[] { userArgs });
            var code = actionEvent.ServerCode.CustomCode;
            var compiler = CompilerBase.GetCompiler(null, code.Language.ToString(), code.ProgramCode, false, code.References.ToArray(), code.Namespaces.ToArray());
            return compiler.Results.CompiledAssembly.GetType("WrCode").GetMethod("Run").Invoke(null, new object[] { new object[] { userArgs } });
        }
    }

    public partial class ServerEventCollection
    {
        public bool IsEventDefined(ServerEventType type) { return GetItems(type).Count > 0; }
    }

    public partial class JavascriptAction
    {
        /// <summary>What the client gets of an action's result: the script to run.</summary>
        public object GetReturnData() { return new { JsCode }; }
    }
}
