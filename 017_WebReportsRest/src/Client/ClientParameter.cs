/*
 * Converts report parameters between the API's Parameter objects and plain client-side objects. A
 * ClientParameterValue is filled from a Parameter. ClientParameterValueList holds a set of them:
 * Save builds a fresh ParameterCollection from them, and UpdateParameterValues writes values back
 * into the parameters already set up on a PageInfo. ClientReportLevelParameter turns itself into a
 * Parameter through its own Save.
 */
using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Reports;
namespace WebReports.Rest.Client
{
	public class ClientParameterValueList
	{
		public List<ClientParameterValue> Values = new List<ClientParameterValue>();
		/// <summary>
		/// Flattens the report lists of all values into one list, keeping only the first report
		/// seen for each Id. Order follows Values, then each value's Reports. For example, value A
		/// with reports 1 and 2 and value B with reports 2 and 3 give 1, 2, 3, where the 2 is A's
		/// object. A new list is built on every read.
		/// </summary>
		public List<ClientParameterValueReport> Reports
		{
			get
			{
				List<ClientParameterValueReport> list = new List<ClientParameterValueReport>();
				foreach (ClientParameterValue current in this.Values)
				{
					using (List<ClientParameterValueReport>.Enumerator enumerator2 = current.Reports.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							ClientParameterValueReport report = enumerator2.Current;
							// Duplicates are judged by Id alone, so a later report with the same
							// Id but a different Name or DisplayText is dropped.
							if (!list.Exists((ClientParameterValueReport r) => r.Id == report.Id))
							{
								list.Add(report);
							}
						}
					}
				}
				return list;
			}
		}
		public ParameterCollection Save(PageInfo pageInfo)
		{
			var parameterCollection = new ParameterCollection();
			foreach (ClientParameterValue current in Values)
			{
				// The client keeps DataType as an int, so it is cast back to the API enum here.
				// Values are added in list order through AddOrReplace.
				parameterCollection.AddOrReplace( new Parameter(current.Name, current.Value, false, false, current.DisplayValue)
				{
					IsEnabled = current.isEnabled,
					DisplayDataType = current.DisplayDataType,
					DataType = (WebReports.Api.DataType)current.DataType
				});
			}
			return parameterCollection;
		}
		public void UpdateParameterValues(PageInfo pageInfo)
		{
			foreach (ClientParameterValue current in this.Values)
			{
				// Values whose Name matches no set-up parameter are skipped. Only Value and
				// DisplayValue are written back; flags such as isEnabled and the data types are
				// not.
				Parameter item = pageInfo.SetupData.Parameters.GetItem(current.Name, true);
				if (item != null)
				{
					item.DisplayValue = current.DisplayValue;
					item.Value = current.Value;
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
	public class ClientParameterValue
	{
		public int Id;
		public string Name;
		public string Description;
		public int DataType;
		public int DisplayDataType;
		public string DropdownSqlStmt = "";
		public string StoredProcParams;
		public List<string> DependentParameters;
		public string Value;
		public string DisplayValue;
		public bool isEnabled = true;
		public bool IsAssignedValue = true;
		public List<ReportFilterCollection.EditCtrlValue> MappedValues;
		public bool ShowDropdown;
		public bool HasDefaultValue = true;
		public bool IsReportLevelParameter;
		public List<ClientParameterValueReport> Reports = new List<ClientParameterValueReport>();
		public ClientParameterValue()
		{
		}
		/// <summary>
		/// Id is a fresh number from Utilities.GetGuidInt, not the parameter's own Id, which
		/// becomes Name instead. Value takes the culture-invariant form. Reports stays empty and
		/// MappedValues stays null.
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
	public class ClientReportLevelParameter
	{
		public string Id;
		public int DataType;
		public string Value;
		public bool Prompt;
		public string PromptText;
		public bool IsHidden;
		public ClientReportLevelParameter() { }
		public ClientReportLevelParameter(string id, int dataType, string value, bool prompt, string promptText, bool hidden)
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
			// Id is passed to the constructor and also set again in the initializer, together with
			// the prompt fields.
			return new Parameter(this.DataType, this.Value, this.Id) { Id = Id, Prompt = Prompt, PromptText = PromptText, IsHidden = IsHidden };
		}
	}
}
