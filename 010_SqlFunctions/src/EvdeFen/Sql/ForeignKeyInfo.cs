/*
 * Describes one column link of a foreign key. It holds the catalog, schema, table and column on
 * the primary key side, the same four on the foreign key side, both constraint names, a
 * deferrability code and an extra info list. Values are fixed at construction. CreateFrom and
 * Clone both make new objects that share the source's extra info list; CreateFrom takes every
 * other value from its arguments.
 */
using System.Collections.Generic;

namespace EvdeFen.Sql
{
    public sealed class ForeignKeyInfo : IExtraInfo
    {
        /// <summary>
        /// Deferrability codes 5, 6 and 7; the constructor stores any int it receives without
        /// checking it against these.
        /// </summary>
        public const int DEFERRABILITY_INITIALLYDEFERRED = 5;

        public const int DEFERRABILITY_INITIALLYIMMEDIATE = 6;

        public const int DEFERRABILITY_NOTDEFERRABLE = 7;

        private readonly string _pkCatalogName;

        private readonly string _pkSchemaName;

        private readonly string _pkTableName;

        private readonly string _pkColumnName;

        private readonly string _fkCatalogName;
        private readonly string _fkSchemaName;
        private readonly string _fkTableName;
        private readonly string _fkColumnName;
        private readonly string _pkName;
        private readonly string _fkName;
        private readonly int _deferrability;
        private readonly IList<string> _extraInfo;

        /// <summary>
        /// Parameters are positional: primary key catalog, schema, table and column, then the same
        /// four for the foreign key, then pkName and fkName; swapping two of these strings compiles
        /// without error. The extra info list is kept as given, including null.
        /// </summary>
        public ForeignKeyInfo(string pkCatalogName, string pkschemaName, string pktableName, string pkcolumnName, string fkCatalogName, string fkschemaName, string fktableName, string fkcolumnName, string pkName, string fkName, int deferrability, IList<string> extraInfo)
        {

            this._pkCatalogName = pkCatalogName;
            this._pkSchemaName = pkschemaName;
            this._pkTableName = pktableName;
            this._pkColumnName = pkcolumnName;

            this._fkCatalogName = fkCatalogName;
            this._fkSchemaName = fkschemaName;
            this._fkTableName = fktableName;
            this._fkColumnName = fkcolumnName;

            this._pkName = pkName;
            this._fkName = fkName;
            this._deferrability = deferrability;

            this._extraInfo = extraInfo;
        }

        /// <summary>
        /// Only keyInfo's extra info list is used; all other fields come from the arguments, so
        /// this is a full rebuild with shared extra info.
        /// </summary>
        public static ForeignKeyInfo CreateFrom(ForeignKeyInfo keyInfo, string pkCatalogName, string pkSchemaName, string pkTableName, string pkColumnName,
            string fkCatalogName, string fkSchemaName, string fkTableName, string fkColumnName, string pkName, string fkName, int deferrability) {
            return new ForeignKeyInfo(pkCatalogName, pkSchemaName, pkTableName, pkColumnName, fkCatalogName, fkSchemaName, fkTableName, fkColumnName, pkName, fkName, deferrability, keyInfo._extraInfo);
        }

        public string GetPkCatalogName()
        {
            return this._pkCatalogName;
        }

        public string GetPkSchemaName()
        {
            return this._pkSchemaName;
        }

        public string GetPkTableName()
        {
            return this._pkTableName;
        }

        public string GetPkColumnName()
        {
            return this._pkColumnName;
        }

        public string GetFkCatalogName()
        {
            return this._fkCatalogName;
        }

        public string GetFkSchemaName()
        {
            return this._fkSchemaName;
        }

        public string GetFkTableName()
        {
            return this._fkTableName;
        }

        public string GetFkColumnName()
        {
            return this._fkColumnName;
        }

        public string GetPkName()
        {
            return this._pkName;
        }

        public string GetFkName()
        {
            return this._fkName;
        }

        public int GetDeferrability()
        {
            return this._deferrability;
        }


        /// <summary>
        /// Looks up infoName in the stored list through InfoUtilities; the same list object may be
        /// shared with clones and CreateFrom results.
        /// </summary>
        public string GetExtraInfo(string infoName)
        {
            return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
        }

        public string[] ListExtraInfoNames() {
            return InfoUtilities.ListExtraInfoNames(_extraInfo);
        }


        /// <summary>
        /// Same values and the same extra info list object, not a copy of it.
        /// </summary>
        public ForeignKeyInfo Clone()
        {
            ForeignKeyInfo I = new ForeignKeyInfo(_pkCatalogName, _pkSchemaName, _pkTableName, _pkColumnName, _fkCatalogName,
                _fkSchemaName, _fkTableName, _fkColumnName, _pkName, _fkName, _deferrability, _extraInfo);
            return I;
        }

    }
}
