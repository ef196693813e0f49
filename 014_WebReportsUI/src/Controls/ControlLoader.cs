/*
 * Loads a user control from a path or an HTML string, renders it through a private page, and
 * returns its markup, scripts and language data as a ResponseContent. Before rendering,
 * SetControlValues walks every descendant, sets localized text, tooltips and image sources from a
 * LanguageDictionary keyed by data-languageid or control ID, and marks controls with
 * runat="server", which EndRender then strips again. Call LoadControl or LoadHtml first, since
 * Render(tabId, imageName) wraps the stored userControl. Then Render executes the page through the
 * server. The language dictionary is built lazily and can be shared through PageInfo.LanguageDict.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public class ControlLoader : Page
    {
        /// <summary>
        /// Marker written before and after the user control so Render can cut its output out of the
        /// whole page; the text must not otherwise appear in the rendered HTML, or parts[1] would
        /// hold the wrong slice.
        /// </summary>
        private const string RenderControlBlock = "wrControlBlock";
        private PageInfo pageInfo;
        private string language;
        private HttpContext httpContext;
        private Control userControl;
        private LanguageDictionary languageDict;
        /// <summary>
        /// Map from the last underscore-separated segment of each ClientID to its control; filled
        /// only by LoadHtml and read by GetControl.
        /// </summary>
        private IDictionary<string, Control> childControls;
        /// <summary>
        /// Type names that GetDerivedFrom stops at when deciding how a localized entry is applied;
        /// only the keys are consulted.
        /// </summary>
        private IDictionary<string, string> languageDerivedClasses = new Dictionary<string, string>();
        private HtmlTextWriter renderTextWriter;

        public override void VerifyRenderingInServerForm(Control control)
        {
            // Prevent exception when initializing control using text writer
        }

        public ControlLoader(PageInfo pageInfo)
        {
            this.Initialize(HttpContext.Current, Settings.GetValue("Language").ToString(), pageInfo);
        }

        public ControlLoader(PageInfo pageInfo, string language)
        {
            this.Initialize(HttpContext.Current, language, pageInfo);
        }

        /// <summary>
        /// Both constructors route here, so every instance gets the same page settings and list of
        /// recognized control types.
        /// </summary>
        private void Initialize(HttpContext httpContext, string language, PageInfo pageInfo)
        {
            this.EnableEventValidation = false;
            this.httpContext = httpContext;
            this.language = language;
            this.pageInfo = pageInfo;

            if (pageInfo != null)
            {
                // language and httpContext are assigned above because reading LanguageDict builds
                // a dictionary from them; an empty PageInfo dictionary is filled from this loader,
                // while an existing one is reused, so several loaders can share one dictionary.
                if (pageInfo.LanguageDict == null)
                {
                    pageInfo.LanguageDict = this.LanguageDict;
                }
                else
                {
                    this.languageDict = pageInfo.LanguageDict;
                }
            }

            // a page path in the root (not "~/" itself: Mono finds no directory for that)
            AppRelativeVirtualPath = "~/ControlLoader.aspx";
            // View state is also turned off on the form and the loaded control, so the returned
            // markup carries no hidden view state for them.
            EnableViewState = false;
            languageDerivedClasses.Add("HtmlGenericControl", null);
            languageDerivedClasses.Add("HtmlContainerControl", null);
            languageDerivedClasses.Add("HtmlInputControl", null);
            languageDerivedClasses.Add("HtmlImage", null);
            languageDerivedClasses.Add("HtmlSelect", null);
            languageDerivedClasses.Add("Label", "Label");
        }

        public Control LoadControl(string controlName)
        {
            // Adds ".ascx" unless the name already ends in .ascx, .htm or .html in any case:
            // "Reports/Grid" loads "~/Reports/Grid.ascx", while "Help.HTML" loads "~/Help.HTML".
            userControl = base.LoadControl(String.Format("~/{0}{1}", controlName, Regex.IsMatch(controlName, @"\.(ascx|htm|html)$", RegexOptions.IgnoreCase) ? "" : ".ascx"));
            userControl.EnableViewState = false;
            // A fresh unique prefix as ID keeps the ClientIDs of several loaded controls on one
            // client page from colliding.
            userControl.ID = UIUtilities.GetUniqueIdPrefix();
            return userControl;
        }

        public Control LoadHtml(string html)
        {
            // The parsed tree is added to the page before LoadChildren so the ClientIDs indexed
            // there come from the page hierarchy.
            userControl = ParseControl(html);
            Controls.Add(userControl);
            LoadChildren();
            return userControl;
        }

        /// <summary>
        /// Runs during Server.Execute from Render(tabId, imageName): the page is written into the
        /// buffer that StartRender creates, and EndRender copies it to the real writer.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(StartRender(this));
            EndRender(writer);
        }

        private void InitLanguageDict()
        {
            if (this.languageDict == null)
            {
                // Created only once per loader unless a dictionary was taken from PageInfo in
                // Initialize.
                this.languageDict = new LanguageDictionary(this.language ?? null, this.httpContext);
            }
        }

        public HtmlTextWriter StartRender(Control parent)
        {
            InitLanguageDict();
            // Localization runs over the whole tree before anything is written, so the text,
            // tooltips and image sources set here appear in the output.
            SetControlValues(parent);
            renderTextWriter = new HtmlTextWriter(new StringWriter());
            return renderTextWriter;
        }

        public void EndRender(HtmlTextWriter writer)
        {
            // Removes every runat="server" attribute added in SetControlValues or by
            // NumericEditCtrl-style controls, so the client never sees it.
            writer.Write(Regex.Replace(renderTextWriter.InnerWriter.ToString(), @" runat=""server""", "", RegexOptions.IgnoreCase | RegexOptions.Singleline));
        }

        private void SetControlValues(Control parent)
        {

            // Recursive depth-first pass: each control is localized, tagged and has its image path
            // resolved before its own children are visited.
            foreach (Control child in parent.Controls)
            {
                string key = null;
                
                // A non-empty data-languageid on an HTML control takes precedence over its ID and
                // is removed so it is not rendered; other controls fall back to the ID.
                if (child is HtmlControl && !String.IsNullOrEmpty(((HtmlControl)child).Attributes["data-languageid"]))
                {
                    key = ((HtmlControl)child).Attributes["data-languageid"];
                    ((HtmlControl)child).Attributes.Remove("data-languageid");
                }
                else
                {
                    key = child.ID;
                }

                if (key != null && !String.IsNullOrEmpty(key) && languageDict.ContainsKey(key))
                {
                    LanguageInfo info = languageDict.GetInfo(key, false);
                    // GetDerivedFrom picks the nearest listed ancestor type, which decides which
                    // properties take the localized values; a type with no listed ancestor matches
                    // no case and is left unchanged.
                    switch (GetDerivedFrom(child.GetType()))
                    {
                        case "HtmlGenericControl":
                            // Each property is overwritten only when the dictionary entry has a
                            // non-empty value, so markup defaults survive missing translations.
                            if (!String.IsNullOrEmpty(info.Html))
                            {
                                ((HtmlGenericControl)child).InnerHtml = info.Html;
                            }
                            if (!String.IsNullOrEmpty(info.Tooltip))
                            {
                                ((HtmlGenericControl)child).Attributes["title"] = info.Tooltip;
                            }
                            break;
                        case "HtmlInputControl":
                            if (!String.IsNullOrEmpty(info.Html))
                            {
                                ((HtmlInputControl)child).Value = info.Html;
                            }
                            if (!String.IsNullOrEmpty(info.Tooltip))
                            {
                                ((HtmlInputControl)child).Attributes["title"] = info.Tooltip;
                            }
                            break;
                        case "HtmlImage":
                            if (!String.IsNullOrEmpty(info.Image))
                            {
                                ((HtmlImage)child).Src = info.Image;
                            }
                            if (!String.IsNullOrEmpty(info.Tooltip))
                            {
                                ((HtmlImage)child).Attributes["title"] = info.Tooltip;
                            }
                            break;
                        case "HtmlSelect":
                            if (!String.IsNullOrEmpty(info.Tooltip))
                            {
                                ((HtmlSelect)child).Attributes["title"] = info.Tooltip;
                            }
                            break;
                        case "Label":
                            if (!String.IsNullOrEmpty(info.Html))
                            {
                                ((Label)child).Text = info.Html;
                            }
                            if (!String.IsNullOrEmpty(info.Tooltip))
                            {
                                ((Label)child).ToolTip = info.Tooltip;
                            }
                            break;
                        case "HtmlContainerControl":
                            if (!String.IsNullOrEmpty(info.Html))
                            {
                                ((HtmlContainerControl)child).InnerHtml = info.Html;
                            }
                            if (!String.IsNullOrEmpty(info.Tooltip))
                            {
                                ((HtmlContainerControl)child).Attributes["title"] = info.Tooltip;
                            }
                            break;
                    }
                }
                // Server-side HTML controls, and web controls other than Literal and HiddenField,
                // get runat="server" as a rendered attribute.
                switch (child.GetType().Namespace)
                {
                    case "System.Web.UI.HtmlControls":
                        ((HtmlControl)child).Attributes["runat"] = "server";
                        break;
                    case "System.Web.UI.WebControls":
                        switch (child.GetType().Name)
                        {
                            case "Literal":
                            case "HiddenField":
                                break;
                            default:
                                if (child is WebControl)
                                {
                                    ((WebControl)child).Attributes["runat"] = "server";
                                }
                                break;
                        }
                        break;
                }

                if (child is HtmlImage)
                {
                    HtmlImage img = (HtmlImage)child;
                    // Runs after localization, so an image path taken from the dictionary is also
                    // resolved through GetImageSource.
                    img.Src = UIUtilities.GetImageSource(img.Src, pageInfo);
                }

                SetControlValues(child);
            }
        }

        /// <summary>
        /// Walks up the base types until a name is in languageDerivedClasses: HtmlAnchor is not
        /// listed, but its base HtmlContainerControl is, so it yields "HtmlContainerControl";
        /// reaching object without a match yields null.
        /// </summary>
        private string GetDerivedFrom(Type type)
        {
            if (languageDerivedClasses.ContainsKey(type.Name))
            {
                return type.Name;
            }
            else
            {
                return type.BaseType != null ? GetDerivedFrom(type.BaseType) : null;
            }
        }

        private void LoadChildren()
        {
            childControls = new Dictionary<string, Control>();
            LoadChildrenRecursive(this);
        }

        private void LoadChildrenRecursive(Control parent)
        {
            // Indexes the page itself and every descendant. "ctl00_panel_Name" is stored under
            // "Name"; for duplicate short IDs the first one visited in depth-first order is kept.
            if (!String.IsNullOrEmpty(parent.ClientID))
            {
                string[] keys = parent.ClientID.Split('_');
                string shortClientId = keys[keys.Length - 1];
                if (!childControls.ContainsKey(shortClientId))
                {
                    childControls.Add(shortClientId, parent);
                }
            }
            foreach (Control child in parent.Controls)
            {
                LoadChildrenRecursive(child);
            }
        }

        public Control GetControl(string id)
        {
            return GetControl(id, true);
        }

        /// <summary>
        /// Must follow LoadHtml, which fills childControls; an unknown id either throws or returns
        /// null depending on the flag.
        /// </summary>
        public Control GetControl(string id, bool throwExceptionOnError)
        {
            if (!childControls.ContainsKey(id))
            {
                if (throwExceptionOnError)
                {
                    throw new Exception(String.Format("Control Id not found: {0}", id));
                }
                else
                {
                    return null;
                }
            }
            return childControls[id];
        }

        public ResponseContent Render()
        {
            return Render(null, null);
        }

        public ResponseContent Render(string tabId)
        {
            return Render(tabId, null);
        }

        /// <summary>
        /// The form is needed because server controls inside it expect one; the literal markers on
        /// each side of the user control let the page output be split afterwards.
        /// </summary>
        public ResponseContent Render(string tabId, string imageName)
        {
            HtmlForm form = new HtmlForm();
            form.EnableViewState = false;
            form.Controls.Add(new LiteralControl(RenderControlBlock));
            form.Controls.Add(userControl);
            form.Controls.Add(new LiteralControl(RenderControlBlock));
            Controls.Add(form);

            StringWriter writer = new StringWriter();
            // Executes this page in the current request, which runs the Render override and writes
            // the whole page into writer.
            httpContext.Server.Execute(this, writer, true);
            string html = writer.ToString();
            // Rewrites parent-relative image paths to the current directory, for example img
            // src="../Images/a.png" becomes img src="./Images/a.png".
            html = Regex.Replace(html, @"img\s+src\s*=\s*""\.\./", @"img src=""./", RegexOptions.IgnoreCase);

            string[] parts = html.Split(new string[] { RenderControlBlock }, StringSplitOptions.None);
            // Only head content before the title is kept, such as style links:
            // "<head><link/><title>" gives "<link/>". It is put ahead of the control markup in
            // parts[1].
            Match headMatch = Regex.Match(parts[0], @"<head>(?<html>.+?)(<title>|</head>)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            string responseHtml = String.Format("{0}{1}", headMatch.Success ? headMatch.Groups["html"].Value : "", parts[1]);

            ResponseContent response = new ResponseContent();
            // Scans the whole page, head included. External scripts go to ResourceScripts after
            // HTML-decoding entities such as &amp; in their URLs, and inline script bodies go to
            // InlineScripts.
            foreach (Match scriptMatch in Regex.Matches(html, @"<script(?:[^>]*?\ssrc=['""](?<src>[^'""]+)['""])?[^>]*>(?<body>.*?)</script>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string srcMatch = scriptMatch.Groups["src"].Value;
                string bodyMatch = scriptMatch.Groups["body"].Value;
                if (!String.IsNullOrEmpty(srcMatch))
                {
                    if (!Regex.IsMatch(srcMatch, @"WrScriptResource\.axd"))  // Don't include core IIS generated script resources with control response
                    {
                        response.ResourceScripts.Add(HttpUtility.HtmlDecode(srcMatch));  // Deal with dynamic web resource URL's, like WebResource.axd
                    }
                }
                else if (!String.IsNullOrEmpty(bodyMatch) && bodyMatch.IndexOf(" theForm.") == -1)  // Doesn't work with shuffling
                {
                    response.InlineScripts.Add(scriptMatch.Groups["body"].Value);
                }
            }

            //add any dynamically added scripts that were added to the page context (e.g. HiddenFieldPostBackBehavior)
            if (HttpContext.Current.Items["scripts"] != null)
            {
                // Keys of a Dictionary<string, object> stored under "scripts" in the request items
                // are added as source scripts; a different type stored there would make the cast
                // throw.
                foreach (string src in ((Dictionary<string,object>)(HttpContext.Current.Items["scripts"])).Keys)
                    response.SrcScripts.Add(src);
            }

            // Scripts are removed from the markup because they are returned separately in the
            // script lists.
            response.Html = Regex.Replace(responseHtml, @"<script.*?</script>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!String.IsNullOrEmpty(tabId))
            {
                // A tab ID adds its localized text, converted to HTML, and its tooltip to the
                // response.
                response.LanguageData.Html = UIUtilities.ConvertTextToHtml(languageDict.GetInfo(tabId, true).Html);
                response.LanguageData.Tooltip = languageDict.GetInfo(tabId, true).Tooltip;
            }
            response.ImageName = imageName;
            return response;
        }

        public LanguageInfo GetLanguageInfo(string id)
        {
            this.InitLanguageDict();
            return languageDict.GetInfo(id, false);
        }

        public Control UserControl
        {
            get
            {
                return this.userControl;
            }
        }

        public LanguageDictionary LanguageDict
        {
            get
            {
                this.InitLanguageDict();
                return this.languageDict;
            }
        }

    }
}
