/*
 * Serves the reporting API's general settings over REST, both as one settings document and as
 * single properties addressed by a slash path such as "General/DateFormat". Each action has a form
 * taking an sid, from which an Api is created, and a _Batch form that receives an Api directly.
 * Reading fills SettingsResource.General by reflection over Api.General. Writing binds the body
 * into a SettingsResource through SettingsResourceBinder, pushes each General key through
 * PropertyAccessor with saving deferred, copies the top-level fields, then calls SaveData once.
 * PropertyAccessor resolves names by reflection, maps legacy names through
 * SettingsResource.GetActualName and refuses names in SettingsResource.OmitList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using WebReports.Api;
namespace WebReports.Rest.Services
{
    using Api = WebReports.Api.Api;

    [RESTErrorHandler]
    public class SettingsController : Controller
    {
        public static string ServiceName = "Settings";

        SettingsAccessor sAccessor = new SettingsAccessor();

        [HttpGet]
        [ActionName("SettingsHandler")]
        public ActionResult GetSetting(string sid)
        {
            SettingsResource sr = sAccessor.AuthGetResource(sid);

            RESTResponse.IndicateOk();

            return ControllerHelper.GetReturnData<SettingsResource>(sr);
        }

        [HttpGet]
        [ActionName("SettingsHandler_Batch")]
        public SettingsResource GetSetting(Api api)
        {
            SettingsResource sr = sAccessor.AuthGetResource(api);

            RESTResponse.IndicateOk();

            return sr;
        }


        [HttpGet]
        [ActionName("SettingsSpecificProperty")]
        public ActionResult GetPropertyValue(string id, string sid)
        {
            // The path comes from the route id, for example "General/DateFormat" or a legacy
            // single name such as "ShowGrid".
            PropertyAccessor p = new PropertyAccessor(sid);
            PropertyResource pr = null;
            // pr is assigned inside the lambda so the read runs within General.AsStored, the same
            // wrapper CreateClientResource uses for the whole document.
            WebReports.Api.Common.General.AsStored(() => pr = p.GetPropertyValue(id));
            
            RESTResponse.IndicateOk();

            return ControllerHelper.GetReturnData<PropertyResource>(pr);
        }

        [HttpGet]
        [ActionName("SettingsSpecificProperty_Batch")]
        public PropertyResource GetPropertyValue(string id, Api api)
        {
            PropertyAccessor p = new PropertyAccessor(api);
            PropertyResource pr = null;
            WebReports.Api.Common.General.AsStored(() => pr = p.GetPropertyValue(id));

            RESTResponse.IndicateOk();

            return pr;
        }

        [AcceptVerbs("PATCH", "PUT")]
        [ActionName("SettingsSpecificProperty")]
        public ActionResult SetPropertyValue(string id, PropertyResource resource, string sid)
        {
            PropertyAccessor p = new PropertyAccessor(sid);
            // The path is taken from resource.Id in the body; true makes SetPropertyValue call
            // SaveData after the single write.
            p.SetPropertyValue(resource, true);

            return RESTResponse.IndicateNoContent();
        }

        [AcceptVerbs("PATCH", "PUT")]
        [ActionName("SettingsSpecificProperty_Batch")]
        public PropertyResource SetPropertyValue(string id, PropertyResource resource, Api api)
        {
            PropertyAccessor p = new PropertyAccessor(api);
            p.SetPropertyValue(resource, true);

            // The status is set to 204 here, and returning null gives the batch caller no body.
            RESTResponse.IndicateNoContent();

            return null;
        }


        [AcceptVerbs("PATCH")]
        [ActionName("SettingsHandler")]
        public ActionResult PatchSettings(string sid, SettingsResource restSettings)
        {
            sAccessor.AuthSaveResource(sid, restSettings, false);

            return new HttpStatusCodeResult(204);
        }

        [AcceptVerbs("PATCH")]
        [ActionName("SettingsHandler_Batch")]
        public SettingsResource PatchSettings(Api api, SettingsResource restSettings)
        {
            sAccessor.AuthSaveResource(api, restSettings, false);

            RESTResponse.IndicateNoContent();

            return null;
        }


        [HttpPut]
        [ActionName("SettingsHandler")]
        public ActionResult UpdateSettings(string sid, SettingsResource restSettings)
        {
            sAccessor.AuthSaveResource(sid, restSettings, true);

            return new HttpStatusCodeResult(204);
        }

        [HttpPut]
        [ActionName("SettingsHandler_Batch")]
        public SettingsResource UpdateSettings(Api api, SettingsResource restSettings)
        {
            sAccessor.AuthSaveResource(api, restSettings, true);

            return null;
        }
    }

    /// <summary>
    /// Id is the property path, one name or Category/Name; Value's runtime type depends on the
    /// property read or on what the body supplied.
    /// </summary>
    public class PropertyResource : Accessors.IClientResource
    {
        public String Id { get; set; }
        public object Value { get; set; }
    }

    [RESTErrorHandler]
    public class PropertyAccessor : Accessors.PrimarySingleResourceAccessor<PropertyResource>
    {
        /// <summary>
        /// Must be set by the sid or Api constructor before GetPropertyValue or SetPropertyValue;
        /// the parameterless constructor leaves it null.
        /// </summary>
        Api currentApi;

        public PropertyAccessor()
        {
        }

        public PropertyAccessor(string sid)
        {
            currentApi = AuthCreateApi(sid);
        }

        public PropertyAccessor(Api api)
        {
            currentApi = api;
        }

        /// <summary>
        /// The base class's whole-resource hooks are not supported; this accessor works through
        /// GetPropertyValue and SetPropertyValue.
        /// </summary>
        protected override PropertyResource CreateClientResource(Api apiResource, bool isAuthorized)
        {
            throw new NotSupportedException();
        }

        protected override void SaveApiResource(PropertyResource clientResource, Api apiResource, bool isComplete, bool isAuthorized)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only primitives and string pass; decimal, DateTime and Nullable&lt;T&gt; are not
        /// primitive, so single-segment Api properties of those types are refused by
        /// GetPropertyValue.
        /// </summary>
        private bool IsValidReturnType(Type T)
        {
            if(T.IsPrimitive || T == typeof(string))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public PropertyResource GetPropertyValue(string propertyName)
        {
            PropertyResource pr = new PropertyResource();
            pr.Id = propertyName;

            // "DateFormat" splits into one segment, "General/DateFormat" into two, and
            // "General/A/B" into three, which is refused below.
            string[] propertyArr = propertyName.Split('/');

            // Only the last segment is checked, so both "Password" and "General/Password" are
            // refused before any reflection.
            if(SettingsResource.OmitList.Contains(propertyArr[propertyArr.Length - 1]))
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("The specified property ('{0}') cannot be returned by this service.", propertyName));
            }

            if (propertyArr.Length == 1)
            {
                // Type.GetProperty is case-sensitive and public-only here, so "showtabs" does not
                // match ShowTabs.
                var prop = currentApi.GetType().GetProperty(propertyName);

                if (prop == null)
                {
                    // A name unknown on Api counts as legacy when SettingsResource has it:
                    // "DateFormat" is not in legacyConversion, becomes "General/DateFormat", and
                    // the recursive call takes the two-segment branch.
                    SettingsResource SR = new SettingsResource();
                    prop = SR.GetType().GetProperty(propertyName);

                    if (prop == null)
                    {
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Invalid property name '{0}'. Did you try 'General/{0}'?", propertyName));
                    }
                    else
                        return GetPropertyValue(SR.GetActualName(propertyName));
                }

                // Single-segment values are type-checked; enum values go out as their names.
                if (IsValidReturnType(prop.PropertyType))
                {
                    if (prop.PropertyType.IsEnum)
                        pr.Value = prop.GetValue(currentApi).ToString();
                    else
                        pr.Value = prop.GetValue(currentApi);
                }
                else
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("The specified property ('{0}') cannot be returned by this service.", propertyName));

            }
            else if (propertyArr.Length == 2)
            {
                // The first segment names an Api property whose value is the category object; a
                // missing property and a null value get the same error.
                PropertyInfo categoryProp = currentApi.GetType().GetProperty(propertyArr[0]);
                object category = categoryProp == null ? null : categoryProp.GetValue(currentApi);
                if (category == null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Invalid category '{0}' specified. Unable to read property value.", propertyArr[0]));
                }

                var prop = category.GetType().GetProperty(propertyArr[1]);

                if (prop == null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Invalid property identifier '{0}'.", propertyName));
                }
                else
                {
                    // This branch has no IsValidReturnType check: any property type of the
                    // category is returned, enums as their names.
                    if (prop.PropertyType.IsEnum)
                        pr.Value = prop.GetValue(category).ToString();
                    else
                        pr.Value = prop.GetValue(category);
                }

            }
            else
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Invalid property '{0}' specified. Too many subcategories.", propertyName));

            return pr;
        }

        /// <summary>
        /// Converts value to the property's type and writes it; every failure leaves this method as
        /// a LanvalinRestException.
        /// </summary>
        private void SetReflectedValue(System.Reflection.PropertyInfo p, object reflectedObject, object value)
        {
            try
            {
                // The property's own name is checked, so a restricted setting is refused whichever
                // path reached it.
                if (SettingsResource.OmitList.Contains(p.Name))
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Setting this property is restricted.");
                }

                // Nullable<T> targets accept null and otherwise convert to T: an enum T is parsed
                // case-insensitively from value's text, and 3L for an int? becomes (int)3 through
                // Convert.ChangeType.
                if (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                {
                    if (value == null)
                    {
                        p.SetValue(reflectedObject, null);
                    }
                    else
                    {
                        if (Nullable.GetUnderlyingType(p.PropertyType).IsEnum)
                        {
                            try
                            {
                                p.SetValue(reflectedObject, Enum.Parse(Nullable.GetUnderlyingType(p.PropertyType), value.ToString(), true));
                            }
                            catch (ArgumentException)
                            {
                                throw new LanvalinRestException(LanvalinRestExceptionId.UnprocessableEntity, "'"+value.ToString()+"' is not a valid value for the property '" + p.Name +"'");
                            }
                        }
                        else
                            p.SetValue(reflectedObject, Convert.ChangeType(value, Nullable.GetUnderlyingType(p.PropertyType)));
                    }
                }
                else
                {
                    // For a non-nullable value type a null value makes ToString or
                    // Convert.ChangeType throw, which the last catch reports. Convert.ChangeType
                    // needs IConvertible, so "true" converts to bool and 5L to int.
                    if (p.PropertyType.IsEnum)
                    {
                        try
                        {
                            p.SetValue(reflectedObject, Enum.Parse(p.PropertyType, value.ToString(), true));
                        }
                        catch( ArgumentException )
                        {
                            throw new LanvalinRestException(LanvalinRestExceptionId.UnprocessableEntity, "'"+value.ToString()+"' is not a valid value for the property '" + p.Name +"'.");
                        }
                    }
                    else
                        p.SetValue(reflectedObject, Convert.ChangeType(value, p.PropertyType));
                }
            }
            catch (LanvalinRestException ex)
            {
                // REST exceptions raised above pass through so their id and message are not
                // replaced by the generic wrapper below.
                throw ex;
            }
            catch (Exception ex)
            {
                // Other failures, such as a failed conversion or a property without a public
                // setter, become InvalidRequest carrying the underlying message.
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Property value '{0}' is either invalid, or writing to property '{1}' is resticted: {2}", Convert.ToString(value), p.Name, ex.Message));
            }
        }

        /// <summary>
        /// Resolves the path like GetPropertyValue and writes through SetReflectedValue, which
        /// enforces the omit list by property name. saveApi false leaves the change on currentApi
        /// unsaved so a caller can make several writes before one SaveData.
        /// </summary>
        public void SetPropertyValue(PropertyResource resource, bool saveApi = true)
        {
            string pName = resource.Id;
            string[] propertyArr = pName.Split('/');

            if (propertyArr.Length == 1)
            {
                var prop = currentApi.GetType().GetProperty(pName);
                if (prop == null)
                {
                    // Legacy
                    SettingsResource sr = new SettingsResource();
                    prop = sr.GetType().GetProperty(pName);
                    if(prop == null)
                    {
                        // Fail
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Invalid property identifier '{0}'. Did you try 'General/{0}'?", pName));
                    }
                    else
                    {
                        // Legacy detected! Pass off to new code.
                        SetPropertyValue(new PropertyResource { Id = sr.GetActualName(pName), Value = resource.Value }, saveApi);
                        // Returning here leaves SaveData to the recursive call, so a legacy name
                        // is saved once, not twice.
                        return;
                    }
                }
                // Single-segment writes have no IsValidReturnType check; SetReflectedValue's
                // conversion decides what is accepted.
                SetReflectedValue(prop, currentApi, resource.Value);
            }
            else if (propertyArr.Length == 2)
            {
                PropertyInfo categoryProp = currentApi.GetType().GetProperty(propertyArr[0]);
                object category = categoryProp == null ? null : categoryProp.GetValue(currentApi);
                if (category == null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Invalid category '{0}' specified. Unable to read property value.", propertyArr[0]));
                }

                var prop = category.GetType().GetProperty(propertyArr[1]);

                if (prop == null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Invalid property identifier '{0}'.", pName));
                }
                else
                {
                    SetReflectedValue(prop, category, resource.Value);
                }
            }
            else
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Invalid property identifier '{0}' specified. Too many subcategories.", pName));
            }

            if(saveApi)
            {
                currentApi.SaveData(false);
            }
        }
    }

    /// <summary>
    /// General holds Api.General's properties by name, the named bool? and string properties are
    /// aliases into General, and ShowTabs, WebReportsBaseUrl, DefaultFolderName and
    /// DefaultReportName map to top-level Api properties.
    /// </summary>
    [ModelBinder(typeof(SettingsResourceBinder))]
    public class SettingsResource : Accessors.IClientResource
    {
        /// <summary>
        /// Set only by the Api constructor; LoadValuesFromApi and SaveValuesToApi fall back to it
        /// when called without an Api.
        /// </summary>
        private Api currentApi;
        /// <summary>
        /// LoadValuesFromApi skips these names, GetPropertyValue refuses them by last path segment
        /// and SetReflectedValue by property name.
        /// </summary>
        public static string[] OmitList = { "UserId", "Password", "RESTKey", "DebugExtractionPassword","MapTermsSignature" };

        public SettingsResource()
        {
            General = new Dictionary<string, object>();
        }

        public SettingsResource(Api apiResource)
        {
            currentApi = apiResource;
            General = new Dictionary<string,object>();
        }

        /// <summary>
        /// Old top-level names mapped to their current path; ShowStandardReports and
        /// ShowAdvancedReports both lead to General/IsShowAdvancedReports. Entries mapping a name
        /// to itself stay top-level Api properties.
        /// </summary>
        private Dictionary<string, string> legacyConversion = new Dictionary<string, string>
            {
                {"ShowGrid","General/IsShowGrid"},
                {"ShowCrossTabReports","General/IsShowCrosstabReports"},
                {"ShowExpressReports", "General/IsShowExpressReports"},
                {"ShowExpressReportsGrouping", "General/IsShowExpressReportsGrouping"}, 
                {"ShowExpressReportsFormulas", "General/IsShowExpressReportsFormulaButton"},
                {"ShowExpressReportsStyling", "General/IsShowExpressReportsStylingToolbar"},
                {"ShowExpressReportsThemes", "General/IsShowExpressReportsThemes"},
                {"ShowStandardReports", "General/IsShowAdvancedReports"},
                {"ShowAdvancedReports", "General/IsShowAdvancedReports"},
                {"ShowScheduleReports", "General/IsShowScheduleReports"},
                {"ShowScheduleReportsManager","General/IsShowScheduleReportsManager"},
                {"ShowScheduleReportsEmail", "General/IsShowScheduleReportsEmail"},
                {"ReadFilterValues", "General/IsReadFilterValues"},
                {"ShowTabs", "ShowTabs"},
                {"WebReportsBaseUrl","WebReportsBaseUrl"},
                {"DefaultFolderName","DefaultFolderName"},
                {"DefaultReportName","DefaultReportName"}
            };
        /// <summary>
        /// Names not in the map are taken to live in General: "DecimalSymbol" becomes
        /// "General/DecimalSymbol", while "ShowGrid" becomes "General/IsShowGrid".
        /// </summary>
        public string GetActualName(string legacyName)
        {
            string actualName;
            if(legacyConversion.TryGetValue(legacyName, out actualName))
            {
                return actualName;
            }
            else
            {
                return String.Format("General/{0}",legacyName);
            }
        }

        /// <summary>
        /// Keyed by Api.General property name; SaveValuesToApi writes every key present, including
        /// keys whose value is null.
        /// </summary>
        public Dictionary<string, object> General { get; set; }

        // The named settings below are General's keys under their (legacy) names. GET answers each in General too, so in a GET body sent
        // back General holds the key already: its value stands and the named one is skipped (adding it again threw).
        public string DateFormat
        {
            // The getter casts, so a non-string value under this key throws InvalidCastException.
            get
            {
                if( !General.ContainsKey("DateFormat"))
                {
                    return null;
                }
                else
                    return (string)General["DateFormat"];
            }
            set
            {
                if (General.ContainsKey("DateFormat"))
                    return;
                General.Add("DateFormat", value);
            }
        }

        public string TimeFormat
        {
            get
            {
                if (!General.ContainsKey("TimeFormat"))
                {
                    return null;
                }
                else
                    return (string)General["TimeFormat"];
            }
            set
            {
                if (General.ContainsKey("TimeFormat"))
                    return;
                General.Add("TimeFormat", value);
            }
        }

        public string DateTimeFormat
        {
            get
            {
                if (!General.ContainsKey("DateTimeFormat"))
                {
                    return null;
                }
                else
                    return (string)General["DateTimeFormat"];
            }
            set
            {
                if (General.ContainsKey("DateTimeFormat"))
                    return;
                General.Add("DateTimeFormat", value);
            }
        }

        public string SeparatorSymbol
        {
            get
            {
                if (!General.ContainsKey("SeparatorSymbol"))
                {
                    return null;
                }
                else
                    return (string)General["SeparatorSymbol"];
            }
            set
            {
                if (General.ContainsKey("SeparatorSymbol"))
                    return;
                General.Add("SeparatorSymbol", value);
            }
        }

        public string CurrencySymbol
        {
            get
            {
                if (!General.ContainsKey("CurrencySymbol"))
                {
                    return null;
                }
                else
                    return (string)General["CurrencySymbol"];
            }
            set
            {
                if (General.ContainsKey("CurrencySymbol"))
                    return;
                General.Add("CurrencySymbol", value);
            }
        }

        public string DecimalSymbol
        {
            get
            {
                if (!General.ContainsKey("DecimalSymbol"))
                {
                    return null;
                }
                else
                    return (string)General["DecimalSymbol"];
            }
            set
            {
                if (General.ContainsKey("DecimalSymbol"))
                    return;
                General.Add("DecimalSymbol", value);
            }
        }

        /// <summary>
        /// ShowGrid reads and writes General["IsShowGrid"], the same target legacyConversion gives
        /// for the name.
        /// </summary>
        public bool? ShowGrid
        {
            get
            {
                if (!General.ContainsKey("IsShowGrid"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowGrid"];
            }
            set
            {
                if (General.ContainsKey("IsShowGrid"))
                    return;
                General.Add("IsShowGrid", value);
            }
        }

        public bool? ShowCrossTabReports
        {
            get
            {
                if (!General.ContainsKey("IsShowCrosstabReports"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowCrosstabReports"];
            }
            set
            {
                if (General.ContainsKey("IsShowCrosstabReports"))
                    return;
                General.Add("IsShowCrosstabReports", value);
            }
        }

        public bool? ShowExpressReports
        {
            get
            {
                if (!General.ContainsKey("IsShowExpressReports"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowExpressReports"];
            }
            set
            {
                if (General.ContainsKey("IsShowExpressReports"))
                    return;
                General.Add("IsShowExpressReports", value);
            }
        }

        public bool? ShowExpressReportsGrouping
        {
            get
            {
                if (!General.ContainsKey("IsShowExpressReportsGrouping"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowExpressReportsGrouping"];
            }
            set
            {
                if (General.ContainsKey("IsShowExpressReportsGrouping"))
                    return;
                General.Add("IsShowExpressReportsGrouping", value);
            }
        }

        public bool? ShowExpressReportsFormulas
        {
            get
            {
                if (!General.ContainsKey("IsShowExpressReportsFormulaButton"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowExpressReportsFormulaButton"];
            }
            set
            {
                if (General.ContainsKey("IsShowExpressReportsFormulaButton"))
                    return;
                General.Add("IsShowExpressReportsFormulaButton", value);
            }
        }

        public bool? ShowExpressReportsStyling
        {
            get
            {
                if (!General.ContainsKey("IsShowExpressReportsStylingToolbar"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowExpressReportsStylingToolbar"];
            }
            set
            {
                if (General.ContainsKey("IsShowExpressReportsStylingToolbar"))
                    return;
                General.Add("IsShowExpressReportsStylingToolbar", value);
            }
        }

        public bool? ShowExpressReportsThemes
        {
            get
            {
                if (!General.ContainsKey("IsShowExpressReportsThemes"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowExpressReportsThemes"];
            }
            set
            {
                if (General.ContainsKey("IsShowExpressReportsThemes"))
                    return;
                General.Add("IsShowExpressReportsThemes", value);
            }
        }

        /// <summary>
        /// Shares the IsShowAdvancedReports key with ShowAdvancedReports: when a body sends both,
        /// whichever setter runs first is kept and the other is skipped.
        /// </summary>
        [Obsolete("This property has been replaced by ShowAdvancedReports")]

        public bool? ShowStandardReports
        {
            get
            {
                if (!General.ContainsKey("IsShowAdvancedReports"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowAdvancedReports"];
            }
            set
            {
                if (General.ContainsKey("IsShowAdvancedReports"))
                    return;
                General.Add("IsShowAdvancedReports", value);
            }
        }

        public bool? ShowAdvancedReports
        {
            get
            {
                if (!General.ContainsKey("IsShowAdvancedReports"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowAdvancedReports"];
            }
            set
            {
                if (General.ContainsKey("IsShowAdvancedReports"))
                    return;
                General.Add("IsShowAdvancedReports", value);
            }
        }

        public bool? ShowScheduleReports
        {
            get
            {
                if (!General.ContainsKey("IsShowScheduleReports"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowScheduleReports"];
            }
            set
            {
                if (General.ContainsKey("IsShowScheduleReports"))
                    return;
                General.Add("IsShowScheduleReports", value);
            }
        }

        public bool? ShowScheduleReportsManager
        {
            get
            {
                if (!General.ContainsKey("IsShowScheduleReportsManager"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowScheduleReportsManager"];
            }
            set
            {
                if (General.ContainsKey("IsShowScheduleReportsManager"))
                    return;
                General.Add("IsShowScheduleReportsManager", value);
            }
        }

        public bool? ShowScheduleReportsEmail
        {
            get
            {
                if (!General.ContainsKey("IsShowScheduleReportsEmail"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsShowScheduleReportsEmail"];
            }
            set
            {
                if (General.ContainsKey("IsShowScheduleReportsEmail"))
                    return;
                General.Add("IsShowScheduleReportsEmail", value);
            }
        }

        public bool? ReadFilterValues
        {
            get
            {
                if (!General.ContainsKey("IsReadFilterValues"))
                {
                    return null;
                }
                else
                    return (bool?)General["IsReadFilterValues"];
            }
            set
            {
                if (General.ContainsKey("IsReadFilterValues"))
                    return;
                General.Add("IsReadFilterValues", value);
            }
        }

        /// <summary>
        /// These four live outside General; SaveValuesToApi writes them only when non-null, so null
        /// leaves the stored value unchanged.
        /// </summary>
        public bool? ShowTabs { get; set; }

        public string WebReportsBaseUrl { get; set; }

        public string DefaultFolderName { get; set; }

        public string DefaultReportName { get; set; }

        /// <summary>
        /// General.Add throws on a duplicate key, so this must run once per resource, on a General
        /// that lacks these names.
        /// </summary>
        public void LoadValuesFromApi(Api apiResource = null)
        {
            if(apiResource == null && currentApi != null)
                apiResource = currentApi;
            if (apiResource != null)
            {
                // Reflects over the runtime type of Api.General, so each public instance property
                // on that type is a candidate.
                foreach(var prop in apiResource.General.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty))
                {
                    if(!SettingsResource.OmitList.Contains(prop.Name))
                    {
                        // GetAccessors(false) returns public accessors only, so Length 2 keeps
                        // properties with both a public getter and setter; obsolete ones are
                        // dropped so each setting appears under its current name.
                        if(prop.GetAccessors(false).Length == 2 && prop.GetCustomAttributes(typeof(ObsoleteAttribute), true).Length == 0)
                        {
                            // Enums go out as names, which SetReflectedValue parses back
                            // case-insensitively.
                            if (prop.PropertyType.IsEnum)
                                General.Add(prop.Name, prop.GetValue(apiResource.General).ToString());
                            else
                                General.Add(prop.Name, prop.GetValue(apiResource.General));
                        }
                    }
                }
                ShowTabs = apiResource.ShowTabs;
                this.WebReportsBaseUrl = apiResource.WebReportsBaseUrl;
                this.DefaultFolderName = apiResource.DefaultFolderName;
                this.DefaultReportName = apiResource.DefaultReportName;
            }
        }

        /// <summary>
        /// Writes each General key as "General/{key}" with saving deferred, so the caller must call
        /// SaveData. A failing key throws and stops the loop, leaving earlier keys changed on the
        /// Api object, unsaved, and the top-level fields untouched.
        /// </summary>
        public void SaveValuesToApi(Api api = null)
        {
            if(api == null && currentApi != null)
            {
                api = currentApi;
            }
            if (api != null)
            {
                PropertyAccessor paccess = new PropertyAccessor(api);
                foreach(string key in General.Keys)
                {
                    string pName = String.Format("General/{0}", key);
                    // false means no SaveData per key; SettingsAccessor.SaveApiResource saves once
                    // after the whole document.
                    paccess.SetPropertyValue(new PropertyResource { Id = pName, Value = General[key] },false);
                }
                if(ShowTabs != null)
                {
                    api.ShowTabs = ShowTabs.Value;
                }
                if(WebReportsBaseUrl != null)
                {
                    api.WebReportsBaseUrl = WebReportsBaseUrl;
                }
                if(DefaultFolderName != null)
                {
                    api.DefaultFolderName = DefaultFolderName;
                }
                if(DefaultReportName != null)
                {
                    api.DefaultReportName = DefaultReportName;
                }
            }
        }

        public string Id { get; set; }
    }

    /// <summary>
    /// Binds a settings body of the shape GET answers ({"General":{"Name":value}}, with or without the named settings beside it) as
    /// well as MVC's dictionary form: MVC's binder leaves General null for a JSON object, before the named settings add to it.
    /// </summary>
    public class SettingsResourceBinder : DefaultModelBinder
    {
        /// <summary>
        /// Only the General property of a JSON body is read here; other properties and non-JSON
        /// bodies go through default binding.
        /// </summary>
        protected override void BindProperty(ControllerContext controllerContext, ModelBindingContext bindingContext, System.ComponentModel.PropertyDescriptor propertyDescriptor)
        {
            HttpRequestBase request = controllerContext.HttpContext.Request;
            if (propertyDescriptor.Name == "General" && (request.ContentType ?? "").StartsWith("application/json"))
            {
                // Rewinds so the whole body is read from its start whatever position earlier reads
                // left.
                request.InputStream.Position = 0;
                // JObject.Parse throws if the body is not a JSON object; a General that is missing
                // or not an object yields null and falls through to default binding.
                var general = Newtonsoft.Json.Linq.JObject.Parse(new System.IO.StreamReader(request.InputStream).ReadToEnd())["General"] as Newtonsoft.Json.Linq.JObject;
                // ToObject gives JSON integers as long and fractions as double, which
                // SetReflectedValue later converts with Convert.ChangeType.
                if (general != null)
                {
                    ((SettingsResource)bindingContext.Model).General = general.ToObject<Dictionary<string, object>>();
                    return;
                }
            }
            base.BindProperty(controllerContext, bindingContext, propertyDescriptor);
        }
    }

    /// <summary>
    /// Builds a SettingsResource from an Api and writes one back with a single SaveData.
    /// </summary>
    public class SettingsAccessor : Accessors.PrimarySingleResourceAccessor<SettingsResource>
    {
        private enum ScheduleManagerViewLevelEnum
        {
            User = 0,
            Company = 1,
            All = 2
        }

        /// <summary>
        /// Writes one Api.General property by name without PropertyAccessor, so OmitList is not
        /// consulted. A null value returns false with no write, an unknown or read-only name throws
        /// InvalidRequest, and Convert.ChangeType failures propagate as they are.
        /// </summary>
        public bool SetPropertyValue(Api apiObject, string propertyName, object propertyValue)
        {
            if (propertyValue == null)
                return false;

            PropertyInfo p = apiObject.General.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            if (null != p && p.CanWrite)
            {
                object convertedValue = Convert.ChangeType(propertyValue, p.PropertyType);
                p.SetValue(apiObject.General, convertedValue, null);
                return true;
            }
            throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, String.Format("Property '{0}' is either invalid or not writeable", propertyName));
        }

        protected override SettingsResource CreateClientResource(Api apiResource, bool isAuthorized)
        {
            // Passing the Api to the constructor lets LoadValuesFromApi() run without an argument.
            var resource = new SettingsResource(apiResource);
            // the general settings as stored, as PATCH and PUT write them (a role's own are Roles/{id}/Settings)
            WebReports.Api.Common.General.AsStored(() => resource.LoadValuesFromApi());
            resource.Id = "Settings";
            return resource;
        }

        protected override void SaveApiResource(SettingsResource clientResource, Api apiResource, bool isComplete, bool isAuthorized)
        {
            // isComplete and isAuthorized are not read, so partial and complete saves write alike.
            // All writes happen first with saving deferred, and a failure among them throws before
            // SaveData is reached.
            clientResource.SaveValuesToApi(apiResource);
            apiResource.SaveData(false);
        }
    }
}
