using System.Collections.Generic;

namespace WebReports.Api.Composite.Chained
{
    public partial class ChainedReport
    {
        /// <summary>The chained report's own filter prompts: their text and default values hold for every child report's filter of that name.</summary>
        public List<FilterPrompt> GlobalFilterPromptDefaultValues { get { return FilterPrompts; } }

        /// <summary>The chained report's own parameter prompts, with the default value of every child's parameter of that name.</summary>
        public List<ParameterPrompt> GlobalParameterPromptDefaultValues { get { return ParameterPrompts; } }
    }
}
