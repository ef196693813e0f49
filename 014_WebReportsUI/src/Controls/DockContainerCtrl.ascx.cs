/*
 * At load time, wraps a user control's children in a generated div, with the required DockContent
 * block placed first and the existing children after it. The div takes the container's ID and
 * CssClass when they are not blank. DockContent is a div element whose id and class live in its
 * attributes, so both can be set from markup.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    [ParseChildren(true)]
    [PersistChildren(true)]
    public partial class DockContainerCtrl : System.Web.UI.UserControl
    {
        protected HtmlGenericControl LeftDock;
        protected HtmlGenericControl RightDock;

        /// <summary>
        /// Set-only from outside, so it can be given in markup but is read only by this control.
        /// </summary>
        public string CssClass
        {
            private get;
            set;
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public DockContent Content
        {
            private get;
            set;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Content is required; loading without it throws at once, before anything is
            // registered or moved.
            if (Content == null)
            {
                throw new Exception("Dock container must have content defined");
            }

            UIUtilities.RegisterJavascriptResource(this, new string[] { "DockContainerCtrl" }, false);

            var content = new HtmlGenericControl("div");
            if (!String.IsNullOrWhiteSpace(this.ID))
            {
                content.ID = this.ID;
            }
            if (!String.IsNullOrWhiteSpace(CssClass))
            {
                content.Attributes["class"] = this.CssClass;
            }

            // The children are copied to a list first, because Controls is cleared next and cannot
            // be changed while it is being enumerated.
            var controls = new List<Control>();
            foreach (Control item in Controls)
            {
                controls.Add(item);
            }

            Controls.Clear();
            // Content is added ahead of the old children, so children A and B end up as Content,
            // A, B inside the div.
            content.Controls.Add(Content);
            foreach (Control item in controls)
            {
                content.Controls.Add(item);
            }
            Controls.Add(content);
        }
    }

    public class DockContent : HtmlGenericControl
    {
        /// <summary>
        /// The tag argument is not used; the element always renders as a div marked
        /// data-content="1".
        /// </summary>
        public DockContent(string tag) : base("div")
        {
            this.Attributes["runat"] = "server";
            this.Attributes["data-content"] = "1";
        }

        /// <summary>
        /// Setting it writes both the server ID and the rendered id attribute; reading it returns
        /// the attribute.
        /// </summary>
        public string monoID
        {
            get { return this.Attributes["id"]; }
            set
            {
                this.ID = value;
                this.Attributes["id"] = value;
            }
        }
        public string CssClass
        {
            get { return this.Attributes["class"]; }
            set { this.Attributes["class"] = value; }
        }
    }
}
