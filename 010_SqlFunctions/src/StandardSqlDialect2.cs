/*
 * Writes standard-SQL column definitions and table constraints. BuildColumnDefinition sorts the
 * declared data type into one of six families by looking it up in fixed name lists. A name found
 * in none of them is first translated through the remap table and looked up again, and a type that
 * is still unknown throws. The family decides which size and scale factors DataTypeAndFactors
 * places in parentheses. Column names in both builders go through BracketQuoter.l and then the
 * rebuild options' dotted quoting, so SetRebuildOptions must be called before either builder runs.
 */
using System;

namespace SqlFunctions
{
    internal class StandardSqlDialect2 : EvdeFen.Sql.Dialect
    {
        /// <summary>
        /// Supplies the quoting rules for both builders and is what GetRebuildOptions returns; it
        /// stays null until SetRebuildOptions is called.
        /// </summary>
        private EvdeFen.Sql.RebuildOptions rebuildOptions;

        public void SetRebuildOptions(EvdeFen.Sql.RebuildOptions v)
        {
            rebuildOptions = v;
        }

        public override EvdeFen.Sql.RebuildOptions GetRebuildOptions()
        {
            EvdeFen.Sql.RebuildOptions ret = rebuildOptions;
            return ret;
        }

        public override string BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition colDef)
        {
            string cname = BracketQuoter.l(colDef.ColumnName, rebuildOptions);
            cname = rebuildOptions.QuoteIdentifierWithDot(cname);

            string typeSpec;
            string typeName = colDef.DataType;
            string typeLeng = colDef.ColumnSize;
            string typePrec = colDef.Scale;
            // For the char, bit and binary families, the length is written only when this value is
            // greater than zero.
            int typeLengVal = StringUtil.sv(typeLeng, 0);

            int type = DataTypeToInt(typeName);
            // Remapping replaces typeName itself, so the SQL uses the mapped name; for example,
            // BINARY is emitted as BLOB. When no mapping exists, typeName becomes null, the type
            // stays OTHER and the method throws, reporting the original colDef.DataType.
            if (type == JAVA_SQL_OTHER)
            {
                if (null != (typeName = RemapDataTypeJavaToSql(typeName)))
                    type = DataTypeToInt(typeName);
            }
            if (type == JAVA_SQL_CHAR)
            {
                if (typeLengVal > 0)
                    typeSpec = DataTypeAndFactors(typeName, typeLeng, null);
                else
                    typeSpec = DataTypeAndFactors(typeName, null, null);
            }
            else if (type == JAVA_SQL_NUMERIC)
            {
                // The integer and approximate types in this family get no factors, even when a
                // size is given.
                typeSpec = DataTypeAndFactors(typeName, null, null);
            }
            else if (type == JAVA_SQL_NUMERIC_FLOAT)
            {
                // FLOAT, DEC, DECIMAL and NUMERIC pass both the length and the scale to
                // DataTypeAndFactors.
                typeSpec = DataTypeAndFactors(typeName, typeLeng, typePrec);
            }
            else if (type == JAVA_SQL_BIT)
            {
                if (typeLengVal > 0)
                    typeSpec = DataTypeAndFactors(typeName, typeLeng, null);
                else
                    typeSpec = DataTypeAndFactors(typeName, null, null);
            }
            else if (type == JAVA_SQL_VARBINARY)
            {
                if (typeLengVal > 0)
                    typeSpec = DataTypeAndFactors(typeName, typeLeng, null);
                else
                    typeSpec = DataTypeAndFactors(typeName, null, null);
            }
            else if (type == JAVA_SQL_LONGVARBINARY)
            {
                // DATE, TIME and TIMESTAMP are grouped in this family and written without factors.
                typeSpec = DataTypeAndFactors(typeName, null, null);
            }
            else
            {
                throw ErrorFactory.o("SQL Standard Dialect", "Unknown datatype: {0}.", colDef.DataType);
            }

            string defVal = "";
            if (!StringUtil.Xh(colDef.DefaultValue))
                defVal = "DEFAULT " + colDef.DefaultValue;

            string constraint = "";
            // NOT NULL is left out for key columns, because the PRIMARY KEY clause from
            // BuildTableConstraint already excludes nulls for them.
            if (!colDef.IsKey && !colDef.IsNullable)
                constraint = "NOT NULL";

            // Order is name, type, DEFAULT, then NOT NULL. UNIQUE is not written here, because
            // BuildTableConstraint emits it as a separate clause.
            SqlTextBuilder sb = new SqlTextBuilder();
            sb.Ym(cname);
            sb.Ym(" ").Ym(typeSpec);
            if (!StringUtil.Xh(defVal))
                sb.Ym(" ").Ym(defVal);
            if (!StringUtil.Xh(constraint))
                sb.Ym(" ").Ym(constraint);

            string ret = sb.ToString();
            return ret;
        }

