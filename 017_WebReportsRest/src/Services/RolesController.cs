using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Linq;
using Newtonsoft.Json;
using WebReports.Api;
using WebReports.Api.Roles;
using WebReports.Api.Common;
using WebReports.Rest.Services.Accessors;
using System.ServiceModel;

namespace WebReports.Rest.Services
{
	/// <summary><see href="../../docs/resource_roles.htm">More Information</see></summary>
	[RESTErrorHandler]
	public class RolesController : Controller
	{
		/// <summary>
		/// Each accessor is created per controller instance, and every action in its region goes
		/// through it. Roles use rAccessor, settings use rsAccessor, entities use reAccessor,
		/// folders use rfAccessor and data object rows use rdorAccessor.
		/// </summary>
		private RoleAccessor rAccessor = new RoleAccessor();
		private RoleSettingsAccessor rsAccessor = new RoleSettingsAccessor();
		private RoleEntityAccessor reAccessor = new RoleEntityAccessor();
		private RoleFolderAccessor rfAccessor = new RoleFolderAccessor();
		private RoleDataObjectRowAccessor rdorAccessor = new RoleDataObjectRowAccessor();

		/// <summary>The name of this service.</summary>
		public static String ServiceName = "Roles";

		#region Roles
		
		/// <summary>
		/// Actions come in pairs. The plain name serves a single request identified by sid and
		/// returns an ActionResult. The "_Batch" name takes an Api object directly and returns the
		/// resource itself, leaving serialization to the batch caller.
		/// </summary>
		[ActionName("RolesHandler")]
		[HttpGet]
		public ActionResult ListRoles(string sid)
		{
			IList<RoleListItemResource> roles = rAccessor.AuthListResources(sid);

			RESTResponse.IndicateOk();

			return ControllerHelper.GetReturnData(roles);
		}

		[ActionName("RolesHandler_Batch")]
		[HttpGet]
		public IList<RoleListItemResource> ListRoles(Api.Api api)
		{
			IList<RoleListItemResource> roles = rAccessor.AuthListResources(api);

			RESTResponse.IndicateOk();

			return roles;
		}

		[ActionName("RolesHandler")]
		[HttpPost]
		public ActionResult CreateRole(string sid, RoleResource restRole)
		{
			// AuthCreateResource may replace restRole, so the returned object is the one whose Id
			// goes into the Created response and the body.
			restRole = rAccessor.AuthCreateResource(sid, restRole);			
			RESTResponse.IndicateCreated(ServiceName, restRole.Id);

			return ControllerHelper.GetReturnData(restRole);
		}

		[ActionName("RolesHandler_Batch")]
		[HttpPost]
		public RoleResource CreateRole(Api.Api api, RoleResource restRole)
		{
			// The batch create passes true as an extra argument, unlike the single-request create.
			restRole = rAccessor.AuthCreateResource(api, restRole, true);
			RESTResponse.IndicateCreated(ServiceName, restRole.Id);

			return restRole;
		}

		[ActionName("RolesHandlerID")]
		[HttpGet]
		public ActionResult GetRole(string sid, string id)
		{
			RoleResource role = this.rAccessor.AuthGetResource(sid, id);

			RESTResponse.IndicateOk();

			return ControllerHelper.GetReturnData(role);
		}

		[ActionName("RolesHandlerID_Batch")]
		[HttpGet]
		public RoleResource GetRole(Api.Api api, string id)
		{
			RoleResource role = this.rAccessor.AuthGetResource(api, id);

			RESTResponse.IndicateOk();

			return role;
		}

