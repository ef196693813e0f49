using System;
using System.Collections.Generic;
using System.Data;
using WebReports.Api.Common;
using WebReports.Api.Composite;
using WebReports.Api.Reports;

namespace WebReports.Api.Data
{
    // A data object as a parameter's value dropdown reads it: the dropdown's own data object (or the setup's one
    // of the same db name), its value and display columns.
    public partial class DataObjectBase
    {
        /// <summary>
        /// The data object of an entity. A parameter dropdown's own entity (Parameter.ParamEntityName, which NewEntity
        /// added to the session's setup) is taken out of the setup again: GetDropdownData adds it only while it builds
        /// its query, so that it never shows among the setup's data objects.
        /// </summary>
        public static DataObjectBase GetDataObject(PageInfo pageInfo, Entity entity, bool unused, bool unused2)
        {
            if (entity.IsParameterEntity && entity.Id == Parameter.ParamEntityName)
                pageInfo.SetupData.Entities.RemoveAll(e => string.Equals(e.Id, entity.Id, StringComparison.OrdinalIgnoreCase));
            return GetDataObject(pageInfo, entity, unused);
        }

        /// <summary>Columns the dropdown query selects after its field (the row's next values), Entity.Column.</summary>
        public List<Common.DataColumn> DataColumns { get; } = new List<Common.DataColumn>();
        /// <summary>The values are a parameter's dropdown (value and display columns).</summary>
        public bool IsParameterDropdown { get; set; }
        /// <summary>The dropdown reads a setup data object (not the parameter's own statement), so its tenants apply.</summary>
        public bool ShouldTenantParameterDropdown { get; set; }

        public DataTable GetDropdownData(string field, string value, DataType dataType, DropDownValueSearchDirection direction)
        {
            return GetDropdownData(field, value, (int)CompositeReportUtils.FilterDataType(dataType), direction);
        }
    }
}
