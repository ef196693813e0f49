/*
 * Renames column references in a parsed query by dropping vowels and applying a length limit.
 * Visit handles each general column and caches the new name in resolvedNames under a
 * table-and-column key, so every reference to the same column gets the same name. It also recurses
 * into subquery columns through Modify. ResolveColumnName derives each name and, while a limit is
 * active, checks it against names already given to other columns of the same table, calling
 * FindUniqueName to add a numeric suffix when there is a clash.
 */
using System;

namespace SqlFunctions {
    using EvdeFen.Sql;

    internal class ColumnNameNormalizer : SqlModifier {
        /// <summary>
        /// Maps a cache key to its assigned name. HasConflict also reads it, so it must hold every
        /// name assigned so far by this instance.
        /// </summary>
        private TypedHashtable<String, String> resolvedNames;
        private bool removeVowels;
        private int maxNameLength;

        public ColumnNameNormalizer() {
            resolvedNames = new TypedHashtable<String, String>();
        }

        public void SetMaxNameLength(int length) {
            maxNameLength = length;
        }

        public void SetRenameColumns(bool rename) {
            this.removeVowels = rename;
        }

        protected override SqlColumn Visit(SqlColumn column) {
            if (column is SqlGeneralColumn) {
                SqlTable table = column.GetTable();
                SqlTable resolvedTable = _statement.GetResolvedTable((table == null) ? null : table.GetName());
                String name = column.GetColumnName();
                String key = StringUtil.XT(resolvedTable.GetFullName() + "[" + name + "]");
                String newName;
                if (resolvedNames.ContainsKey(key)) {
                    newName = resolvedNames.GetItem(key);
                } else {
                    newName = ResolveColumnName(resolvedNames, resolvedTable, name, maxNameLength, this.removeVowels);
                    resolvedNames.Put(key, newName);
                }
                SqlGeneralColumn renamed;
                // Only columns in the select list keep their alias; references elsewhere are
                // rebuilt without one.
                if (_statement.GetColumns().IndexOf(column) > -1) {
                    renamed = new SqlGeneralColumn(column.GetTable(), newName, column.GetAlias(), column.GetValueExpr());
                } else {
                    renamed = new SqlGeneralColumn(column.GetTable(), newName, column.GetValueExpr());
                }
                return renamed;
            }
            if (column is SqlSubQueryColumn) {
                // Works on a clone of the subquery and returns a new column only when Modify
                // reports a change, leaving the original subquery untouched.
                SqlQueryStatement query = (SqlQueryStatement) (((SqlSubQueryExpression) column.GetExpr()).GetQuery().Clone());
                bool modified = Modify(new SqlParser(query));
                if (modified) {
                    return new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression(query));
                }
                return column;
            }
            return base.Visit(column);
        }
        /// <summary>
        /// Covers y and Y as well as a, e, i, o and u, in both cases.
        /// </summary>
        private static String[] Vowels = new String[] { "a", "e", "i", "o", "u", "y", "A", "E", "I", "O", "U", "Y" };

        /// <summary>
        /// Vowels are removed with String.Replace, so Payment becomes Pmnt. A maxLength of -1 skips
        /// both the length step and the conflict check. Any other value is first reduced by one, so
        /// a limit of 10 gives 9, and StringUtil2.U is applied with 0 and that value when the name
        /// is longer. Throws when FindUniqueName yields null.
        /// </summary>
        public static String ResolveColumnName(TypedHashtable<String, String> names, SqlTable table, String columnName, int maxLength, bool dropVowels) {
            String result = columnName;
            if (dropVowels) {
                for (int index = 0; index < Vowels.Length; index++) {
                    String vowel = Vowels[index];
                    result = result.Replace(vowel, "");
                }
            }
            if (maxLength != -1) {
                maxLength = maxLength - 1;
                if (maxLength > 0 && (result.Length > maxLength)) {
                    result = StringUtil2.U(result, 0, maxLength);
                }
                if (HasConflict(names, table, result)) {
                    result = FindUniqueName(names, table, result, maxLength);
                    if (result == null) {
                        throw ErrorFactory.o("ColumnNameNormalizer", "Cannot resolve the conflicted column [{0}]", new Object[] {
                            columnName
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reports a clash when some cached name matches name under StringUtil.sx, and that entry's
        /// key is longer than this table's prefix and StringUtil2.U(key, 0, prefix length) matches
        /// the prefix. A null map never clashes.
        /// </summary>
        private static bool HasConflict(TypedHashtable<String, String> names, SqlTable table, String name) {
            if (names != null) {
                String prefix = StringUtil.XT(table.GetFullName() + "[");
                IValueSource keys = names.GetKeyList();
                while (keys.YO()) {
                    String key = (String) keys.Yi();
                    bool sameName = StringUtil.sx(name, names.GetItem(key));
                    if (sameName && (key.Length > prefix.Length)) {
                        String keyPrefix = StringUtil2.U(key, 0, prefix.Length);
                        if (StringUtil.sx(prefix, keyPrefix)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tries the stem plus 0, 1, 2 and so on until HasConflict finds no clash. room is
        /// maxLength minus the stem length, or unbounded when maxLength is not positive. Once a
        /// suffix has more digits than room allows (for example 10 when room is 1), it retries with
        /// the stem itself as the name. It returns null when StringUtil.Xh reports true for the
        /// name.
        /// </summary>
        private static String FindUniqueName(TypedHashtable<String, String> names, SqlTable table, String name, int maxLength) {
            if (StringUtil.Xh(name)) {
                return null;
            }
            String stem = StringUtil2.U(name, 0, name.Length - 1);
            int room = maxLength > 0 ? maxLength - stem.Length : int.MaxValue;
            for (int suffix = 0; true; suffix++) {
                if ((string.Concat(suffix).Length > room)) {
                    return FindUniqueName(names, table, stem, maxLength);
                }
                if (!HasConflict(names, table, string.Concat(stem, (object) suffix))) {
                    return string.Concat(stem, suffix);
                }
            }
        }
    }
}
