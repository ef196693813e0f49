using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>The simple designer's tabs and the categories control: no markup of theirs ships; each is built from its code-behind's fields.</summary>
    public class simpleinfoctrl_ascx : WebReports.UI.Controls.SimpleInfoCtrl
    {
        public simpleinfoctrl_ascx() { AppRelativeVirtualPath = "~/SimpleInfoCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            var name = new reportnamectrl_ascx();
            ReportNameCtrl = name;
            name.InitializeAsUserControl(Page);
            name.ID = "ReportNameCtrl";
            var description = new reportdescriptionctrl_ascx();
            ReportDescriptionCtrl = description;
            description.InitializeAsUserControl(Page);
            description.ID = "ReportDescriptionCtrl";
            MainDiv = SimpleTab.Div(this, "MainDiv", "wrSimpleInfo", name, description);
        }
    }

    public class simplecategoriesctrl_ascx : WebReports.UI.Controls.SimpleCategoriesCtrl
    {
        public simplecategoriesctrl_ascx() { AppRelativeVirtualPath = "~/SimpleCategoriesCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            var categories = new reportcategoriesctrl_ascx();
            ReportCategoriesCtrl = categories;
            categories.InitializeAsUserControl(Page);
            categories.ID = "ReportCategoriesCtrl";
            MainDiv = SimpleTab.Div(this, "MainDiv", "wrSimpleCategories", categories);
        }
    }

    /// <summary>The categories control after its markup (ReportCategoriesCtrl.ascx): label, tree with its add and info buttons, grid;
    /// the custom SQL button its code-behind hides is added beside the add button.</summary>
    public class reportcategoriesctrl_ascx : WebReports.UI.Controls.ReportCategoriesCtrl
    {
        public reportcategoriesctrl_ascx() { AppRelativeVirtualPath = "~/ReportCategoriesCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            SelectCategoriesLbl = new HtmlGenericControl("div") { ID = "SelectCategoriesLbl", InnerText = "Select data categories to include on report" };
            SelectCategoriesLbl.Attributes["class"] = "wrLabel1 wrFullWidth";
            var tree = new reportcategoriestreectrl_ascx();
            CategoriesTreeCtrl = tree;
            tree.InitializeAsUserControl(Page);
            tree.ID = "CategoriesTreeCtrl";
            AddBtn = SimpleTab.Button(Page, "AddBtn", "Add2.png");
            AddSQLBtn = SimpleTab.Button(Page, "AddSQLBtn", "AddSQL.png");
            AddBtn.CssClass = "wrDialogAddButton";
            CategoryInfoBtn = new HtmlImage { ID = "CategoryInfoBtn", Src = "Images/Information.png", Alt = "" };
            CategoryInfoBtn.Attributes["class"] = "wrCategoryInfoBtn";
            var grid = new reportcategoriesgridctrl_ascx();
            CategoriesGridCtrl = grid;
            grid.InitializeAsUserControl(Page);
            grid.ID = "CategoriesGridCtrl";
            MainDiv = SimpleTab.Div(this, "MainDiv", "wrDialogSplitter", SelectCategoriesLbl, tree, AddBtn, AddSQLBtn, CategoryInfoBtn, grid);
        }
    }

    public class simplesortsctrl_ascx : WebReports.UI.Controls.SimpleSortsCtrl
    {
        public simplesortsctrl_ascx() { AppRelativeVirtualPath = "~/SimpleSortsCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            var sorts = new reportsortsctrl_ascx();
            ReportSortsCtrl = sorts;
            sorts.InitializeAsUserControl(Page);
            sorts.ID = "ReportSortsCtrl";
            MainDiv = SimpleTab.Div(this, "MainDiv", "wrSimpleSorts", sorts);
        }
    }

    public class simplelayoutcrosstabctrl_ascx : WebReports.UI.Controls.SimpleLayoutCrossTabCtrl
    {
        public simplelayoutcrosstabctrl_ascx() { AppRelativeVirtualPath = "~/SimpleLayoutCrossTabCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            var design = new crosstabdesignctrl_ascx();
            CrossTabDesignCtrl = design;
            design.InitializeAsUserControl(Page);
            design.ID = "CrossTabDesignCtrl";
            ((IParserAccessor)this).AddParsedSubObject(design);
        }
    }

    /// <summary>EditCtrl builds its inputs in code: the compiled class adds only its path.</summary>
    public class editctrl_ascx : WebReports.UI.Controls.EditCtrl
    {
        public editctrl_ascx() { AppRelativeVirtualPath = "~/EditCtrl.ascx"; }
    }

    static class SimpleTab
    {
        /// <summary>Adds a div with the given children to the control and returns it.</summary>
        internal static HtmlGenericControl Div(Control parent, string id, string css, params Control[] children)
        {
            var div = new HtmlGenericControl("div") { ID = id };
            div.Attributes["class"] = css;
            foreach (var child in children)
                ((IParserAccessor)div).AddParsedSubObject(child);
            ((IParserAccessor)parent).AddParsedSubObject(div);
            return div;
        }

        internal static imagebtn_ascx Button(Page page, string id, string image)
        {
            var btn = new imagebtn_ascx();
            btn.InitializeAsUserControl(page);
            btn.ID = id;
            btn.ImageName = image;
            return btn;
        }
    }
}
