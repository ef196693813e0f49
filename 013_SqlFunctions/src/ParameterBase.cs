namespace SqlFunctions {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlTypes;
    using System.IO;
    using EvdeFen.Sql;

    /// <summary>
    /// Represents a parameter to a Command.
    /// </summary> 
    public abstract class ParameterBase : DbParameter {
        #region Private Members

        /// <summary>
        /// The data type.
        /// </summary>
        internal DbType dbType;

        /// <summary>
        /// The direction.
        /// </summary>
        internal ParameterDirection parameterDirection;

        /// <summary>
        /// is Nullable.
        /// </summary>
        internal bool nullableValue;

        /// <summary>
        /// The source column name.
        /// </summary>
        internal string sourceColumnName;

        /// <summary>
        /// The size.
        /// </summary>
        internal int size;

        /// <summary>
        /// The raw parameter name.
        /// </summary>
        internal string rawParameterName;

        /// <summary>
        /// The source column null mapping.
        /// </summary>
        internal bool nullMappingEnabled;

        /// <summary>
        /// The source version.
        /// </summary>
        internal DataRowVersion rowVersion;

        /// <summary>
        /// The raw value.
        /// </summary>
        internal object rawValue;

        /// <summary>
        /// Whether the data type was set explicitly.
        /// </summary>
        internal bool dbTypeExplicit;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterBase"/> class.
        /// </summary>
        public ParameterBase()
        {
            // Until a type is set explicitly, every value assigned infers the database type again.
            dbTypeExplicit = false;
        }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <returns>Database type.</returns>
        internal DbType GetDbType() {
            var _dbType = this.dbType;
            return _dbType;
        }

        /// <summary>
        /// Sets the type of the data.
        /// </summary>
        /// <param name="dataType">The data type.</param>
        internal void SetDbType(DbType dataType) {
            // Public type setting marks the type as explicit, which stops SetRawValueAndType from
            // overriding it.
            SetDbTypeInternal(dataType, true);
        }

        /// <summary>
        /// Sets the type of the data.
        /// </summary>
        /// <param name="dataType">The parameter data type.</param>
        /// <param name="explicitType">The explicit data type.</param>
        internal void SetDbTypeInternal(DbType dataType, bool explicitType) {
            this.dbType = dataType;
            dbTypeExplicit = explicitType;
        }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        /// <returns>Parameter direction.</returns>
        internal ParameterDirection GetDirection() {
            ParameterDirection direction = this.parameterDirection;
            return direction;
        }

        /// <summary>
        /// Sets the parameter direction.
        /// </summary>
        /// <param name="direction">The direction.</param>
        internal void SetDirection(ParameterDirection direction) {
            this.parameterDirection = direction;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is nullable.
        /// </summary>
        /// <returns>Returns the IsNullable.</returns>
        internal bool GetNullableValue() {
            bool value = this.nullableValue;
            return value;
        }

        /// <summary>
        /// Sets a value indicating whether this instance is nullable.
        /// </summary>
        /// <param name="value">The value.</param>
        internal void SetNullableValue(bool value) {
            this.nullableValue = value;
        }

        /// <summary>
        /// Gets the name of the source column.
        /// </summary>
        /// <returns>Source column name.</returns>
        internal string GetSourceColumnName() {
            string _itemSourceColumnName = this.sourceColumnName;
            return _itemSourceColumnName;
        }

        /// <summary>
        /// Sets the name of the source column.
        /// </summary>
        /// <param name="value">The value.</param>
        internal void SetSourceColumnName(string value) {
            this.sourceColumnName = value;
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <returns>Integer. indicating the Size</returns>
        internal int GetSize() {
            int _itemSize = this.size;
            return _itemSize;
        }

        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="value">The value.</param>
        internal void SetSize(int value) {
            this.size = value;
        }

        /// <summary>
        /// Gets the raw parameter name.
        /// </summary>
        /// <returns>Raw parameter name.</returns>
        internal string GetRawParameterName() {
            string value = this.rawParameterName;
            return value;
        }

        /// <summary>
        /// Sets the raw parameter name.
        /// </summary>
        /// <param name="value">The value.</param>
        internal void SetRawParameterName(string value) {
            this.rawParameterName = value;
        }

        /// <summary>
        /// Gets the SourceColumnNullMapping.
        /// </summary>
        /// <returns>nullmapping.</returns>
        internal bool GetNullMappingEnabled() {
            bool value = this.nullMappingEnabled;
            return value;
        }

        /// <summary>
        /// Sets the SourceColumnNullMapping.
        /// </summary>
        /// <param name="value">The null mapping.</param>
        internal void SetNullMappingEnabled(bool value) {
            this.nullMappingEnabled = value;
        }

        /// <summary>
        /// Gets the source version of the parameter.
        /// </summary>
        /// <returns>Version.</returns>
        internal DataRowVersion GetSourceVersion() {
            DataRowVersion value = this.rowVersion;
            return value;
        }

        /// <summary>
        /// Sets the source version.
        /// </summary>
        /// <param name="value">The value.</param>
        internal void SetSourceVersion(DataRowVersion value) {
            this.rowVersion = value;
        }

        /// <summary>
        /// Gets the raw value.
        /// </summary>
        /// <returns>Parameter value.</returns>
        internal object GetRawValue() {
            object value = this.rawValue;
            return value;
        }

        /// <summary>
        /// Resets the type of the database.
        /// </summary>
        public override void ResetDbType() {
            // Clearing the value and all other settings goes past resetting the type. The
            // explicit-type flag is left unchanged, so a type set earlier still blocks inference.
            this.rawValue = null;
            this.dbType = DbType.Object;
            ParameterName = null;
            SourceColumn = null;
            IsNullable = true;
            SourceVersion = DataRowVersion.Current;
            Direction = ParameterDirection.Input;
        }

        /// <summary>
        /// Determines whether the specified name is prefixed.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>Boolean Object.</returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        internal static bool ValidateParameterName(string name) {
            bool EncodedBool;
            // A null or empty name throws instead of returning false.
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            EncodedBool = name.StartsWith("@");
            return EncodedBool;
        }

        /// <summary>
        /// Gets the parameter name without prefix.
        /// </summary>
        /// <returns>Un-prefixed parameter name.</returns>
        internal string GetUnprefixedName() {
            string name;
            if (string.IsNullOrEmpty(this.ParameterName)) {
                // Null and empty names come back as they are.
                name = this.ParameterName;
            }
            else {
                if (this.ParameterName.StartsWith("@")) {
                    name = this.ParameterName.Substring(1);
                }
                else {
                    name = this.ParameterName;
                }
            }
            return name;
        }

        /// <summary>
        /// Sets the value and infers the type.
        /// </summary>
        /// <param name="value">The value.</param>
        internal void SetRawValueAndType(object value) {
            byte[] buffer;
            int length;

            if ((value != null) && (value is byte[])) {
                buffer = (byte[])value;
                // Byte arrays are cut to the declared size. For example, with size 4 a 10-byte
                // array keeps its first 4 bytes. When size is larger, the array is padded with
                // zeros instead, and a size of 0 makes it empty.
                if (buffer.Length != size) {
                    length = size < buffer.Length ? size : buffer.Length;
                    Array.Resize(ref buffer, length);
                    value = buffer;
                }
            }

            this.rawValue = value;
            if (!dbTypeExplicit) {
                if (value == null) {
                    this.dbType = System.Data.DbType.Object;
                }
                else if (value is Stream)
                {
                    this.dbType = System.Data.DbType.Binary;
                }
                else
                {
                    if (value is byte[]) {
                        this.dbType = System.Data.DbType.Binary;
                        // An inferred binary value is stored wrapped in a stream. With an explicit
                        // type the bare array is stored instead.
                        this.rawValue = new StreamWrapper((byte[])value);
                    }
                    else {
                        this.dbType = DataHelper.ToDbType(value.GetType());
                    }  
                }
            }
        }
    } // End class ParameterBase
}
