using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public static partial class UIUtilities
    {
        /// <summary>
        /// Adds a language phrase to a container: its text as literals and, at each "{Name}" placeholder of groupNames,
        /// whatever the callback (given "{Name}") adds to the container, e.g. "Every {DayNumber} day(s)".
        /// </summary>
        public static void CreatePhrase(PageInfo pageInfo, Control container, string langId, string[] groupNames, Action<string> callback)
        {
            string text = pageInfo.LanguageDict.GetInfo(langId).Html ?? "";
            if (groupNames == null || groupNames.Length == 0 || callback == null)
            {
                container.Controls.Add(new LiteralControl(text));
                return;
            }
            var parts = Regex.Split(text, "(\\{(?:" + string.Join("|", Array.ConvertAll(groupNames, Regex.Escape)) + ")\\})");
            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 1) callback(parts[i]);
                else if (parts[i].Length > 0) container.Controls.Add(new LiteralControl(parts[i]));
            }
        }

        /// <summary>A select element named id with an option per value; texts are language ids, or shown as they are with isLiteralText.</summary>
        public static HtmlGenericControl BuildSelectCtrl(PageInfo pageInfo, string id, string cssClass, string[] values, string[] texts, bool isLiteralText)
        {
            var select = new HtmlGenericControl("select") { ID = id };
            select.Attributes["name"] = id;
            select.Attributes["class"] = cssClass;
            for (int i = 0; i < values.Length; i++)
            {
                var option = new HtmlGenericControl("option") { InnerHtml = isLiteralText ? HttpUtility.HtmlEncode(texts[i]) : pageInfo.LanguageDict.GetInfo(texts[i]).Html };
                option.Attributes["value"] = values[i];
                select.Controls.Add(option);
            }
            return select;
        }
    }
}
