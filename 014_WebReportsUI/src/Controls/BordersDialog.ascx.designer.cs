using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public partial class BordersDialog
    {
        protected HtmlGenericControl MainDiv;
        protected HtmlGenericControl BorderLbl;
        protected HtmlGenericControl BorderLockLbl;
        protected ColorPickerCtrl BorderColorT;
        protected NumericEditCtrl BorderWidthT;
        protected ColorPickerCtrl BorderColorL;
        protected NumericEditCtrl BorderWidthL;
        protected ColorPickerCtrl BorderColorR;
        protected NumericEditCtrl BorderWidthR;
        protected ColorPickerCtrl BorderColorB;
        protected NumericEditCtrl BorderWidthB;
    }
}