        /// <summary>
        /// Writes the PRIMARY KEY clause and one UNIQUE clause per unique column, comma-joined, e.g.
        /// "PRIMARY KEY(A), UNIQUE(B), UNIQUE(C)". A column flagged both ways lands in both. Returns
        /// null when neither kind is present.
        /// </summary>
        public override string BuildTableConstraint(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> coldefs)
        {

            SqlTextBuilder keys = new SqlTextBuilder();
            SqlTextBuilder uniqs = new SqlTextBuilder();
            EvdeFen.Sql.SqlColumnDefinition coldef;
            string colNameStr;
            EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumnDefinition> en = coldefs.GetEnumerator();
            try
            {
                while (en.MoveNext())
                {
                    coldef = en.Current;

                    // The name is quoted once per column and shared by both lists, since a column
                    // can be both key and unique.
                    if (coldef.IsKey || coldef.IsUnique)
                    {
                        colNameStr = BracketQuoter.l(coldef.ColumnName, rebuildOptions);
                        colNameStr = rebuildOptions.QuoteIdentifierWithDot(colNameStr);

                        if (coldef.IsKey)
                        {
                            if (keys.U() > 0)
                                keys.Ym(", ");
                            keys.Ym(colNameStr);
                        }
                        if (coldef.IsUnique)
                        {
                            if (uniqs.U() > 0)
                                uniqs.Ym(", ");
                            // Each unique column gets its own UNIQUE(...) clause, so every such
                            // column is unique on its own, not only as part of a combined set.
                            uniqs.Ym("UNIQUE(").Ym(colNameStr).Ym(")");
                        }
                    }
                }
            }
            finally
            {
                if (en != null)
                    en.Dispose();
            }

            SqlTextBuilder sb = new SqlTextBuilder();

            if (keys.U() > 0)
            {
                sb.Ym("PRIMARY KEY(").Ym(keys.ToString()).Ym(")");
            }
            if (uniqs.U() > 0)
            {
                // The separator is needed only when a PRIMARY KEY clause comes before the unique
                // clauses.
                if (keys.U() > 0)
                    sb.Ym(", ");
                sb.Ym(uniqs.ToString());
            }
            string ret = sb.U() > 0 ? sb.ToString() : null;
            return ret;
        }

        /* Constant, matchers with datatypes. */
        private static readonly int JAVA_SQL_OTHER = -1;
        /// <summary>
        /// These are the family codes returned by DataTypeToInt. Only their being distinct matters,
        /// and OTHER (-1) marks a name that no list holds.
        /// </summary>
        private static readonly int JAVA_SQL_CHAR = 1;
        private static readonly int JAVA_SQL_NUMERIC = 2;
        private static readonly int JAVA_SQL_NUMERIC_FLOAT = 3;
        private static readonly int JAVA_SQL_BIT = 4;
        private static readonly int JAVA_SQL_VARBINARY = 5;
        private static readonly int JAVA_SQL_LONGVARBINARY = 6;

