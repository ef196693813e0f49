/*
 * These classes carry report state between a browser client and the server: parameter values,
 * filters, categories, sorts, styles and chart settings. They convert that state to and from the
 * server-side report model held on a PageInfo. Constructors and static Load methods build client
 * shapes from server objects. Save methods either return new server objects or write straight into
 * pageInfo.SetupData, pageInfo.Report or a given Report. Several Save methods clear a report
 * collection before rebuilding it, so whatever the client sends replaces what was there.
 * ClientReportFilters rebuilds filters by parsing HTML table rows whose data-* attributes hold
 * each filter's settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api;
using WebReports.Api.Reports;
using WebReports.Api.Common;
using WebReports.Api.Charts;
using WebReports.Api.Execute;

using System.ComponentModel;
using System.Web.UI;



using System.Web;
using WebReports.UI.Callbacks.Data;
using System.Data.Common;


namespace WebReports.UI.Client
{
	/// <summary>
	/// Wraps the parameter values posted by the client; Values is the only stored state, and every
	/// member reads from it.
	/// </summary>
	public class ClientParameterValueList
	{
		public List<ClientParameterValueReport> Reports
		{
			get
			{
				// A new list is built on every get, merging the reports of all values in Values
				// order and keeping the first report seen for each Id. For example, values holding
				// reports {1,2} and {2,3} yield [1,2,3].
				List<ClientParameterValueReport> reports = new List<ClientParameterValueReport>();
				foreach (ClientParameterValue clientParameterValue in Values)
				{
					foreach (ClientParameterValueReport report in clientParameterValue.Reports)
					{
						if (!reports.Exists(r => r.Id == report.Id))
						{
							reports.Add(report);
						}
					}
				}
				return reports;
			}
		}

        public List<ClientParameterValue> Values = new List<ClientParameterValue>();


		/// <summary>
		/// Builds a fresh ParameterCollection from Values rather than changing pageInfo. Each entry
		/// copies the name, value, display value, enabled flag and both data types; the int
		/// DataType is cast back to the DataType enum.
		/// </summary>
		public ParameterCollection Save(PageInfo pageInfo)
		{
			ParameterCollection parameters = new ParameterCollection();

			foreach (ClientParameterValue parameter in Values)
			{
				parameters.AddOrReplace(new Parameter(parameter.Name, parameter.Value, false, false, parameter.DisplayValue)
				                        {IsEnabled = parameter.isEnabled, DisplayDataType = parameter.DisplayDataType, DataType=(DataType)parameter.DataType});
			}

			return parameters;
		}

		/// <summary>
		/// Changes the Parameter objects already in pageInfo.SetupData.Parameters, matched by Name;
		/// client values with no match are skipped and no new parameters are added.
		/// </summary>
		public void UpdateParameterValues(PageInfo pageInfo)
		{
			foreach (ClientParameterValue clientParameterValue in Values)
			{
				Parameter pageInfoParameter = pageInfo.SetupData.Parameters.GetItem(clientParameterValue.Name, true);
				if (pageInfoParameter != null)
				{
					// Only DisplayValue and Value are copied here; isEnabled and the data types
					// stay as they were on the server.
					pageInfoParameter.DisplayValue = clientParameterValue.DisplayValue;
					pageInfoParameter.Value = clientParameterValue.Value;
				}
			}
		}
	}

	public class ClientParameterValueReport
	{
		public int Id;
		public string Name;
		public string DisplayText;
	}

	/// <summary>
	/// One parameter as the client sees it. isEnabled, IsAssignedValue and HasDefaultValue start
	/// true, and DropdownSqlStmt starts as an empty string rather than null.
	/// </summary>
	public class ClientParameterValue
	{
		public int Id;
		public string Name;
		public string Description;
		public int DataType;
		public int DisplayDataType;
		public string StoredProcParams;
		public List<string> DependentParameters;
		public string Value;
		public string DisplayValue;
		public List<ReportFilterCollection.EditCtrlValue> MappedValues;
		public bool ShowDropdown;
		public bool IsReportLevelParameter;
		public string DropdownSqlStmt = "";
		public bool isEnabled = true;
	    public List<ClientParameterValueReport> Reports = new List<ClientParameterValueReport>();
		public bool IsAssignedValue = true;
		public bool HasDefaultValue = true;

		public ClientParameterValue()
		{
		}

		/// <summary>
		/// Id comes from Utilities.GetGuidInt, not from the Parameter, while Name takes P.Id. Value
		/// uses the culture-invariant form. MappedValues, Reports, IsAssignedValue and
		/// HasDefaultValue keep their field defaults.
		/// </summary>
		public ClientParameterValue(Parameter P)
		{
			Id = Utilities.GetGuidInt();
			Name = P.Id;
			Description = P.PromptText;
			DataType = (int)P.DataType;
			Value = P.CultureInvariantValue;
			DisplayValue = P.DisplayValue;
			isEnabled = P.IsEnabled;
			DisplayDataType = P.DisplayDataType;
			DropdownSqlStmt = P.DropdownSqlStmt;
			ShowDropdown = P.HasDropdownData;
			StoredProcParams = P.StoredProcParams;
			DependentParameters = P.DependencyList;
			IsReportLevelParameter = P.IsReportLevelParameter;
		}
	}

	/// <summary>
	/// A report-level parameter in client form; Save turns it back into a Parameter.
	/// </summary>
	public class ClientReportLevelParameter
	{
		public string Id;
		public int DataType;
		public string Value;
		public bool Prompt;
		public string PromptText;
		public bool IsHidden;

		public ClientReportLevelParameter()
		{
		}

		public ClientReportLevelParameter(string id, int dataType, string value, bool prompt, string promptText,
		                                  bool hidden)
		{
			Id = id;
			DataType = dataType;
			Value = value;
			Prompt = prompt;
			PromptText = promptText;
			IsHidden = hidden;
		}

		public Parameter Save()
		{
			// The constructor receives DataType, Value and Id, and the initializer then sets Id
			// and the prompt and hidden settings on the new object.
			return new Parameter(DataType, Value, Id)
			       {
			       	Id = Id,
			       	Prompt = Prompt,
			       	PromptText = PromptText,
			       	IsHidden = IsHidden
			       };
		}
	}

	/// <summary>
	/// State the client sends about adjustments to a rendered report. The class has no behaviour of
	/// its own; filters and parameters reuse the client types defined in this file.
	/// </summary>
	public class ClientReportAdjustments
	{
		public int Version;
		public List<int> ColumnWidths;
		public List<ClientColumnInfo> ColumnInfos;
		public List<ClientActiveDockFilter> ActiveDockFilters;
		public List<ClientCellFilter> CellFilters;
		public List<ClientInteractiveSort> InteractiveSorts;
		public ClientChart VisualizationChart;
		public ClientFilterValueList filters;
		public string filterStr=null;
		public ClientParameterValueList parameters;
		public int DbRowLimitCounter;
		public bool ForceDbReExecute;
		public int TotalLoadedPages;
		public Dictionary<string, ClientDynamicSort> Sorts;
		/// <summary>
		/// Three nested string-keyed dictionaries, each leaf holding a
		/// ClientDynamicConditionalStyle.
		/// </summary>
		public Dictionary<string, Dictionary<string, Dictionary<string, ClientDynamicConditionalStyle>>> CellStyles;
		public Dictionary<string, ClientChart> Charts;
	}

	public class ClientColumnInfo
	{
		public int Width;
		public bool IsVisible;
	}

	public class ClientActiveDockFilter
	{
		public string FilterId;
		public List<string> Values;
	}

	public class ClientExternalFilters
	{
		public List<ClientExternalFilter> Filters;

		/// <summary>
		/// Appends one dataset filter to report.Filters per entry, in list order; a null Filters
		/// list throws.
		/// </summary>
		public void Save(PageInfo pageInfo, Report report)
		{
			foreach (ClientExternalFilter clientExternalFilter in Filters)
			{
				clientExternalFilter.Save(pageInfo, report);
			}
		}
	}

	public class ClientExternalFilter
	{
		public string Id;
		public string Text;
		public string SortDirection;
		public string Type;
		public string Operator;
		public string Break;
		public ClientDataFormat Format;
		public List<string> Values;
		public bool IsDbName;
		public LinkingFiltersInfo LinkingInfo;

		public ClientExternalFilter()
		{
		}

		/// <summary>
		/// Values starts empty instead of copying the filter's values, and IsDbName and LinkingInfo
		/// keep their defaults.
		/// </summary>
		public ClientExternalFilter(ReportDynamicFilter reportFilter)
		{
			Id = reportFilter.Id.ToString();
			Text = reportFilter.Text;
			SortDirection = ClientHelper.SortDirectionToString(reportFilter.SortDirection);
			Type = ClientHelper.DynamicFilterToString(reportFilter);
			Operator = ClientHelper.FilterOperatorToString(reportFilter.FilterOperator);
			Break = reportFilter.Break;
			Format = new ClientDataFormat(reportFilter.Format);
			Values = new List<string>();
		}


		public ReportDynamicFilter Save(PageInfo pageInfo)
		{
			// The Type string selects which ReportDynamicFilter instance ClientHelper builds.
			ReportDynamicFilter filter = ClientHelper.StringToDynamicFilter(Type);

			filter.Id = Id;
			// When IsDbName is set, Text is translated through pageInfo.GetMnemonicFromId, and the
			// result is written back into this object's own Text field.
			if (IsDbName)
				Text = pageInfo.GetMnemonicFromId(Text);

			filter.Text = Text;
			filter.Title = Text;
			filter.Break = Break;
			filter.SortDirection = ClientHelper.StringToSortDirection(SortDirection);
			filter.Format = Format.Save(pageInfo);

			// The filter takes this object's Values list itself, so later changes to either one
			// show in both.
			filter.Values = Values;

			filter.Operation = ClientHelper.StringToFilterOperator(Operator);
			return filter;
		}

		public void Save(PageInfo pageInfo, Report report)
		{
			// This overload ignores Type, Operator and IsDbName. It always builds an equality
			// filter on the column named by Text, adding each value in order.
			Filter datasetFilter = new Filter(pageInfo);
			datasetFilter.DbName = Text;
			datasetFilter.Operator = wrFilterOperator.Equal;

			foreach (string value in Values)
			{
				datasetFilter.AddValue(value);
			}

			report.Filters.Add(datasetFilter);
		}
	}

	public class ClientExternalParameters
	{
		public List<ClientExternalParameter> Parameters;

		/// <summary>
		/// Applies each external parameter in list order; a null Parameters list throws.
		/// </summary>
		public void Save(PageInfo pageInfo)
		{
			foreach (ClientExternalParameter clientExternalParameter in Parameters)
			{
				clientExternalParameter.Save(pageInfo);
			}
		}
	}

	public class ClientExternalParameter
	{
		public string Id;
		public string Value;

		public void Save(PageInfo pageInfo)
		{
			// The parameter is looked up by Id; if none is found the value is dropped silently,
			// and only Value is changed.
			Parameter parameter = pageInfo.SetupData.Parameters.GetItem(Id, true);
			if (parameter != null)
			{
				parameter.Value = Value;
			}
		}
	}

	public class ClientInteractiveSort
	{
		public string SortText;
		public bool IsAscending;
	}

	public class ClientDynamicSort
	{
		public bool IsAscending;
	}

	public class ClientCellFilter
	{
		public string Id;
		public string CellId;
		public string Text;
		public string Operation;
		public string Value;
	}

	/// <summary>
	/// Nullable members let the client leave a setting unset, as distinct from false or zero.
	/// </summary>
	public class ClientDynamicConditionalStyle
	{
		public string Name;
		
		public int? Size;
		public bool? Bold;
		public bool? Italic;
		public bool? Underline;
		public bool? WrapText;
		public string VerticalAlign;
		public string HorizontalAlign;
		public string ForegroundColor;
		public string BackgroundColor;
	}

	public class ClientChart
	{
		public string Type;
		
		/// <summary>
		/// As with conditional styles, nullable members separate an omitted setting from an
		/// explicit false or zero.
		/// </summary>
		public bool? IsSpc;
		public bool? Is3d;
		public LegacyChartLegendLocation? LegendLocation;
		public string ThemeName;
		public string[] RenderColors;
		public string[] LinearColors;
		public string[] CustomColors;

		public string SortType;
		public string SortDirection;

		public bool TransposeData;

		public double? ViewRange;
		public double? ScrollPosition;
	}

	public class ClientReportCategories
	{
		public List<ClientReportCategory> Categories;
        
		/// <summary>
		/// Rebuilds the report's entity list from the client categories. Existing entities are
		/// cleared first, so afterwards the report holds one entity per category, in category
		/// order. Each category follows one of three branches: clone an existing entity, build a
		/// custom SQL entity, or copy an existing or parcel-applied entity.
		/// </summary>
		public void Save(PageInfo pageInfo)
		{
			//clear out all existing entities
			pageInfo.Report.ClearEntities();

			//save all categories
			foreach (ClientReportCategory category in Categories)
			{
				// Every branch below assigns this before the shared settings are applied.
				Entity entityClone;

				//if its a clone clone it
				if (!string.IsNullOrEmpty(category.ClonedFrom))
				{

                    //EDGE CASE, THIS SHOULD NOT BE POSSIBLE THROUGH NORMAL USE, BUT ITS 
                    //ONLY CLIENT SIDE DATA, SO THROW AN ERROR IF YOU CATEGORY ENTITY NAME ALREADY
                    //ALREADY EXISTS
                    foreach (Entity entity in pageInfo.SetupData.Entities)
                    {
                        // Only non-cloned setup entities are compared. A name that matches such an
                        // entity's Id, Name or DbName throws a WrUserMessage carrying the category
                        // name.
                        if (string.IsNullOrEmpty(entity.ClonedFrom))
                        {
                            if (category.Name == entity.Id || category.Name == entity.Name || category.Name == entity.DbName)
                            {
                                throw new WrUserMessage("ReportCategoriesPreexistingMsg", new[] {category.Name});
                            }
                        }
                    }

                    //If this cloned entity doesn't exist in SetupData  (ie its a normal cloned table/view)
                    //then mark the new report entity as a "virtual entity" (server side only setting)
                    //(this will let us optimize the database dict export file)
				    bool virtualClone = !string.IsNullOrEmpty(category.ClonedFrom) && pageInfo.SetupData.Entities.GetEntity(category.Name, false, true) == null;

					// virtualClone is evaluated before this call, so it reflects whether SetupData
					// had an entity by that name before the clone was requested.
					Entity cloned = pageInfo.SetupData.Entities.GetEntityClone(category.Name, category.ClonedFrom, true);

				    if (virtualClone)
				    {
                        // Only virtual clones get IsNotTransient here; clones whose name already
                        // existed in SetupData keep whatever affinity GetEntityClone gives them.
                        cloned.Affinity = ObjectAffinity.IsNotTransient;
				    }

					entityClone = cloned;
				}

					//check if we have custom sql
				else if (category.CustomSQLInfo != null)
				{
					// Without the custom SQL privilege this throws a plain Exception, and any
					// categories not yet processed are never added.
					if (!pageInfo.SetupData.General.IsAllowReportCustomSQLObjects)
						throw new Exception("User does not have report custom SQL privileges");

					//remove the entity if it already exists
					pageInfo.SetupData.Entities.RemoveAllByName(category.Name);

					Entity customSqlEntity = pageInfo.SetupData.Entities.NewEntity(category.Name);
					customSqlEntity.DbName = category.Name;
					customSqlEntity.Id = category.Name;
					customSqlEntity.SqlStmt = category.CustomSQLInfo.SQLStmt;
					// int.Parse throws a FormatException if the client sends a non-numeric data
					// source id.
					customSqlEntity.DataSourceId = int.Parse(category.CustomSQLInfo.DataSourceId);
					customSqlEntity.ObjectType = "sql";
				    customSqlEntity.Affinity = ObjectAffinity.IsNotTransient;

					if (!string.IsNullOrEmpty(category.CustomSQLInfo.UniqueKeyFieldString))
					{
						// The string is HTML-decoded and then split on commas with no trimming, so
						// "a, b" gives the keys "a" and " b".
						string[] uniqueKeyFields = HttpUtility.HtmlDecode(category.CustomSQLInfo.UniqueKeyFieldString).Split(',');
						foreach (string uniqueKey in uniqueKeyFields)
						{
							customSqlEntity.KeyColumns.Add(customSqlEntity.Name, uniqueKey);
						}
					}

					entityClone = customSqlEntity;
				}
				else
				{
                    Entity ent;

				    // With a parcel, the entity comes from AdminDataObjectCtrlManager.ApplyParcel.
				    // Otherwise it is looked up in SetupData by name, and if that lookup returns
				    // null the Clone call below throws.
				    if (category.ObjectParcel != null)
				    {
                        Callbacks.Data.AdminDataObjectCtrlManager objCtrlMgr = new AdminDataObjectCtrlManager(pageInfo);
                        ent = objCtrlMgr.ApplyParcel(category.ObjectParcel);

				    }

                    else
                    {
                        ent = pageInfo.SetupData.Entities.GetEntity(category.Name, false, true);
                    }

				    entityClone = ent.Clone();
				}

				// These two settings apply to the result of every branch.
				entityClone.GroupByFlag = category.SuppressDuplicates;
				entityClone.Category = category.Category;
				// Duplicates are allowed only when category aliases are shown and the report is
				// not a cube; otherwise the plain Add is used.
				if (pageInfo.SetupData.General.IsShowCategoryAlias && pageInfo.Report.ReportType != wrReportType.Cube)
					pageInfo.Report.Entities.AddAllowingDuplicates(entityClone);
				else
					pageInfo.Report.Entities.Add(entityClone);
			}
		}

		/// <summary>
		/// Builds one client category per entity in EntitiesNoSchema, copying name, clone source,
		/// category and the duplicate flag. CustomSQLInfo and ObjectParcel are left null.
		/// </summary>
		public static ClientReportCategories Load(PageInfo pageInfo)
		{
			ClientReportCategories clientCategories = new ClientReportCategories();
			clientCategories.Categories = new List<ClientReportCategory>();
			foreach (Entity entity in pageInfo.Report.EntitiesNoSchema)
			{
					ClientReportCategory clientCategory = new ClientReportCategory();
					clientCategory.Name = entity.Name;
					clientCategory.ClonedFrom = entity.ClonedFrom;
					clientCategory.Category = entity.Category;
					clientCategory.SuppressDuplicates = entity.GroupByFlag;
					clientCategories.Categories.Add(clientCategory);
			}
			return clientCategories;
		}
	}

	public class ClientReportCategory
	{
		public string Name;
		public string Category;
		public bool SuppressDuplicates;
		public string ClonedFrom;
		public ReportCustomSQLInfo CustomSQLInfo;
        public Callbacks.Data.AdminObjectParcel ObjectParcel;
		
	}

	public class ReportCustomSQLInfo
	{
		public string DataSourceId;
		public string SQLStmt;
		public string UniqueKeyFieldString;
	}

	public class ClientReportCellData
	{
		public ClientCell Cell;
		public bool CanConditional;
		public bool CanFilter;

		/// <summary>
		/// Decides whether the client may add conditional formatting or a filter on a cell. A
		/// normal cell qualifies for both when it is data; a formula qualifies for formatting, but
		/// for filtering only if it has no cell references. A cross-tab cell qualifies for
		/// formatting when its type is Normal or Original, and for filtering only when it is
		/// Normal.
		/// </summary>
		public ClientReportCellData(PageInfo pageInfo, Report report, Cell cell)
		{
			Cell = ClientCell.Load(pageInfo, cell, false);

			if (!cell.CrossTabFlag)
			{
				CanConditional = cell.IsData || cell.IsFormula;
				CanFilter = cell.IsData || (cell.IsFormula && !cell.HasCellReferences);
			}
			else
			{
				ReportCrossTab.CrossTabCellType cellType = report.CrossTabs.GetCrossTabCellType(cell.Id);
				CanConditional = (cellType == ReportCrossTab.CrossTabCellType.Normal || cellType == ReportCrossTab.CrossTabCellType.Original);
				CanFilter = (cellType == ReportCrossTab.CrossTabCellType.Normal);
			}
		}
	}

	public class ClientReportDescription
	{
		public string Description;
		public string FilterDescription;

		public void Save(ReportObject reportObj)
		{
			reportObj.Description = this.Description;
			reportObj.FilterDescription = this.FilterDescription;
		}
		
		/// <summary>
		/// Script is stripped from Description only; FilterDescription is returned as stored.
		/// </summary>
		public static ClientReportDescription Load(ReportObject reportObj)
		{
		    return new ClientReportDescription() {
                Description = Utilities.RemoveScriptAttacks (reportObj.Description), 
                FilterDescription = reportObj.FilterDescription
            };
		}
	}

    public class ClientReportDynamicFilters
    {
        public List<ClientReportDynamicFilter> Filters = new List<ClientReportDynamicFilter>();

        public ClientReportDynamicFilters()
        {
        }

        /// <summary>
        /// For each filter, works out a format data type and turns stored values into display
        /// strings. A non-General format supplies its own DataType. A General format on a column
        /// name uses the column's FormatDataType. A General format on formula text (starting with
        /// "=") stays 0.
        /// </summary>
        public ClientReportDynamicFilters(PageInfo pageInfo, ReportDynamicFilterCollection reportFilters, bool requireTitle)
        {
            foreach (ReportDynamicFilter reportFilter in reportFilters)
            {
                int formatType = 0;
                if (reportFilter.Format.Type != "General")
                {
                    formatType = reportFilter.Format.DataType;
                }
                else
                {
                    if (!reportFilter.Text.StartsWith("="))
                    {   
                        formatType = pageInfo.SetupData.Entities.GetColumn(reportFilter.Text, false).FormatDataType;
                    }
                }

                List<string> formattedValues = new List<string>();
                // ToList takes a snapshot, so the loop walks a copy of the values.
                foreach (string rawValue in reportFilter.Values.ToList())
                {
                    DataValue pageInfoDataValue = new DataValue(pageInfo, formatType);
                    // Null values become empty strings. Format types 1 and 2 keep the raw Value,
                    // and all other types use FormattedDataValue.
                    pageInfoDataValue.Value = rawValue == null ? "" : rawValue;
                    formattedValues.Add(formatType == 1 || formatType == 2
                                            ? pageInfoDataValue.Value
                                            : pageInfoDataValue.FormattedDataValue);
                }


                this.Filters.Add(new ClientReportDynamicFilter
                                     {
                                         Id = reportFilter.Id.ToString(),
                                         Title = requireTitle && string.IsNullOrWhiteSpace(reportFilter.Title) ? reportFilter.Text : reportFilter.Title,
                                         Text = reportFilter.Text,
                                         SortDirection =
                                             ClientHelper.SortDirectionToString(reportFilter.SortDirection),
                                         ShouldDisplay = reportFilter.ShouldDisplay,
                                         Type = ClientHelper.DynamicFilterToString(reportFilter),
                                         Break = reportFilter.Break,
                                         Format = new ClientDataFormat(reportFilter.Format),
                                         Values = formattedValues,
                                         DataType = formatType
                                     });
            }
        }

		/// <summary>
		/// The reverse of the constructor. It rebuilds each filter from its Type string and works
		/// out the format data type by the same rules. It then converts each display value back to
		/// a stored value through DataValue.
		/// </summary>
		public ReportDynamicFilterCollection Save (PageInfo pageInfo)
		{
			ReportDynamicFilterCollection returnFilters = new ReportDynamicFilterCollection ();

			foreach (ClientReportDynamicFilter clientFilter in Filters)
			{
				ReportDynamicFilter filter = ClientHelper.StringToDynamicFilter(clientFilter.Type);

				// A blank Id keeps whatever Id the newly created filter already has.
				if (!string.IsNullOrWhiteSpace(clientFilter.Id))
				{
					filter.Id = clientFilter.Id;
				}
				
				filter.Title = clientFilter.Title;
				filter.Text = clientFilter.Text;
				// The operator is always Equal, whatever the filter held before.
				filter.Operation = wrFilterOperator.Equal;
				filter.SortDirection = ClientHelper.StringToSortDirection(clientFilter.SortDirection);
				filter.ShouldDisplay = clientFilter.ShouldDisplay;
				filter.Break = clientFilter.Break;
				filter.Format = clientFilter.Format.Save(pageInfo);
				int formatType = 0;
				if (filter.Format.Type != "General")
				{
					formatType = filter.Format.DataType;
				}
				else
				{
					if (!filter.Text.StartsWith("="))
					{
						formatType = pageInfo.SetupData.Entities.GetColumn(filter.Text, false).FormatDataType;
					}
				}
				foreach (string value in clientFilter.Values)
				{
					DataValue trueStoredValue = new DataValue(pageInfo, formatType);
					trueStoredValue.FormattedDataValue = value;
					// Setting FormattedDataValue and then reading StoredValue(false) reverses the
					// formatting done in the constructor.
					filter.Values.Add(trueStoredValue.StoredValue(false));
				}

				returnFilters.Add (filter);

			}

			return returnFilters;
		}
    }

    public class ClientReportDynamicFilter
    {
		public string Id;
		public string Title;
		public string Text;
		public string SortDirection;
		public string Type;
		public string Break;
		public bool ShouldDisplay;
		public ClientDataFormat Format;
		public List<string> Values;
        public int DataType;
    }

	/// <summary>
	/// Holds the client's filter grid and group filter grid as HTML table markup, which HtmTable
	/// parses on save.
	/// </summary>
	public class ClientReportFilters
	{
		public string FilterGridInfo;
		public string GroupFilterGridHtml;

		public List<ClientSerializableFilter> SaveToSerializableFilters (PageInfo pageInfo)
		{
			// Save runs first with its default arguments, so Report.Filters is rebuilt from
			// FilterGridInfo before it is converted.
			Save (pageInfo);
			List<ClientSerializableFilter> returnFilters = new List<ClientSerializableFilter>();

			foreach (Filter filter in pageInfo.Report.Filters)
			{
				SerializableFilter serFilter = new SerializableFilter(filter);
				returnFilters.Add(ClientSerializableFilter.Load(serFilter));
			}
			

			return returnFilters;
		}
		  
		public void Save(PageInfo pageInfo, bool combineSavedAndClientFilters = false)
		{
			if (combineSavedAndClientFilters)
			{
				// An ExecuteReport is constructed with FilterGridInfo, and Report.Filters is then
				// replaced with Report.ExecFilters. Group filters are not touched on this path.
				ExecuteReport exec = new ExecuteReport(pageInfo, pageInfo.Report, pageInfo.Report.ExportType, null, this.FilterGridInfo, null);
				pageInfo.Report.Filters.Clear();
				pageInfo.Report.Filters.AddRange(pageInfo.Report.ExecFilters);
			}
			else
			{

				// Filters are cleared even when FilterGridInfo is blank, which leaves the report
				// with no filters. Rows that yield null are skipped.
				pageInfo.Report.Filters.Clear();
				if (!string.IsNullOrWhiteSpace(this.FilterGridInfo)) 
				{
					HtmTable filterGrid = new HtmTable(this.FilterGridInfo);

					foreach (HtmTableRow tableRow in filterGrid.Rows)
					{
						Filter newFilter = GetFilterFromGridRow(pageInfo, tableRow);
						if (newFilter != null)
						{
							pageInfo.Report.Filters.Add(newFilter);
						}
					}
				}

				// Group filters are cleared and rebuilt only when group grid markup was sent; if
				// it is blank, the existing group filters stay.
				if (!string.IsNullOrWhiteSpace(this.GroupFilterGridHtml))
				{
					pageInfo.Report.GroupFilters.Clear();
					if (!string.IsNullOrWhiteSpace(this.GroupFilterGridHtml))
					{
						HtmTable groupFilterGrid = new HtmTable(this.GroupFilterGridHtml);

						foreach (HtmTableRow tableRow in groupFilterGrid.Rows)
						{
							GroupFilter newFilter = GetGroupFilterFromGridRow(pageInfo, tableRow);
							if (newFilter != null)
							{
								pageInfo.Report.GroupFilters.Add(newFilter);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a Filter from a grid row's data-* attributes. It returns null when the name is
		/// blank, when its entity is not in the report, or when a custom SQL entity lacks the
		/// column. Text beginning with '=' is treated as a formula and skips the entity checks.
		/// </summary>
		Filter GetFilterFromGridRow(PageInfo pageInfo, HtmTableRow tableRow)
		{
		    string text = HttpUtility.HtmlDecode(tableRow.Attributes["data-name"]);

			tableRow.Cells[2].DecodeText();
		    string title = HttpUtility.HtmlDecode(tableRow.Attributes["data-title"]);

            bool isFormula = (!string.IsNullOrEmpty(text) && text[0] == '=');  // isFormula

            if (String.IsNullOrWhiteSpace(text) && !isFormula)
			{
				return null;
			}

            if (!isFormula)
            {
                string trueObjName = Utilities.GetEntityName(text);
                Entity entity = pageInfo.Report.Entities.GetEntity(trueObjName, false, true);

			    if (entity == null)
			    {
			        return null;
			    }

			    if (entity.Affinity == ObjectAffinity.IsNotTransient && entity.ObjectType == "sql" &&
			        entity.GetColumn(text.Substring(text.IndexOf(".") + 1)) == null)
			    {
			        return null;
			    }
            }

			// Formulas start with data type 0; columns take the FormatDataType of the matching
			// report entity column.
			int dataType = isFormula ? 0 : (pageInfo.Report.Entities.EntityColumns.GetColumn(text, true)).FormatDataType;

			
			Filter filter = new Filter(pageInfo, dataType);
            // Script stripping applies to formula text, the title and the value, but not to plain
            // column names.
            filter.FilterText = isFormula ? Utilities.RemoveScriptAttacks(text) : text;
			filter.Operator = ClientHelper.StringToFilterOperator(tableRow.Attributes["data-operator"]);
            filter.Title = Utilities.RemoveScriptAttacks(title);
            filter.AndOrValue = tableRow.Attributes["data-andor"];

			string value = Utilities.RemoveScriptAttacks(tableRow.Attributes["data-value"]);
            filter.SetFilterGridValue(value == null ? "" : value);
            filter.GroupWithNext = tableRow.Attributes["data-group"] == "true";
            // int.Parse throws if data-groupstart or data-groupend is missing or not numeric.
            filter.GroupStartCnt = int.Parse(tableRow.Attributes["data-groupstart"]);
            filter.GroupEndCnt = int.Parse(tableRow.Attributes["data-groupend"]);
            filter.Prompt = tableRow.Attributes["data-prompt"] == "true";

            // A formula's data type is recomputed: 0 when the formula has a syntax error,
            // otherwise the type the formula reports.
            if (filter.IsFormula)
            {
                if (filter.Formula.HasSyntaxError)
                {
                    filter.DataType = 0;
                }
                else
                {
                    filter.DataType = filter.GetFormulaDataType();
                }
            }

			return filter;
		}

		GroupFilter GetGroupFilterFromGridRow (PageInfo pageInfo, HtmTableRow tableRow)
		{
			string name = tableRow.Attributes["data-name"];

			// Rows with a blank data-name yield no group filter.
			if (string.IsNullOrWhiteSpace(name))
			{
				return null;
			}

			GroupFilter filter = new GroupFilter(pageInfo);
			filter.Name = name;
			filter.GroupName = tableRow.Attributes["data-groupname"];
			filter.OperatorText = tableRow.Attributes["data-operator"];
			filter.IgnoreOtherGroups = tableRow.Attributes["data-ignoreothergroups"] == "true";

			return filter;
		}
      


      

		/// <summary>
		/// Returns an empty instance whose grid strings are null.
		/// </summary>
		public static ClientReportFilters Load (PageInfo pageInfo)
		{
			return new ClientReportFilters();
		}
	}

	public class ClientSerializableFilter
	{
		public string FilterText;
		public string Operator;
		public bool PromptFlag;
		public bool AndFlag;
		public bool GroupWithNextFlag;
		public int GroupStartCnt;
		public int GroupEndCnt;
		public List<string> Values;
		public string Title;

		public void Save(SerializableFilter filter)
		{
			filter.FilterText = this.FilterText;
			// Operator must be a wrFilterOperator member name, the form Load writes; any other
			// string makes Enum.Parse throw.
			filter.Operator = (wrFilterOperator)Enum.Parse(typeof(wrFilterOperator), this.Operator);
			filter.PromptFlag = this.PromptFlag;
			filter.AndFlag = this.AndFlag;
			filter.GroupWithNextFlag = this.GroupWithNextFlag;
			filter.GroupStartCnt = this.GroupStartCnt;
			filter.GroupEndCnt = this.GroupEndCnt;
			filter.Title = this.Title;
				
			// Values is copied into a new list, so the serializable filter does not share the
			// client's list; a null Values throws.
			filter.Values = new List<string>();

			foreach (string value in this.Values)
			{
				filter.Values.Add(value);
			}
		}

		public static ClientSerializableFilter Load(SerializableFilter filter)
		{
			ClientSerializableFilter newFilter = new ClientSerializableFilter();

			//This is to fix a problem with filters that have a Name but no FilterText
			if (string.IsNullOrEmpty(filter.FilterText) && !string.IsNullOrEmpty(filter.Name))
			{
				filter.FilterText = filter.Name;
			}
			newFilter.FilterText = filter.FilterText;
			// The operator is sent as its enum name so that Save can parse it back.
			newFilter.Operator = filter.Operator.ToString();
			newFilter.PromptFlag = filter.PromptFlag;
			newFilter.AndFlag = filter.AndFlag;
			newFilter.GroupWithNextFlag = filter.GroupWithNextFlag;
			newFilter.GroupStartCnt = filter.GroupStartCnt;
			newFilter.GroupEndCnt = filter.GroupEndCnt;
			newFilter.Title = filter.Title;
				
			newFilter.Values = new List<string>();
			
			foreach (string value in filter.Values)
			{
				newFilter.Values.Add(value);
			}
			 
			return newFilter;
		}
	}

  
}
