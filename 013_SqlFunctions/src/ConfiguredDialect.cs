/*
 * Builds the SQL text for column definitions and table constraints. BuildColumnDefinition sorts
 * the declared type into one of six categories by looking it up in static name lists. If the name
 * is not listed, it retries once through a rename table. It then appends a length, a precision and
 * scale, or nothing, depending on the category, followed by optional DEFAULT and NOT NULL clauses.
 * BuildTableConstraint gathers key and unique flags across all columns. Both builders resolve and
 * quote names with the options set through SetRebuildOptions, and the static lists are filled once
 * by the static constructor.
 */
using System;
using EvdeFen.Sql;
using System.Data.Common;

namespace SqlFunctions {
    internal class ConfiguredDialect : Dialect {
        /// <summary>
        /// Category codes returned by GetTypeCategory. Only their distinctness matters, and
        /// UnknownType (-1) is the one value that triggers the rename lookup.
        /// </summary>
        private static readonly int UnknownType;
        private static readonly int CharacterType;
        private static readonly int IntegerType;
        private static readonly int DecimalType;
        private static readonly int BitType;
        private static readonly int BlobType;
        private static readonly int DateTimeType;

        /// <summary>
        /// Both builders read this to resolve and quote column names, so SetRebuildOptions must be
        /// called before either is used.
        /// </summary>
        private RebuildOptions rebuildOptions;

        /// <summary>
        /// Type names for each category, matched with Utilities.EqualsIgnoreCase against the
        /// column's declared type. When a name appears in more than one list, the list checked
        /// earlier by GetTypeCategory decides its category.
        /// </summary>
        private static string[] CharacterTypes;
        private static string[] IntegerTypes;
        private static string[] DecimalTypes;
        private static string[] BitTypes;
        private static string[] BlobTypes;
        private static string[] DateTimeTypes;
        /// <summary>
        /// Flat pairs: each even index holds a declared name and the next index holds the name to
        /// use instead. The length must stay even, because MapTypeName reads index + 1.
        /// </summary>
        private static string[] TypeMappings;

        public void SetRebuildOptions(RebuildOptions options) {
            this.rebuildOptions = options;
        }

        public override RebuildOptions GetRebuildOptions() {
            RebuildOptions options = this.rebuildOptions;
            return options;
        }

        public override string BuildColumnDefinition(SqlColumnDefinition column) {
            string name = NameResolver.ResolveIdentifier(column.ColumnName, this.rebuildOptions);
            name = this.rebuildOptions.QuoteIdentifierWithDot(name);
            string typeText;
            string dataType = column.DataType;
            string columnSize = column.ColumnSize;
            string scale = column.Scale;
            // Only decides whether a length is written, and the text written is the raw ColumnSize
            // string. A missing or unparsable size gives 0, which leaves the length out.
            int size = Utilities.ParseIntOrDefault(columnSize, 0);
            int category = GetTypeCategory(dataType);

            if (UnknownType == category) {
                // An unlisted name is replaced by its mapped name and classified again. If no
                // mapping exists, dataType becomes null, the category stays unknown, and the error
                // below reports the original column.DataType. Example: DOUBLE maps to DOUBLE
                // PRECISION, which is found in IntegerTypes.
                if (null != (dataType = MapTypeName(dataType))) {
                    category = GetTypeCategory(dataType);
                }
            }

            if (CharacterType == category) {
                if (size > 0) {
                    // Example: type VARCHAR with ColumnSize "50" gives VARCHAR(50). With size "0"
                    // or no size it gives bare VARCHAR, and the spelling kept is the column's own.
                    typeText = FormatType(dataType, columnSize, null);
                }
                else {
                    typeText = FormatType(dataType, null, null);
                }
            }
            else if (IntegerType == category) {
                typeText = FormatType(dataType, null, null);
            }
            else if (DecimalType == category) {
                // Precision and scale are passed even when empty, and FormatType drops the scale
                // when no size is given. So DECIMAL with "10" and "2" gives DECIMAL(10, 2), but
                // with no size it gives plain DECIMAL.
                typeText = FormatType(dataType, columnSize, scale);
            } else if (BitType == category) {
                if (size > 0) {
                    typeText = FormatType(dataType, columnSize, null);
                } else {
                    typeText = FormatType(dataType, null, null);
                }
            } else if (BlobType == category) {
                if (size > 0) {
                    typeText = FormatType(dataType, columnSize, null);
                } else {
                    typeText = FormatType(dataType, null, null);
                }
            } else if (DateTimeType == category) {
                typeText = FormatType(dataType, null, null);
            } else {
                // Reached when the type is neither listed nor mapped to a listed name.
                string source = "SQL Standard Dialect";
                string format = "Unknown datatype: {0}.";
                Object[] args = new object[1];
                args[0] = column.DataType;
                throw ErrorFactory.CreateException(source, format, args);
            }

            string defaultClause = "";
            if (!Utilities.IsNullOrEmpty(column.DefaultValue)) {
                defaultClause = "DEFAULT " + column.DefaultValue;
            }
            string nullClause = "";
            // Key columns get no NOT NULL here even when they are not nullable. Their key status
            // is written by BuildTableConstraint instead.
            if (!column.IsKey && !column.IsNullable) {
                nullClause = "NOT NULL";
            }

            // Parts are joined by single spaces, for example the quoted name, then INTEGER, then
            // DEFAULT 0, then NOT NULL.
            TextBuilder builder = new TextBuilder();
            builder.Append(name);
            builder.Append(" ").Append(typeText);
            if (!Utilities.IsNullOrEmpty(defaultClause)) {
                builder.Append(" ").Append(defaultClause);
            }
            if (!Utilities.IsNullOrEmpty(nullClause)) {
                builder.Append(" ").Append(nullClause);
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Collects every key column into one PRIMARY KEY clause and gives each unique column its
        /// own UNIQUE clause, keeping column order. Keys "a" and "b" with unique "c" give
        /// "PRIMARY KEY(a, b), UNIQUE(c)". The method returns null when no column is a key or
        /// unique.
        /// </summary>
        public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns) {
            TextBuilder keys = new TextBuilder();
            TextBuilder uniques = new TextBuilder();
            SqlCollectionEnum<SqlColumnDefinition> enumerator = columns.GetEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    SqlColumnDefinition column = enumerator.Current;
                    if (column.IsKey || column.IsUnique) {
                        string name = NameResolver.ResolveIdentifier(column.ColumnName, this.rebuildOptions);
                        name = this.rebuildOptions.QuoteIdentifierWithDot(name);
                        if (column.IsKey) {
                            if (keys.GetLength() > 0) {
                                keys.Append(", ");
                            }
                            keys.Append(name);
                        }
                        if (column.IsUnique) {
                            if (uniques.GetLength() > 0) {
                                uniques.Append(", ");
                            }
                            uniques.Append("UNIQUE(").Append(name).Append(")");
                        }
                    }
                }
            } finally {
                // The enumerator is disposed even when resolving or quoting a name throws partway
                // through the loop.
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            TextBuilder constraint = new TextBuilder();
            if (keys.GetLength() > 0) {
                constraint.Append("PRIMARY KEY(").Append(keys.ToString()).Append(")");
            }
            if (uniques.GetLength() > 0) {
                if (keys.GetLength() > 0) {
                    constraint.Append(", ");
                }
                constraint.Append(uniques.ToString());
            }
            string result = constraint.GetLength() > 0 ? constraint.ToString() : null;
            return result;
        }

