/*
 * Turns generic column and table definitions into Snowflake DDL text, and folds parsed Snowflake
 * types back to generic names. BuildColumnDefinition maps types through TypeMap and clamps VARCHAR
 * and BINARY sizes to fixed maxima, recording a warning per clamp in this instance's list. It adds
 * NUMBER precision via BuildNumberPrecision. BuildTableConstraint gathers key columns into one
 * primary-key clause, and ParseColumnDefinition reverses the type mapping. WriteTerm quotes only
 * the base name of columns written with ':' or '[' paths. Quoting throughout uses
 * ProviderConfiguration.RebuildSettings.
 */
using System;
using System.Data.CData.Snowflake;
using EvdeFen.Sql;
using EvdeFen.Sql.Data;

namespace SqlFunctions {
    internal class SnowflakeDialect : EvdeFen.Sql.Dialect {

        /// <summary>
        /// Keys are upper case, so BuildColumnDefinition upper-cases a type before looking it up.
        /// Types not listed pass through upper-cased, so "nvarchar" becomes "NVARCHAR".
        /// </summary>
        private static TypedHashtable<String, String> TypeMap;
        static SnowflakeDialect() {
            TypeMap = null;
            if (TypeMap == null) {
                TypeMap = new TypedHashtable<String, String>();
                TypeMap.SetItem("BYTE", "NUMBER");
                TypeMap.SetItem("TINYINT", "NUMBER");
                TypeMap.SetItem("SMALLINT", "NUMBER");
                TypeMap.SetItem("INT", "NUMBER");
                TypeMap.SetItem("INTEGER", "NUMBER");
                TypeMap.SetItem("LONG", "NUMBER");
                TypeMap.SetItem("BIGINT", "NUMBER");
                TypeMap.SetItem("DECIMAL", "NUMBER");
                TypeMap.SetItem("DOUBLE", "FLOAT");
                TypeMap.SetItem("BIT", "BOOLEAN");
                TypeMap.SetItem("TIMESTAMP", "TIMESTAMP_LTZ");
                TypeMap.SetItem("DATE", "DATE");
                TypeMap.SetItem("TIME", "TIME");
                TypeMap.SetItem("TEXT", "VARCHAR");
                TypeMap.SetItem("VARIANT", "VARCHAR");
                TypeMap.SetItem("OBJECT", "VARCHAR");
                TypeMap.SetItem("ARRAY", "VARCHAR");
            }
        }

        /// <summary>
        /// Filled by BuildColumnDefinition and never cleared here, so one instance collects
        /// warnings from every definition it builds. TableRequestHandler.BuildDdl reads them after
        /// its build.
        /// </summary>
        private ItemList<String> warnings = new ItemList<String>();

        public ItemList<String> GetWarnings() {
            ItemList<String> result = warnings;
            return result;
        }

        public override RebuildOptions GetRebuildOptions() {
            RebuildOptions options = ProviderConfiguration.RebuildSettings;
            return options;
        }

        public override String WriteTerm(EvdeFen.Sql.SqlExpression expression) {
            if ((expression is EvdeFen.Sql.SqlGeneralColumn)) {
                EvdeFen.Sql.SqlGeneralColumn column = ((EvdeFen.Sql.SqlGeneralColumn)expression);
                String columnName = column.GetColumnName();
                Int32 colonIndex = columnName.IndexOf(':');
                Int32 bracketIndex = columnName.IndexOf("[");
                if ((colonIndex < 0 && bracketIndex < 0)) {
                    return null;
                }

                String baseName = null;
                String path = null;
                TextBuilder text = new TextBuilder();
                // The colon branch wins whenever the colon is past position 0, even if a bracket
                // comes first. For "a[0]:b", colonIndex is 4 and bracketIndex is 1, so g gets (0,
                // 4) and c gets 4. For "tags[2]", only the bracket branch applies, with index 4.
                if (colonIndex > 0) {
                    baseName = StringSlicer.g(columnName, 0, colonIndex);
                    path = StringSlicer.c(columnName, colonIndex);
                } else if (bracketIndex > 0) {
                    baseName = StringSlicer.g(columnName, 0, bracketIndex);
                    path = StringSlicer.c(columnName, bracketIndex);
                }

                // baseName stays null when the only separator is at position 0, as in ":x", and
                // null is returned.
                if (baseName != null) {
                    text.uS(ProviderConfiguration.RebuildSettings.QuoteIdentifier(baseName));
                    text.uS(path);
                    return text.ToString();
                }
            }
            return null;
        }

