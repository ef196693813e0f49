/*
 * Qualifies bare column names in a query with the alias of the one table whose metadata lists that
 * column. The tables are gathered once, when the resolver is built. Each visited column is then
 * checked against each table's metadata, and names are matched without regard to case. Columns
 * that match no table or more than one table are left as they are. Only the first such problem is
 * kept, for the caller to read through GetError after the visit.
 */
using System;
using EvdeFen.Sql;
using Microsoft.VisualBasic;

namespace SqlFunctions
{
    internal sealed class ColumnResolver : EvdeFen.Sql.SqlModifier
    {
        private readonly EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables;
        private readonly EvdeFen.Sql.IDataMetadata metadata;
        /// <summary>
        /// Holds only the first resolution problem; later ambiguous or unknown columns do not
        /// replace it.
        /// </summary>
        private Exception error = null;

        public ColumnResolver(EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.IDataMetadata dataMetadata)
        {
            // SimpleTableMatch limits the list to plain tables and to join parts that have neither
            // a subquery nor a nested join, so only those tables take part in matching.
            this.tables = EvdeFen.Sql.SqlUtilities.GetTables(query, new ColumnResolver.SimpleTableMatch());
            this.metadata = dataMetadata;
        }

        /// <summary>
        /// Skips the base table visit and returns each table as is.
        /// </summary>
        protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable table)
        {
            EvdeFen.Sql.SqlTable result = table;
            return result;
        }

        protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column)
        {
            EvdeFen.Sql.SqlGeneralColumn generalColumn;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> matches;
            EvdeFen.Sql.SqlTable table;
            EvdeFen.Sql.ColumnInfo[] columnInfos;
            int index;
            EvdeFen.Sql.ColumnInfo columnInfo;
            EvdeFen.Sql.SqlTable matchedTable;
            EvdeFen.Sql.SqlColumn result;
            // The checks run in this order. A column that already has a table is kept. Non-general
            // columns go to the base visit. Wildcards, a kind of general column, are kept. Without
            // metadata nothing can be matched, so the column is kept too.
            if (null != column.GetTable())
            {
                result = column;
            }
            else if (!(column is EvdeFen.Sql.SqlGeneralColumn))
            {
                result = base.Visit(column);
            }
            else if (column is EvdeFen.Sql.SqlWildcardColumn)
            {
                result = column;
            }
            else
            {
                generalColumn = (EvdeFen.Sql.SqlGeneralColumn)column;
                if (null == this.metadata)
                {
                    result = generalColumn;
                }
                else 
                {
                    matches = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
                    EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> enumerator = this.tables.GetEnumerator();
                    try 
                    {
                        for (; enumerator.MoveNext(); )
                        {
                            table = enumerator.Current;
                            columnInfos = this.metadata.GetTableMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
                            // A table with no known columns can never match, so a column found
                            // only in such tables counts as unknown.
                            if (columnInfos == null || columnInfos.Length == 0)
                            {
                                continue;
                            }
                            for (index = 0; index < columnInfos.Length; index++)
                            {
                                columnInfo = columnInfos[index];
                                // The loop stops at the first matching column, so a table is added
                                // at most once. For example, with tables a and b both listing ID,
                                // a column id yields two matches and is ambiguous.
                                if (Utilities.EqualsIgnoreCase(columnInfo.GetColumnName(), generalColumn.GetColumnName()))
                                {
                                    matches.Add(table);
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }
                    if (matches.Size() > 1)
                    {
                        if (this.error == null)
                        {
                            // The column keeps its bare form; the value from ErrorThrower.x is
                            // stored only if no error was recorded before.
                            this.error = ErrorThrower.x(null, "Column \'{0}\' is ambiguous.", new object[1] {(object)column.GetColumnName()});
                        }
                        result = column;
                    }
                    else if (matches.Size() == 0)
                    {
                        if (this.error == null)
                        {
                            this.error = ErrorThrower.x(null, "Unknown column \'{0}\'.", new object[1] {(object)column.GetColumnName()});
                        }
                        result = column;
                    }
                    else 
                    {
                        // With exactly one match, a new column is built whose table holds only the
                        // matched table's alias. It keeps the column name and, when present, its
                        // own alias.
                        matchedTable = (EvdeFen.Sql.SqlTable)matches.Get(0);
                        if (generalColumn.HasAlias())
                        {
                            generalColumn = new EvdeFen.Sql.SqlGeneralColumn(new EvdeFen.Sql.SqlTable(matchedTable.GetAlias()), generalColumn.GetColumnName(), generalColumn.GetAlias());
                        }
                        else 
                        {
                            generalColumn = new EvdeFen.Sql.SqlGeneralColumn(new EvdeFen.Sql.SqlTable(matchedTable.GetAlias()), generalColumn.GetColumnName());
                        }
                        result = generalColumn;
                    }
                }
            }
            return result;
        }

        public System.Exception GetError()
        {
            System.Exception result = this.error;
            return result;
        }

        /// <summary>
        /// Table filter handed to SqlUtilities.GetTables when the resolver collects its tables.
        /// </summary>
        internal sealed class SimpleTableMatch : EvdeFen.Sql.ITableMatch
        {
            public EvdeFen.Sql.SqlTable Create(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.TablePartType partType)
            {
                // Builds a new table from catalog, schema, name and alias only.
                EvdeFen.Sql.SqlTable result = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias());
                return result;
            }

            public bool Accept(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.TablePartType partType)
            {
                bool result;
                // Simple tables are always accepted. A join part is accepted only when it has
                // neither a subquery nor a nested join. Any other part type is rejected.
                if (EvdeFen.Sql.TablePartType.SimpleTable == partType)
                {
                    result = true;
                }
                else 
                {
                    result = EvdeFen.Sql.TablePartType.JoinPart == partType && (table.GetQuery() == null && null == table.GetNestedJoin());
                }
                return result;
            }

            public bool Unwind(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.TablePartType partType)
            {
                // Returns false for every table and part type.
                bool result = false;
                return result;
            }

        }

    }

}
