/*
 * Exposes custom and built-in formula functions over REST. FunctionsController maps each HTTP verb
 * to a pair of actions, and every action delegates to one FunctionAccessor. One action of each
 * pair takes a session id and wraps its result through ControllerHelper.GetReturnData; the _Batch
 * one takes an Api object and returns plain values. The accessor wraps each function in a
 * FunctionPackage holding either a UdfFunction from the Api or an entry from a static list of
 * built-in names with argument bounds. Lookups and listings try custom functions before built-ins,
 * and only custom functions can be saved or deleted.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Web.Mvc;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
	/// <summary>
	/// RESTErrorHandler applies to every action. Exceptions the accessor throws, such as
	/// LanvalinRestException from Save, leave these actions without being caught here.
	/// </summary>
	[RESTErrorHandler]
	public class FunctionsController : Controller
	{
        /// <summary>
        /// One accessor per controller instance; the built-in list it reads is static and shared by
        /// all instances.
        /// </summary>
        FunctionAccessor fAccessor = new FunctionAccessor();
        /// <summary>
        /// Passed to IndicateCreated together with the new function's id when a function is
        /// created.
        /// </summary>
        public static string ServiceName = "Functions";

        #region # "Core" Functions Web Service Methods

        /// <summary>
        /// Lists all functions in the api, both custom
        /// and built-in
        /// </summary>
        /// <param name="sid">Session id</param>
        /// <param name="filter">When supplied, only resources that match the filter will be returned. A comma delimited list can be used to specify multiple filter parameters.</param>
        /// <returns>List of functions in the api</returns>
        [HttpGet]
        [ActionName("FunctionsHandler")]
		public ActionResult ListFunctions(string sid, string filter)
		{
		    // Only a filter equal to 'custom', ignoring case, drops built-ins, which are
		    // recognized by a null CustomFunction. Any other value keeps every function, including
		    // null and a comma-separated list such as 'custom,x'. The predicate ignores the
		    // isAuthorized flag it receives.
		    var returns = fAccessor.UnAuthListResources(sid, delegate(FunctionAccessor.FunctionPackage x, bool isAuthorized)
		        {
		            if (string.Compare(filter, "custom", true) == 0 && x.CustomFunction == null)
		                return false;
		            return true;
		        });
            // The status is set before the response body is built from the listed items.
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(returns);
		}

        /// <summary>
        /// Lists all functions in the api, both custom
        /// and built-in
        /// </summary>
        /// <param name="api">Api Object</param>
        /// <param name="filter">When supplied, only resources that match the filter will be returned. A comma delimited list can be used to specify multiple filter parameters.</param>
        /// <returns>List of functions in the api</returns>
        [HttpGet]
        [ActionName("FunctionsHandler_Batch")]
		public IList<FunctionListItemResource> ListFunctions(Api.Api api, string filter)
		{
		    // Same filter rule as the session variant: 'Custom' in any case keeps only custom
		    // functions, and anything else keeps all.
		    var returns = fAccessor.UnAuthListResources(api, delegate(FunctionAccessor.FunctionPackage x, bool isAuthorized)
		        {
		            if (string.Compare(filter, "custom", true) == 0 && x.CustomFunction == null)
		                return false;
		            return true;
		        });
            RESTResponse.IndicateOk();
            return returns;
		}

        [HttpPost]
        [ActionName("FunctionsHandler")]
		public ActionResult CreateFunction(string sid, FunctionResource restFunction)
		{
		    // The accessor returns the created resource, and its Id supplies the location reported
		    // by IndicateCreated.
		    restFunction = fAccessor.AuthCreateResource(sid, restFunction);

            RESTResponse.IndicateCreated(ServiceName, new[] { restFunction.Id });
            return ControllerHelper.GetReturnData(restFunction);
		}

        [HttpPost]
        [ActionName("FunctionsHandler_Batch")]
        public FunctionResource CreateFunction(Api.Api api, FunctionResource restFunction)
        {
            // Same create as the session variant, run against an Api the caller already holds; the
            // returned resource is the result.
            restFunction = fAccessor.AuthCreateResource(api, restFunction, true);

            RESTResponse.IndicateCreated(ServiceName, new[] { restFunction.Id });
            return restFunction;
        }

        [HttpGet]
        [ActionName("FunctionsHandlerID")]
		public ActionResult GetFunction(string sid, string id)
		{
		    // GetApiResource tries custom functions before built-ins, so a custom function named
		    // like a built-in is what this returns.
		    var restFunction = fAccessor.UnAuthGetResource(sid, id);
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(restFunction);
		}

        [HttpGet]
        [ActionName("FunctionsHandlerID_Batch")]
        public FunctionResource GetFunction(Api.Api api, string id)
        {
            // Same lookup order as the session variant: the custom function wins over a built-in
            // of the same name.
            var restFunction = fAccessor.UnAuthGetResource(api, id);
            RESTResponse.IndicateOk();
            return restFunction;
        }

        [AcceptVerbs("PATCH")]
        [ActionName("FunctionsHandlerID")]
		public ActionResult PatchFunction(string sid, string id, FunctionResource restFunction)
		{
		    // Passing false makes this a partial update: blank strings and null lists in the body
		    // leave stored values as they are.
		    fAccessor.AuthSaveResource(sid, id, restFunction, false);
            return RESTResponse.IndicateNoContent();
		}

        [AcceptVerbs("PATCH")]
        [ActionName("FunctionsHandlerID_Batch")]
        public ActionResult PatchFunction(Api.Api api, string id, FunctionResource restFunction)
        {
            fAccessor.AuthSaveResource(api, id, restFunction, false);
            RESTResponse.IndicateNoContent();

            // The batch caller gets no result object; the status is set through RESTResponse.
            return null;
        }

        [HttpPut]
        [ActionName("FunctionsHandlerID")]
		public ActionResult UpdateFunction(string sid, string id, FunctionResource restFunction)
		{
		    // Passing true makes this a full replace: fields missing from the body clear stored
		    // ones, e.g. a body without Namespaces empties the namespace list.
		    fAccessor.AuthSaveResource(sid, id, restFunction, true);
            return RESTResponse.IndicateNoContent();
		}

        [HttpPut]
        [ActionName("FunctionsHandlerID_Batch")]
        public FunctionResource UpdateFunction(Api.Api api, string id, FunctionResource restFunction)
        {
            // Full replace, as in the session variant; the batch caller gets null back.
            fAccessor.AuthSaveResource(api, id, restFunction, true);

            return null;
        }

        [HttpDelete]
        [ActionName("FunctionsHandlerID")]
		public ActionResult DeleteFunction(string sid, string id)
		{
		    // Only custom functions can be removed; for a built-in id or an unknown id,
		    // DeleteApiResource reports false.
		    fAccessor.AuthDeleteResource(sid, id);
            return RESTResponse.IndicateNoContent();
		}

        [HttpDelete]
        [ActionName("FunctionsHandlerID_Batch")]
        public ActionResult DeleteFunction(Api.Api api, string id)
        {
            fAccessor.AuthDeleteResource(api, id);
            RESTResponse.IndicateNoContent();

            return null;
        }
        #endregion
    }

    /// <summary>
    /// A list entry carries only the function name, for custom and built-in functions alike.
    /// </summary>
    public class FunctionListItemResource : IClientResource
    {
        public string Id { set; get; }
    }

    /// <summary>
    /// Nullable members let a partial save tell an omitted value from a supplied one. MinArgs and
    /// MaxArgs are filled only for built-ins, and IsCustom only for authorized reads.
    /// </summary>
    public class FunctionResource : IClientResource
    {
        public string Id { set; get; }
        public string Description { set; get; }
        public int? MinArgs { get; set; }
        public int? MaxArgs { get; set; }

        public string Language { set; get; }
        public List<string> Namespaces { set; get; }
        public List<string> References { set; get; }
        public string ProgramCode { set; get; }
        public bool? IsCustom { get; set; }
    }

    public class FunctionAccessor : PrimaryResourceCollectionAccessor<FunctionAccessor.FunctionPackage, IList<FunctionListItemResource>, FunctionResource>
    {
        //the built-in functions
        private static List<FunctionResource> BuiltInFunctions;

        /// <summary>
        /// Each package built here sets exactly one of CustomFunction or BuiltInFunction; the
        /// controller's filter and CreateClientResource tell the two kinds apart by which one is
        /// null.
        /// </summary>
        public class FunctionPackage
        {
            /// <summary>
            /// Used by CreateClientResource to reach the language dictionary for built-in
            /// descriptions.
            /// </summary>
            public Api.Api Api;
            public UdfFunction CustomFunction;
            public FunctionResource BuiltInFunction;
        }

        /// <summary>
        /// Runs once, before the type is first used, so every instance sees the same filled list.
        /// </summary>
        static FunctionAccessor()
        {
            BuiltInFunctions = CreateBuiltInFunctions();
        }

        /// <summary>
        /// The new function is named by the client Id and filled by a partial Save, so only
        /// non-blank fields and non-null lists are applied, and without authorization only
        /// Description. Afterwards it is appended to the Api's CustomFunctions.
        /// </summary>
        protected override FunctionPackage CreateApiResource(Api.Api apiBase, FunctionResource clientResource, bool isAuthorized)
        {
            var package = new FunctionPackage()
                {
                    Api = apiBase,
                    CustomFunction = new UdfFunction()
                };

            package.CustomFunction.Name = clientResource.Id;

            //use post behavior, as this is a create
            Save(clientResource, package, false, isAuthorized);
            //add this custom function
            apiBase.CustomFunctions.Add(package.CustomFunction);
            return package;
        }

        protected override FunctionPackage GetApiResource(Api.Api apiBase, string id, bool isAuthorized)
        {
            // The id is first looked up among the Api's setup functions.
            var customFunction = apiBase.SetupData.Functions.GetItem(id);
            if (customFunction != null)
            {
                return new FunctionPackage()
                    {
                        Api = apiBase,
                        CustomFunction = customFunction
                    };
            }

            // Built-ins match by ordinal, case-sensitive comparison, so 'abs' finds no built-in
            // while 'Abs' does. If the Api defines a custom 'Abs', the lookup above already
            // returned it. No match at all returns null.
            foreach (var x in BuiltInFunctions)
            {
                if (x.Id == id)
                {
                    return new FunctionPackage()
                        {
                            Api = apiBase,
                            BuiltInFunction = x
                        };
                }
            }

            return null;
        }

        /// <summary>
        /// Looks only at the Api's custom functions, so built-ins cannot be deleted; false means no
        /// custom function has this id.
        /// </summary>
        protected override bool DeleteApiResource(Api.Api apiBase, string id, bool isAuthorized)
        {
            var item = apiBase.SetupData.Functions.GetItem(id);
            if (item == null)
                return false;

            apiBase.SetupData.Functions.Remove(item);

            return true;
        }

        protected override void SaveApiResource(FunctionResource clientResource, FunctionPackage apiResource, bool isComplete, bool isAuthorized)
        {
            Save(clientResource, apiResource, isComplete, isAuthorized);
        }

        /// <summary>
        /// Without authorization only Description can change, and Language, Namespaces, References
        /// and ProgramCode in the request are ignored without error. On a partial save,
        /// whitespace-only strings count as not supplied.
        /// </summary>
        private void Save(FunctionResource clientResource, FunctionPackage apiResource, bool isComplete, bool isAuthorized)
        {
            //can't modify a built-in function
            if (apiResource.CustomFunction == null)
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidResourceId);

            // On a complete save a null Description clears the stored one.
            if (isComplete || !string.IsNullOrWhiteSpace(clientResource.Description))
            {
                apiResource.CustomFunction.Description = clientResource.Description;
            }

            if (isAuthorized)
            {
                if (isComplete || !string.IsNullOrWhiteSpace(clientResource.Language))
                {
                    apiResource.CustomFunction.Language = clientResource.Language;
                }

                // A supplied list replaces the stored one in full, and an empty list clears it. On
                // a complete save a null list also clears it.
                if (isComplete || clientResource.Namespaces != null)
                {
                    apiResource.CustomFunction.Namespaces.Clear();
                    if (clientResource.Namespaces != null)
                        apiResource.CustomFunction.Namespaces.AddRange(clientResource.Namespaces);
                }

                if (isComplete || clientResource.References != null)
                {
                    apiResource.CustomFunction.References.Clear();
                    if (clientResource.References != null)
                        apiResource.CustomFunction.References.AddRange(clientResource.References);
                }

                // ProgramCode follows the same rule as Language: a blank value clears it only on a
                // complete save.
                if (isComplete || !string.IsNullOrWhiteSpace(clientResource.ProgramCode))
                {
                    apiResource.CustomFunction.ProgramCode = clientResource.ProgramCode;
                }
            }
        }
		
		/// <summary>
		/// Custom functions are listed before built-ins, each in its source order; a custom
		/// function that shares a built-in's name appears twice, once for each kind.
		/// </summary>
		protected override IList<FunctionListItemResource> CreateClientListResources(Api.Api apiBase, bool isAuthorized, Func<FunctionPackage, bool, bool> shouldInclude)
		{
		    var resources = new List<FunctionListItemResource>();

            //first add all custom functions
            foreach(var x in apiBase.SetupData.Functions)
            {
                var y = new FunctionPackage()
                    {
                        Api = apiBase,
                        CustomFunction = x
                    };

                // shouldInclude receives the whole package, so a predicate can tell custom from
                // built-in by which member is set.
                if (shouldInclude(y, isAuthorized))
                {
                    resources.Add(new FunctionListItemResource()
                        {
                            Id = y.CustomFunction.Name
                        });
                }
            }

            //next add all built-in functions
            foreach (var x in BuiltInFunctions)
            {
                var y = new FunctionPackage()
                {
                    Api = apiBase,
                    BuiltInFunction = x
                };

                if (shouldInclude(y, isAuthorized))
                {
                    resources.Add(new FunctionListItemResource()
                    {
                        Id = y.BuiltInFunction.Id
                    });
                }
            }

            return resources;
		}
		
		protected override FunctionResource CreateClientResource(FunctionPackage apiResource, bool isAuthorized)
		{
		    // The language dictionary is loaded before any lookup, since built-in descriptions
		    // come from it.
		    apiResource.Api.PageInfo.LoadLanguageDict();

		    FunctionResource resource;
		    if (apiResource.BuiltInFunction != null)
		    {
                // A built-in's description is read from the dictionary under 'FormulaEditor'
                // followed by its Id, e.g. 'FormulaEditorAbs', and its Html text is used.
                resource = new FunctionResource()
                {
                    Id = apiResource.BuiltInFunction.Id,
                    Description = apiResource.Api.PageInfo.LanguageDict.GetInfo("FormulaEditor" + apiResource.BuiltInFunction.Id, false).Html, 
                    MinArgs = apiResource.BuiltInFunction.MinArgs,
                    MaxArgs = apiResource.BuiltInFunction.MaxArgs
                };
                // IsCustom is returned only to authorized callers; others get IsCustom null.
                if (isAuthorized)
                    resource.IsCustom = false;
		    }
            else
		    {
                resource = new FunctionResource()
                    {
                        Id = apiResource.CustomFunction.Name,
                        Description = apiResource.CustomFunction.Description
                    };
		        // Only authorized callers see language, namespaces, references and program code;
		        // unauthorized responses carry just Id and Description.
		        if (isAuthorized)
		        {
                    resource.IsCustom = true;
                    resource.Language = apiResource.CustomFunction.Language;
                    resource.Namespaces = apiResource.CustomFunction.Namespaces;
                    resource.References = apiResource.CustomFunction.References;
                    resource.ProgramCode = apiResource.CustomFunction.ProgramCode;
		        }
            }

		    return resource;
		}

        /// <summary>
        /// Defines every built-in by name with its minimum and maximum argument counts, grouped
        /// into category regions. The list order is the order in which built-ins are listed and
        /// searched. A fixed arity has equal bounds, e.g. Power with 2 and 2, while
        /// AggDistinctCount accepts 1 to 3.
        /// </summary>
        private static List<FunctionResource> CreateBuiltInFunctions()
        {
            return new List<FunctionResource>
                {
                    #region Aggregate
                    CreateBuiltInFunction("AggAvg", 1, 2),
                    CreateBuiltInFunction("AggCount", 1, 2),
                    CreateBuiltInFunction("AggDistinctCount", 1, 3),
                    CreateBuiltInFunction("AggMax", 1, 1),
                    CreateBuiltInFunction("AggMin", 1, 1),
                    CreateBuiltInFunction("AggSum", 1, 2),
                    CreateBuiltInFunction("RunningSum", 1, 3),
                    CreateBuiltInFunction("AggVariance", 1, 3),
                    CreateBuiltInFunction("AggStandardDeviation", 1, 3),
                    CreateBuiltInFunction("AggMedian", 1, 2),
                    CreateBuiltInFunction("AggMode", 1, 2),
                    #endregion

                    #region Boolean
                    CreateBuiltInFunction("And", 2, 2),
                    CreateBuiltInFunction("False", 0, 0),
                    CreateBuiltInFunction("If", 3, 3),
                    CreateBuiltInFunction("Switch", 2, 2),
                    CreateBuiltInFunction("Not", 1, 1),
                    CreateBuiltInFunction("Or", 2, 2),
                    CreateBuiltInFunction("True", 0, 0),
                    #endregion
                    #region DateTime
                    CreateBuiltInFunction("Date", 3, 3),
                    CreateBuiltInFunction("DateAdd", 3, 3),
                    CreateBuiltInFunction("DateDiff", 3, 3),
                    CreateBuiltInFunction("DateValue", 1, 1),
                    CreateBuiltInFunction("Day", 1, 1),
                    CreateBuiltInFunction("Days360", 2, 2),
                    CreateBuiltInFunction("GlobalDateFormat", 1, 1),
                    CreateBuiltInFunction("GlobalDateTimeFormat", 1, 1),
                    CreateBuiltInFunction("Hour", 1, 1),
                    CreateBuiltInFunction("Minute", 1, 1),
                    CreateBuiltInFunction("Month", 1, 1),
                    CreateBuiltInFunction("Now", 1, 1),
                    CreateBuiltInFunction("Second", 1, 1),
                    CreateBuiltInFunction("Time", 3, 3),
                    CreateBuiltInFunction("TimeFormat1", 1, 1),
                    CreateBuiltInFunction("TimeValue", 1, 1),
                    CreateBuiltInFunction("Today", 1, 1),
                    CreateBuiltInFunction("Year", 1, 1),
                    #endregion
                    #region Financial
                    CreateBuiltInFunction("Db", 5, 5),
                    CreateBuiltInFunction("Ddb", 5, 5),
                    CreateBuiltInFunction("Fv", 5, 5),
                    CreateBuiltInFunction("IntRate", 5, 5),
                    CreateBuiltInFunction("Ipmt", 4, 4),
                    CreateBuiltInFunction("Nper", 5, 5),
                    CreateBuiltInFunction("Npv", 3, 3),
                    CreateBuiltInFunction("Pmt", 3, 3),
                    CreateBuiltInFunction("Ppmt", 3, 3),
                    CreateBuiltInFunction("Pv", 3, 3),
                    CreateBuiltInFunction("Rate", 3, 3),
                    CreateBuiltInFunction("Sln", 1, 1),
                    CreateBuiltInFunction("Syd", 3, 3),
                    #endregion
                    #region IS
                    CreateBuiltInFunction("DbNull", 0, 0),
                    CreateBuiltInFunction("IsBlank", 1, 1),
                    CreateBuiltInFunction("IsDbNull", 1, 1),
                    CreateBuiltInFunction("IsError", 1, 1),
                    CreateBuiltInFunction("IsEven", 1, 1),
                    CreateBuiltInFunction("IsLogical", 1, 1),
                    CreateBuiltInFunction("IsNonText", 1, 1),
                    CreateBuiltInFunction("IsNull", 1, 1),
                    CreateBuiltInFunction("IsNumber", 1, 1),
                    CreateBuiltInFunction("IsOdd", 1, 1),
                    CreateBuiltInFunction("IsText", 1, 1),
                    CreateBuiltInFunction("Null", 0, 0),
                    CreateBuiltInFunction("Type", 1, 1),
                    #endregion
                    #region Infomation
                    CreateBuiltInFunction("DataRowCount", 0, 0),
                    CreateBuiltInFunction("IsNoDataQualified", 0, 0),
                    #endregion
                    #region Math
                    CreateBuiltInFunction("Abs", 1, 1),
                    CreateBuiltInFunction("ACos", 1, 1),
                    CreateBuiltInFunction("ACosh", 1, 1),
                    CreateBuiltInFunction("ASin", 1, 1),
                    CreateBuiltInFunction("ASinh", 1, 1),
                    CreateBuiltInFunction("ATan", 1, 1),
                    CreateBuiltInFunction("ATanh", 1, 1),
                    CreateBuiltInFunction("ATan2", 2, 2),
                    CreateBuiltInFunction("Ceiling", 2, 2),
                    CreateBuiltInFunction("Cos", 1, 1),
                    CreateBuiltInFunction("Cosh", 1, 1),
                    CreateBuiltInFunction("Even", 1, 1),
                    CreateBuiltInFunction("Exp", 1, 1),
                    CreateBuiltInFunction("Fixed", 2, 2),
                    CreateBuiltInFunction("Floor", 2, 2),
                    CreateBuiltInFunction("GlobalNumericFormat", 1, 1),
                    CreateBuiltInFunction("Int", 1, 1),
                    CreateBuiltInFunction("Ln", 1, 1),
                    CreateBuiltInFunction("Log", 2, 2),
                    CreateBuiltInFunction("Log10", 1, 1),
                    CreateBuiltInFunction("Mod", 2, 2),
                    CreateBuiltInFunction("Odd", 1, 1),
                    CreateBuiltInFunction("Pi", 0, 0),
                    CreateBuiltInFunction("Power", 2, 2),
                    CreateBuiltInFunction("Product", 2, 2),
                    CreateBuiltInFunction("Quotient", 2, 2),
                    CreateBuiltInFunction("Rand", 0, 0),
                    CreateBuiltInFunction("Round", 2, 2),
                    CreateBuiltInFunction("Sin", 1, 1),
                    CreateBuiltInFunction("Sinh", 1, 1),
                    CreateBuiltInFunction("Sqrt", 1, 1),
                    CreateBuiltInFunction("Tan", 1, 1),
                    CreateBuiltInFunction("Tanh", 1, 1),
                    CreateBuiltInFunction("Trunc", 1, 1),
                    #endregion
                    #region Text
                    CreateBuiltInFunction("Concatenate", 1, 1),
                    CreateBuiltInFunction("Left", 2, 2),
                    CreateBuiltInFunction("Len", 1, 1),
                    CreateBuiltInFunction("Lower", 1, 1),
                    CreateBuiltInFunction("Mid", 3, 3),
                    CreateBuiltInFunction("NewLine", 0, 0),
                    CreateBuiltInFunction("Upper", 1, 1),
                    CreateBuiltInFunction("Replace", 4, 4),
                    CreateBuiltInFunction("Right", 2, 2),
                    CreateBuiltInFunction("Trim", 1, 1),
                    CreateBuiltInFunction("Value", 1, 1),
                    #endregion
                    #region WebReports
                    CreateBuiltInFunction("Bold", 1, 1),
                    CreateBuiltInFunction("Italic", 1, 1),
                    CreateBuiltInFunction("Underline", 1, 1),
                    CreateBuiltInFunction("FilterValue", 1, 1),
                    CreateBuiltInFunction("LoadImage", 1, 1),
                    CreateBuiltInFunction("StripHtmlTags", 1, 1),
                    CreateBuiltInFunction("CellValue", 0, 0),
                    CreateBuiltInFunction("Hyperlink", 2, 2)
                    #endregion

                };
        }

        /// <summary>
        /// Only Id and the argument bounds are set. Description is resolved per request from the
        /// language dictionary in CreateClientResource, and IsCustom depends on the caller's
        /// authorization.
        /// </summary>
        private static FunctionResource CreateBuiltInFunction(string name, int minArgs, int maxArgs)
        {
            return new FunctionResource()
                {
                    Id = name,
                    MinArgs = minArgs,
                    MaxArgs = maxArgs
                };
        }
    }
}
