/*
 * Maps report parameters between the API's setup data and REST parameter resources for create,
 * read, delete, update and listing. Create and update both go through the private Save, where
 * isComplete decides whether absent fields get defaults or are left alone. Hidden parameters are
 * withheld from callers without authorization, and IsHidden is only read or written for authorized
 * ones. The private ParameterType enum is the text form of the data type in both directions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
	public class ParameterAccessor : PrimaryResourceCollectionAccessor<Parameter, IList<ParameterListItemResource>, ParameterResource>
	{
		/// <summary>
		/// Save parses DataType text into this enum case-insensitively, so "date" and "DATE" both
		/// select Date.
		/// </summary>
		private enum ParameterType
		{
			String = 0,
			Date = 1,
			Integer = 2,
			Decimal = 3
		}

		public ParameterAccessor()
		{
		}

		protected override WebReports.Api.Common.Parameter CreateApiResource(WebReports.Api.Api apiBase, ParameterResource clientResource, bool isAuthorized)
		{
            if (String.IsNullOrEmpty(clientResource.Id))
                throw new LanvalinRestException(LanvalinRestExceptionId.MissingResourceId, "Parameter POST must contain an Id");

			// Checked before NewParameter so an existing Id is reported as a conflict instead of
			// being created a second time.
			if (apiBase.SetupData.Parameters.GetParameter(clientResource.Id, true) != null)
				throw new LanvalinRestException(LanvalinRestExceptionId.ResourceConflict, "A Parameter with the given Id already exists.");
			WebReports.Api.Common.Parameter parameter = apiBase.SetupData.Parameters.NewParameter(clientResource.Id);
			// Starts empty; the partial Save below replaces it only when the client sent a
			// non-blank Value.
			parameter.Value = "";
			Save(clientResource, parameter, false, isAuthorized);
			return parameter;
		}

		protected override WebReports.Api.Common.Parameter GetApiResource(WebReports.Api.Api apiBase, String id, bool isAuthorized)
		{
			Parameter parameter = apiBase.SetupData.Parameters.GetItem(id, true);
			// A hidden parameter looks not found (null) to callers without authorization.
			if (!isAuthorized && parameter.IsHidden)
				return null;
			return parameter;
		}

		protected override bool DeleteApiResource(WebReports.Api.Api apiBase, String id, bool isAuthorized)
		{
			// Going through GetApiResource means an unauthorized caller gets false for a hidden
			// parameter, as if the Id did not exist.
			Parameter parameter = GetApiResource(apiBase, id, isAuthorized);
			if (parameter == null)
				return false;
			apiBase.Parameters.Remove(parameter);
			return true;
		}

		protected override void SaveApiResource(ParameterResource clientResource, WebReports.Api.Common.Parameter apiResource, bool isComplete, bool isAuthorized)
		{
			Save(clientResource, apiResource, isComplete, isAuthorized);
		}

		private void Save(ParameterResource clientResource, WebReports.Api.Common.Parameter apiResource, bool isComplete, bool isAuthorized)
		{
			// On a complete save a missing DataType becomes String. Enum.Parse throws
			// ArgumentException for text naming no member, and it also accepts numeric text, so
			// "2" selects Integer.
			if (isComplete || clientResource.DataType != null)
			{
				switch ((clientResource.DataType == null) ? ParameterType.String : ((ParameterType) Enum.Parse(typeof(ParameterType), clientResource.DataType, true)))
				{
					case ParameterType.Date :
						apiResource.DataType = DataType.Date;
						break;
					case ParameterType.Decimal :
						apiResource.DataType = DataType.Decimal;
						break;
					case ParameterType.Integer :
						apiResource.DataType = DataType.Integer;
						break;
					case ParameterType.String :
						apiResource.DataType = DataType.String;
						break;
				}
			}
			// On a partial save blank text counts as absent; on a complete save a null or blank
			// value replaces the stored one.
			if (isComplete || !String.IsNullOrWhiteSpace(clientResource.PromptText))
				apiResource.PromptText = clientResource.PromptText;
			if (isComplete || !String.IsNullOrWhiteSpace(clientResource.Value))
				apiResource.Value = clientResource.Value;
			// On a complete save a missing IsHidden makes the parameter hidden (true), not
			// visible.
			if (isAuthorized)
			{
				if (isComplete || clientResource.IsHidden != null)
					apiResource.IsHidden = (clientResource.IsHidden == null) || clientResource.IsHidden.Value;
			}
		}
		protected override IList<ParameterListItemResource> CreateClientListResources(WebReports.Api.Api apiBase, bool isAuthorized, Func<Parameter, bool, bool> shouldInclude)
		{
			List<ParameterListItemResource> resources = new List<ParameterListItemResource>();
			// List items carry only the Id; shouldInclude gets isAuthorized so it can filter on
			// visibility.
			foreach (Parameter parameter in apiBase.Parameters)
			{
				if (shouldInclude.Invoke(parameter, isAuthorized))
					resources.Add(new ParameterListItemResource { Id = parameter.Id });
			}
			return resources;
		}

		protected override ParameterResource CreateClientResource(WebReports.Api.Common.Parameter apiResource, bool isAuthorized)
		{
            // Internal parameters are refused for every caller; hidden ones only for callers
            // without authorization.
            if (apiResource.IsInternal || (!isAuthorized && apiResource.IsHidden))
				throw new LanvalinRestException(LanvalinRestExceptionId.UnAuthorized);
			ParameterResource resource = new ParameterResource {Id = apiResource.Id};
			// Any DataType other than the three listed is reported as String.
			switch (apiResource.DataType)
			{
				case DataType.Date :
					resource.DataType = ParameterType.Date.ToString();
					break;
				case DataType.Decimal :
					resource.DataType = ParameterType.Decimal.ToString();
					break;
				case DataType.Integer :
					resource.DataType = ParameterType.Integer.ToString();
					break;
				default :
					resource.DataType = ParameterType.String.ToString();
					break;
			}
			resource.PromptText = apiResource.PromptText;
			resource.Value = apiResource.Value;
			if (isAuthorized)
				resource.IsHidden = apiResource.IsHidden;
			return resource;
		}
	}
}
