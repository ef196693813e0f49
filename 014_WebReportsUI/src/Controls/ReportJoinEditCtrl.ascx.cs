/*
 * Builds the grid dialog for editing the column pairs of a report join. LoadCallback loads the
 * posted report, creates the control, and gives it the PageInfo plus either an empty column
 * collection or the columns of the chosen join. It then renders the control and returns the
 * non-formula column names of both entities for the client pickers. On Page_Load, LoadData defines
 * the grid columns and then fills one row per join column. The IsShowComplexJoins setup flag
 * switches both steps between an editable layout (type, operator, conjunction and group controls)
 * and a simple one with a read-only operator. The keys set when adding columns must match those
 * LoadData passes to GetCell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
    public class ReportJoinEditCtrl : System.Web.UI.UserControl
    {
        #region GridSettings

        protected HtmlGenericControl dialogJoinEdit;
        protected HtmlGenericControl MainDiv;
        protected GridCtrl JoinEditGrid;
        protected ImageBtn JoinEditAddBtn;
        protected HtmlGenericControl JoinEditSummaryLbl;
        protected HtmlSelect JoinEditSummarySelect;

        private PageInfo pageInfo;
        /// <summary>
        /// Set by LoadCallback or the JoinColumns property; when null, LoadData adds no rows but
        /// still builds the columns and summary options.
        /// </summary>
        private JoinColumnCollection joinColumns;

        protected void Page_Load( object sender, EventArgs e )
        {
            // Register needed script resources ( if called from ajax method )
            UIUtilities.RegisterJavascriptResource( this, "ReportJoinEditCtrl" );
            
            // pageInfo must already be set, because LoadData reads setup flags from it;
            // LoadCallback sets it before rendering.
            LoadData();
            UIExtentions.AddHelpKey( this, "dialogJoinEdit" ); // help
        }

        #region Public Properties

        public PageInfo PageInfo { set { pageInfo = value; } }

        public JoinColumnCollection JoinColumns { set { joinColumns = value; } }

        #endregion

        private void LoadData()
        {
            AddColumns(JoinEditGrid);
			
            if (joinColumns != null)
            {
                // The collection is wrapped in a new Join and iterated through it, so grid rows
                // follow the collection's order.
                Join join = new Join();
                join.JoinColumns = joinColumns;

                foreach (JoinColumn joinColumn in join.JoinColumns)
                {
                    HtmTableRow row = JoinEditGrid.Rows.AddNewRow();
                    HtmTableCell leftValueCell = row.Cells.GetCell( "value-left" );
                    HtmTableCell rightValueCell = row.Cells.GetCell( "value-right" );

                    // Key names are shown without a leading '+', subquery keys also lose their
                    // enclosing parentheses, and Value-type columns show an empty string.
                    string leftValue = GetFormattedKeyName( joinColumn.FromColumn );
                    string rightValue = GetFormattedKeyName( joinColumn.ToColumn );

                    leftValueCell.Value = leftValue;
                    rightValueCell.Value = rightValue;
                    // The row's nesting level is carried to the client as a data-level attribute.
                    row.AddAttribute( "data-level", joinColumn.Level );

                    if ( pageInfo.SetupData.General.IsShowComplexJoins )
                    {
                        JoinExpressionType leftJoinExpType = joinColumn.FromColumn.ExpressionType;
                        JoinExpressionType rightJoinExpType = joinColumn.ToColumn.ExpressionType;

                        // Selected values are enum names, matching the dropdown item values built
                        // by AddTypeColumn, AddOperatorColumn and AddConjunctionColumn.
                        row.Cells.GetCell( "type-left" ).SelectedValue = leftJoinExpType.ToString();
                        row.Cells.GetCell( "type-right" ).SelectedValue = rightJoinExpType.ToString();

                        JoinComparison joinOp = joinColumn.Comparison;
                        row.Cells.GetCell( "operator" ).SelectedValue = joinOp.ToString();

                        JoinConjunction joinConjunct = joinColumn.Conjunction;
                        row.Cells.GetCell( "conjunction" ).SelectedValue = joinConjunct.ToString();

                        // Set group control
                        bool isGroup = joinColumn.Level > 0;
                        row.Cells.GetCell( "group" ).Checked = isGroup;
                    }
                    else
                    {
                        // Just indicate operator sign
                        string op = "";

                        // Maps each comparison to its language key; a comparison not listed leaves
                        // op as an empty string before the lookup.
                        switch (joinColumn.Comparison)
                        {
                            case JoinComparison.Equals: op = "JoinEditOperatorEquals"; break;
                            case JoinComparison.NotEquals: op = "JoinEditOperatorNotEquals"; break;
                            case JoinComparison.Greater: op = "JoinEditOperatorGreaterThan"; break;
                            case JoinComparison.GreaterOrEquals: op = "JoinEditOperatorGreaterThanEqual"; break;
                            case JoinComparison.Less: op = "JoinEditOperatorLessThan"; break;
                            case JoinComparison.LessOrEquals: op = "JoinEditOperatorLessThanEqual"; break;
                            case JoinComparison.In: op = "JoinEditOperatorIn"; break;
                            default: break;
                        }

                        row.Cells.GetCell( "operator" )
                            .Text = LanguageDictionary.GetLanguageInfo( op ).Html;
                    }


                }
            }

            // Load summary options
            JoinEditSummarySelect.Items.Add( new ListItem( LanguageDictionary.GetLanguageInfo( "JoinEditSummaryFull" ).Html, "full" ) );
            // Two fixed summary options, valued full and group, added whether or not any rows were
            // loaded.
            JoinEditSummarySelect.Items.Add( new ListItem( LanguageDictionary.GetLanguageInfo( "JoinEditSummaryGroup" ).Html, "group" ) );
        }


        /// <summary>
        /// Example: "+(SELECT Id FROM T)" of type SubQuery becomes "SELECT Id FROM T", "+Orders.Id"
        /// of type Column becomes "Orders.Id", and a name without '+' is returned unchanged.
        /// </summary>
        private string GetFormattedKeyName( KeyColumn keyColumn )
        {
            string fName = "";
            if (keyColumn.ExpressionType != JoinExpressionType.Value)
            {
                fName = keyColumn.KeyName;
                if (!string.IsNullOrEmpty(fName))
                {
                    if(fName[0] == '+')
                    {
                        // relational join, strip initial '+'
                        fName = fName.Substring(1);
                        // now if it's a subquery, strip paren also
                        if (keyColumn.ExpressionType == JoinExpressionType.SubQuery &&
                            fName.Length >= 2 && fName[0] == '(' && fName[fName.Length-1] == ')')
                        {
                            fName = fName.Substring(1, fName.Length-2);
                        }
                    }
                }
            }

            return fName;
        }



        /// <summary>
        /// Add columns to the grid.
        /// </summary>
        private void AddColumns( GridCtrl gridCtrl )
        {
            // The helpers each assign their own new column to their parameter, so this local
            // changes only where it is assigned here; the call order fixes the left-to-right
            // column order.
            HtmTableColumn column = null;
            // Left column types
            if ( pageInfo.SetupData.General.IsShowComplexJoins )
            {
                // In complex mode a NonSelectionDropdown column is added first, ahead of the left
                // type column.
                column = gridCtrl.Columns.AddNewColumn();
                column.Template.TemplateType = HtmlTableColumnTemplateType.NonSelectionDropdown;
                AddTypeColumn( gridCtrl, column, "type-left" );
            }
            this.AddValueColumn( gridCtrl, column, "value-left" );

            this.AddOperatorColumn( gridCtrl, column );

            // Right column
            if ( pageInfo.SetupData.General.IsShowComplexJoins )
            {
                AddTypeColumn( gridCtrl, column, "type-right" );
            }
            AddValueColumn( gridCtrl, column, "value-right" );
            if ( pageInfo.SetupData.General.IsShowComplexJoins )
            {
                // Conjunction
                AddConjunctionColumn( gridCtrl, column );

                // Group Control ( child )
                column = gridCtrl.Columns.AddNewColumn();
                // Key "group" is what LoadData looks up to check rows whose level is above 0.
                column.Template.TemplateType = HtmlTableColumnTemplateType.Checkbox;
                column.Id = "JoinEditGroup";
                column.Key = "group";
            }
            // Trailing button column, added in both modes.
            column = gridCtrl.Columns.AddNewColumn();
            column.Template.TemplateType = HtmlTableColumnTemplateType.Button;
        }

        /// <summary>
        /// Overwrites the tableColumn argument with a new column, so the caller's column is
        /// untouched; item values are JoinExpressionType names and the labels are language keys.
        /// </summary>
        private void AddTypeColumn( GridCtrl gridCtrl, HtmTableColumn tableColumn, string key )
        {
            tableColumn = gridCtrl.Columns.AddNewColumn();
            tableColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            tableColumn.Id = "JoinEditType";
            tableColumn.CssClass = "grCt wrCenter";
            tableColumn.Key = key;
            tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditTypeColumn", JoinExpressionType.Value.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
            tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditTypeValue", JoinExpressionType.Literal.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
            tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditTypeExpression", JoinExpressionType.Expression.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
            tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditTypeSubquery", JoinExpressionType.SubQuery.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
        }


        private void AddValueColumn( GridCtrl gridCtrl, HtmTableColumn tableColumn, string key )
        {
            tableColumn = gridCtrl.Columns.AddNewColumn();
            tableColumn.Template.TemplateType = HtmlTableColumnTemplateType.Select;
			// The Id depends on the mode, while the key stays value-left or value-right for
			// GetCell in LoadData.
			if ( pageInfo.SetupData.General.IsShowComplexJoins )
			{
				tableColumn.Id = "JoinEditValue";
			}
			else 
			{
				tableColumn.Id = "JoinEditTypeColumn";
			}
            tableColumn.Key = key;
            tableColumn.Resizable = true;
        }

        private void AddOperatorColumn( GridCtrl gridCtrl, HtmTableColumn tableColumn )
        {
            tableColumn = gridCtrl.Columns.AddNewColumn();
            // Dropdown values are JoinComparison names; in simple mode no template type is set
            // here, and LoadData writes the localized operator text into the cell instead.
            if ( pageInfo.SetupData.General.IsShowComplexJoins )
            {
                tableColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
                tableColumn.Id = "JoinEditOperator";
                tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditOperatorEquals", JoinComparison.Equals.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
                tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditOperatorNotEquals", JoinComparison.NotEquals.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
                tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditOperatorGreaterThan", JoinComparison.Greater.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
                tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditOperatorGreaterThanEqual", JoinComparison.GreaterOrEquals.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
                tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditOperatorLessThan", JoinComparison.Less.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
                tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditOperatorLessThanEqual", JoinComparison.LessOrEquals.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
                tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditOperatorIn", JoinComparison.In.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
            }
            else
            {
                // Just display operator
                tableColumn.Id = "JoinEditOperatorEquals";
            }
            // The key "operator" is shared by both modes, so LoadData finds the cell either way.
            tableColumn.Key = "operator";
        }

        private void AddConjunctionColumn( GridCtrl gridCtrl, HtmTableColumn tableColumn )
        {
            tableColumn = gridCtrl.Columns.AddNewColumn();
            tableColumn.Template.TemplateType = HtmlTableColumnTemplateType.Dropdown;
            tableColumn.Id = "JoinEditConjunction";
            tableColumn.Key = "conjunction";
            tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditConjunctionAnd", JoinConjunction.And.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
            tableColumn.Template.Dropdown.Items.Add( new HtmlTableColumnTemplateDropdownItem( "JoinEditConjunctionOr", JoinConjunction.Or.ToString(), HtmlTableColumnTemplateDropdownItemType.Text ) );
        }

        #region CallBacks

        /// <summary>
        /// Returns the rendered dialog with the from and to column-name lists as its Data.
        /// </summary>
        [AjaxMethod( AjaxSessionStateRequirement.ReadOnly )]
        public static ResponseContent LoadCallback( string reportData, int joinIndex, string fromEntityName, string toEntityName )
        {
            PageInfo pageInfo = SessionVar.GetPageInfo( true );
            pageInfo.ReportObjectFactory.LoadFromData( reportData );
			ControlLoader loader = new ControlLoader(pageInfo);        
			loader.LoadControl(nameof(ReportJoinEditCtrl));        
			ReportJoinEditCtrl dialog = (ReportJoinEditCtrl)loader.UserControl;            
			dialog.PageInfo = pageInfo;        
            // A negative joinIndex means a new join and an empty grid; otherwise the index must
            // fall within Report.Joins.
            if (joinIndex < 0)
            {
                dialog.joinColumns = new JoinColumnCollection();
            }
            else
            {
                dialog.joinColumns = pageInfo.Report.Joins[joinIndex].JoinColumns;
            }
			// Rendering happens before the name lists are built, so the lists travel only in Data,
			// not in the markup.
			ResponseContent responseContent = loader.Render("ReportJoinEditTitleLbl");        
			// only return the non-complicated columns, those are what can convert to joins
            EntityColumn[] fromEntityColumns = pageInfo.Report.Entities.GetEntity(fromEntityName).Columns.ToArray();
            EntityColumn[] toEntityColumns = pageInfo.Report.Entities.GetEntity(toEntityName).Columns.ToArray();

            ReportJoinColumnNames retStruct = new ReportJoinColumnNames();
            List<string> tempList = new List<string>();
            // Columns with IsLanvalinFormula set are skipped; for example, columns A, B and F with
            // only F flagged yield the FullName of A and B.
            for(int i = 0; i < fromEntityColumns.Length;++i)
            {
                if (fromEntityColumns[i].IsLanvalinFormula == false)
                {
                    tempList.Add(fromEntityColumns[i].FullName);
                }
            }
            retStruct.FromColumnNames = tempList.ToArray();
            tempList = new List<string>();
            for (int i = 0; i < toEntityColumns.Length; ++i)
            {
                if (toEntityColumns[i].IsLanvalinFormula == false)
                {
                    tempList.Add(toEntityColumns[i].FullName);
                }
            }
            retStruct.ToColumnNames = tempList.ToArray();
            responseContent.Data = retStruct;
			return responseContent;        
		}        
        #endregion        
        /// <summary>
        /// Holds the two filtered FullName arrays that LoadCallback returns as response data.
        /// </summary>
        private struct ReportJoinColumnNames
        {
            public string[] FromColumnNames;
            public string[] ToColumnNames;
        }
        #endregion
    }
}