        public override String BuildTableName(EvdeFen.Sql.SqlTable table) {
            TextBuilder text = new TextBuilder();
            if (table.GetCatalog() != null) {
                text.uS(ProviderConfiguration.RebuildSettings.QuoteIdentifierWithDot(table.GetCatalog()));
            }
            if (table.GetSchema() != null) {
                if (text.B() > 0) {
                    text.uS(".");
                }
                text.uS(ProviderConfiguration.RebuildSettings.QuoteIdentifierWithDot(table.GetSchema()));
            }
            if (table.GetAlias() != null) {
                if (text.B() > 0) {
                    text.uS(".");
                }
                text.uS(ProviderConfiguration.RebuildSettings.QuoteIdentifierWithDot(table.GetName()));
            }
            String result = text.ToString();
            return result;
        }

        public override String BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition definition) {
            // An empty or missing DataType yields null.
            if (!Utilities.IsNullOrEmpty(definition.DataType)) {
                String dataType = definition.DataType;
                // Only the local copy changes; definition.DataType keeps the caller's name, which
                // BuildNumberPrecision relies on. Example: "int" is looked up as "INT" and the
                // local type becomes "NUMBER", but BuildNumberPrecision still sees "int" and
                // returns "(10, 0)".
                if (TypeMap.ContainsKey(dataType.ToUpper())) {
                    dataType = TypeMap.GetItem(dataType.ToUpper());
                } else {
                    dataType = dataType.ToUpper();
                }

                TextBuilder text = new TextBuilder();
                // ParseIntOrDefault gets 0 as its default, and a size of 0 or less adds no length
                // to VARCHAR or BINARY.
                Int32 columnSize = Utilities.ParseIntOrDefault(definition.ColumnSize, 0);
                String columnName = NameResolver.D(definition.ColumnName, ProviderConfiguration.RebuildSettings);
                text.uS(ProviderConfiguration.RebuildSettings.QuoteIdentifier(columnName)).uS(" ").uS(dataType);
                if (dataType.Equals("VARCHAR")) {
                    if (columnSize > 0) {
                        // Within the limit, the caller's size text is written. Above it, for
                        // example 20000000, the column gets (16777216) plus a warning naming the
                        // column, the requested size and the limit.
                        if (columnSize <= 16777216) {
                            text.uS("(").uS(definition.ColumnSize).uS(")");
                        } else {
                            text.uS("(").uS(16777216).uS(")");
                            String[] args = {columnName, "" + columnSize, "" + 16777216};
                            warnings.Add(Utilities.FormatWithArgs("Creating column '{0}' failed due to limitations in Snowflake. The specified size is '{1}', but the maximum size in Snowflake is '{2}'.", args));
                        }
                    }
                } else if (dataType.Equals("CHAR")) {
                    // CHAR always gets length 1, whatever ColumnSize says.
                    text.uS("(1)");
                } else if (dataType.Equals("BINARY")) {
                    if (columnSize > 0) {
                        // Same clamping as VARCHAR, with a limit of 8388608.
                        if (columnSize <= 8388608) {
                            text.uS("(").uS(definition.ColumnSize).uS(")");
                        } else {
                            text.uS("(").uS(8388608).uS(")");
                            String[] args = {columnName, "" + columnSize, "" + 8388608};
                            warnings.Add(Utilities.FormatWithArgs("Creating column '{0}' failed due to limitations in Snowflake. The specified size is '{1}', but the maximum size in Snowflake is '{2}'.", args));
                        }
                    }
                } else if (dataType.Equals("NUMBER")) {
                    text.uS(BuildNumberPrecision(definition));
                }

                // Clauses follow the type in a fixed order: NOT NULL, the auto-increment text as
                // given, DEFAULT with the raw value, then UNIQUE.
                if (!definition.IsNullable) {
                    text.uS(" NOT NULL");
                }
                if (!Utilities.IsNullOrEmpty(definition.AutoIncrement)) {
                    text.uS(" ").uS(definition.AutoIncrement);
                }
                if (!definition.DefaultValue.Equals("")) {
                    text.uS(" DEFAULT ").uS(definition.DefaultValue);
                }
                if (definition.IsUnique) {
                    text.uS(" UNIQUE");
                }
                return text.ToString();
            }
            return null;
        }