        /// <summary>
        /// Checks the lists in a fixed order and returns the first category whose list holds the
        /// name. A null name matches no list and yields UnknownType.
        /// </summary>
        private static int GetTypeCategory(string dataType) {
            int category;

            if (ContainsType(CharacterTypes, dataType)) {
                category = CharacterType;
            } else if (ContainsType(IntegerTypes, dataType)) {
                category = IntegerType;
            } else if (ContainsType(DecimalTypes, dataType)) {
                category = DecimalType;
            } else if (ContainsType(BitTypes, dataType)) {
                category = BitType;
            } else if (ContainsType(BlobTypes, dataType)) {
                category = BlobType;
            } else if (ContainsType(DateTimeTypes, dataType)) {
                category = DateTimeType;
            } else {
                category = UnknownType;
            }
            return category;
        }

        /// <summary>
        /// Walks the pairs two at a time and returns the replacement for the first name matched by
        /// Utilities.EqualsIgnoreCase. Null or empty input, and a name with no match, both give
        /// null.
        /// </summary>
        private static string MapTypeName(string dataType) {
            if (!Utilities.IsNullOrEmpty(dataType)) {
                for (int index = 0; index < TypeMappings.Length; index += 2) {
                    if (Utilities.EqualsIgnoreCase(dataType, TypeMappings[index])) {
                        return TypeMappings[index + 1];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Appends "(size)" or "(size, scale)" only when size is non-empty, so a scale without a
        /// size is dropped.
        /// </summary>
        private static string FormatType(string dataType, string size, string scale) {
            TextBuilder builder = new TextBuilder();
            builder.Append(dataType);
            if (!Utilities.IsNullOrEmpty(size)) {
                builder.Append("(").Append(size);
                if (!Utilities.IsNullOrEmpty(scale)) {
                    builder.Append(", ").Append(scale);
                }
                builder.Append(")");
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Returns false for a null list or a null name, so an absent type never falls into a
        /// category.
        /// </summary>
        private static bool ContainsType(string[] types, string dataType) {
            if(types != null && dataType != null)
            {
                foreach (var item in types)
                {
                    if(Utilities.EqualsIgnoreCase(item, dataType))
                    {
                        return true;
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Runs once before first use, and every instance shares the codes and lists it fills.
        /// </summary>
        static ConfiguredDialect() {
            UnknownType = -1;
            CharacterType = 1;
            IntegerType = 2;
            DecimalType = 3;
            BitType = 4;
            BlobType = 5;
            DateTimeType = 6;

            CharacterTypes = new string[] {
                "CHAR", "CHARACTER", "VARCHAR", "CHARACTER VARYING", "CHAR VARYING", "NCHAR", "NATIONAL CHAR", "NATIONAL CHARACTER", "NCHAR VARYING", "NATIONAL CHAR VARYING", "NATIONAL CHARACTER VARYING"
            };
            IntegerTypes = new string[] {
                "SMALLINT", "INT", "INTEGER", "REAL", "DOUBLE PRECISION", "BIGINT"
            };
            DecimalTypes = new string[] {
                "FLOAT", "DEC", "DECIMAL", "NUMERIC"
            };
            BitTypes = new string[] {
                "BIT", "BIT VARYING"
            };
            BlobTypes = new string[] {
                "BLOB", "BINARY LARGE OBJECT"
            };
            DateTimeTypes = new string[] {
                "DATE", "TIME", "TIMESTAMP"
            };
            TypeMappings = new string[] {
                "VARCHAR", "VARCHAR", "BIT", "BIT", "BINARY", "BLOB", "BIGINT", "BIGINT", "INTEGER", "INTEGER", "SMALLINT", "SMALLINT", "FLOAT", "FLOAT", "DOUBLE", "DOUBLE PRECISION", "DECIMAL", "DECIMAL", "DATE", "DATE", "TIME", "TIME", "TIMESTAMP", "TIMESTAMP"
            };
        }
    }
}
