/*
 * Copies one report section's formatting between a client object and the API's
 * ExpressViewSectionFormatting. The formatting covers font, colors, weight, underline, alignment,
 * wrapping and borders. Scalars are assigned directly. Border settings are copied field by field
 * into a newly created ExpressViewSectionBorderFormatting in both directions, so the client and
 * API objects never share a border instance.
 */
using System.Web;
using System.Xml.Serialization;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.ExpressView;

namespace WebReports.UI.Client
{
    /// <summary>
    /// The defaults apply only to a new client object: Roboto 10, color #545454 on #ffffff, middle
    /// vertical alignment, wrapping on and a uniform border. Load overwrites all of them.
    /// </summary>
    public class ClientExpressViewSectionFormatting
    {
        public string FontFamily = "Roboto";
        public int FontSize = 10;
        public string FontColor = "#545454";
        public string BackgroundColor = "#ffffff";
        public ExpressViewFormattingFontWeight Weight;
        public ExpressViewFormattingUnderline Underline;
        public ExpressViewFormattingHorizontalAlign HorizontalAlign;
        public ExpressViewFormattingVerticalAlign VerticalAlign = ExpressViewFormattingVerticalAlign.Middle;
        public bool WrapText = true;
        public bool UniformBorder = true;
        public ExpressViewSectionBorderFormatting BorderFormatting = new ExpressViewSectionBorderFormatting();

        /// <summary>
        /// The target's existing BorderFormatting is replaced, not edited. A null BorderFormatting
        /// on this object throws NullReferenceException after the font and alignment fields are
        /// already written.
        /// </summary>
        public void Save(PageInfo pageInfo, ExpressViewSectionFormatting reportSectionFormat)
        {
            reportSectionFormat.FontFamily = this.FontFamily;
            reportSectionFormat.FontSize = this.FontSize;
            reportSectionFormat.FontColor = this.FontColor;
            reportSectionFormat.BackgroundColor = this.BackgroundColor;
            reportSectionFormat.Weight = Weight;
            reportSectionFormat.Underline = Underline;
            reportSectionFormat.HorizontalAlign = this.HorizontalAlign;
            reportSectionFormat.VerticalAlign = this.VerticalAlign;
            reportSectionFormat.WrapText = this.WrapText;
            reportSectionFormat.UniformBorder = this.UniformBorder;
            // A new border object receives the four colors and four weights, so later changes to
            // the client's border do not affect the saved section.
            ExpressViewSectionBorderFormatting borderFormatting = new ExpressViewSectionBorderFormatting();
            borderFormatting.TopColor = this.BorderFormatting.TopColor;
            borderFormatting.TopWeight = this.BorderFormatting.TopWeight;
            borderFormatting.LeftColor = this.BorderFormatting.LeftColor;
            borderFormatting.LeftWeight = this.BorderFormatting.LeftWeight;
            borderFormatting.BottomColor = this.BorderFormatting.BottomColor;
            borderFormatting.BottomWeight = this.BorderFormatting.BottomWeight;
            borderFormatting.RightColor = this.BorderFormatting.RightColor;
            borderFormatting.RightWeight = this.BorderFormatting.RightWeight;
            reportSectionFormat.BorderFormatting = borderFormatting;
        }

        /// <summary>
        /// Builds the client object from the API section. sectionFormat.BorderFormatting must be
        /// non-null, because each border field is read from it.
        /// </summary>
        public static ClientExpressViewSectionFormatting Load(PageInfo pageInfo, ExpressViewSectionFormatting sectionFormat)
        {
            ClientExpressViewSectionFormatting clientSectionFormat = new ClientExpressViewSectionFormatting
            {
                FontFamily = sectionFormat.FontFamily,
                FontSize = sectionFormat.FontSize,
                FontColor = sectionFormat.FontColor,
                BackgroundColor = sectionFormat.BackgroundColor,
                Weight = sectionFormat.Weight,
                Underline = sectionFormat.Underline,
                HorizontalAlign = sectionFormat.HorizontalAlign,
                VerticalAlign = sectionFormat.VerticalAlign,
                WrapText = sectionFormat.WrapText,
                UniformBorder = sectionFormat.UniformBorder
            };
            // This replaces the default border object created by the field initializer with a copy
            // of the API's border values.
            ExpressViewSectionBorderFormatting borderFormatting = new ExpressViewSectionBorderFormatting();
            borderFormatting.TopColor = sectionFormat.BorderFormatting.TopColor;
            borderFormatting.TopWeight = sectionFormat.BorderFormatting.TopWeight;
            borderFormatting.LeftColor = sectionFormat.BorderFormatting.LeftColor;
            borderFormatting.LeftWeight = sectionFormat.BorderFormatting.LeftWeight;
            borderFormatting.BottomColor = sectionFormat.BorderFormatting.BottomColor;
            borderFormatting.BottomWeight = sectionFormat.BorderFormatting.BottomWeight;
            borderFormatting.RightColor = sectionFormat.BorderFormatting.RightColor;
            borderFormatting.RightWeight = sectionFormat.BorderFormatting.RightWeight;
            clientSectionFormat.BorderFormatting = borderFormatting;
            return clientSectionFormat;
        }
    }
}
