/*
 * Plain data holder carrying an execution id, an error flag and message, and
 * NonValidLinkingFilters integers.
 */
namespace WebReports.UI.Controls
{
    using System.Collections.Generic;

    public class ExpressViewStartExecuteResponse
    {
        public string ExecutionId;
        public bool IsError;
        public string ErrorMessage;
        public List<int> NonValidLinkingFilters;
    }
}
