/*
 * Renders a searchable, editable dropdown whose features are set through write-only properties
 * before page load. Page_Load turns those settings into CSS classes on the container and into the
 * visibility of the delete, formula, drag-handle and upper-input parts. It then appends a hidden
 * dropdown div and stores the div's generated id on the container as data-dropid, so the client
 * script can find it. The current value lives in the container's data-value attribute, which Text
 * reads and writes together with the input box.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls 
 { 
    public class SearchableDropDownCtrl : System.Web.UI.UserControl
    {
        /// <summary>
        /// All settings default to false or null. An unconfigured control therefore hides its
        /// delete button, formula button and drag handle, adds no extra class or tooltip, and
        /// leaves the upper input at its markup visibility.
        /// </summary>
        private string cssClass;
        private string toolTip;
        private bool draggable;
        private bool showUpperInput;
        private bool removeable;
        private bool allowFormulas;

        #region controls
        protected HtmlGenericControl SearchableDropDownContainer;
        protected HtmlGenericControl DragHandle;
        protected HtmlGenericControl SearchDDDelete;
        protected HtmlGenericControl FormulaBtn;
        protected HtmlGenericControl DropDownInput2Container;
        protected HtmlInputText DropDownInput2;
        protected HtmlGenericControl DropDownInputContainer;
        protected HtmlInputText DropDownInput;
        protected HtmlImage DropDownImage;
        #endregion

        #region events
        protected void Page_Load(object sender, System.EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "SearchableDropDownCtrl", false);

            //Base
            SearchableDropDownContainer.Attributes["class"] = "wrDDContainer";

            //Define the type of dropdown - determines icon and read-only/edit capabilities - right now all search drop downs are editable
            SearchableDropDownContainer.Attributes["class"] += " wrDDInputContainerEditable";

            //Holder for down arrow graphic
            DropDownImage.Visible = true;

            //Optional cssClasses
            if (!string.IsNullOrWhiteSpace(cssClass))
            {
                // Custom classes follow the base classes, as in "wrDDContainer
                // wrDDInputContainerEditable myClass", and the feature classes added below come
                // after them.
                SearchableDropDownContainer.Attributes["class"] = string.Format("{0} {1}", SearchableDropDownContainer.Attributes["class"], cssClass);
            }

            //Optional tool tip
            if (!string.IsNullOrWhiteSpace(toolTip))
            {
                DropDownInput.Attributes["title"] = toolTip;
            }

            //Optional delete capability
            if (!removeable)
            {
                SearchDDDelete.Visible = false;
                SearchableDropDownContainer.Attributes["class"] += " wrSearchDDInputNoDelete";
            }

            //Optionaly Formulas capability
            if (allowFormulas)
            {
                SearchableDropDownContainer.Attributes["class"] += " wrSearchDDInputFormulas";
            }
            else
            {
                FormulaBtn.Visible = false;
            }


            //Optional draggable capability, does not only apply to draggable but also hides the drag handle if not draggable
            if (!draggable)
            {
                DragHandle.Visible = false;
            }
            else
            {
                SearchableDropDownContainer.Attributes["class"] += " wrSearchDDDraggable";
            }

            //Optional upper input
            if (showUpperInput)
            {
                // This branch only shows the upper input; when the setting is false, visibility is
                // left to the markup.
                DropDownInput2Container.Visible = true;
                SearchableDropDownContainer.Attributes["class"] += " wrSearchDDUpperInputShown";
            }

            // Called last, so the dropdown div is appended after the controls from the markup.
            CreateDropdown();
        }
        #endregion

        #region private methods
        private void CreateDropdown()
        {
            // The id is built from the UIUtilities prefix plus a fixed suffix. The same string
            // goes on the container and on the div, which starts hidden.
            string dropID = string.Format("{0}_DropDownDropDown", UIUtilities.GetUniqueIdPrefix());
            SearchableDropDownContainer.Attributes["data-dropid"] = dropID;

            HtmlGenericControl dropdown = new HtmlGenericControl("div");
            dropdown.Attributes.Add("id", dropID);
            dropdown.Attributes.Add("class", "wrSearchDDDropDown");
            dropdown.Attributes.Add("style", "display:none;");

            this.Controls.Add(dropdown);
        }
        #endregion
        /// <summary>
        /// Get reads the container's data-value attribute, not the input box; set writes both.
        /// </summary>
        public string Text
        {
            get { return SearchableDropDownContainer.Attributes["data-value"]; }
            set { DropDownInput.Value = value; SearchableDropDownContainer.Attributes["data-value"] = value; }
        }
        /// <summary>
        /// These write-only settings take effect only if set before Page_Load, which reads them
        /// once.
        /// </summary>
        public string CssClass
        {
            set
            {
                cssClass = value;
            }
        }
        public string ToolTip
        {
            set
            {
                toolTip = value;
            }
        }
        public bool Draggable
        {
            set
            {
                draggable = value;
            }
        }
        public bool ShowUpperInput
        {
            set
            {
                showUpperInput = value;
            }
        }
        public bool Removeable
        {
            set
            {
                removeable = value;
            }
        }
        public bool AllowFormulas
        {
            set
            {
                allowFormulas = value;
            }
        }
    }
}
