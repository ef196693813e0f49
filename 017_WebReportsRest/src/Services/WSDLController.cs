/*
 * Builds and returns a fixed, human-readable catalog of the REST services for clients to browse.
 * The single GET action, printWSDL, creates one ActionSummary per endpoint and describes its verb,
 * URL template, URL parameters, input type and output type as literal strings. It then groups the
 * summaries into one ServiceContainer per service and passes the array of containers to
 * ControllerHelper.GetReturnData, the same helper ReportsController uses to build its responses.
 * Nothing is read from routing or reflection and nothing is cached, so each request rebuilds the
 * same 76 entries across 10 services, and the catalog changes only when these literals are edited.
 */
using System.Web.Mvc;

namespace WebReports.Rest.Services
{
    /// <summary>
    /// Controller for the WSDL resource
    /// </summary>
    [RESTErrorHandler]
    public class WSDLController : Controller
    {
        /// <summary>
        /// Prints the repository of functions available through the API.
        /// </summary>
        [HttpGet]
        public ActionResult printWSDL()
        {
            // List endpoint for Functions; like most entries, it names the GET on the bare
            // collection URL, and it is the only one in this service with an optional "filter" URL
            // parameter. The "{baseURL}" token is not replaced here, so clients receive it as
            // literal text and must put their own base address in its place. Input and Output are
            // type names given as plain text, and no check ties them to real classes.
            ActionSummary FunctionsGetFuncByFilter = new ActionSummary()
            {
                Description = "Retrieve the functions for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Functions",
                URL_Parameters = "sid [required], filter [optional]",
                Input = "none",
                Output = "FunctionListItemResource"
            };
            // Creation entry. It posts to the collection URL with no {id}, because the new
            // function has no id yet, and the Output names the created resource that comes back to
            // the caller.
            ActionSummary FunctionsPost = new ActionSummary()
            {
                Description = "Create a new function.",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/Functions",
                URL_Parameters = "sid [required]",
                Input = "FunctionResource",
                Output = "FunctionResource"
            };
            // Single-item read. The "{id}" token in URL_Template marks a path segment, while the
            // session id travels as the "sid" URL parameter rather than in the path, as in every
            // entry except the Sessions ones.
            ActionSummary FunctionsGet = new ActionSummary()
            {
                Description = "Retrieve a single function for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Functions/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "FunctionResource"
            };
            // Patch entry. Its description gives the partial-update rule for clients: any property
            // left out of the FunctionResource body keeps its current value.
            ActionSummary FunctionsPatch = new ActionSummary()
            {
                Description = "Update a single function for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Functions/{id}",
                URL_Parameters = "sid [required]",
                Input = "FunctionResource",
                Output = "none"
            };
            // Put entry, the full-replacement counterpart to the patch above. Properties left out
            // revert to their defaults instead of being kept, so clients should send the complete
            // resource.
            ActionSummary FunctionsPut = new ActionSummary()
            {
                Description = "Update a single function for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Functions/{id}",
                URL_Parameters = "sid [required]",
                Input = "FunctionResource",
                Output = "none"
            };
            // Delete entry. "none" in both Input and Output tells clients that neither a body nor
            // a response payload is described for this call.
            ActionSummary FunctionsDel = new ActionSummary()
            {
                Description = "Delete a single function for a previously created session.",
                HTTP_Verb = "DELETE",
                URL_Template = "{baseURL}/Functions/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "none"
            };
            // Groups the six Function summaries under the "Functions" service name. The order of
            // the Actions array is the order clients see: list, create, read, patch, put, delete.
            // The other collection-style services repeat this layout.
            ServiceContainer FunctionsResource = new ServiceContainer()
            {
                ServiceName = "Functions",
                Actions = new ActionSummary[]
                {
                    FunctionsGetFuncByFilter,
                    FunctionsPost,
                    FunctionsGet,
                    FunctionsPatch,
                    FunctionsPut,
                    FunctionsDel
                }
            };

            // List endpoint for Joins. Its optional URL parameter is "entity" rather than the
            // Functions "filter", and its Output has an array suffix showing that a list of items
            // is returned.
            ActionSummary JoinsGetFuncByFilter = new ActionSummary()
            {
                Description = "Retrieve the joins for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Joins",
                URL_Parameters = "sid [required], entity [optional]",
                Input = "none",
                Output = "JoinListItemResource[]"
            };
            // Join creation entry. It takes a JoinResource body on the collection URL and
            // describes the created JoinResource as the response.
            ActionSummary JoinsPost = new ActionSummary()
            {
                Description = "Create a new join.",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/Joins",
                URL_Parameters = "sid [required]",
                Input = "JoinResource",
                Output = "JoinResource"
            };
            // Reads one join addressed by the {id} path segment within the session given by "sid".
            ActionSummary JoinsGet = new ActionSummary()
            {
                Description = "Retrieve a single join for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Joins/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "JoinResource"
            };
            // Join patch entry. Unlike the Functions patch, its Output names a JoinResource, so
            // clients are told to expect the updated join back.
            ActionSummary JoinsPatch = new ActionSummary()
            {
                Description = "Update a single join for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Joins/{id}",
                URL_Parameters = "sid [required]",
                Input = "JoinResource",
                Output = "JoinResource"
            };
            // Join put entry. It is described as a full replacement, where missing properties
            // return to defaults, and it has no response body.
            ActionSummary JoinsPut = new ActionSummary()
            {
                Description = "Update a single join for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Joins/{id}",
                URL_Parameters = "sid [required]",
                Input = "JoinResource",
                Output = "none"
            };
            // Deletes one join by {id}; no body is described in either direction.
            ActionSummary JoinsDel = new ActionSummary()
            {
                Description = "Delete a single join for a previously created session.",
                HTTP_Verb = "DELETE",
                URL_Template = "{baseURL}/Joins/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "none"
            };
            // Bundles the six Join summaries in the same list, create, read, patch, put, delete
            // order used for Functions.
            ServiceContainer JoinsResource = new ServiceContainer()
            {
                ServiceName = "Joins",
                Actions = new ActionSummary[]
                {
                    JoinsGetFuncByFilter,
                    JoinsPost,
                    JoinsGet,
                    JoinsPatch,
                    JoinsPut,
                    JoinsDel
                }
            };

            // Settings is a single resource with no collection and no {id} segment, so its
            // URL_Template ends at "/Settings" and it has only read, patch and put entries.
            ActionSummary SettingsGet = new ActionSummary()
            {
                Description = "Retrieve the general settings of the configuration",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Settings",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "SettingsResource"
            };
            // Patch for the session's configuration settings. Properties left out of the
            // SettingsResource body are left unchanged.
            ActionSummary SettingsPatch = new ActionSummary()
            {
                Description = "Update the general properties of the configuration as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Settings",
                URL_Parameters = "sid [required]",
                Input = "SettingsResource",
                Output = "none"
            };
            // Put for the configuration settings. Properties left out revert to defaults, so a
            // partial body here resets the settings that were not sent.
            ActionSummary SettingsPut = new ActionSummary()
            {
                Description = "Update the general properties of the configuration in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Settings",
                URL_Parameters = "sid [required]",
                Input = "SettingsResource",
                Output = "none"
            };
            // The Settings group has three actions, with no create or delete, which matches a
            // singleton resource.
            ServiceContainer SettingsResource = new ServiceContainer()
            {
                ServiceName = "Settings",
                Actions = new ActionSummary[]
                {
                    SettingsGet,
                    SettingsPatch,
                    SettingsPut
                }
            };

            // List endpoint for Entities. Unlike Functions and Joins it has no optional filter
            // parameter; "sid" is its only URL parameter.
            ActionSummary EntitiesGetFuncByFilter = new ActionSummary()
            {
                Description = "Retrieve the entities for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Entities",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "EntityListItemResource[]"
            };
            // Entity creation entry. It takes an EntityResource body on the collection URL and,
            // unlike most creation entries, its Output is "none".
            ActionSummary EntitiesPost = new ActionSummary()
            {
                Description = "Create a new parameter.",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/Entities",
                URL_Parameters = "sid [required]",
                Input = "EntityResource",
                Output = "none"
            };
            // Reads one entity addressed by {id} and describes an EntityResource as the response.
            ActionSummary EntitiesGet = new ActionSummary()
            {
                Description = "Retrieve a single entity for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Entities/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "EntityResource"
            };
            // Entity patch. Properties left out of the body keep their values and no response body
            // is described.
            ActionSummary EntitiesPatch = new ActionSummary()
            {
                Description = "Update a single entity for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Entities/{id}",
                URL_Parameters = "sid [required]",
                Input = "EntityResource",
                Output = "none"
            };
            // Entity put. It is a full replacement with defaults restored for properties that are
            // left out.
            ActionSummary EntitiesPut = new ActionSummary()
            {
                Description = "Update a single entity for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Entities/{id}",
                URL_Parameters = "sid [required]",
                Input = "EntityResource",
                Output = "none"
            };
            // Deletes one entity by {id} on the Entities URL, with no body in either direction.
            ActionSummary EntitiesDel = new ActionSummary()
            {
                Description = "Delete a single parameter for a previously created session.",
                HTTP_Verb = "DELETE",
                URL_Template = "{baseURL}/Entities/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "none"
            };

            // First of the nested Fields entries. Fields live under one entity, so the template
            // chains the entity {id} with "/Fields", and later entries add a second placeholder
            // {fid} for the field itself.
            ActionSummary EntitiesGetFieldsFuncByFilter = new ActionSummary()
            {
                Description = "Retrieve the fields for a single entity for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Entities/{id}/Fields",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "EntityFieldListItemResource[]"
            };
            // Reads one field. Both {id} (the owning entity) and {fid} (the field) must be filled
            // in; for example, entity "Orders" and field "Total" give
            // {baseURL}/Entities/Orders/Fields/Total.
            ActionSummary EntitiesFieldGet = new ActionSummary()
            {
                Description = "Retrieve a single field for a single entity for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Entities/{id}/Fields/{fid}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "EntityFieldResource"
            };
            // Field patch. Properties left out of the EntityFieldResource body stay unchanged.
            ActionSummary EntitiesFieldPatch = new ActionSummary()
            {
                Description = "Update a single field for a single entity for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Entities/{id}/Fields/{fid}",
                URL_Parameters = "sid [required]",
                Input = "EntityFieldResource",
                Output = "none"
            };
            // Field put. It replaces the whole field definition, and omitted properties revert to
            // defaults. The Fields sub-resource has no create or delete entries, so fields can
            // only be listed, read and updated here.
            ActionSummary EntitiesFieldPut = new ActionSummary()
            {
                Description = "Update a single field for a single entity for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Entities/{id}/Fields/{fid}",
                URL_Parameters = "sid [required]",
                Input = "EntityFieldResource",
                Output = "none"
            };
            // The Entities group holds ten actions: the six entity actions, then the four nested
            // field actions appended after them. The nested actions are listed under "Entities"
            // and not as their own service, so clients find them only by their longer URL
            // templates.
            ServiceContainer EntitiesResource = new ServiceContainer()
            {
                ServiceName = "Entities",
                Actions = new ActionSummary[]
                {
                    EntitiesGetFuncByFilter,
                    EntitiesPost,
                    EntitiesGet,
                    EntitiesPatch,
                    EntitiesPut,
                    EntitiesDel,

                    //Embedded Fields Resource
                    EntitiesGetFieldsFuncByFilter,
                    EntitiesFieldGet,
                    EntitiesFieldPatch,
                    EntitiesFieldPut
                }
            };

            // List endpoint for ServerEvents, which takes only the "sid" URL parameter.
            ActionSummary ServerEventsGetFuncByFilter = new ActionSummary()
            {
                Description = "Retrieve the server events for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/ServerEvents",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "ServerEventListItemResource"
            };
            // Server event creation entry. The created ServerEventResource is described as the
            // response.
            ActionSummary ServerEventsPost = new ActionSummary()
            {
                Description = "Create a new server event.",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/ServerEvents",
                URL_Parameters = "sid [required]",
                Input = "ServerEventResource",
                Output = "ServerEventResource"
            };
            // Single server event read by {id}. Its Output is given as "none", and the text is
            // passed to clients exactly as written here.
            ActionSummary ServerEventsGet = new ActionSummary()
            {
                Description = "Retrieve a single server event for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/ServerEvents/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "none"
            };
            // Server event patch. Omitted properties keep their current values.
            ActionSummary ServerEventsPatch = new ActionSummary()
            {
                Description = "Update a single server event for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/ServerEvents/{id}",
                URL_Parameters = "sid [required]",
                Input = "ServerEventResource",
                Output = "none"
            };
            // Server event put. Omitted properties revert to defaults, and the Output string is
            // sent to clients exactly as written here.
            ActionSummary ServerEventsPut = new ActionSummary()
            {
                Description = "Update a single server event for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/ServerEvents/{id}",
                URL_Parameters = "sid [required]",
                Input = "ServerEventResource",
                Output = "non"
            };
            // Deletes one server event by {id}.
            ActionSummary ServerEventsDel = new ActionSummary()
            {
                Description = "Delete a single server event for a previously created session.",
                HTTP_Verb = "DELETE",
                URL_Template = "{baseURL}/ServerEvents/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "none"
            };
            // Bundles the six ServerEvents summaries in the standard collection order.
            ServiceContainer ServerEventsResource = new ServiceContainer()
            {
                ServiceName = "ServerEvents",
                Actions = new ActionSummary[]
                {
                    ServerEventsGetFuncByFilter,
                    ServerEventsPost,
                    ServerEventsGet,
                    ServerEventsPatch,
                    ServerEventsPut,
                    ServerEventsDel
                }
            };

            // List endpoint for DataSources. The array suffix on the Output marks a list response.
            ActionSummary DataSourcesGetFuncByFilter = new ActionSummary()
            {
                Description = "Retrieve the data sources for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/DataSources",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "DataSourceListItemResource[]"
            };
            // Data source creation entry. It returns the created DataSourceResource.
            ActionSummary DataSourcesPost = new ActionSummary()
            {
                Description = "Create a new data source.",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/DataSources",
                URL_Parameters = "sid [required]",
                Input = "DataSourceResource",
                Output = "DataSourceResource"
            };
            // Reads one data source by {id}.
            ActionSummary DataSourcesGet = new ActionSummary()
            {
                Description = "Retrieve a single data source for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/DataSources/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "DataSourceResource"
            };
            // Data source patch. Omitted properties are left unchanged and no response body is
            // described.
            ActionSummary DataSourcesPatch = new ActionSummary()
            {
                Description = "Update a single data source for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/DataSources/{id}",
                URL_Parameters = "sid [required]",
                Input = "DataSourceResource",
                Output = "none"
            };
            // Data source put, a full replacement with defaults for omitted properties. The Input
            // type name is shown to clients exactly as written here.
            ActionSummary DataSourcesPut = new ActionSummary()
            {
                Description = "Update a single data source for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/DataSources/{id}",
                URL_Parameters = "sid [required]",
                Input = "DaraSourceResource",
                Output = "none"
            };
            // Deletes one data source by {id}.
            ActionSummary DataSourcesDel = new ActionSummary()
            {
                Description = "Delete a single data source for a previously created session.",
                HTTP_Verb = "DELETE",
                URL_Template = "{baseURL}/DataSources/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "none"
            };
            // Bundles the six DataSources summaries in the standard collection order.
            ServiceContainer DataSourcesResource = new ServiceContainer()
            {
                ServiceName = "DataSources",
                Actions = new ActionSummary[]
                {
                    DataSourcesGetFuncByFilter,
                    DataSourcesPost,
                    DataSourcesGet,
                    DataSourcesPatch,
                    DataSourcesPut,
                    DataSourcesDel
                }
            };

            // Session creation. Per its own description, this is the one entry whose
            // URL_Parameters do not require "sid", because clients call it to obtain a session;
            // both the "config" parameter and the body are marked optional. Every other entry
            // assumes a sid from this call.
            ActionSummary SessionsPost = new ActionSummary()
            {
                Description = "Create a new session within the Lanvalin Application.  This is the only URL that doesn't require a session id in some form.",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/Sessions",
                URL_Parameters = "config [optional]",
                Input = "SessionResource [optional]",
                Output = "SessionResource"
            };
            // Sessions are addressed by {sid} in the path rather than by a "sid" query parameter
            // plus {id}. This template differs from the other services, so the same value appears
            // in both places in the URL_Parameters description.
            ActionSummary SessionsGet = new ActionSummary()
            {
                Description = "Retrieve the session information for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Sessions/{sid}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "SessionResource"
            };
            // Session patch. The SessionResource body is marked required, and the updated
            // SessionResource is described as the response.
            ActionSummary SessionsPatch = new ActionSummary()
            {
                Description = "Update the session information for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Sessions/{sid}",
                URL_Parameters = "sid [required]",
                Input = "SessionResource [required]",
                Output = "SessionResource"
            };
            // Session put. It needs a full SessionResource, reverts omitted properties to defaults
            // and returns the resulting SessionResource.
            ActionSummary SessionsPut = new ActionSummary()
            {
                Description = "Update the session information for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Sessions/{sid}",
                URL_Parameters = "sid [required]",
                Input = "SessionResource [required]",
                Output = "SessionResource"
            };
            // Session delete. Unlike the other delete entries, its Output names a SessionResource
            // rather than "none".
            ActionSummary SessionsDelete = new ActionSummary()
            {
                Description = "Delete the session information for a previously created session.",
                HTTP_Verb = "DELETE",
                URL_Template = "{baseURL}/Sessions/{sid}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "SessionResource"
            };
            // The Sessions group has five actions. It has no list entry, since sessions are
            // reached only by their own {sid}.
            ServiceContainer SessionsResource = new ServiceContainer()
            {
                ServiceName = "Sessions",
                Actions = new ActionSummary[]
                {
                    SessionsPost,
                    SessionsGet,
                    SessionsPatch,
                    SessionsPut,
                    SessionsDelete
                }
            };

            // List endpoint for Parameters. The local name differs in spelling from the others in
            // this group, and the Actions array below refers to it by that same name.
            ActionSummary ParmetersGetFuncByFilter = new ActionSummary()
            {
                Description = "Retrieve the parameters for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Parameters",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "ParameterListItemResource[]"
            };
            // Parameter creation entry. It returns the created ParameterResource.
            ActionSummary ParametersPost = new ActionSummary()
            {
                Description = "Create a new parameter.",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/Parameters",
                URL_Parameters = "sid [required]",
                Input = "ParameterResource",
                Output = "ParameterResource"
            };
            // Reads one parameter by {id}.
            ActionSummary ParametersGet = new ActionSummary()
            {
                Description = "Retrieve a single parameter for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Parameters/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "ParameterResource"
            };
            // Parameter patch. Omitted properties keep their current values.
            ActionSummary ParametersPatch = new ActionSummary()
            {
                Description = "Update a single parameter for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Parameters/{id}",
                URL_Parameters = "sid [required]",
                Input = "ParameterResource",
                Output = "none"
            };
            // Parameter put. Omitted properties revert to defaults.
            ActionSummary ParametersPut = new ActionSummary()
            {
                Description = "Update a single parameter for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Parameters/{id}",
                URL_Parameters = "sid [required]",
                Input = "ParameterResource",
                Output = "none"
            };
            // Deletes one parameter by {id}.
            ActionSummary ParametersDel = new ActionSummary()
            {
                Description = "Delete a single parameter for a previously created session.",
                HTTP_Verb = "DELETE",
                URL_Template = "{baseURL}/Parameters/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "none"
            };
            // Bundles the six Parameters summaries in the standard collection order.
            ServiceContainer ParametersResource = new ServiceContainer()
            {
                ServiceName = "Parameters",
                Actions = new ActionSummary[]
                {
                    ParmetersGetFuncByFilter,
                    ParametersPost,
                    ParametersGet,
                    ParametersPatch,
                    ParametersPut,
                    ParametersDel
                }
            };

            // List endpoint for Roles. Its Output type name has no array suffix, unlike the Joins
            // or Entities lists.
            ActionSummary RolesGetFuncByFilter = new ActionSummary()
            {
                Description = "Retrieve the roles for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Roles",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "RoleListItemResource"
            };
            // Role creation entry. It returns the created RoleResource.
            ActionSummary RolesPost = new ActionSummary()
            {
                Description = "Create a new role.",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/Roles",
                URL_Parameters = "sid [required]",
                Input = "RoleResource",
                Output = "RoleResource"
            };
            // Reads one role by {id}.
            ActionSummary RolesGet = new ActionSummary()
            {
                Description = "Retrieve a single role for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Roles/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "RoleResource"
            };
            // Role patch. Omitted properties keep their current values.
            ActionSummary RolesPatch = new ActionSummary()
            {
                Description = "Update a single role for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Roles/{id}",
                URL_Parameters = "sid [required]",
                Input = "RoleResource",
                Output = "none"
            };
            // Role put. Omitted properties revert to defaults.
            ActionSummary RolesPut = new ActionSummary()
            {
                Description = "Update a single role for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Roles/{id}",
                URL_Parameters = "sid [required]",
                Input = "RoleResource",
                Output = "none"
            };
            // Deletes one role by {id}.
            ActionSummary RolesDel = new ActionSummary()
            {
                Description = "Delete a single role for a previously created session.",
                HTTP_Verb = "DELETE",
                URL_Template = "{baseURL}/Roles/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "none"
            };

            // First of four role sub-resources, each with a fixed path segment after the role {id}
            // and three actions (get, patch, put). This one covers the role's settings.
            ActionSummary RolesGetSettings = new ActionSummary()
            {
                Description = "Retrieve the settings for a single role for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Roles/{id}/Settings",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "RoleSettingsResource"
            };
            // Patch for role settings. Properties left out of the RoleSettingsResource body are
            // not changed.
            ActionSummary RolesSettingsPatch = new ActionSummary()
            {
                Description = "Update the settings for a single role for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Roles/{id}/Settings",
                URL_Parameters = "sid [required]",
                Input = "RoleSettingsResource",
                Output = "none"
            };
            // Put for role settings. It is a full replacement, with defaults for anything omitted.
            ActionSummary RolesSettingsPut = new ActionSummary()
            {
                Description = "Update the settings for a single role for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Roles/{id}/Settings",
                URL_Parameters = "sid [required]",
                Input = "RoleSettingsResource",
                Output = "none"
            };

            // Entity-security sub-resource of a role. It is read and written as a single
            // collection resource rather than item by item, so it has no {fid}-style second
            // placeholder.
            ActionSummary RolesGetEntities = new ActionSummary()
            {
                Description = "Retrieve the entity security for a single role for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Roles/{id}/Entities",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "RoleEntityResourceCollection"
            };
            // Patch for a role's entity security. Omitted properties inside the collection are
            // left alone.
            ActionSummary RolesEntitiesPatch = new ActionSummary()
            {
                Description = "Update the entity security for a single role for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Roles/{id}/Entities",
                URL_Parameters = "sid [required]",
                Input = "RoleEntityResourceCollection",
                Output = "none"
            };
            // Put for a role's entity security. Omitted properties revert to defaults, so clients
            // should send the whole collection.
            ActionSummary RolesEntitiesPut = new ActionSummary()
            {
                Description = "Update the entity security for a single role for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Roles/{id}/Entities",
                URL_Parameters = "sid [required]",
                Input = "RoleEntityResourceCollection",
                Output = "none"
            };

            // Folder-security sub-resource of a role. It follows the same get, patch, put pattern
            // with a collection resource type.
            ActionSummary RolesGetFolders = new ActionSummary()
            {
                Description = "Retrieve the folder security for a single role for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Roles/{id}/Folders",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "RoleFolderResourceCollection"
            };
            // Patch for a role's folder security, using partial-update semantics.
            ActionSummary RolesFoldersPatch = new ActionSummary()
            {
                Description = "Update the folder security for a single role for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Roles/{id}/Folders",
                URL_Parameters = "sid [required]",
                Input = "RoleFolderResourceCollection",
                Output = "none"
            };
            // Put for a role's folder security, using full-replacement semantics.
            ActionSummary RolesFoldersPut = new ActionSummary()
            {
                Description = "Update the folder security for a single role for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Roles/{id}/Folders",
                URL_Parameters = "sid [required]",
                Input = "RoleFolderResourceCollection",
                Output = "none"
            };

            // Data-object-row security for a role. The local name is shorter than its patch and
            // put companions, but the URL segment "DataObjectRows" is the same for all three.
            ActionSummary RolesGetRows = new ActionSummary()
            {
                Description = "Retrieve the data object row security for a single role for a previously created session.",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Roles/{id}/DataObjectRows",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "RoleDataObjectRowResourceCollection"
            };
            // Patch for a role's row security, using partial-update semantics.
            ActionSummary RolesDataObjectRowsPatch = new ActionSummary()
            {
                Description = "Update the data object row security for a single role for a previously created session as a patch. If a property is not specified, it will not be changed.",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Roles/{id}/DataObjectRows",
                URL_Parameters = "sid [required]",
                Input = "RoleDataObjectRowResourceCollection",
                Output = "none"
            };
            // Put for a role's row security, using full-replacement semantics.
            ActionSummary RolesDataObjectRowsPut = new ActionSummary()
            {
                Description = "Update the data object row security for a single role for a previously created session in its entirety. If a property is not specified, it will revert to its original and default value.",
                HTTP_Verb = "PUT",
                URL_Template = "{baseURL}/Roles/{id}/DataObjectRows",
                URL_Parameters = "sid [required]",
                Input = "RoleDataObjectRowResourceCollection",
                Output = "none"
            };
            // The Roles group is the largest, with 18 actions: six core role actions, then three
            // for each of the four sub-resources (6 + 4 × 3 = 18). They are listed in settings,
            // entities, folders, rows order, so that order is what clients see.
            ServiceContainer RolesResource = new ServiceContainer()
            {
                ServiceName = "Roles",
                Actions = new ActionSummary[]
                {
                    RolesGetFuncByFilter,
                    RolesPost,
                    RolesGet,
                    RolesPatch,
                    RolesPut,
                    RolesDel,

                    RolesGetSettings,
                    RolesSettingsPatch,
                    RolesSettingsPut,

                    RolesGetEntities,
                    RolesEntitiesPatch,
                    RolesEntitiesPut,

                    RolesGetFolders,
                    RolesFoldersPatch,
                    RolesFoldersPut,

                    RolesGetRows,
                    RolesDataObjectRowsPatch,
                    RolesDataObjectRowsPut
                }
            };

            // List endpoint for schedules. Its Output has an array suffix on a collection type
            // name, and the text is passed through exactly as written here.
            ActionSummary SchedulesGetList = new ActionSummary()
            {
                Description = "Retrieves the list of scheduled reports",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Schedules",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "ScheduleListItemResourceCollection[]"
            };
            // Reads one scheduled report by {id}. Schedules use ScheduleDetails as both their read
            // and write shape.
            ActionSummary SchedulesGetFiltered = new ActionSummary()
            {
                Description = "Retrieve the information for a scheduled report",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Schedules/{id}",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "ScheduleDetails"
            };
            // Creates a schedule from a ScheduleDetails body and describes the created
            // ScheduleDetails as the response.
            ActionSummary SchedulesPost = new ActionSummary()
            {
                Description = "Create a new scheduled report",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/Schedules",
                URL_Parameters = "sid [required]",
                Input = "ScheduleDetails",
                Output = "ScheduleDetails"
            };
            // Schedule modification. Schedules have a patch entry but no put entry, so only the
            // partial-update verb is listed for them.
            ActionSummary SchedulesPatch = new ActionSummary()
            {
                Description = "Modify an existing scheduled report",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Schedules/{id}",
                URL_Parameters = "sid [required]",
                Input = "ScheduleDetails",
                Output = "none"
            };
            // Schedule delete. Unlike the other delete entries, its Input names ScheduleDetails
            // rather than "none".
            ActionSummary SchedulesDel = new ActionSummary()
            {
                Description = "Delete an existing scheduled report",
                HTTP_Verb = "DELETE",
                URL_Template = "{baseURL}/Schedules/{id}",
                URL_Parameters = "sid [required]",
                Input = "ScheduleDetails",
                Output = "none"
            };
            // Flush action. It uses POST on the fixed segment "flush", which sits at the same path
            // depth as a schedule {id}, and describes the schedule list as its response.
            ActionSummary SchedulesFlush = new ActionSummary()
            {
                Description = "Flush completed and deleted scheduled reports",
                HTTP_Verb = "POST",
                URL_Template = "{baseURL}/Schedules/flush",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "ScheduleListItemResourceCollection[]"
            };
            // Reads the filters of one schedule. The sub-path segment is lower-case "filters",
            // unlike the capitalised sub-paths in the Roles and Entities services.
            ActionSummary SchedulesFiltersGet = new ActionSummary()
            {
                Description = "Retrieves the list of filters on the schedule",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Schedules/{id}/filters",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "ScheduleFilterItem[]"
            };
            // Replaces or updates a schedule's filter list from a ScheduleFilterItem array. Only
            // patch is described for this sub-resource.
            ActionSummary SchedulesFiltersPatch = new ActionSummary()
            {
                Description = "Updates the list of filters on the schedule",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Schedules/{id}/filters",
                URL_Parameters = "sid [required]",
                Input = "ScheduleFilterItem[]",
                Output = "none"
            };
            // Reads the parameters of one schedule, under the lower-case "parameters" segment.
            ActionSummary SchedulesParametersGet = new ActionSummary()
            {
                Description = "Retrieves the list of parameters on the schedule",
                HTTP_Verb = "GET",
                URL_Template = "{baseURL}/Schedules/{id}/parameters",
                URL_Parameters = "sid [required]",
                Input = "none",
                Output = "ScheduleParameter[]"
            };
            // Updates a schedule's parameters from a ScheduleParameter array, again with patch
            // only.
            ActionSummary SchedulesParametersPatch = new ActionSummary()
            {
                Description = "Updates the list of parameters on the schedule",
                HTTP_Verb = "PATCH",
                URL_Template = "{baseURL}/Schedules/{id}/parameters",
                URL_Parameters = "sid [required]",
                Input = "ScheduleParameter[]",
                Output = "none"
            };
            // Bundles the ten Schedules summaries: list, read, create, modify, delete, flush, then
            // two actions each for filters and parameters.
            ServiceContainer SchedulesResource = new ServiceContainer
            {
                ServiceName = "Schedules",
                Actions = new ActionSummary[]
                {
                    SchedulesGetList,
                    SchedulesGetFiltered,
                    SchedulesPost,
                    SchedulesPatch,
                    SchedulesDel,
                    SchedulesFlush,
                    SchedulesFiltersGet,
                    SchedulesFiltersPatch,
                    SchedulesParametersGet,
                    SchedulesParametersPatch
                }
            };

            // Returns the catalog of ten service groups in this fixed order. Adding a service
            // means building its ServiceContainer above and inserting it here; otherwise it never
            // appears in the output.
            return ControllerHelper.GetReturnData(new ServiceContainer[]
                {
                    FunctionsResource,
                    JoinsResource,
                    SettingsResource,
                    EntitiesResource,
                    ServerEventsResource,
                    DataSourcesResource,
                    SessionsResource,
                    ParametersResource,
                    RolesResource,
                    SchedulesResource
                });
        }
    }

