using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace WebReports.Api.Programmability
{
    public enum CodeLanguage
    {
        CSharp,
        VisualBasic,
        JavaScript,
        VB = VisualBasic,
        VBNET = VisualBasic
    }

    /// <summary>Code the setup holds: source in a language, with the namespaces and references it needs.</summary>
    public partial class CustomCode
    {
        public string ProgramCode { get; set; }
        public CodeLanguage Language { get; set; }
        public List<string> Namespaces { get; set; } = new List<string>();
        public List<string> References { get; set; } = new List<string>();
    }

    /// <summary>What a server or action event runs: its own code, or FunctionName of the assembly data source DataSourceId.</summary>
    public partial class ServerCode
    {
        public CustomCode CustomCode { get; set; } = new CustomCode();
        public int DataSourceId { get; set; }
        public string FunctionName { get; set; }
    }

    public partial class ServerEvent
    {
        /// <summary>The global point where this event runs; none for events that reports call.</summary>
        public ServerEventType? GlobalEventType { get; set; }
        [XmlIgnore] public bool HasGlobalEvent { get { return GlobalEventType != null; } }
        /// <summary>For an event in an assembly: the assembly data source and the method.</summary>
        public int DataSourceId { get; set; }
        public string FunctionName { get; set; }
        /// <summary>False for events of a static (parent) configuration.</summary>
        [XmlIgnore] public bool IsUpdatable { get; set; } = true;
        /// <summary>The static method the event's code compiles to.</summary>
        [XmlIgnore] public MethodInfo Method { get; set; }

        [XmlIgnore]
        public ServerCode ServerCode
        {
            get
            {
                CodeLanguage language;
                Enum.TryParse(Language ?? "", true, out language);
                // kept, so that what the admin screens write into it is saved (StoreServerCode)
                return serverCode ?? (serverCode = new ServerCode
                {
                    CustomCode = new CustomCode { ProgramCode = Code, Language = language, Namespaces = Namespaces, References = References },
                    DataSourceId = DataSourceId,
                    FunctionName = FunctionName
                });
            }
        }
        ServerCode serverCode;

        /// <summary>Runs the event on the session of the running request (see Execute(SessionInfo, object[])).</summary>
        public object Execute(object[] args)
        {
            return Execute(Common.PageInfo.Active == null ? null : new Common.SessionInfo(Common.PageInfo.Active), args);
        }

        /// <summary>
        /// Runs the event: the method FunctionName of its assembly data source (the session first, then args), else
        /// its own code (compiled on first use: the body of a method taking object[] args).
        /// </summary>
        public object Execute(Common.SessionInfo sessionInfo, object[] args)
        {
            if (!string.IsNullOrEmpty(ServerCode.FunctionName))
                return AssemblyServerCode.Invoke(sessionInfo, ServerCode, args);
            CustomCode code = ServerCode.CustomCode;
            if (Method == null && !string.IsNullOrEmpty(code.ProgramCode))
                Method = CompilerBase.GetCompiler(null, code.Language.ToString(), code.ProgramCode, false, code.References.ToArray(), code.Namespaces.ToArray())
                    .Results.CompiledAssembly.GetType("WrCode").GetMethod("Run");
            return Method == null ? null : Method.Invoke(null, new object[] { args });
        }
    }

    /// <summary>An event that client actions run by name.</summary>
    public partial class ActionEvent
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        /// <summary>Set when client actions are tied to the event.</summary>
        public bool HasActions { get; set; }
        public ServerCode ServerCode { get; set; } = new ServerCode();
    }

    public partial class ActionEventCollection : List<ActionEvent>
    {
        public List<ActionEvent> GetListSortedByName()
        {
            return this.OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
