/*
 * Client-side transfer objects for report columns, custom options, entity lists and sort settings.
 * The Save methods write client state back, either by replacing a collection on pageInfo.Report or
 * by returning a new API collection.
 */
using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientReportColumn
	{
		public int Width;
		public bool IsVisible;
		public string Header;
		public string Label;
		public string SortBy;
	}

	public class ClientReportOptionsCustomValue
	{
		public string Id;
		public string Value;

		public CustomOptionValue Save()
		{
			return new CustomOptionValue { Id = Id, Value = Value };
		}
	}

	public class ClientReportOptionsCustom
	{
		public List<ClientReportOptionsCustomValue> Options;

		public ClientReportOptionsCustom()
		{
			Options = new List<ClientReportOptionsCustomValue>();
		}

		/// <summary>
		/// Clears the report's custom option values first, so afterwards they match the Options
		/// list exactly, in order.
		/// </summary>
		public void Save(PageInfo pageInfo)
		{
			pageInfo.Report.CustomOptionValues.Clear();
			foreach (ClientReportOptionsCustomValue option in Options)
			{
				pageInfo.Report.CustomOptionValues.Add(option.Save());
			}
		}

		public static ClientReportOptionsCustom Load(PageInfo pageInfo)
		{
			return new ClientReportOptionsCustom();
		}
	}

	public class ClientEntities : List<string>
	{
		public ClientEntities()
		{
		}

		public ClientEntities(EntityCollection entities)
		{
			foreach (Entity entity in entities)
			{
				Add(entity.Name);
			}
		}

		/// <summary>
		/// Resolves each stored entity name back against the setup data's entities, in list order.
		/// </summary>
		public EntityCollection Save(PageInfo pageInfo)
		{
			EntityCollection entities = new EntityCollection();
			foreach (string name in this)
			{
				entities.Add(pageInfo.SetupData.Entities.GetEntity(name, false, true), true);
			}
			return entities;
		}
	}

	public class ClientReportDynamicSorts
	{
		public bool ShowSorts;
		public List<ClientReportSort> Sorts;

		public ClientReportDynamicSorts()
		{
		}

		/// <summary>
		/// Takes the current report's interactive-sort flag and its sorts, in order.
		/// </summary>
		public ClientReportDynamicSorts(PageInfo pageInfo)
		{
			ShowSorts = pageInfo.Report.ShowInteractiveSorts;
			Sorts = new List<ClientReportSort>();
			foreach (Sort sort in pageInfo.Report.Sorts)
			{
				Sorts.Add(new ClientReportSort(sort, false));
			}
		}

		/// <summary>
		/// Replaces the report's sorts wholesale. Sorts must be set first, because the
		/// parameterless constructor leaves it null.
		/// </summary>
		public void Save(PageInfo pageInfo)
		{
			pageInfo.Report.ShowInteractiveSorts = ShowSorts;
			pageInfo.Report.Sorts.Clear();
			foreach (ClientReportSort sort in Sorts)
			{
				pageInfo.Report.Sorts.Add(sort.Save(pageInfo));
			}
		}
	}

	public class ClientReportNames : List<string>
	{
	}

	public class ClientDashboardExternalFilters
	{
		public List<ClientExternalFilter> Filters;
	}
}
