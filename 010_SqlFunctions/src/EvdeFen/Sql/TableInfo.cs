/*
 * Immutable description of a table: names, type, properties, remark, a hidden flag and an extra
 * info list queried through InfoUtilities. New variants come from the CreateFrom factories or
 * Clone rather than from changing fields. Equality and hashing look only at names, ignoring case.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql
{
	public sealed class TableInfo : IExtraInfo
	{
		readonly string _catalogName;
		readonly string _schemaName;
		readonly string _tableName;
		readonly string _tableType;
		readonly string _properties;
		readonly string _remark;
		readonly bool   _isHidden;
		/// <summary>
		/// Stored by reference; the first CreateFrom and Clone pass this same list to the new
		/// instance, so the two share it.
		/// </summary>
		readonly IList<string> _extraInfo;

		public TableInfo(string catalogName, string schemaName, string tableName,
			string tableType, string properties, string remark, bool isHidden, IList<string> extraInfo)
		{
			_catalogName = catalogName;
			_schemaName = schemaName;
			_tableName = tableName;
			_tableType = tableType;
			_properties = properties;
			_remark = remark;
			_isHidden = isHidden;
			_extraInfo = extraInfo;
		}

		public static TableInfo CreateFrom(TableInfo baseInfo, string catalogName, string schemaName, string tableName,
			string tableType, string properties, string remark, bool isHidden)
		{
			return new TableInfo(catalogName, schemaName, tableName,
				tableType, properties, remark, isHidden, baseInfo._extraInfo);
		}

		/// <summary>
		/// Keeps every field of baseInfo and replaces only the extra info, with the list
		/// InfoUtilities.CreateExtraInfo builds from the old list and the given table.
		/// </summary>
		public static TableInfo CreateFrom(TableInfo baseInfo, Hashtable extraInfo)
		{
			return new TableInfo(baseInfo._catalogName, baseInfo._schemaName, baseInfo._tableName,
			  baseInfo._tableType, baseInfo._properties, baseInfo._remark, baseInfo._isHidden,
			  InfoUtilities.CreateExtraInfo(baseInfo._extraInfo, extraInfo));
		}

		public string GetCatalogName() {
			return _catalogName;
		}

		public string GetSchemaName() {
			return _schemaName;
		}

		public string GetTableName() {
			return _tableName;
		}

		public string GetTableType() {
			return _tableType;
		}

		public string GetProperties() {
			return _properties;
		}

		public string GetRemark()
		{
			return _remark;
		}

		public bool GetIsHidden() {
			return _isHidden;
		}

		public	string GetExtraInfo(string infoName) {
			return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
		}

		public	string[]	ListExtraInfoNames() {
			return InfoUtilities.ListExtraInfoNames(_extraInfo);
		}

		/// <summary>
		/// Catalog, schema and table names are compared case-insensitively; type, properties,
		/// remark, hidden flag and extra info are ignored, and any other object type gives false.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj is TableInfo) {
				TableInfo that = (TableInfo)obj;
				return EqualIgnoreCase(this.GetCatalogName(), that.GetCatalogName())
				&& EqualIgnoreCase(this.GetSchemaName(), that.GetSchemaName())
				&& EqualIgnoreCase(this.GetTableName(), that.GetTableName());
			}
			return false;
		}

		//Clone for TableInfo
		public TableInfo Clone()
		{
			return new TableInfo(_catalogName, _schemaName, _tableName,
			  _tableType, _properties, _remark, _isHidden, _extraInfo);
		}

		/// <summary>
		/// A null first string equals only a null second string.
		/// </summary>
		private bool EqualIgnoreCase(string str1, string str2) {
			if (str1 == null) {
				return str2 == null;
			}
			return SqlFunctions.StringUtil2.EqualsIgnoreCase(str1, str2);
		}

		public override int GetHashCode()
		{
			// Only the table name feeds the hash, so tables differing only by catalog or schema
			// share a hash code; a null name hashes to 0.
			return _tableName == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(_tableName);
		}
	
	}
}
