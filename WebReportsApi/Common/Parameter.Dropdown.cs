using System;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    /// <summary>A parameter's dropdown source (a data object or statement of a data source) and its stored value.</summary>
    public partial class Parameter
    {
        public string DropdownDbName { get; set; }
        public string DropdownObjectType { get; set; }
        public int DropdownDataSourceId { get; set; } = -1;
        public string DropdownSqlStmt { get; set; }
        public string DropdownSchemaName { get; set; }
        public string DropdownValueField { get; set; }
        public string DropdownDisplayValueField { get; set; }
        public string StoredProcParams { get; set; }
        public string DisplayDataTypeStr { get; set; }

        /// <summary>The data type by its lower-case name (string, date, integer, ...).</summary>
        [XmlIgnore] public string DataTypeStr
        {
            get { return DataType.ToString().ToLower(); }
            set { DataType = string.IsNullOrEmpty(value) ? DataType.String : (DataType)Enum.Parse(typeof(DataType), value, true); }
        }

        /// <summary>The value as stored.</summary>
        [XmlIgnore] public string SaveValue { get { return Value; } set { Value = value; } }
    }
}