    /// <summary>
    /// Holds one service group for the catalog: a service name and its ordered actions. It has no
    /// behavior and is only filled in by printWSDL.
    /// </summary>
    public class ServiceContainer
    {
        /// <summary>
        /// Group label shown to clients, matching the first URL segment after {baseURL} in each of
        /// its actions.
        /// </summary>
        public string ServiceName { get; set; }
        /// <summary>
        /// Ordered action descriptions. The array order set in printWSDL is the display order, and
        /// nested sub-resource actions share the same flat array.
        /// </summary>
        public ActionSummary[] Actions { get; set; }
    }

    /// <summary>
    /// Describes one endpoint with free-text strings only. Nothing here is parsed or checked, so
    /// wrong values pass through to clients unchanged.
    /// </summary>
    public class ActionSummary
    {
        /// <summary>
        /// Comma-separated list of query parameters, each marked "[required]" or "[optional]".
        /// </summary>
        public string URL_Parameters { get; set; }
        /// <summary>
        /// Name of the request body type, or "none" when no body is described.
        /// </summary>
        public string Input { get; set; }
        /// <summary>
        /// HTTP method name in upper case, such as "GET" or "PATCH".
        /// </summary>
        public string HTTP_Verb { get; set; }
        /// <summary>
        /// Path template that starts with the literal "{baseURL}" token, with placeholders such as
        /// {id}, {fid} or {sid} for path segments.
        /// </summary>
        public string URL_Template { get; set; }
        /// <summary>
        /// Readable summary. For patch and put entries it also states the partial versus
        /// full-replacement rule.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Name of the response type, or "none" when no response body is described.
        /// </summary>
        public string Output { get; set; }
    }
}
