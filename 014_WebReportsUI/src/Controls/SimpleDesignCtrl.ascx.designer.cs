namespace WebReports.UI.Controls
{
    public partial class SimpleDesignCtrl
    {
        protected SimpleDesignToolbarCtrl SimpleDesignToolbarCtrl;

        protected TabCtrl SimpleDesignTabCtrl;

        protected SimpleInfoCtrl SimpleInfoCtrl;

        protected SimpleCategoriesCtrl SimpleCategoriesCtrl;

        protected SimpleSortsCtrl SimpleSortsCtrl;

        protected SimpleFiltersCtrl SimpleFiltersCtrl;

        protected SimpleLayoutCtrl SimpleLayoutCtrl;

        protected SimpleOptionsCtrl SimpleOptionsCtrl;
    }
}
