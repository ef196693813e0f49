/*
 * Client-side transfer objects for the filter values, parameter values and prompt overrides of
 * composite reports. Each type has a parameterless constructor giving empty defaults and a
 * constructor that copies from the server-side API object. A Save method builds a fresh API object
 * back from it. The collection classes wrap a list and map each element in both directions,
 * keeping order. Filter and parameter values are converted through DataValue on the way to the
 * client, while Save writes the stored strings back unchanged.
 */
using System.Collections.Generic;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
	public class ClientCompositeFilterValue
	{
		public bool AddFilterWhenMissing;
		public string Name;
		public string Operator;
		public List<string> Values;
		/// <summary>
		/// Defaults to true; only the two copying constructors overwrite it.
		/// </summary>
		public bool IsAssignedValue = true;
		/// <summary>
		/// Starts at -1 and is copied unchanged between the client and API objects.
		/// </summary>
		public int ReportFilterIndex = -1;

		/// <summary>
		/// Empty filter: blank name, EqualTo operator, no values and AddFilterWhenMissing false.
		/// </summary>
		public ClientCompositeFilterValue()
		{
			Name = "";
			Operator = ClientHelper.FilterOperatorToString(wrFilterOperator.EqualTo);
			Values = new List<string>();
		}

		/// <summary>
		/// Turns each stored value into a culture-invariant string typed by the filter's column, so
		/// a date or number reads the same on the client whatever the server culture.
		/// </summary>
		public ClientCompositeFilterValue(PageInfo pageInfo, FilterValue filter)
		{
			AddFilterWhenMissing = filter.AddFilterWhenMissing;
			Name = filter.DisplayName;
			Operator = ClientHelper.FilterOperatorToString(filter.Operator);
			Values = new List<string>();
			ReportFilterIndex = filter.ReportFilterIndex;

			foreach (FilterValueItem item in filter.Values)
			{
				// Formulas have no column to take the data type from
				DataValue dataValue = new DataValue(pageInfo, Name[0] == '=' ? (int)wrDataType.String : pageInfo.SetupData.Entities.GetColumn(Name, false).FormatDataType);
				// A null item value becomes an empty string before conversion.
				dataValue.Value = item.Value == null ? "" : item.Value;
				Values.Add(dataValue.GetCultureInvariantValue(dataValue.Value));
			}

			IsAssignedValue = filter.IsAssignedValue;
		}

		/// <summary>
		/// Copies from the client filter type. Values refers to the same list instance rather than
		/// a copy, and AddFilterWhenMissing keeps its default of false.
		/// </summary>
		public ClientCompositeFilterValue(ClientFilterValue filter)
		{
			Name = filter.Name;
			Operator = filter.Operator;
			Values = filter.Values;
			IsAssignedValue = filter.IsAssignedValue;
			ReportFilterIndex = filter.ReportFilterIndex;
		}

		/// <summary>
		/// Writes the values back as the strings held here, with no reverse culture conversion, and
		/// builds a new FilterValue on each call.
		/// </summary>
		public FilterValue Save(PageInfo pageInfo)
		{
			FilterValue filter = new FilterValue(pageInfo);
			filter.DisplayName = Name;
			filter.Operator = ClientHelper.StringToFilterOperator(Operator);

			foreach (string value in Values)
			{
				FilterValueItem item = new FilterValueItem();
				item.Value = value;
				filter.Values.Add(item);
			}

			filter.AddFilterWhenMissing = AddFilterWhenMissing;
			filter.IsAssignedValue = IsAssignedValue;
			filter.ReportFilterIndex = ReportFilterIndex;
			return filter;
		}
	}

	public class ClientCompositeParameterValueCollection
	{
		public List<ClientCompositeParameterValue> Values;

		public ClientCompositeParameterValueCollection()
		{
			Values = new List<ClientCompositeParameterValue>();
		}

		/// <summary>
		/// Keeps the order of the incoming list, converting each entry through
		/// ClientCompositeParameterValue.
		/// </summary>
		public ClientCompositeParameterValueCollection(PageInfo pageInfo, List<ParameterValue> parameters)
		{
			Values = new List<ClientCompositeParameterValue>();
			foreach (ParameterValue parameter in parameters)
			{
				Values.Add(new ClientCompositeParameterValue(pageInfo, parameter));
			}
		}

		public List<ParameterValue> Save(PageInfo pageInfo)
		{
			List<ParameterValue> parameters = new List<ParameterValue>();
			foreach (ClientCompositeParameterValue value in Values)
			{
				parameters.Add(value.Save(pageInfo));
			}
			return parameters;
		}
	}

	public class ClientCompositeParameterValue
	{
		public string Name = "";
		public string Value = "";
		public string DisplayValue = "";
		public bool IsAssignedValue = true;

		public ClientCompositeParameterValue()
		{
		}

		/// <summary>
		/// Looks the parameter up by name in the setup data to get its data type. When found, Value
		/// holds the formatted value and DisplayValue the boolean display text. When not found,
		/// both stay empty. IsAssignedValue is copied in either case.
		/// </summary>
		public ClientCompositeParameterValue(PageInfo pageInfo, ParameterValue parameter)
		{
			Name = parameter.Name;
			Parameter setupParameter = pageInfo.SetupData.Parameters.GetParameter(Name, true);
			if (setupParameter != null)
			{
				DataValue dataValue = new DataValue(pageInfo, setupParameter.DataType);
				dataValue.Value = parameter.Value;
				Value = dataValue.FormattedDataValue;
				DisplayValue = dataValue.GetBooleanDisplayValue();
			}
			else
			{
				Value = "";
			}
			IsAssignedValue = parameter.IsAssignedValue;
		}

		/// <summary>
		/// A parameter missing from the setup data is saved with an empty Value and without
		/// DisplayValue or IsAssignedValue. A known one is copied field by field, so the saved
		/// Value is the formatted text, not the original raw value.
		/// </summary>
		public ParameterValue Save(PageInfo pageInfo)
		{
			if (pageInfo.SetupData.Parameters.GetParameter(Name, true) != null)
			{
				return new ParameterValue { Name = Name, Value = Value, DisplayValue = DisplayValue, IsAssignedValue = IsAssignedValue };
			}
			return new ParameterValue { Name = Name, Value = "" };
		}
	}

	public class ClientCompositeFilterPromptCollection
	{
		public List<ClientCompositeFilterPrompt> Values;

		public ClientCompositeFilterPromptCollection()
		{
			Values = new List<ClientCompositeFilterPrompt>();
		}

		/// <summary>
		/// One client prompt per override, in the same order.
		/// </summary>
		public ClientCompositeFilterPromptCollection(List<FilterPrompt> filterOverrides)
		{
			Values = new List<ClientCompositeFilterPrompt>();
			foreach (FilterPrompt filterOverride in filterOverrides)
			{
				Values.Add(new ClientCompositeFilterPrompt(filterOverride));
			}
		}

		/// <summary>
		/// Builds a new list on each call; pageInfo is passed on because each FilterPrompt is
		/// constructed with it.
		/// </summary>
		public List<FilterPrompt> Save(PageInfo pageInfo)
		{
			List<FilterPrompt> prompts = new List<FilterPrompt>();
			foreach (ClientCompositeFilterPrompt prompt in Values)
			{
				prompts.Add(prompt.Save(pageInfo));
			}
			return prompts;
		}
	}

	public class ClientCompositeFilterPrompt
	{
		public string Name;
		public string PromptText;

		public ClientCompositeFilterPrompt()
		{
			Name = "";
			PromptText = "";
		}

		public ClientCompositeFilterPrompt(FilterPrompt filterOverride)
		{
			Name = filterOverride.DisplayName;
			PromptText = filterOverride.PromptText;
		}

		public FilterPrompt Save(PageInfo pageInfo)
		{
			return new FilterPrompt(pageInfo) { DisplayName = Name, PromptText = PromptText };
		}
	}

	public class ClientCompositeParameterPromptCollection
	{
		public List<ClientCompositeParameterPrompt> Values;

		public ClientCompositeParameterPromptCollection()
		{
			Values = new List<ClientCompositeParameterPrompt>();
		}

		public ClientCompositeParameterPromptCollection(List<ParameterPrompt> parameterOverrides)
		{
			Values = new List<ClientCompositeParameterPrompt>();
			foreach (ParameterPrompt parameterOverride in parameterOverrides)
			{
				Values.Add(new ClientCompositeParameterPrompt(parameterOverride));
			}
		}

		/// <summary>
		/// Takes no page info because ParameterPrompt is built without one.
		/// </summary>
		public List<ParameterPrompt> Save()
		{
			List<ParameterPrompt> prompts = new List<ParameterPrompt>();
			foreach (ClientCompositeParameterPrompt prompt in Values)
			{
				prompts.Add(prompt.Save());
			}
			return prompts;
		}
	}

	public class ClientCompositeParameterPrompt
	{
		public string Name;
		public string PromptText;

		public ClientCompositeParameterPrompt()
		{
			Name = "";
			PromptText = "";
		}

		public ClientCompositeParameterPrompt(ParameterPrompt parameterOverride)
		{
			Name = parameterOverride.Name;
			PromptText = parameterOverride.PromptText;
		}

		public ParameterPrompt Save()
		{
			return new ParameterPrompt { Name = Name, PromptText = PromptText };
		}
	}
}
