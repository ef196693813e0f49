namespace WebReports.UI.Controls
{
    public partial class SimpleLayoutCrossTabCtrl
    {
        protected CrossTabDesignCtrl CrossTabDesignCtrl;
    }
}
