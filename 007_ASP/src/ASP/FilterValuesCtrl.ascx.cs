	/*
	 * Builds the filter-values control's children when the framework initializes it:
	 * FrameworkInitialize runs the base step and then __BuildControlTree, which turns off view
	 * state and adds one div, MainDiv. MainDiv's only child control is a grid control with cell
	 * selection off and its own container, table and header CSS classes. Each builder stores the
	 * new control in its field before setting properties, so the field and the tree hold the same
	 * instance.
	 */
	using WebReports.UI.Controls;
	using System.Web;
	using System.Web.Profile;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	namespace ASP
	{
		public class filtervaluesctrl_ascx:WebReports.UI.Controls.FilterValuesCtrl
		{
			#region Web Form Designer generated code
			private static bool __initialized;
			public filtervaluesctrl_ascx()
			{
				AppRelativeVirtualPath = "~/FilterValuesCtrl.ascx";
				if (!__initialized)
				{
					__initialized = true;
				}
			}
			/// <summary>
			/// Casts the request's application object to global_asax; if that object is of another
			/// type, the cast throws InvalidCastException.
			/// </summary>
			protected global_asax ApplicationInstance
			{
				get
				{
					return (global_asax) this.Context.ApplicationInstance;
				}
			}
			protected DefaultProfile Profile
			{
				get
				{
					return (DefaultProfile) this.Context.Profile;
				}
			}
			override protected void FrameworkInitialize()
			{
				base.FrameworkInitialize();
				__BuildControlTree(this);
			}
			private gridctrl_ascx __BuildControlFilterValuesGrid()
			{
				gridctrl_ascx __ctrl;
				__ctrl = new gridctrl_ascx();
				FilterValuesGrid = __ctrl;
				// InitializeAsUserControl ties the grid to the current Page; it runs before the
				// grid's properties are set and before MainDiv adds it.
				__ctrl.InitializeAsUserControl(Page);
				__ctrl.ID = "FilterValuesGrid";
				__ctrl.CellSelectable = false;
				__ctrl.CssClass = "wrFilterValueGridContainer";
				__ctrl.TableCss = "wrFilterValueGridTable";
				__ctrl.HeaderCss = "wrFilterValueGridHeader";
				return __ctrl;
			}
			private HtmlGenericControl __BuildControlMainDiv()
			{
				HtmlGenericControl __ctrl;
				__ctrl = new HtmlGenericControl("div");
				MainDiv = __ctrl;
				__ctrl.ID = "MainDiv";
				IParserAccessor __parser = __ctrl;
				__parser.AddParsedSubObject(new LiteralControl("\r\n\t"));
				gridctrl_ascx __ctrl2;
				__ctrl2 = __BuildControlFilterValuesGrid();
				__parser.AddParsedSubObject(__ctrl2);
				__parser.AddParsedSubObject(new LiteralControl("\r\n"));
				return __ctrl;
			}
			private void __BuildControlTree(filtervaluesctrl_ascx __ctrl)
			{
				__ctrl.EnableViewState = false;
				HtmlGenericControl __ctrl1;
				__ctrl1 = __BuildControlMainDiv();
				IParserAccessor __parser = __ctrl;
				__parser.AddParsedSubObject(__ctrl1);
			}
			#endregion
		}
	}
