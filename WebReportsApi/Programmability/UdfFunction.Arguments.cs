using System.Collections.Generic;

namespace WebReports.Api.Common
{
    /// <summary>The kind of a custom function: a plain function or an aggregate over a group's rows.</summary>
    public enum UdfFunctionType { Function = 0, Aggregate = 1 }

    /// <summary>An argument a custom function takes, as the function screen lists it.</summary>
    public partial class UdfFunctionArgumentInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Optional { get; set; }
    }

    public partial class UdfFunction
    {
        public List<UdfFunctionArgumentInfo> ArgumentsList { get; set; } = new List<UdfFunctionArgumentInfo>();
        public bool VariableArguments { get; set; }
        public bool DisableDatabaseGrouping { get; set; }
        public string Category { get; set; }
    }
}

namespace WebReports.Api.Programmability
{
    /// <summary>Program code with its language, references and namespaces (what the code editor shows).</summary>
    public partial class CustomServerCode
    {
        public string ProgramCode { get; set; }
        public CodeLanguage Language { get; set; }
        public List<string> References { get; set; } = new List<string>();
        public List<string> Namespaces { get; set; } = new List<string>();
    }
}