		[ActionName("RolesHandlerID")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRole(string sid, string id, RoleResource restRole)
		{
			// The last argument is isComplete. False (PATCH) changes only the fields the client
			// sent, while true (PUT) also resets fields left out to the server defaults.
			this.rAccessor.AuthSaveResource(sid, id, restRole, false);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerID_Batch")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRole(Api.Api api, string id, RoleResource restRole)
		{
			// The batch PATCH and DELETE set the status but return null. The batch caller takes
			// the status from RESTResponse, not from a result.
			this.rAccessor.AuthSaveResource(api, id, restRole, false);

			RESTResponse.IndicateNoContent();

			return null;
		}

		[ActionName("RolesHandlerID")]
		[HttpPut]
		public ActionResult UpdateRole(string sid, string id, RoleResource restRole)
		{
			this.rAccessor.AuthSaveResource(sid, id, restRole, true);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerID_Batch")]
		[HttpPut]
		public ActionResult UpdateRole(Api.Api api, string id, RoleResource restRole)
		{
			this.rAccessor.AuthSaveResource(api, id, restRole, true);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerID")]
		[HttpDelete]
		public ActionResult DeleteRole(string sid, string id)
		{
			this.rAccessor.AuthDeleteResource(sid, id);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerID_Batch")]
		[HttpDelete]
		public ActionResult DeleteRole(Api.Api api, string id)
		{
			this.rAccessor.AuthDeleteResource(api, id);

			RESTResponse.IndicateNoContent();

			return null;
		}

		#endregion Roles

		#region RoleSettings
		[ActionName("RolesHandlerIDSettings")]
		[HttpGet]
		public ActionResult GetRoleSettings(string sid, string id)
		{
			// Reads of settings, entities, folders and data object rows go through
			// UnAuthGetResource, while their saves go through AuthSaveResource.
			RoleSettingsResource roleSettings = this.rsAccessor.UnAuthGetResource(sid, id);

			RESTResponse.IndicateOk();

			return ControllerHelper.GetReturnData(roleSettings);
		}

		[ActionName("RolesHandlerIDSettings_Batch")]
		[HttpGet]
		public RoleSettingsResource GetRoleSettings(Api.Api api, string id)
		{
			RoleSettingsResource roleSettings = this.rsAccessor.UnAuthGetResource(api, id);

			RESTResponse.IndicateOk();

			return roleSettings;
		}

		[ActionName("RolesHandlerIDSettings")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRoleSettings(string sid, string id, RoleSettingsResource restRoleSettings)
		{
			// PATCH passes isComplete false, so only settings present in the request change.
			this.rsAccessor.AuthSaveResource(sid, id, restRoleSettings, false);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerIDSettings_Batch")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRoleSettings(Api.Api api, string id, RoleSettingsResource restRoleSettings)
		{
			this.rsAccessor.AuthSaveResource(api, id, restRoleSettings, false);

			RESTResponse.IndicateNoContent();

			return null;
		}

		[ActionName("RolesHandlerIDSettings")]
		[HttpPut]
		public ActionResult UpdateRoleSettings(string sid, string id, RoleSettingsResource restRoleSettings)
		{
			// PUT passes isComplete true, so settings missing from the request go back to their
			// server defaults.
			this.rsAccessor.AuthSaveResource(sid, id, restRoleSettings, true);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerIDSettings_Batch")]
		[HttpPut]
		public ActionResult UpdateRoleSettings(Api.Api api, string id, RoleSettingsResource restRoleSettings)
		{
			this.rsAccessor.AuthSaveResource(api, id, restRoleSettings, true);

			return RESTResponse.IndicateNoContent();
		}

		#endregion RoleSettings

		#region RoleEntities
		[ActionName("RolesHandlerIDEntities")]
		[HttpGet]
		public ActionResult GetRoleEntities(string sid, string id)
		{
			RoleEntityResourceCollection entities = this.reAccessor.UnAuthGetResource(sid, id);

			RESTResponse.IndicateOk();

			return ControllerHelper.GetReturnData(entities);
		}

		[ActionName("RolesHandlerIDEntities_Batch")]
		[HttpGet]
		public RoleEntityResourceCollection GetRoleEntities(Api.Api api, string id)
		{
			RoleEntityResourceCollection entities = this.reAccessor.UnAuthGetResource(api, id);

			RESTResponse.IndicateOk();

			return entities;
		}

		[ActionName("RolesHandlerIDEntities")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRoleEntities(string sid, string id, RoleEntityResourceCollection restEntities)
		{
			// PATCH merges the entity collection sent by the client into the role's existing
			// entity access.
			this.reAccessor.AuthSaveResource(sid, id, restEntities, false);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerIDEntities_Batch")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRoleEntities(Api.Api api, string id, RoleEntityResourceCollection restEntities)
		{
			this.reAccessor.AuthSaveResource(api, id, restEntities, false);

			RESTResponse.IndicateNoContent();

			return null;
		}

		[ActionName("RolesHandlerIDEntities")]
		[HttpPut]
		public ActionResult UpdateRoleEntities(string sid, string id, RoleEntityResourceCollection restEntities)
		{
			// PUT treats the sent entity collection as complete.
			this.reAccessor.AuthSaveResource(sid, id, restEntities, true);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerIDEntities_Batch")]
		[HttpPut]
		public ActionResult UpdateRoleEntities(Api.Api api, string id, RoleEntityResourceCollection restEntities)
		{
			this.reAccessor.AuthSaveResource(api, id, restEntities, true);

			return RESTResponse.IndicateNoContent();
		}
		#endregion RoleEntities

		#region RoleFolders
		[ActionName("RolesHandlerIDFolders")]
		[HttpGet]
		public ActionResult GetRoleFolders(string sid, string id)
		{
			RoleFolderResourceCollection folders = this.rfAccessor.UnAuthGetResource(sid, id);

			RESTResponse.IndicateOk();

			return ControllerHelper.GetReturnData(folders);
		}

		[ActionName("RolesHandlerIDFolders_Batch")]
		[HttpGet]
		public RoleFolderResourceCollection GetRoleFolders(Api.Api api, string id)
		{
			RoleFolderResourceCollection folders = this.rfAccessor.UnAuthGetResource(api, id);

			RESTResponse.IndicateOk();

			return folders;
		}

		[ActionName("RolesHandlerIDFolders")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRoleFolders(string sid, string id, RoleFolderResourceCollection restFolders)
		{
			// PATCH sends a partial folder collection, which is merged into the existing folder
			// access.
			this.rfAccessor.AuthSaveResource(sid, id, restFolders, false);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerIDFolders_Batch")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRoleFolders(Api.Api api, string id, RoleFolderResourceCollection restFolders)
		{
			this.rfAccessor.AuthSaveResource(api, id, restFolders, false);

			RESTResponse.IndicateNoContent();

			return null;
		}

		[ActionName("RolesHandlerIDFolders")]
		[HttpPut]
		public ActionResult UpdateRoleFolders(string sid, string id, RoleFolderResourceCollection restFolders)
		{
			// PUT treats the sent folder collection as the full set of folder access for the role.
			this.rfAccessor.AuthSaveResource(sid, id, restFolders, true);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerIDFolders_Batch")]
		[HttpPut]
		public ActionResult UpdateRoleFolders(Api.Api api, string id, RoleFolderResourceCollection restFolders)
		{
			this.rfAccessor.AuthSaveResource(api, id, restFolders, true);

			return RESTResponse.IndicateNoContent();
		}
		#endregion RoleFolders

		#region RoleDataObjectRows
		[ActionName("RolesHandlerIDDataObjectRows")]
		[HttpGet]
		public ActionResult GetRoleDataObjectRows(string sid, string id)
		{
			RoleDataObjectRowResourceCollection dataObjectRows = this.rdorAccessor.UnAuthGetResource(sid, id);

			RESTResponse.IndicateOk();

			return ControllerHelper.GetReturnData(dataObjectRows);
		}

		[ActionName("RolesHandlerIDDataObjectRows_Batch")]
		[HttpGet]
		public RoleDataObjectRowResourceCollection GetRoleDataObjectRows(Api.Api api, string id)
		{
			RoleDataObjectRowResourceCollection dataObjectRows = this.rdorAccessor.UnAuthGetResource(api, id);

			RESTResponse.IndicateOk();

			return dataObjectRows;
		}

		[ActionName("RolesHandlerIDDataObjectRows")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRoleDataObjectRows(string sid, string id, RoleDataObjectRowResourceCollection restDataObjectRows)
		{
			// PATCH sends a partial set of row filters, which is merged into the role's existing
			// filters.
			this.rdorAccessor.AuthSaveResource(sid, id, restDataObjectRows, false);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerIDDataObjectRows_Batch")]
		[AcceptVerbs("PATCH")]
		public ActionResult PatchRoleDataObjectRows(Api.Api api, string id, RoleDataObjectRowResourceCollection restDataObjectRows)
		{
			this.rdorAccessor.AuthSaveResource(api, id, restDataObjectRows, false);

			RESTResponse.IndicateNoContent();

			return null;
		}

		[ActionName("RolesHandlerIDDataObjectRows")]
		[HttpPut]
		public ActionResult UpdateRoleDataObjectRows(string sid, string id, RoleDataObjectRowResourceCollection restDataObjectRows)
		{
			// PUT treats the sent row filters as the complete set for the role.
			this.rdorAccessor.AuthSaveResource(sid, id, restDataObjectRows, true);

			return RESTResponse.IndicateNoContent();
		}

		[ActionName("RolesHandlerIDDataObjectRows_Batch")]
		[HttpPut]
		public ActionResult UpdateRoleDataObjectRows(Api.Api api, string id, RoleDataObjectRowResourceCollection restDataObjectRows)
		{
			this.rdorAccessor.AuthSaveResource(api, id, restDataObjectRows, true);

			return RESTResponse.IndicateNoContent();
		}
		#endregion RoleDataObjectRows
	}

	///<summary>Represents a Role. <see href="../../docs/resource_roles.htm">More Information</see></summary>
	public class RoleListItemResource : IClientResource
	{
		/// <summary>The Role ID.</summary>
		public String Id { get; set; }
	}

	/// <summary>Represents a Role.</summary>
	public class RoleResource : IClientResource
	{
		/// <summary>The Role ID.</summary>
		public String Id { get; set; }

		/// <summary>Determines whether the Role is the active one.</summary>
		public Nullable<Boolean> IsActive { get; set; }
	}

	/// <summary>Handles conversion between the server-side <see cref="WebReports.Api.Roles.Role"/> and its client-side counterpart.</summary>
	public class RoleAccessor : PrimaryResourceCollectionAccessor<WebReports.Api.Roles.Role, IList<RoleListItemResource>, RoleResource>
	{
		/// <summary>Creates a server resource from a client-side <see cref="RoleResource"/>.</summary>
		/// <param name="apiBase">The <see cref="Api" /> object that the server resource belongs to.</param>
		/// <param name="clientResource">The client-side resource to create the server resource from.</param>
		/// <param name="isAuthorized">Determines whether the created client-side resource should be sent with authorized fields or not.</param>
		/// <returns>A server-side <see cref="WebReports.Api.Roles.Role"/> populated from the <paramref name="clientResource"/>.</returns>
		protected override WebReports.Api.Roles.Role CreateApiResource(WebReports.Api.Api apiBase, RoleResource clientResource, Boolean isAuthorized)
		{
			// The Role is built with a null argument. Only Id and IsActive are copied from the
			// client here, and IsActive is left at its default when the client sent false.
			var apiResource = new WebReports.Api.Roles.Role(null);
			apiResource.Id = clientResource.Id;
			// A new role starts active unless the client sent IsActive = false. Sending nothing
			// counts as true, so a create with only an Id yields an active role.
			if (clientResource.IsActive == true || clientResource.IsActive == null)
			{
				apiResource.IsActive = true;
			}

			// The role is added to SetupData.Roles before Save runs, so Activate() in Save acts on
			// a role that is already in the collection. Save is called with isComplete false, so a
			// null IsActive is skipped here and the value set above is kept.
			apiBase.SetupData.Roles.Add(apiResource);
			this.Save(clientResource, apiResource, false, isAuthorized);

			return apiResource;
		}

		/// <summary>Finds and returns a server resource matching the client-side <paramref name="id"/>.</summary>
		/// <param name="apiBase">The <see cref="Api" /> object that the server resource belongs to.</param>
		/// <param name="id">The client-side resource ID of the server resource.</param>
		/// <param name="isAuthorized">Determines whether the fetched client-side resource should be sent with authorized fields or not.</param>
		/// <returns>A server-side <see cref="WebReports.Api.Roles.Role"/> matching the <paramref name="id"/>.</returns>
		protected override WebReports.Api.Roles.Role GetApiResource(WebReports.Api.Api apiBase, string id, Boolean isAuthorized)
		{
			// The lookup goes through apiBase.Roles, while creation adds to
			// apiBase.SetupData.Roles. Both the create path and this lookup rely on these being
			// the same collection.
			return apiBase.Roles.GetRole(id, false);
		}

		/// <summary>Deletes a server resource matching the client-side <paramref name="id"/>.</summary>
		/// <param name="apiBase">The <see cref="Api" /> object that the server resource belongs to.</param>
		/// <param name="id">The client-side resource ID of the server resource.</param>
		/// <param name="isAuthorized">Determines whether the deleted client-side resource script should be sent with authorized fields or not.</param>
		/// <returns>True if server-side deleted, else false.</returns>
		protected override Boolean DeleteApiResource(WebReports.Api.Api apiBase, string id, Boolean isAuthorized)
		{
			var apiResource = this.GetApiResource(apiBase, id, isAuthorized);
			// A missing role returns false and throws nothing, so the base accessor decides what
			// the client sees for an unknown id.
			if (apiResource == null)
			{
				return false;
			}

			// The role named by General.ActiveRoleId cannot be deleted, and the request ends with
			// a MethodNotAllowed REST exception. Other roles are removed even when their own
			// IsActive flag is set.
			if (apiBase.General.ActiveRoleId == apiResource.Id)
			{
				throw new LanvalinRestException(LanvalinRestExceptionId.MethodNotAllowed, "Cannot delete the active role");
			}

			apiBase.Roles.Remove(apiResource);

			return true;
		}

		/// <summary>Saves changes from a client-side resource to a server resource matching its ID.</summary>
		/// <param name="clientResource">The client-side resource to copy from.</param>
		/// <param name="apiResource">The server-side resource to copy into.</param>
		/// <param name="isComplete">Indicates whether the <paramref name="clientResource"/> is a complete representation of the resource, 
		/// and any properties not defined should be set to their respective server-defined defaults.</param>
		/// <param name="isAuthorized">Determines whether the saved client-side resource should be sent with authorized fields or not.</param>
		protected override void SaveApiResource(RoleResource clientResource, WebReports.Api.Roles.Role apiResource, Boolean isComplete, Boolean isAuthorized)
		{
			this.Save(clientResource, apiResource, isComplete, isAuthorized);
		}

		/// <summary>
		/// Applies a client RoleResource to a server Role for both create and save. IsActive is
		/// changed only when the request is complete (PUT or create) or the client sent IsActive.
		/// On a PATCH, null leaves the role as it is, while on a PUT null is treated like false.
		/// </summary>
		private void Save(RoleResource clientResource, WebReports.Api.Roles.Role apiResource, Boolean isComplete, Boolean isAuthorized)
		{
			if ((isComplete || (clientResource.IsActive != null)))
			{
				// True goes through Activate() rather than setting the flag, so any work that
				// method does to make this role the active one is kept. False only clears this
				// role's own flag.
				if (clientResource.IsActive == true)
				{
					apiResource.Activate();
				}
				else
				{
					apiResource.IsActive = false;
				}
			}
		}

		/// <summary>Creates a listing of client-side objects from a server-side <see cref="Api"/> object.</summary>
		/// <param name="apiBase">The <see cref="Api" /> object that the server resource belongs to.</param>
		/// <param name="isAuthorized">Determines whether the created client-side resource should be sent with authorized fields or not.</param>
		/// <param name="shouldInclude">Called for each record being processed. Allows records to be filtered out of the listing.</param>
		/// <returns>A listing of client-side <see cref="RoleListItemResource"/> objects populated from the <paramref name="apiBase"/>.</returns>
		protected override IList<RoleListItemResource> CreateClientListResources(WebReports.Api.Api apiBase, Boolean isAuthorized, Func<WebReports.Api.Roles.Role, Boolean, Boolean> shouldInclude)
		{
			// The shouldInclude filter is not applied here, so every role in apiBase.Roles is
			// listed. Only the Id is sent for each role, and IsActive is read through GetRole.
			var clientList = new List<RoleListItemResource>();

			foreach (var role in apiBase.Roles)
			{
				clientList.Add(new RoleListItemResource() { Id = role.Id });
			}

			return clientList;
		}

		/// <summary>Creates a client-side resource from a server-side <see cref="WebReports.Api.Roles.Role"/> object.</summary>
		/// <param name="apiResource">The server-side object to create the client-side resource from.</param>
		/// <param name="isAuthorized">Determines whether the created client-side resource should be sent with authorized fields or not.</param>
		/// <returns>A client-side <see cref="RoleResource"/> populated from the <paramref name="apiResource"/>.</returns>
		protected override RoleResource CreateClientResource(WebReports.Api.Roles.Role apiResource, Boolean isAuthorized)
		{
			// IsActive is copied as it stands on the server role, so a client always gets a
			// non-null value back.
			return new RoleResource()
			{
				Id = apiResource.Id,
				IsActive = apiResource.IsActive,
			};
		}
	}
	///<summary>Represents a Role. <see href="../../docs/resource_roles.htm#_Role">More Information</see></summary>
	[ModelBinder(typeof(RoleSettingsResourceBinder))]
	public class RoleSettingsResource : IClientResource
	{
		/// <summary>The ID of the role.</summary>
		public String Id { get; set; }
		/// <summary>The default report root folder used when defining or browsing reports.</summary>
		public String ReportPath { get; set; }
		/// <summary>The language file defining the multi-lingual word-set for this role.</summary>
		public String LanguageFile { get; set; }
		/// <summary>Specifies the hours and minutes that the server is offset from GMT time. This is used with Excel, PowerPoint HTML Days, Excel 2007, and Web renderings and for the Schedule Manager function.<para>(e.g. if the server is running on EST, the value is -5:00. In CET the value would be 1:00.)</para></summary>
		public Nullable<Decimal> ServerTimeZoneOffset { get; set; }
		/// <summary>Determines whether the user should see report filter values if they have them cached.</summary>
		public Nullable<Boolean> ReadFilterValues { get; set; }
		/// <summary>Number of seconds before the database will respond with a timeout error.</summary>
		public Nullable<Int32> DbTimeout { get; set; }
		/// <summary>Defines the viewing level for the Schedule Manger. Can be None, Owner, or All. If None is used, the user will not see the Schedule Manger. If Owner is used, the user will only see schedule events they created (or that have the same UserID and RoleID). If All is used, the user will see all scheduled events created by any user that has this Role assigned.</summary>
		public String ScheduleManagerViewLevel { get; set; }
		/// <summary>Sets the format of Date values in the Web renderers. (Does not affect export renderers.)</summary>
		public String DateFormat { get; set; }
		/// <summary>Sets the format of Time values in the Web renderers. (Does not affect export renderers.)</summary>
		public String TimeFormat { get; set; }
		/// <summary>Sets the format of Date/time values in the Web renderers. (Does not affect export renderers.)</summary>
		public String DateTimeFormat { get; set; }
		/// <summary>Specifies the 1000 separator character used in Web and Excel.</summary>
		public String SeparatorSymbol { get; set; }
		/// <summary>Specifies the $ value used as the Currency symbol in the Web and Excel.</summary>
		public String CurrencySymbol { get; set; }
		/// <summary>ShowGrid</summary>
		public Nullable<Boolean> ShowGrid { get; set; }
		/// <summary>ShowCrossTabReports</summary>
		public Nullable<Boolean> ShowCrossTabReports { get; set; }
		/// <summary>ShowCrossTabWizard</summary>
		public Nullable<Boolean> ShowCrossTabWizard { get; set; }
		/// <summary>ShowExpressReports</summary>
		public Nullable<Boolean> ShowExpressReports { get; set; }
		/// <summary>ShowExpressReportsGrouping</summary>
		public Nullable<Boolean> ShowExpressReportsGrouping { get; set; }
		/// <summary>ShowExpressReportsFormulas</summary>
		public Nullable<Boolean> ShowExpressReportsFormulas { get; set; }
		/// <summary>AllowReportCustomSQLObjects</summary>
		public Nullable<Boolean> AllowReportCustomSQLObjects { get; set; }
		/// <summary>ShowExpressReportsStyling</summary>
		public Nullable<Boolean> ShowExpressReportsStyling { get; set; }
		/// <summary>ShowExpressReportsThemes</summary>
		public Nullable<Boolean> ShowExpressReportsThemes { get; set; }
		/// <summary>ShowDashboardReports</summary>
		public Nullable<Boolean> ShowDashboardReports { get; set; }
		/// <summary>ShowChainedReports</summary>
		public Nullable<Boolean> ShowChainedReports { get; set; }
		/// <summary>ShowExpressViews</summary>
		public Nullable<Boolean> ShowExpressViews { get; set; }
		/// <summary>AllowExpressViewLiveEdit</summary>
		public Nullable<Boolean> AllowExpressViewLiveEdit { get; set; }
		/// <summary>ShowDashboardNewVisualizationButton</summary>
		public Nullable<Boolean> ShowDashboardNewVisualizationButton { get; set; }
		/// <summary>CacheVisibilityLevel</summary>
		public String CacheVisibilityLevel { get; set; }
		/// <summary>ShowStandardReports</summary>
		[Obsolete("This property has been replaced by ShowAdvancedReports")]
		public Nullable<Boolean> ShowStandardReports { get; set; }
		///<summary>ShowAdvancedReports</summary>
		public Nullable<Boolean> ShowAdvancedReports { get; set; }
		///<summary>ShowScheduleReports</summary>
		public Nullable<Boolean> ShowScheduleReports { get; set; }
		///<summary>ShowScheduleReportsManager</summary>
		public Nullable<Boolean> ShowScheduleReportsManager { get; set; }
		///<summary>ShowScheduleReportsEmail</summary>
		public Nullable<Boolean> ShowScheduleReportsEmail { get; set; }

		/// <summary>
		/// Specifies the decimal separator character used in Web and Excel.
		/// </summary>
		public string DecimalSymbol { get; set; }
	}

	/// <summary>
	/// Binds a role's settings: MVC's binder has no conversion of a JSON integer (ServerTimeZoneOffset -5) to the decimal, and
	/// leaves the setting out.
	/// </summary>
	public class RoleSettingsResourceBinder : DefaultModelBinder
	{
		protected override void BindProperty(ControllerContext controllerContext, ModelBindingContext bindingContext,
			System.ComponentModel.PropertyDescriptor propertyDescriptor)
		{
			ValueProviderResult value = bindingContext.ValueProvider.GetValue(CreateSubPropertyName(bindingContext.ModelName, propertyDescriptor.Name));
			if (propertyDescriptor.Name == "ServerTimeZoneOffset" && value != null && (value.RawValue is int || value.RawValue is long))
			{
				((RoleSettingsResource)bindingContext.Model).ServerTimeZoneOffset = Convert.ToDecimal(value.RawValue);
				return;
			}
			base.BindProperty(controllerContext, bindingContext, propertyDescriptor);
		}
	}
}
