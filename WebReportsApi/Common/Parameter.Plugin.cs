using System.Collections.Generic;

namespace WebReports.Api.Common
{
    // Plug-in's share of Parameter until the owner's files land.
    public partial class Parameter
    {
        public string Id { get; set; }
        public string Value { get; set; }
    }

    public partial class ParameterCollection : List<Parameter>
    {
    }
}
