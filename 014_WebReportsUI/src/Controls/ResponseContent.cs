/*
 * Plain result of a control render: markup, its external, inline and resource scripts, localized
 * label data, an image name, optional data and a script-timing flag.
 */
using System.Collections.Generic;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public class ResponseContent
    {
        public IList<string> SrcScripts = new List<string>();
        public IList<string> InlineScripts = new List<string>();
        public IList<string> ResourceScripts = new List<string>();
        public string Html;
        public LanguageInfo LanguageData = new LanguageInfo();
        public string ImageName;
        public object Data;
        public bool DelayExecuteScripts;
    }
}