        /// <summary>
        /// Key columns are joined with ", " in definition order. If B() is above zero after the
        /// loop, TH gets 0 and "PRIMARY KEY(", and ")" closes the clause; otherwise the base
        /// constraint is returned.
        /// </summary>
        public override String BuildTableConstraint(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> definitions) {
            TextBuilder text = new TextBuilder();
            foreach(SqlColumnDefinition definition in definitions) {
                if (definition.IsKey) {
                    if (text.B() > 0) {
                        text.uS(", ");
                    }
                    text.uS(ProviderConfiguration.RebuildSettings.QuoteIdentifierWithDot(NameResolver.D(definition.ColumnName, ProviderConfiguration.RebuildSettings)));
                }
            }
            if (text.B() > 0) {
                text.TH(0, "PRIMARY KEY(");
                text.uS(")");
                return text.ToString();
            }
            return base.BuildTableConstraint(definitions);
        }

        public override EvdeFen.Sql.SqlColumnDefinition ParseColumnDefinition(EvdeFen.Sql.SqlTokenizer tokenizer) {
            EvdeFen.Sql.SqlToken token = tokenizer.LookaheadToken2();
            SqlColumnDefinition definition;
            Int32 scale;
            // A definition whose next token is PRIMARY or CONSTRAINT yields null instead of a
            // column.
            if (token.Equals((object)"PRIMARY") || token.Equals((object)"CONSTRAINT")) {
                return null;
            } else {
                definition = TokenSkipper.Qh(tokenizer, null);

                // NUMBER becomes DECIMAL when Scale parses above 0, for example "2". It becomes
                // BIGINT for "0" or no scale.
                if (Utilities.EqualsIgnoreCase(definition.DataType, "NUMBER")) {
                    scale = Utilities.ParseIntOrDefault(definition.Scale, 0);
                    if (scale > 0) {
                        definition.DataType = "DECIMAL";
                    } else {
                        definition.DataType = "BIGINT";
                    }
                } else if (Utilities.EqualsIgnoreCase(definition.DataType, "STRING") || Utilities.EqualsIgnoreCase(definition.DataType, "TEXT")) {
                    definition.DataType = "VARCHAR";
                } else if (definition.DataType.StartsWith("TIMESTAMP")) {
                    definition.DataType = "TIMESTAMP";
                }

                return definition;
            }
        }

        /**
		 * Snowflake doesn't seem to have a limit on precision for NUMBER type, so we'll go with 38 when the data type
		 * is NUMBER or the precision is not supported. TINYINT and BYTE are 3, SMALLINT is 5, INT is 10, and BIGINT is 
		 * 19 as documented in 
		 * https://docs.snowflake.com/en/sql-reference/data-types-numeric.html#integer-data-types-int-integer-bigint-smallint-tinyint-byteint
		 * */
        private String BuildNumberPrecision(EvdeFen.Sql.SqlColumnDefinition definition) {
            // Integer aliases get a fixed precision with a space after the comma. DECIMAL, NUMBER,
            // and BIGINT or LONG with ColumnSize above 19 fall to the generic form below.
            if (Utilities.EqualsIgnoreCase(definition.DataType, "TINYINT") || Utilities.EqualsIgnoreCase(definition.DataType, "BYTE")) {
                return "(3, 0)";
            } else if (Utilities.EqualsIgnoreCase(definition.DataType, "SMALLINT")) {
                return "(5, 0)";
            } else if (Utilities.EqualsIgnoreCase(definition.DataType, "INT") || Utilities.EqualsIgnoreCase(definition.DataType, "INTEGER")) {
                return "(10, 0)";
            } else if (Utilities.EqualsIgnoreCase(definition.DataType, "BIGINT") || Utilities.EqualsIgnoreCase(definition.DataType, "LONG")) {
                // A size of 19 or less, including a missing size read as 0, keeps (19, 0). A
                // BIGINT with size 25 falls through and becomes "(25)".
                if (Utilities.ParseIntOrDefault(definition.ColumnSize, 0) <= 19) {
                    return "(19, 0)";
                }
            }

            TextBuilder text = new TextBuilder();
            Int32 columnSize = Utilities.ParseIntOrDefault(definition.ColumnSize, 0);
            text.uS("(");
            // The generic form has no space after the comma. Example: size 12 and scale 2 give
            // "(12,2)"; neither gives "(38)".
            if (columnSize > 0) {
                text.uS(definition.ColumnSize);
            } else {
                text.uS("38");
            }
            if (!Utilities.IsNullOrEmpty(definition.Scale)) {
                text.uS(",").uS(definition.Scale);
            }
            text.uS(")");
            return text.ToString();
        }
    }
}