        private static string[] JAVA_SQL_CHAR_TYPES = new string[] {
          "CHAR", "CHARACTER",
          "VARCHAR", "CHARACTER VARYING", "CHAR VARYING",
          "NCHAR", "NATIONAL CHAR", "NATIONAL CHARACTER",
          "NCHAR VARYING", "NATIONAL CHAR VARYING", "NATIONAL CHARACTER VARYING",
        };
        private static string[] JAVA_SQL_NUMERIC_TYPES = new string[] {
          "SMALLINT", "INT", "INTEGER", "REAL", "DOUBLE PRECISION", "BIGINT",
        };
        private static string[] JAVA_SQL_NUMERIC_TYPES_FLOAT = new string[] {
          "FLOAT", "DEC", "DECIMAL", "NUMERIC"
        };
        private static string[] JAVA_SQL_BIT_TYPES = new string[] {
          "BIT", "BIT VARYING"
        };
        private static string[] JAVA_SQL_VARBINARY_TYPES = new string[] {
          "BLOB", "BINARY LARGE OBJECT"
        };
        private static string[] JAVA_SQL_LONGVARBINARY_TYPES = new string[] {
          "DATE", "TIME", "TIMESTAMP",
        };
        /// <summary>
        /// Holds pairs of names: each even index is a name to match, and the next odd index is the
        /// name to use instead. For example, DOUBLE maps to DOUBLE PRECISION and BINARY maps to
        /// BLOB. Several entries map a name to itself.
        /// </summary>
        private static string[] JAVA_SQL_TYPES_REMAP = new string[] {
          "VARCHAR", "VARCHAR", "BIT", "BIT", "BINARY", "BLOB",
          "BIGINT", "BIGINT", "INTEGER", "INTEGER", "SMALLINT", "SMALLINT",
          "FLOAT", "FLOAT", "DOUBLE", "DOUBLE PRECISION",
          "DECIMAL", "DECIMAL", "DATE", "DATE", "TIME", "TIME",
          "TIMESTAMP", "TIMESTAMP"
        };
        /// <summary>
        /// The lists are tried in a fixed order, and the first list that holds the name decides the
        /// family. Matching is done by StringUtil.sx inside InList.
        /// </summary>
        private static int DataTypeToInt(String type)
        {
            if (InList(JAVA_SQL_CHAR_TYPES, type))
                return JAVA_SQL_CHAR;
            if (InList(JAVA_SQL_NUMERIC_TYPES, type))
                return JAVA_SQL_NUMERIC;
            if (InList(JAVA_SQL_NUMERIC_TYPES_FLOAT, type))
                return JAVA_SQL_NUMERIC_FLOAT;
            if (InList(JAVA_SQL_BIT_TYPES, type))
                return JAVA_SQL_BIT;
            if (InList(JAVA_SQL_VARBINARY_TYPES, type))
                return JAVA_SQL_VARBINARY;
            if (InList(JAVA_SQL_LONGVARBINARY_TYPES, type))
                return JAVA_SQL_LONGVARBINARY;
            return JAVA_SQL_OTHER;
        }
        private static string RemapDataTypeJavaToSql(String type)
        {
            int i;
            if (!StringUtil.Xh(type))
            {
                // The loop steps by two, so i always lands on a source name and i + 1 on its
                // replacement; the first match wins.
                for (i = 0; i < JAVA_SQL_TYPES_REMAP.Length; i += 2)
                {
                    if (StringUtil.sx(type, JAVA_SQL_TYPES_REMAP[i]))
                        return JAVA_SQL_TYPES_REMAP[i + 1];
                }
            }
            // Returns null when StringUtil.Xh accepts the type or when no pair matches.
            // BuildColumnDefinition turns that null into an unknown-datatype error.
            return null;
        }
        /// <summary>
        /// Parentheses are added only when StringUtil.Xh rejects p. s is placed inside them after a
        /// comma only in that case too, so a scale given without a length is dropped.
        /// </summary>
        private static string DataTypeAndFactors(String type, String p, String s)
        {
            SqlTextBuilder sb = new SqlTextBuilder();
            sb.Ym(type);
            if (!StringUtil.Xh(p))
            {
                sb.Ym("(").Ym(p);
                if (!StringUtil.Xh(s))
                    sb.Ym(", ").Ym(s);
                sb.Ym(")");
            }
            string ret = sb.ToString();
            return ret;
        }
        private static bool InList(String[] list, String str)
        {
            // A null list or a null name yields false without calling StringUtil.sx.
            if (list != null && str != null)
            {
                foreach (string s in list)
                {
                    if (StringUtil.sx(s, str))
                        return true;
                }
            }
            return false;
        }
    }
}
