/*
 * An ADO.NET parameter type. Every public constructor funnels through the private name-only
 * constructor, which sets the defaults, and then overrides only what its own arguments supply.
 * Constructors that take a DbType also set IsTypeExplicit, so later code can tell a chosen type
 * from the Object default. The DbParameter properties at the end forward to the base class's
 * getters and setters.
 */
using System.Data;
using System.Data.Common;

using SqlFunctions;

namespace System.Data.CData.Elasticsearch {
	public class ElasticsearchParameter : ProviderParameter, ICloneable {
		public static bool IsParam(string name) {
			return HasAtPrefix(name);
		}

		/// <summary>
		/// Passes a null name, so ParameterName stays null until it is set.
		/// </summary>
		public ElasticsearchParameter() : this(null) { }
		public ElasticsearchParameter(string name, DbType dbType)
			: this(name)
		{
			ParamDbType = dbType;
			IsTypeExplicit = true;
		}
		public ElasticsearchParameter(string name, System.Object value) : this(name) { this.Value = value; }
		/// <summary>
		/// An exact int match, so a call like ("p", 0) stores 0 as the value. Without it, C# would
		/// bind a literal 0 to the (string, DbType) overload and set the type instead.
		/// </summary>
		public ElasticsearchParameter(string name, int value)
			: this(name)
		{
			this.Value = value;
		}
		public ElasticsearchParameter(string name, object value, DbType dbType)
			: this(name)
		{
			ParamDbType = dbType;
			IsTypeExplicit = true;
			this.Value = value;
		}
		public ElasticsearchParameter(string name, DbType dbType, int size)
			: this(name)
		{
			ParamDbType = dbType;
			IsTypeExplicit = true;
			Size2 = size;
		}
		public ElasticsearchParameter(string name, DbType dbType, int size, string sourceColumn)
			: this(name)
		{
			ParamDbType = dbType;
			IsTypeExplicit = true;
			Size2 = size;
			SourceColumnText = sourceColumn;
		}

		public ElasticsearchParameter(string name, DbType dbType, string sourceColumn)
			: this(name)
		{
			ParamDbType = dbType;
			IsTypeExplicit = true;
			SourceColumnText = sourceColumn;
		}

		private ElasticsearchParameter(string name)
		{
			SourceColumnName = name;

			// Just in case it was unclear
			StoredValue = null;

			// Populate our ADO.NET parameter attribute defaults
			SourceColumnText = null;
			NullableFlag = true;
			RowVersionValue = DataRowVersion.Current;
			ParamDirection = ParameterDirection.Input;

			ParamDbType = System.Data.DbType.Object;
			IsTypeExplicit = false;

			// Size2 starts at -1, and only the constructors that take a size change it.
			Size2 = -1;
		}

		/// <summary>
		/// Builds through the private constructor, then overwrites every default with this
		/// instance's state, including SourceNullMapping, which no constructor sets. The ICloneable
		/// version below returns this same typed copy.
		/// </summary>
		public virtual ElasticsearchParameter Clone() {
			ElasticsearchParameter p = new ElasticsearchParameter(SourceColumnName);
			p.StoredValue = StoredValue;
			p.SourceColumnText = SourceColumnText;
			p.NullableFlag = NullableFlag;
			p.RowVersionValue = RowVersionValue;
			p.ParamDirection = ParamDirection;
			p.ParamDbType = ParamDbType;
			p.IsTypeExplicit = IsTypeExplicit;
			p.Size2 = Size2;
			p.SourceNullMapping = SourceNullMapping;
			return p;
		}

		object ICloneable.Clone() { return Clone(); }


		#region OverWrites
        public override DbType DbType { get { return GetParamDbType(); } set { SetParamDbType(value); } }
        public override ParameterDirection Direction { get { return GetParamDirection(); } set { SetParamDirection(value); } }
        public override bool IsNullable { get { return GetNullableFlag(); } set { SetNullableFlag(value); } }
        public override String ParameterName { get { return GetSourceColumnName(); } set { SetSourceColumnName(value); } }
        public override int Size { get { return ComputeSize(); } set { SetSize(value); } }
        public override String SourceColumn { get { return GetSourceColumnText(); } set { SetSourceColumnText(value); } }
        public override bool SourceColumnNullMapping {
			get {
                return GetSourceNullMapping();
			}
			set {
                SetSourceNullMapping(value);
			}
		}
        public override DataRowVersion SourceVersion { get { return GetRowVersion(); } set { SetRowVersion(value); } }
        public override object Value { get { return GetStoredValue(); } set { SetValue(value); } }
		#endregion
	}
}
