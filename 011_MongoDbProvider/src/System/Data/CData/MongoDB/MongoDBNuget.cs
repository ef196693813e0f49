/*
 * Provides the public ADO.NET surface for the MongoDB provider. MongoDBParameter keeps all its
 * state in base-class members and maps each DbParameter property onto a base getter or setter.
 * MongoDBParameterCollection stores parameters in a KeyedCollection keyed by ParameterName, and
 * its name and index operations work on that one list. MongoDBProviderFactory creates the
 * provider's connection, command, adapter, builder and parameter objects, and loads Entity
 * Framework services through reflection on demand. A license check prompts the user when no
 * license is found, and a License subclass wraps raw license bytes.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using MongoDbProvider;
namespace System.Data.CData.MongoDB {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.ComponentModel.Browsable(false)]
    public class Nuget 
    {
        /// <summary>
        /// Returns silently when the license check succeeds. If the check throws, it shows an
        /// OK/Cancel dialog with an evaluation letter and the node id. On OK it opens the licensing
        /// page, appending the platform, that letter, the node id and the serial to the query
        /// string.
        /// </summary>
        public static void CheckNugetLicense(String plat){
            String className = "CData ADO.NET Provider for MongoDB 2020";
            Int32 code = 0;
            String sno = null;
            try {
                LicenseChecker.GetLicenseMessageInfo(0, null, ref code, ref sno, false);
            } catch(System.Exception) {
                 // The code keeps whatever the checker wrote through ref before it threw, or stays
                 // 0 otherwise, and is turned into a letter: 0 gives 'A' and 2 gives 'C'.
                 char evalCode = (char)(65 + code);
                String msg = "A valid license must be installed before using this product. Click OK below to visit our site and obtain trial keys. [Code {0}: NodeId: {1}]";
                if(MessageBox.Show(String.Format(msg, evalCode, Helpers.L()), className, MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                   String url = "http://www.licensing.example/lic/?prod=DGRFA";
                   // The platform is escaped so spaces or '&' cannot break the query string; a
                   // null or empty platform adds nothing.
                   if(!String.IsNullOrEmpty(plat)) url += "&a=" + Uri.EscapeDataString(plat);
                    // A null sno concatenates as an empty string, so the URL then ends with
                    // "sno=".
                    url = url + "&code=" + evalCode + "&bld=7524&nodeid=" + Helpers.L() + "&sno=" + sno;
                   Process.Start(url);
                }
                
        }
    }
}
}
namespace MongoDbProvider {
    /// <summary>
    /// Wraps raw license bytes as a License. LicenseKey passes the whole array to Helpers.B, or
    /// returns an empty string when the license was built with null or has been disposed.
    /// </summary>
    internal sealed class EmbeddedLicense : System.ComponentModel.License
    {
        public byte[] LicenseData;
        public EmbeddedLicense(byte[] licenseData)
        {
            this.LicenseData = licenseData;
        }
        public override string LicenseKey
        {
            get {
                if(LicenseData == null)
                {
                    return "";
                }
                else
                {
                    return Helpers.B(LicenseData,0,LicenseData.Length);
                }

            }
        }
        /// <summary>
        /// Dropping the byte reference makes every later LicenseKey read return an empty string.
        /// </summary>
        public override void Dispose()
        {
            LicenseData = null;
        }
    }
}
namespace System.Data.CData.MongoDB {
    /// <summary>
    /// Every public constructor chains to the private one for defaults, then overrides the type,
    /// size, source column or value. Any constructor that takes a DbType also sets TypeExplicit to
    /// true; the others leave it false.
    /// </summary>
    public class MongoDBParameter : MongoDbProvider.ProviderParameter, ICloneable {
        public MongoDBParameter()
            : this(null) {
        }
        public MongoDBParameter(string name, DbType dbType)
            : this(name) {
                this.ParamDbType = dbType;
                this.TypeExplicit = true;
        }
        public MongoDBParameter(string name, object value)
            : this(name) {
            this.AssignValue(value);
        }
        /// <summary>
        /// This overload makes a literal 0 count as a value. Without it, new MongoDBParameter("p",
        /// 0) would bind to the DbType overload, because constant zero converts to any enum and
        /// DbType is the better match than object. The parameter would then get DbType 0 and no
        /// value.
        /// </summary>
        public MongoDBParameter(string name, int value)
            : this(name) {
            this.AssignValue((object)value);
        }
        public MongoDBParameter(string name, object value, DbType dbType)
            : this(name) {
                this.ParamDbType = dbType;
                this.TypeExplicit = true;
                this.AssignValue(value);
        }
        public MongoDBParameter(string name, DbType dbType, int size)
            : this(name) {
                this.ParamDbType = dbType;
                this.TypeExplicit = true;
                this.ValueSize = size;
        }
        public MongoDBParameter(string name, DbType dbType, int size, string sourceColumn)
            : this(name) {
                this.ParamDbType = dbType;
                this.TypeExplicit = true;
                this.ValueSize = size;
                this.BaseParameterName = sourceColumn;
        }

        public MongoDBParameter(string name, DbType dbType, string sourceColumn)
            : this(name) {
                this.ParamDbType = dbType;
                this.TypeExplicit = true;
                this.BaseParameterName = sourceColumn;
        }

        /// <summary>
        /// Defaults are Input direction, DbType.Object with TypeExplicit false, size -1, current
        /// row version, HasCustomSize true and no value or source column. The name goes into
        /// SourceColumnName, which ParameterName reads.
        /// </summary>
        private MongoDBParameter(string name) {
            this.SourceColumnName = name;
            this.RawValue = null;
            this.BaseParameterName = null;
            this.HasCustomSize = true;
            this.SourceRowVersionValue = DataRowVersion.Current;
            this.ParamDirection = ParameterDirection.Input;
            this.ParamDbType = DbType.Object;
            this.TypeExplicit = false;
            this.ValueSize = -1;
        }
        public static bool IsParam(string name) {
            return MongoDbProvider.ProviderParameter.HasAtPrefix(name);
        }
        /// <summary>
        /// Builds a parameter with the same name and copies each stored member onto it. This
        /// includes SourceColumnNullMapping, which the private constructor leaves unset.
        /// </summary>
        public virtual MongoDBParameter Clone() {
            MongoDBParameter param = new MongoDBParameter(this.SourceColumnName);
            param.RawValue = this.RawValue;
            param.BaseParameterName = this.BaseParameterName;
            param.HasCustomSize = this.HasCustomSize;
            param.SourceRowVersionValue = this.SourceRowVersionValue;
            param.ParamDirection = this.ParamDirection;
            param.ParamDbType = this.ParamDbType;
            param.TypeExplicit = this.TypeExplicit;
            param.ValueSize = this.ValueSize;
            param.SourceColumnNullMapping = this.SourceColumnNullMapping;
            return param;
        }
        /// <summary>
        /// The explicit interface form returns the typed copy, so ICloneable callers get the same
        /// result as Clone().
        /// </summary>
        object ICloneable.Clone() {
            return Clone();
        }
        public override DbType DbType {
            get {
                return this.GetDbType();
            }
            set {
                this.SetDbType(value);
            }
        }
        public override ParameterDirection Direction {
            get {
                return this.GetDirection();
            }
            set {
                this.SetDirection(value);
            }
        }
        /// <summary>
        /// IsNullable reads and writes HasCustomSize, which the private constructor sets to true,
        /// so new parameters report IsNullable as true.
        /// </summary>
        public override bool IsNullable {
            get {
                return this.GetHasCustomSize();
            }
            set {
                this.SetHasCustomSize(value);
            }
        }
        /// <summary>
        /// ParameterName is stored in SourceColumnName, while SourceColumn is stored in
        /// BaseParameterName; keep this mapping in mind when changing either property.
        /// </summary>
        public override string ParameterName {
            get {
                return this.GetSourceColumnName();
            }
            set {
                this.SetSourceColumnName(value);
            }
        }
        public override int Size {
            get {
                return this.GetSize();
            }
            set {
                this.SetSize(value);
            }
        }
        public override string SourceColumn {
            get {
                return this.GetBaseParameterName();
            }
            set {
                this.SetBaseParameterName(value);
            }
        }
        public override bool SourceColumnNullMapping {
            get {
                return this.GetIsSourceNullable();
            }
            set {
                this.SetIsSourceNullable(value);
            }
        }
        public override DataRowVersion SourceVersion {
            get {
                return this.GetSourceRowVersion();
            }
            set {
                this.SetSourceRowVersion(value);
            }
        }
        /// <summary>
        /// The setter goes through AssignValue, the same path the value-taking constructors use.
        /// </summary>
        public override object Value {
            get {
                return this.GetRawValue();
            }
            set {
                this.AssignValue(value);
            }
        }
    }
}
namespace System.Data.CData.MongoDB {
    public class MongoDBParameterCollection : MongoDbProvider.ParameterCollectionBase {
        /// <summary>
        /// MyCollection keys each parameter by ParameterName, so name lookups use the
        /// KeyedCollection's dictionary and adding a second parameter with the same name throws
        /// ArgumentException. Renaming a parameter after it is added does not change the key it was
        /// stored under.
        /// </summary>
        private System.Collections.ObjectModel.KeyedCollection<string, MongoDBParameter> _parameters = new MyCollection();
        class MyCollection
            : System.Collections.ObjectModel.KeyedCollection<string, MongoDBParameter> {
            protected override string GetKeyForItem(MongoDBParameter item) {
                return item.ParameterName;
            }
        }
        public override int Count {
            get {
                return _parameters.Count;
            }
        }
        public override bool IsFixedSize {
            get {
                return false;
            }
        }
        public override bool IsReadOnly {
            get {
                return false;
            }
        }
        public override bool IsSynchronized {
            get {
                return false;
            }
        }
        public override object SyncRoot {
            get {
                return null;
            }
        }
        public MongoDBParameter this[string name] {
            get {
                return (MongoDBParameter)this.GetParameter(name);
            }
            set {
                this.SetParameter(name, value);
            }
        }
        public MongoDBParameter this[int index] {
            get {
                return (MongoDBParameter)this.GetParameter(index);
            }
            set {
                this.SetParameter(index, value);
            }
        }
        /// <summary>
        /// The cast means any other DbParameter type throws InvalidCastException. The returned
        /// index is Count - 1 because Add appends, so adding to a collection of two returns 2.
        /// </summary>
        public override int Add(Object mongodbParameter) {
            MongoDBParameter param = (MongoDBParameter)mongodbParameter;
            _parameters.Add(param);
            return this.Count - 1;
        }
        /// <summary>
        /// Uses the (name, object) constructor with a null value, so DbType stays Object and is not
        /// explicit.
        /// </summary>
        public MongoDBParameter Add(string name) {
            MongoDBParameter param = new MongoDBParameter(name, null);
            Add(param);
            return param;
        }
        /// <summary>
        /// Add("a", "b") binds here rather than to Add(string, object), so "b" becomes the source
        /// column, not the value.
        /// </summary>
        public MongoDBParameter Add(string name, string sourceColumn) {
            MongoDBParameter param = new MongoDBParameter(name, DbType.Object, sourceColumn);
            Add(param);
            return param;
        }
        public MongoDBParameter Add(string name, object value) {
            MongoDBParameter param = new MongoDBParameter(name, value);
            Add(param);
            return param;
        }
        /// <summary>
        /// Same result as Add(name, value).
        /// </summary>
        public MongoDBParameter AddWithValue(string name, object value) {
            MongoDBParameter param = new MongoDBParameter(name, value);
            Add(param);
            return param;
        }
        public MongoDBParameter Add(string name, DbType dbType) {
            MongoDBParameter param = new MongoDBParameter(name, dbType);
            Add(param);
            return param;
        }
        public MongoDBParameter Add(string name, DbType dbType, int size) {
            MongoDBParameter param = new MongoDBParameter(name, dbType, size);
            Add(param);
            return param;
        }
        public MongoDBParameter Add(string name, DbType dbType, int size, string sourceColumn) {
            MongoDBParameter param = new MongoDBParameter(name, dbType, size, sourceColumn);
            Add(param);
            return param;
        }
        /// <summary>
        /// Each element is cast to MongoDBParameter in the foreach, so a foreign element throws
        /// InvalidCastException, and elements added before it stay in the collection.
        /// </summary>
        public override void AddRange(Array values) {
            foreach (MongoDBParameter param in values) {
                _parameters.Add(param);
            }
        }
        public override void Clear() {
            _parameters.Clear();
        }
        /// <summary>
        /// Looks up by key, that is, by ParameterName.
        /// </summary>
        public override bool Contains(string value) {
            return _parameters.Contains(value);
        }
        /// <summary>
        /// Compares by reference, so a clone with the same name and value is not found.
        /// </summary>
        public override bool Contains(Object value) {
            foreach (Object obj in _parameters) {
                if (value == obj) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Writes item i into array position index + i.
        /// </summary>
        public override void CopyTo(Array array, int index) {
            int i;
            for (i = 0; i < this.Count && i < (index + array.Length); i++) {
                array.SetValue(this[i], (i + index));
            }
        }
        public override System.Collections.IEnumerator GetEnumerator() {
            return _parameters.GetEnumerator();
        }
        protected override System.Data.Common.DbParameter GetParameter(string parameterName) {
            return (System.Data.Common.DbParameter)_parameters[parameterName];
        }
        protected override System.Data.Common.DbParameter GetParameter(int index) {
            return (System.Data.Common.DbParameter)_parameters[index];
        }
        /// <summary>
        /// Linear scan with ordinal string equality; returns -1 when no parameter has that name.
        /// </summary>
        public override int IndexOf(string parameterName) {
            int i;
            for (i = 0; i < this.Count; i++) {
                if (_parameters[i].ParameterName == parameterName) {
                    return i;
                }
            }
            return -1;
        }
        public override int IndexOf(Object value) {
            return _parameters.IndexOf((MongoDBParameter)value);
        }
        public override void Insert(int index, Object value) {
            _parameters.Insert(index, (MongoDBParameter)value);
        }
        public override void Remove(Object value) {
            _parameters.Remove((MongoDBParameter)value);
        }
        /// <summary>
        /// A missing name gives IndexOf -1, and RemoveAt(-1) throws ArgumentOutOfRangeException.
        /// </summary>
        public override void RemoveAt(string parameterName) {
            _parameters.RemoveAt(IndexOf(parameterName));
        }
        public override void RemoveAt(int index) {
            _parameters.RemoveAt(index);
        }
        protected override void SetParameter(string parameterName, System.Data.Common.DbParameter value) {
            int index = IndexOf(parameterName);
            if (index >= 0) {
                _parameters.RemoveAt(index); ;
            }
            Insert(index, value);
        }
        /// <summary>
        /// The KeyedCollection indexer replaces the item and re-keys it under the new parameter's
        /// name.
        /// </summary>
        protected override void SetParameter(int index, System.Data.Common.DbParameter value) {
            _parameters[index] = (MongoDBParameter)value;
        }
    }
}
namespace System.Data.CData.MongoDB {
    public class MongoDBProviderFactory : MongoDbProvider.ProviderFactoryBase, System.IServiceProvider {
        /// <summary>
        /// DbProviderFactories finds the factory through this public static Instance field.
        /// </summary>
        public static MongoDBProviderFactory Instance = new MongoDBProviderFactory();
        public override System.Data.Common.DbConnection CreateConnection() {
            return new MongoDBConnection();
        }
        public override System.Data.Common.DbCommand CreateCommand() {
            return new MongoDBCommand();
        }
        public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder() {
            return new MongoDBConnectionStringBuilder();
        }
        public override System.Data.Common.DbParameter CreateParameter() {
            return new MongoDBParameter();
        }
        public override System.Data.Common.DbDataAdapter CreateDataAdapter() {
            return new MongoDBDataAdapter();
        }
        public override System.Data.Common.DbCommandBuilder CreateCommandBuilder() {
            return new MongoDBCommandBuilder();
        }
        public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator() {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Code-access permissions are not supported, so any request throws NotSupportedException.
        /// </summary>
        public override System.Security.CodeAccessPermission CreatePermission(System.Security.Permissions.PermissionState state) {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Collects product, version, environment and similar values from ProviderDefaults, plus
        /// the PreferredCacheOptions setting under its option name. License is added unless
        /// StringUtil.eq matches the platform to "cloudhub" or "enterprisehub".
        /// </summary>
        public static System.Collections.Generic.Dictionary<String, String> GetInformation(String platform) {
            System.Collections.Generic.Dictionary<String, String> info = new System.Collections.Generic.Dictionary<String, String>();

            info.Add("Product", ProviderDefaults.GetProperty("Product"));
            info.Add("Version", ProviderDefaults.GetProperty("Version"));
            info.Add("Datasource", ProviderDefaults.GetProperty("Datasource"));
            info.Add("NodeId", ProviderDefaults.GetProperty("NodeId"));
            info.Add("HelpURL", ProviderDefaults.GetProperty("HelpURL"));
            info.Add("SKU", ProviderDefaults.GetProperty("SKU"));
            info.Add("Location", ProviderDefaults.GetProperty("Location"));
            info.Add("Environment", ProviderDefaults.GetProperty("Environment"));
            info.Add("DataSyncVersion", ProviderDefaults.GetProperty("DataSyncVersion"));
            info.Add("DataSyncCategory", ProviderDefaults.GetProperty("DataSyncCategory"));
            info.Add("AppCfg", ProviderDefaults.GetProperty("AppCfg"));
            info.Add(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions.ToString(), MongoDbProvider.ConfigAccess.R.GetConfigAsString(global::EvdeFen.Sql.DbOptions.PreferredCacheOptions));

            if (!MongoDbProvider.StringUtil.eq("cloudhub", platform) && !MongoDbProvider.StringUtil.eq("enterprisehub", platform)) info.Add("License", ProviderDefaults.GetProperty("License"));
            return info;
        }
        static Type dbProviderServicesType;
        /// <summary>
        /// Resolves the DbProviderServices type once by its assembly-qualified name, so that
        /// GetService can compare requested types against it.
        /// </summary>
        static MongoDBProviderFactory()
        {
            dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
        }
        /// <summary>
        /// Answers only for DbProviderServices. It loads the EF6 provider assembly by full name and
        /// returns the static Instance field of that assembly's provider services type. Any other
        /// service type, or a missing type or field, yields null.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
              if (serviceType == dbProviderServicesType)
              {
                       System.Reflection.Assembly asm = System.Reflection.Assembly.Load("System.Data.CData.MongoDB.Entities.EF6, Version=20.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076");
                       Type type = asm.GetType("System.Data.CData.MongoDB.MongoDBProviderServices");
                       if (type != null)
                       {
                           System.Reflection.FieldInfo fieldInfo = type.GetField("Instance");
                           if (fieldInfo != null)
                           {
                               return fieldInfo.GetValue(null);
                           }
                       }
              }
             return null;
        }
    }
}
