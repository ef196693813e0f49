/*
 * Numeric spin-box user control that rebuilds its markup from configured options: an outer div
 * carries limits, decimal separator and flags as data attributes, wraps a text input and optional
 * up/down arrow images, and ends with an inline script that starts the client-side behavior.
 * Options are write-only setters stored in fields and read when RenderControl runs, which
 * Page_Load calls after registering the control's script resource. So options must be set before
 * load, or RenderControl called again afterwards. PageInfo must be set before rendering because
 * its culture supplies the decimal separator and value formatting.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Controls;

namespace WebReports.UI.Controls
{
    public class NumericEditCtrl : CustomUserControl
    {
        PageInfo pageInfo;
        bool is10pt = false;
        bool isDisabled;
        /// <summary>
        /// Defaults leave the range unbounded; the limits are passed to the client as data
        /// attributes, not enforced on the server.
        /// </summary>
        decimal minValue = decimal.MinValue;
        decimal maxValue = decimal.MaxValue;
        bool noTabIndex;
        bool allowParameter;
        string cssClass;
        bool showArrows = true;
        bool showBorder = true;
        bool showLeadingZeros = false;
        bool blankWhenZero = true;
        bool floatLeft = false;
        Unit width = Unit.Empty;
        bool allowDecimals = false;
        bool allowBlank = false;
        /// <summary>
        /// Starts at zero, which with the default blankWhenZero renders as an empty box.
        /// </summary>
        Nullable<decimal> value = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "NumericEditCtrl", false);

            this.RenderControl(false);
        }

        public bool IsDisabled
        {
            set { this.isDisabled = value; }
        }

        /// <summary>
        /// set to true if textbox font size is 10pt - used for remote/mouse
        /// </summary>
        public bool Is10Pt
        {
            set { is10pt = value; }
        }


        public decimal MinValue
        {
            set { this.minValue = value;  }
        }


        public decimal MaxValue
        {
            set { this.maxValue = value; }
        }


        public bool NoTabIndex
        {
            set { this.noTabIndex = value; }
        }


        public bool AllowParameter
        {
            set { this.allowParameter = value; }
        }


        public string CssClass
        {
            set { this.cssClass = value; }
        }


        public bool ShowArrows
        {
            set { this.showArrows = value; }
        }


        public bool ShowBorder
        {
            set { this.showBorder = value; }
        }


        public bool ShowLeadingZeros
        {
            set { this.showLeadingZeros = value; }
        }


        public bool BlankWhenZero
        {
            set { this.blankWhenZero = value; }
        }


        public bool FloatLeft
        {
            set { this.floatLeft = value; }
        }


        public Unit Width
        {
            set { this.width = value; }
        }


        public bool AllowDecimals
        {
            set { this.allowDecimals = value; }
        }


        public bool AllowBlank
        {
            set { this.allowBlank = value; }
        }


        public Nullable<decimal> Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }


        public Nullable<double> DoubleValue
        {
            get
            {
                return (this.value == null ? (Nullable<double>)null : (double)this.value);
            }
            set
            {
                // new decimal(double) throws OverflowException for NaN, infinity or magnitudes
                // beyond the decimal range.
                this.value = (value == null ? (Nullable<decimal>)null : new decimal(value.Value));
            }
        }


        public string StringValue
        {
            set
            {
                // Blank or whitespace becomes zero rather than null; other text goes through
                // decimal.Parse with the current thread culture and throws FormatException if it
                // does not parse.
                this.value = (string.IsNullOrWhiteSpace(value) ? decimal.Zero : decimal.Parse(value));
            }
        }


        public void RenderControl()
        {

            this.RenderControl(false);
        }

        public PageInfo PageInfo
        {
            set
            {
                this.pageInfo = value;
            }
        }

        protected AttributeCollection attributes;

        /// <summary>
        /// Created on first access with its own StateBag; any entries are copied onto the outer div
        /// at render time.
        /// </summary>
        public AttributeCollection Attributes
        {
            get
            {
                if (this.attributes == null)
                {
                    this.attributes = new AttributeCollection(new StateBag());
                }
                return this.attributes;
            }
        }


        /// <summary>
        /// Clearing Controls first makes each call rebuild the markup instead of appending a second
        /// copy.
        /// </summary>
        protected override void RenderControl(bool renderChildren)
        {
            this.Controls.Clear();
            HtmlGenericControl tag = new HtmlGenericControl("div");
            this.Controls.Add(tag);
            tag.ID = "NumericEditContainer";
            // ClientID equal to ID means no naming-container prefix was applied, so a unique
            // prefix is added to keep several instances on one page apart.
            if (tag.ID == tag.ClientID)
            {
                tag.ID = string.Format("{0}_NumericEditContainer", UIUtilities.GetUniqueIdPrefix());
            }
            // Selects the size variant of the CSS classes: is10pt gives "wrNumericEdit2" and
            // "wrNumericEditTextBox2", otherwise suffix 1.
            int j = (is10pt ? 2 : 1);
            // With cssClass "x" and floatLeft true the class is "wrNumericEdit1 x wrFloatLeft";
            // with neither, Trim reduces it to "wrNumericEdit1".
            tag.Attributes["class"] = string.Format("wrNumericEdit{0} {1} {2}", j,
                                                                                this.cssClass,
                                                                                floatLeft ? "wrFloatLeft" : "").Trim();
            tag.Attributes["runat"] = "server";
            tag.Attributes["data-numericedit"] = "1";
            tag.Attributes["data-decsep"] = pageInfo.CultureInfo.NumberFormat.NumberDecimalSeparator;
            // Concatenating with "" formats the decimal with the current culture; the default
            // minimum becomes "-79228162514264337593543950335".
            tag.Attributes["data-minvalue"] = this.minValue + "";
            tag.Attributes["data-maxvalue"] = this.maxValue + "";

            if (this.allowDecimals)
            {
                tag.Attributes["data-allowdecimals"] = "1";
            }
            if (!this.showBorder)
            {
                tag.Style["border"] = "none";
            }
            if (this.width != Unit.Empty)
            {
                tag.Style["width"] = this.width.ToString();
            }
            if (this.showLeadingZeros)
            {
                tag.Attributes["data-leadingzeros"] = "1";
            }
            if (this.allowBlank)
            {
                tag.Attributes["data-allowblank"] = "1";
            }
            //don't use for textboxes which don't allow parameters - can slow down page load times
            if (this.allowParameter)
            {
                tag.Attributes["data-allowparameter"] = "1";
            }
            if (this.attributes != null)
            {
                foreach (string key in this.attributes.Keys)
                {
                    tag.Attributes.Add(key, this.attributes[key]);
                }
            }
            //box
            HtmlInputText editCtrl = new HtmlInputText("text");
            HtmlGenericControl container = new HtmlGenericControl("div");
            tag.Controls.Add(container);
            container.ID = "wrNumericEditTextBoxContainer";
            container.Attributes["class"] = "wrNumericEditTextBoxContainer";
            container.Attributes["runat"] = "server";
            if (!this.showArrows)
            {
                // Without the arrow column the text box container is pinned near the right edge.
                container.Style["right"] = "2px";
            }

         
            container.Controls.Add(editCtrl);
            editCtrl.ID = "NumericEditTB";
            editCtrl.Attributes["class"] = string.Format("wrNumericEditTextBox{0} wrInputText", j);
            editCtrl.Attributes["runat"] = "server";
            if (this.noTabIndex)
            {
                editCtrl.Attributes["tabIndex"] = "-1";
            }
            // Null, or zero when blankWhenZero is set, shows an empty box; otherwise the value is
            // formatted with the page culture and the argument 6 when decimals are allowed, 2 when
            // not.
            editCtrl.Value = this.value == null || (this.value == 0 && this.blankWhenZero) ? "" : DataValue.GetFormattedValue(allowDecimals ? 6 : 2, this.value, pageInfo.CultureInfo);

            //arrows
            if (this.showArrows)
            {
                HtmlGenericControl ctrlCont = new HtmlGenericControl("div");
                tag.Controls.Add(ctrlCont);
                ctrlCont.Attributes["class"] = "wrNumericEditArrowsContainer";

                HtmlImage imgSel = new HtmlImage();
                ctrlCont.Controls.Add(imgSel);
                imgSel.ID = "NumericEditUp";
                imgSel.Src = UIUtilities.GetImageSource("Images/InputSpinnerArrow.png", pageInfo);
                imgSel.Attributes["class"] = "wrNumericEditArrowUp";
                imgSel.Attributes["runat"] = "server";

                HtmlImage imgDown = new HtmlImage();
                ctrlCont.Controls.Add(imgDown);
                imgDown.ID = "NumericEditDown";
                imgDown.Src = UIUtilities.GetImageSource("Images/InputSpinnerArrow.png", pageInfo);
                imgDown.Attributes["class"] = "wrNumericEditArrowDown";
                imgDown.Attributes["runat"] = "server";
            }

            HtmlGenericControl script = new HtmlGenericControl("script");
            script.Attributes["type"] = "text/javascript";
            Literal scriptLit = new Literal();
            // Passes the outer div's ClientID and the culture's decimal separator to the client
            // initializer; a disabled control also gets a call disabling it once initialized.
            scriptLit.Text = string.Format("Utilities.OnLoadNumericEditCtrl('{0}', '{1}');", tag.ClientID, this.pageInfo.CultureInfo.NumberFormat.NumberDecimalSeparator);
            if (this.isDisabled)
            {
                scriptLit.Text += string.Format("Utilities.NumericEditCtrl.SetEnabled(Utilities.FindControl2('{0}', 'div'), false);", tag.ClientID);
            }
            script.Controls.Add(scriptLit);
            tag.Controls.Add(script);

        }      
    }
}
